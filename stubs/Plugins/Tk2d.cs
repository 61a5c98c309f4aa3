// Stand-in for the 2D Toolkit (tk2d) plugin: sprites that hold a sprite id and a colour and scale (nothing
// is drawn), and a sprite animator whose clips the host fills and that advances with the engine's frames.
using System;
using System.Collections.Generic;
using UnityEngine;

public class tk2dSpriteCollectionData
{
    internal readonly List<string> spriteNames = new List<string>();

    internal tk2dSpriteCollectionData(params string[] names)
    {
        spriteNames.AddRange(names);
    }
}

// Editor-side collection asset; the scripts only hold references to it.
public class tk2dSpriteCollection
{
    internal tk2dSpriteCollection()
    {
    }
}

public class tk2dBaseSprite : MonoBehaviour
{
    public enum Anchor
    {
        MiddleCenter = 4
    }

    public tk2dSpriteCollectionData Collection { get; internal set; } = new tk2dSpriteCollectionData();

    public int spriteId { get; set; }

    public Color color { get; set; } = new Color(1, 1, 1, 1);

    public Vector3 scale { get; set; } = new Vector3(1, 1, 1);

    // -1 when the collection has no sprite of that name.
    public int GetSpriteIdByName(string n)
    {
        return Collection.spriteNames.IndexOf(n);
    }

    public bool SetSprite(string name)
    {
        int id = GetSpriteIdByName(name);
        if (id < 0)
        {
            return false;
        }
        spriteId = id;
        return true;
    }

    public void SetSprite(int id)
    {
        spriteId = id;
    }

    // Host: the name of the sprite shown, or null when the id is not in the collection.
    internal string SpriteName
    {
        get { return spriteId >= 0 && spriteId < Collection.spriteNames.Count ? Collection.spriteNames[spriteId] : null; }
    }
}

public class tk2dSprite : tk2dBaseSprite
{
}

public class tk2dSpriteAnimationFrame
{
    // The sprite id this frame shows on the animator's sprite; -1 leaves the sprite as it is.
    internal int spriteId = -1;

    internal tk2dSpriteAnimationFrame()
    {
    }
}

public class tk2dSpriteAnimationClip
{
    public float fps;
    public tk2dSpriteAnimationFrame[] frames;
    internal string name;
    internal bool loop;

    internal tk2dSpriteAnimationClip(string name, float fps = 30, int frameCount = 1, bool loop = false)
    {
        this.name = name;
        this.fps = fps;
        this.loop = loop;
        frames = new tk2dSpriteAnimationFrame[Math.Max(1, frameCount)];
        for (int i = 0; i < frames.Length; i++)
        {
            frames[i] = new tk2dSpriteAnimationFrame();
        }
    }
}

public class tk2dSpriteAnimator : MonoBehaviour
{
    public Action<tk2dSpriteAnimator, tk2dSpriteAnimationClip> AnimationCompleted;

    // Host: the clip library, filled while building the scene.
    internal readonly List<tk2dSpriteAnimationClip> Library = new List<tk2dSpriteAnimationClip>();
    internal tk2dSpriteAnimationClip CurrentClip { get; private set; }
    internal int CurrentFrame { get; private set; }
    private bool _playing;
    private float _clipTime;

    internal tk2dSpriteAnimationClip AddClip(string name, float fps = 30, int frameCount = 1, bool loop = false)
    {
        var clip = new tk2dSpriteAnimationClip(name, fps, frameCount, loop);
        Library.Add(clip);
        return clip;
    }

    public int DefaultClipId { get; set; }

    public tk2dSpriteAnimationClip DefaultClip
    {
        get { return DefaultClipId >= 0 && DefaultClipId < Library.Count ? Library[DefaultClipId] : null; }
    }

    public tk2dBaseSprite Sprite
    {
        get { return GetComponent<tk2dBaseSprite>(); }
    }

    public tk2dSpriteAnimationClip GetClipByName(string n)
    {
        return Library.Find(c => c.name == n);
    }

    public void Play()
    {
        Play(DefaultClip);
    }

    public void Play(string name)
    {
        Play(GetClipByName(name));
    }

    // Playing always starts the clip from its first frame.
    private void Play(tk2dSpriteAnimationClip clip)
    {
        if (clip == null)
        {
            return;
        }
        CurrentClip = clip;
        _clipTime = 0;
        _playing = true;
        ShowFrame(0);
    }

    public bool IsPlaying(string n)
    {
        return _playing && CurrentClip != null && CurrentClip.name == n;
    }

    public void Stop()
    {
        _playing = false;
    }

    public void StopAndResetFrame()
    {
        _playing = false;
        if (CurrentClip != null)
        {
            ShowFrame(0);
        }
    }

    // Shows frame f of the current clip (the default clip when none was played yet).
    public void SetFrame(int f)
    {
        CurrentClip = CurrentClip ?? DefaultClip;
        if (CurrentClip == null)
        {
            return;
        }
        int n = FrameCount(CurrentClip);
        _clipTime = CurrentClip.fps > 0 ? f / CurrentClip.fps : 0;
        ShowFrame(((f % n) + n) % n);
    }

    public void SetSprite(tk2dSpriteCollectionData c, int id)
    {
        var sprite = Sprite;
        if (sprite == null)
        {
            return;
        }
        sprite.Collection = c;
        sprite.spriteId = id;
    }

    private static int FrameCount(tk2dSpriteAnimationClip clip)
    {
        return Math.Max(1, clip.frames == null ? 0 : clip.frames.Length);
    }

    private void ShowFrame(int f)
    {
        CurrentFrame = f;
        var sprite = Sprite;
        if (sprite != null && CurrentClip.frames != null && f < CurrentClip.frames.Length && CurrentClip.frames[f].spriteId >= 0)
        {
            sprite.spriteId = CurrentClip.frames[f].spriteId;
        }
    }

    private void Update()
    {
        if (!_playing || CurrentClip == null || CurrentClip.fps <= 0)
        {
            return;
        }
        _clipTime += Time.deltaTime;
        int n = FrameCount(CurrentClip);
        int f = (int)(_clipTime * CurrentClip.fps);
        if (CurrentClip.loop)
        {
            if (f % n != CurrentFrame)
            {
                ShowFrame(f % n);
            }
            return;
        }
        if (f < n)
        {
            if (f != CurrentFrame)
            {
                ShowFrame(f);
            }
            return;
        }
        // A clip that plays once stays on its last frame and reports its end; the callback may play another.
        var clip = CurrentClip;
        _playing = false;
        ShowFrame(n - 1);
        if (AnimationCompleted != null)
        {
            AnimationCompleted(this, clip);
        }
    }
}

public class tk2dTextMesh : MonoBehaviour
{
    public string text { get; set; }

    public void Commit()
    {
    }
}

public class tk2dUITextInput : MonoBehaviour
{
    public string Text { get; set; } = "";
}

public class tk2dUIToggleControl : MonoBehaviour
{
    public bool IsOn { get; internal set; }
}

public class tk2dSpriteCollectionSize
{
    internal float orthoSize, width, height;

    internal tk2dSpriteCollectionSize()
    {
    }

    public static tk2dSpriteCollectionSize ForResolution(float orthoSize, float width, float height)
    {
        return new tk2dSpriteCollectionSize { orthoSize = orthoSize, width = width, height = height };
    }
}

public class tk2dSpriteFromTexture : MonoBehaviour
{
    // Host: what the last Create was given.
    internal Texture texture;
    internal tk2dSpriteCollectionSize size;
    internal tk2dBaseSprite.Anchor anchor;

    public void Create(tk2dSpriteCollectionSize size, Texture tex, tk2dBaseSprite.Anchor anchor)
    {
        this.size = size;
        texture = tex;
        this.anchor = anchor;
    }
}

public static class tk2dSystem
{
    public static string CurrentPlatform { get; set; }
}

namespace tk2dRuntime.TileMap
{
    // Two scripts import this namespace and use nothing from it; a type makes the namespace exist.
    internal static class TileMapNamespace
    {
    }
}
