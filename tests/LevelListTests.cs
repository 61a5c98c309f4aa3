using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class LevelListTests : SceneTest
{
    /// <summary>
    /// Every clip lasts 0.5 s, so Run(0.5f) is enough for a fade to finish.
    /// </summary>
    static Animation Anim(GameObject go, params string[] clips)
    {
        var a = Add<Animation>(go);
        foreach (var c in clips)
        {
            a.AddClip(AnimationClip.Make(0.5f), c);
        }
        return a;
    }

    // A mission of the list: the level's object, its row of stars, the first star's animator.
    static tk2dSpriteAnimator Mission(string level, List<GameObject> missions)
    {
        missions.Add(Obj(level));
        // The star hangs under "Stars" under the level object just added, so this must follow the
        // Add that makes it missions[Count - 1].
        var star = Add<tk2dSpriteAnimator>(Obj("Star", Obj("Stars", missions[missions.Count - 1])));
        // Run(0.6f) in the test must outlast StarFadeIn, or its completion is never recorded.
        star.AddClip("StarFadeIn", 10, 5);
        star.AddClip("StarActive", 10, 1);
        return star;
    }

    /// <summary>
    /// Menu and Repeat each need both fade clips, which the controller plays on press and release.
    /// </summary>
    static GameObject[] Buttons()
    {
        GameObject menu = Obj("Menu"), repeat = Obj("Repeat");
        Anim(menu, "BackButtonFadeOut", "BackButtonFadeIn");
        Anim(repeat, "BackButtonFadeOut", "BackButtonFadeIn");
        Add<PopupButtonsController>(Obj("Buttons"), "_menuButton", menu, "_repeatButton", repeat);
        return new[] { menu, repeat };
    }

    /// <summary>
    /// The Step lets the press be handled in its own frame before the release, and Run(0.5f) lets
    /// the fade-in and the load finish.
    /// </summary>
    static void PressAndRelease(GameObject on)
    {
        EasyTouch.Press(on, on.transform.position);
        EngineHost.Step();
        EasyTouch.Release();
        Run(0.5f);
    }

    [Fact]
    public void Job08_LevelList_StarsStoredAndReset_ButtonsLoad_HintsPopAndHide_TitleAndBarsFollow()
    {
        // The title is looked up by this level name, and Repeat reloads it.
        Application.loadedLevelName = "Level1";
        Localization.Set("Level1", "Forest fire"); // the shipped texts title only Main and ForParents
        // Level2 is stored as done, so its star shows StarActive, while Level1 (unset, 0) plays
        // nothing and Level3 gets no clip.
        PlayerPrefs.SetInt("Level2", 1);
        var missions = new List<GameObject>();
        tk2dSpriteAnimator star1 = Mission("Level1", missions), star2 = Mission("Level2", missions), star3 = Mission("Level3", missions);
        var ended = new List<string>();
        // Records which clips of the first star ran to their end.
        star1.AnimationCompleted = (a, clip) => ended.Add(clip.name);
        GameObject background = Obj("Background"), body = Obj("Body");
        Add<ListController>(Obj("List"), "_background", background, "_body", body, "_missions", missions.ToArray());
        var title = Obj("Title");
        var text = Add<tk2dTextMesh>(title);
        var parts = new List<GameObject> { title, Obj("Left"), Obj("Right"), Obj("Bar") };
        parts.ForEach(p => Add<MeshRenderer>(p));
        Add<MessageView>(Obj("View"), "Text", title, "Left", parts[1], "Right", parts[2], "Bar", parts[3], "PopUp", Obj("Pop"));
        GameObject hint = Obj("Hint"), help = Obj("Help");
        Animation hintMsg = Anim(Obj("HintMessage"), "InfoPopUpShow", "InfoPopUpHide"), helpMsg = Anim(Obj("HelpMessage"), "InfoPopUpShow", "InfoPopUpHide");
        Add<PopUp>(hint, "Message", hintMsg.gameObject, "TimeToHide", 1f);
        Add<PopUpControlHelp>(help, "Message", helpMsg.gameObject, "TimeToHide", 1f);
        var bar = Add<RoundSegmentBarController>(Obj("Round"), "Background", Obj("RoundBg"));
        var progress = Add<TK2AnimateProgress>(Obj("Progress"));
        var burn = Add<tk2dSpriteAnimator>(progress.gameObject);
        burn.AddClip("Burn", 10, 8);
        // A point off both buttons, for releasing a press away from its button.
        var elsewhere = Obj("Elsewhere", null, 5);
        var buttons = Buttons();
        Play();

        Assert.Equal("Forest fire", text.text);

        // The hint pops up at start, the help only when touched; both hide after their time.
        Assert.True(hintMsg.IsPlaying("InfoPopUpShow"));
        Assert.False(helpMsg.isPlaying);
        EasyTouch.Tap(help, help.transform.position);
        Assert.True(helpMsg.IsPlaying("InfoPopUpShow"));
        Run(1.1f);
        Assert.True(hintMsg.IsPlaying("InfoPopUpHide") && helpMsg.IsPlaying("InfoPopUpHide"));

        var m = SceneMessenger.Instance;
        Assert.False(background.activeSelf || body.activeSelf);
        // Completed without success: the list shows but no star is stored.
        m.Send("missionComplete", this, false);
        Assert.True(background.activeSelf && body.activeSelf);
        Assert.Equal(0, PlayerPrefs.GetInt("Level1"));
        Assert.False(star1.IsPlaying("StarFadeIn"));
        Assert.True(star2.IsPlaying("StarActive"));
        Assert.Null(star3.CurrentClip);
        // Success stores 1 under the current level's name and fades in its star.
        m.Send("missionComplete", this, true);
        Assert.True(star1.IsPlaying("StarFadeIn"));
        Run(0.6f);
        Assert.Equal(new[] { "StarFadeIn" }, ended);
        Assert.Equal(1, PlayerPrefs.GetInt("Level1"));
        m.Send("resetProgress");
        // Reading the prefs back proves the reset was saved; the default of 1 shows both keys now
        // hold 0 rather than being absent.
        PlayerPrefs.Reload();
        Assert.Equal((0, 0), (PlayerPrefs.GetInt("Level1", 1), PlayerPrefs.GetInt("Level2", 1)));

        // The round bar draws one 18-degree triangle per twentieth of its value; the background is a full circle.
        var bg = bar.Background.GetComponent<MeshFilter>().sharedMesh;
        var mesh = bar.GetComponent<MeshFilter>().sharedMesh;
        // 20 triangles of 18 degrees make 360, so 60 indices; a value of 0 draws none.
        Assert.Equal((60, 0), (bg.triangles.Length, mesh.triangles.Length));
        bar.SetValue(0.25f);
        // 0.25 of 20 triangles is 5, times 3 indices is 15.
        Assert.Equal(15, mesh.triangles.Length);
        bar.SetValue(0f);
        Assert.Empty(mesh.triangles);
        progress.Progress = 12.7f;
        EngineHost.Step();
        Assert.Equal(4, burn.CurrentFrame);

        // Menu and Repeat fade while held and load only when released on the button.
        EasyTouch.Press(buttons[0], buttons[0].transform.position);
        EngineHost.Step();
        Assert.True(buttons[0].animation.IsPlaying("BackButtonFadeOut"));
        // Dragging off before the release cancels the load but still fades the button back in.
        EasyTouch.Move(elsewhere.transform.position, elsewhere);
        EasyTouch.Release();
        Assert.True(buttons[0].animation.IsPlaying("BackButtonFadeIn"));
        Run(0.5f);
        Assert.Empty(EngineHost.LoadedLevels);
        PressAndRelease(buttons[1]);
        Assert.Equal(new[] { "Level1" }, EngineHost.LoadedLevels);
        // A new pair of buttons; Menu loads "Main".
        PressAndRelease(Buttons()[0]);
        Assert.Equal(new[] { "Level1", "Main" }, EngineHost.LoadedLevels);
        Assert.Empty(Debug.Errors);
    }

    [Fact]
    public void Job09_StartUp_PlatformByConfigAndDevice_KeptObjectsStayAcrossLoads()
    {
        // The config is shared across tests, so the finally block restores it and the screen size.
        var config = BuildConfigLoader.LoadConfiguration();
        // Cleared so that only the switcher can set the platform.
        tk2dSystem.CurrentPlatform = null;
        try
        {
            Add<tk2dPlatformSwitcher>(Obj("Switcher"));
            var resume = Add<WinRTResume>(Obj("Resume"));
            var levelOnly = Obj("LevelOnly");
            Listen("ping");
            Play();
            // At 1024 x 768 the switcher picks 1x.
            Assert.Equal("1x", tk2dSystem.CurrentPlatform);
            Screen.width = 2048;
            Screen.height = 1536;
            // A switcher chooses the platform when added, so each setting needs a new one.
            Add<tk2dPlatformSwitcher>(Obj("Switcher"));
            Assert.Equal("2x", tk2dSystem.CurrentPlatform);
            // WithoutRetina forces 1x even at 2048 x 1536.
            config.WithoutRetina = true;
            Add<tk2dPlatformSwitcher>(Obj("Switcher"));
            Assert.Equal("1x", tk2dSystem.CurrentPlatform);

            var messenger = SceneMessenger.Instance;
            SceneManager.Instanse.LoadLevel("Level2", true);
            Run(0.5f);
            Assert.Equal(new[] { "Level2" }, EngineHost.LoadedLevels);
            // Unity's == reports a destroyed object as null; this one does not survive the load.
            Assert.True(levelOnly == null);
            Assert.True(resume != null && resume.gameObject.activeSelf);
            Assert.Same(messenger, SceneMessenger.Instance);
            messenger.Send("ping");
            // One delivery: the listener is neither lost nor doubled by the load.
            Assert.Equal(1, Count("ping"));
            Assert.Empty(Debug.Errors);
        }
        finally
        {
            config.WithoutRetina = false;
            Screen.width = 1024;
            Screen.height = 768;
        }
    }

    static GameObject[] Garage()
    {
        GameObject alarm = Obj("Alarm"), map = Obj("Map");
        Add<GarageController>(Obj("Garage"), "_alarm", alarm, "_map", map);
        return new[] { alarm, map };
    }

    [Fact]
    public void Job24_Garage_AlarmShowsAfterDelayAndHides_TapShowsMap()
    {
        // Two garages: one whose alarm is tapped and one left alone.
        GameObject[] tapped = Garage(), left = Garage();
        Play();
        Assert.False(tapped[0].activeSelf || tapped[1].activeSelf);
        // The alarm appears after 5 s: not at 4.9 s, but by 5.1 s.
        Run(4.9f);
        Assert.False(left[0].activeSelf);
        Run(0.2f);
        Assert.True(tapped[0].activeSelf && left[0].activeSelf);
        // Tapping hides only that garage's alarm and shows its map.
        Tap(tapped[0]);
        Assert.Equal((false, true, false), (tapped[0].activeSelf, tapped[1].activeSelf, left[1].activeSelf));
        // Untouched, the alarm hides after another 5 s and the map never shows; a shown map stays.
        Run(5f);
        Assert.Equal((false, false, true), (left[0].activeSelf, left[1].activeSelf, tapped[1].activeSelf));
        Assert.Empty(Debug.Errors);
    }
}
