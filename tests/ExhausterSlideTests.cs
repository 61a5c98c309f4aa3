using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class ExhausterSlideTests : SceneTest
{
    Extintion _water;
    List<Extintion.FireSmokePair> _pairs = new List<Extintion.FireSmokePair>();

    // A smoke puff of the area; it drifts until an exhauster draws it in.
    static GameObject Puff(GameObject area, float x, float y)
    {
        var puff = Obj("Puff", area, x, y);
        puff.tag = "ExhausterSmoke";
        Add<BoxCollider>(puff);
        Add<Animation>(puff);
        Add<SmokeMovement>(puff);
        Add<TransformTranslateController>(puff);
        return puff;
    }

    // The hydrant's water and the fires of the scene (two water hits put one out).
    void Fires(int n)
    {
        _water = Add<Extintion>(Obj("Hydrant"), "_extintionStep", 5f);
        for (int i = 0; i < n; i++)
        {
            var pair = new Extintion.FireSmokePair();
            Set(pair, "Fire", Add<ParticleSystem>(Obj("Fire" + i)));
            Set(pair, "Smoke", Add<ParticleSystem>(Obj("Smoke" + i)));
            _pairs.Add(pair);
        }
    }

    void PutOut(int i)
    {
        // Hitting the same fire twice is what puts it out.
        var fire = ((ParticleSystem)Get(_pairs[i], "Fire")).gameObject;
        Contact(_water.gameObject, "OnParticleCollision", fire);
        Contact(_water.gameObject, "OnParticleCollision", fire);
    }

    // The fan on its holder: a tap switches it on; returns its working part, where the puffs go.
    static GameObject Fan(out GameObject fan, out GameObject trigger)
    {
        fan = Obj("Fan");
        var work = Obj("FanWork", fan, -6, 0);
        Add<tk2dSpriteAnimator>(work).AddClip("Spin", 10, 4, true);
        trigger = Obj("FanSmokeTrigger");
        Add<MessageDelegator>(trigger);
        Add<ExhausterFanController>(Obj("FanUnit"), "_fan", fan, "_fanWork", work, "_carBody", Add<Rigidbody>(Obj("CarBody")),
            "_smokeTrigger", trigger);
        return work;
    }

    /// <summary>
    /// Arguments come in triples of name, float length and event name or null. The length must be a
    /// float, such as 1f, because unboxing an int as float throws. The count must be a multiple of
    /// three.
    /// </summary>
    static Animation Clips(GameObject go, params object[] nameLengthEvent)
    {
        var anim = Add<Animation>(go);
        for (int i = 0; i < nameLengthEvent.Length; i += 3)
        {
            var name = (string)nameLengthEvent[i];
            // Names ending in "anic" or "Happy" get the extra flag of Make.
            var clip = AnimationClip.Make((float)nameLengthEvent[i + 1], name.EndsWith("anic") || name.EndsWith("Happy"));
            if (nameLengthEvent[i + 2] != null)
            {
                // At 0.05 s the event fires right at the start of the clip.
                clip.AddEvent(new AnimationEvent { time = 0.05f, functionName = (string)nameLengthEvent[i + 2] });
            }
            anim.AddClip(clip, name);
        }
        return anim;
    }

    static ExhausterCarBirdController Bird()
    {
        var bird = Obj("Bird");
        Clips(bird, "BirdPanic", 1f, null, "BirdHappy", 1f, null);
        // With playOnAwake off, a playing source shows that the controller started it.
        Add<AudioSource>(bird).playOnAwake = false;
        return Add<ExhausterCarBirdController>(bird, "_panicSound", new AudioClip("peep"), "_happySound", new AudioClip("tweet"));
    }

    [Fact]
    public void Job14_HoseUnitAndFanDrawPuffsIn_TreeScoresTwice_BirdsHappy()
    {
        var area = Obj("SmokeArea");
        var hosePuff = Puff(area, 1, 1);
        var fanPuff = Puff(area, -5, 1);
        // The hose unit: its nozzle takes puffs in along the hose bones to the tube and its fan.
        var nozzle = Obj("Nozzle");
        var bones = Obj("Bones");
        // The bones hang at y -1, -2 and -3, and the holder's spring pulls on the last one.
        for (int i = 1; i <= 3; i++)
        {
            Obj("Bone" + i, bones, 0, -i);
        }
        var holder = Obj("Holder", null, 4, 4);
        Add<SpringJoint>(holder).connectedBody = Add<Rigidbody>(bones.transform.GetChild(2).gameObject);
        var button = Obj("Button");
        Add<tk2dSprite>(button);
        var hoseFan = Obj("HoseFan", null, 0, -5);
        Clips(hoseFan, "Spin", 1f, null);
        var tube = Obj("Tube", null, 0, -3);
        Add<MessageDelegator>(tube);
        var hoseTrigger = Obj("HoseSmokeTrigger");
        Add<MessageDelegator>(hoseTrigger);
        var door = Add<tk2dSpriteAnimator>(Obj("Door"));
        door.AddClip("SmallHatchOpen", 10, 3);
        Add<ExhausterCarHosePipeController>(Obj("HoseUnit"), "_holder", holder, "_nozzle", nozzle, "_activateButton", button,
            "_fan", hoseFan, "_tube", tube, "_smokeTrigger", hoseTrigger, "_door", door);
        GameObject fan, fanTrigger;
        var fanWork = Fan(out fan, out fanTrigger);
        var part = Add<Rigidbody>(Obj("Arm"));
        var fanHolder = Obj("FanHolder");
        Add<FanHolderController>(fanHolder, "_holderParts", new[] { part }, "_drag", 8f);
        Fires(2);
        var birds = new[] { Bird(), Bird() };
        // The controller gets its own copy of the pair list, while PutOut goes on reading _pairs.
        Add<ExhausterTreeController>(Obj("Tree"), "_smokeArea", area, "_bird", birds[0], "_bird2", birds[1],
            "_exhausters", new List<Transform> { hoseFan.transform, fanWork.transform }, "_hydrantExtinition", _water,
            "_fireSmokePair", new List<Extintion.FireSmokePair>(_pairs));
        Play();
        // Listening starts after Play, so the count holds only scores from the steps below.
        Listen("IncrementScore");

        // Drag 8 applies only while the holder is held and drops to 0 on release.
        EasyTouch.Press(fanHolder, default(Vector3));
        Assert.Equal(8f, part.drag);
        EasyTouch.Release();
        Assert.Equal(0f, part.drag);
        // Switch both on and pull the hose out; each puff then reaches its exhauster's trigger.
        Tap(button);
        Assert.True(door.IsPlaying("SmallHatchOpen") && hoseFan.animation.isPlaying);
        Tap(fan);
        Assert.True(fanWork.GetComponent<tk2dSpriteAnimator>().IsPlaying("Spin"));
        // Dragging the nozzle pulls the hose out, and only then can it take puffs in.
        EasyTouch.Press(nozzle, default(Vector3));
        EasyTouch.Move(new Vector3(0, 1, 0));
        EasyTouch.Release();
        Contact(hoseTrigger, "OnTriggerEnter", hosePuff.collider);
        Contact(fanTrigger, "OnTriggerEnter", fanPuff.collider);
        // Six seconds is enough for the fan puff to reach the working part and be switched off.
        Run(6);
        Assert.False(fanPuff.activeSelf);
        Assert.Equal("Untagged", fanPuff.tag);
        Assert.True(Vector2.Distance(fanPuff.transform.position, fanWork.transform.position) <= 0.1f);
        // The hose puff went in by the nozzle and along the bones to the last one.
        Assert.True(Vector2.Distance(hosePuff.transform.position, bones.transform.GetChild(2).position) < 0.5f);
        // At the tube the hose puff travels on to the hose fan at (0, -5).
        Contact(tube, "OnTriggerEnter", hosePuff.collider);
        Run(3);
        Assert.False(hosePuff.activeSelf);
        Assert.Equal("Untagged", hosePuff.tag);
        Assert.True(Vector2.Distance(hosePuff.transform.position, hoseFan.transform.position) <= 0.1f);
        Assert.Equal(1, Count("IncrementScore"));
        // The tree scores once for clearing the smoke and once when every fire is out, so putting
        // out only one fire adds nothing.
        PutOut(0);
        Assert.False(((ParticleSystem)Get(_pairs[0], "Smoke")).isPlaying);
        Assert.Equal(1, Count("IncrementScore"));
        PutOut(1);
        Assert.Equal(2, Count("IncrementScore"));
        Assert.True(birds[0].animation.IsPlaying("BirdPanic"));
        // 2.1 s outlasts the 1 s panic clip, and both birds turn happy with the tweet.
        Run(2.1f);
        foreach (var bird in birds)
        {
            Assert.True(bird.animation.IsPlaying("BirdHappy"));
            Assert.True(bird.audio.isPlaying && bird.audio.clip.name == "tweet");
        }
        Assert.Empty(Debug.Errors);
    }

    [Fact]
    public void Job14_Translate_WaitsUntilPlayedUnlessSetToMoveOnStart()
    {
        var goal = Obj("Goal", null, 5, 0);
        // With a delay of 0 the idle one still waits for Play, and only _translateOnStart moves
        // without it.
        var idle = Add<TransformTranslateController>(Obj("Idle"), "_goal", goal.transform, "_delay", 0f);
        var moving = Add<TransformTranslateController>(Obj("Moving"), "_goal", goal.transform, "_delay", 0f, "_translateOnStart", true);
        Play();
        Run(1f);
        Assert.Equal(0f, idle.transform.position.x);
        Assert.True(moving.transform.position.x > 4.9f);
        idle.Play();
        Run(1f);
        Assert.True(idle.transform.position.x > 4.9f);
    }

    [Fact]
    public void Job15_Slide_SmokeAndFireDone_MouseSlidesAndIsHappy()
    {
        var area = Obj("SmokeArea");
        var puff = Puff(area, -5, 1);
        GameObject fan, trigger;
        var fanWork = Fan(out fan, out trigger);
        Fires(1);
        // Both mice panic; the one on the slide is the one rescued.
        var mice = new[] { Obj("Mouse1"), Obj("Mouse2") };
        for (int i = 0; i < 2; i++)
        {
            string p = "m" + (i + 1) + "-";
            Clips(mice[i], p + "panic", 1f, "PlaySoundPanic", p + "happy", 0.5f, "PlayClipSmileWinking", p + "slide", 0.5f,
                "PlayClipJump", p + "happy2", 0.5f, "PlaySoundHappy", p + "runAway", 1f, "PlayClipRun");
            Add<AudioSource>(mice[i]).playOnAwake = false;
            foreach (var part in new[] { "Head", "Feet" })
            {
                var sprite = Add<tk2dSpriteAnimator>(Obj(part + i, mice[i]));
                foreach (var clip in new[] { "SmileWink", "Jump", "Run" })
                {
                    sprite.AddClip(clip, 10, 2, true);
                }
            }
        }
        var heads = new[] { mice[0].transform.GetChild(0), mice[1].transform.GetChild(0) };
        var feet = mice[1].transform.GetChild(1).GetComponent<tk2dSpriteAnimator>();
        Add<Mouse1Controller>(mice[0], "_head", heads[0].gameObject, "_feet", mice[0].transform.GetChild(1).gameObject,
            "_panicSound", new AudioClip("squeak"));
        var mouse = Add<Mouse2Controller>(mice[1], "_head", heads[1].gameObject, "_feet", feet.gameObject,
            "_panicSound", new AudioClip("squeak"), "_happySound", new AudioClip("yay", 0.3f));
        Add<SlideController>(Obj("Slide"), "_smokeArea", area, "_mouse", mouse, "_exhausters", new List<Transform> { fanWork.transform },
            "_hydrantExtinition", _water, "_fireSmokePair", new List<Extintion.FireSmokePair>(_pairs));
        Play();
        Listen("IncrementScore");

        Run(0.6f);
        for (int i = 0; i < 2; i++)
        {
            Assert.True(mice[i].animation.IsPlaying("m" + (i + 1) + "-panic"));
            Assert.Equal("squeak", mice[i].audio.clip.name);
        }
        // With the fire out but the smoke still there, the mouse keeps panicking.
        PutOut(0);
        Assert.Equal(1, Count("IncrementScore"));
        Assert.True(mouse.animation.IsPlaying("m2-panic"));
        Tap(fan);
        Contact(trigger, "OnTriggerEnter", puff.collider);
        float time = Time.time;
        // The loop steps until the puff is swallowed and gives up after 6 s, so a stuck puff fails
        // the asserts and does not hang.
        while (puff.activeSelf && Time.time < time + 6)
        {
            EngineHost.Step();
        }
        Assert.Equal(2, Count("IncrementScore"));
        Assert.True(mouse.animation.IsPlaying("m2-happy"));
        Run(0.7f);
        Assert.True(heads[1].GetComponent<tk2dSpriteAnimator>().IsPlaying("SmileWink"));
        Run(0.5f);
        Assert.True(mouse.animation.IsPlaying("m2-slide"));
        Assert.True(feet.IsPlaying("Jump"));
        Run(0.5f);
        Assert.True(mouse.animation.IsPlaying("m2-happy2"));
        Assert.Equal("yay", mouse.audio.clip.name);
        Run(0.5f);
        Assert.True(mouse.animation.IsPlaying("m2-runAway"));
        // Mouse1 has no rescue, so it stays in panic.
        Assert.True(mice[0].animation.IsPlaying("m1-panic"));
        Assert.Empty(Debug.Errors);
    }
}
