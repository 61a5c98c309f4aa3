using UnityEngine;
using Xunit;

public class RescueTests : SceneTest
{
    static AudioSource Sound(GameObject go, bool playOnAwake = false)
    {
        var s = go.AddComponent<AudioSource>();
        // Five-second clips, so sounds are still playing when the test checks them.
        s.clip = new AudioClip(go.name, 5f);
        s.playOnAwake = playOnAwake;
        return s;
    }

    // Clips as (name, length, "loop" | the event sent at the clip's end | null) triples.
    static Animation Clips(GameObject go, params object[] nameLengthEvent)
    {
        var a = Add<Animation>(go);
        for (int i = 0; i < nameLengthEvent.Length; i += 3)
        {
            // The third value "loop" makes the clip loop; any other string names an event.
            var clip = AnimationClip.Make((float)nameLengthEvent[i + 1], nameLengthEvent[i + 2] as string == "loop");
            if (nameLengthEvent[i + 2] is string ev && ev != "loop")
            {
                // The event fires at the clip's last moment, so it marks the clip's end.
                clip.AddEvent(new AnimationEvent { time = (float)nameLengthEvent[i + 1], functionName = ev });
            }
            a.AddClip(clip, (string)nameLengthEvent[i]);
        }
        return a;
    }

    static void Send(string name)
    {
        SceneMessenger.Instance.Send(name);
    }

    GameObject _building, _jumping, _mouse;
    AudioSource _squeak, _jumpSound;
    Animation _cheese;

    // The burning building with the mouse on it; the trampoline's spot reports the drop.
    GameObject BuildBuilding()
    {
        _building = Obj("Building");
        // The building loops its fall until a rescue stops it.
        Clips(_building, "BuildingFalling", 1f, "loop", "BuildingStopping", 0.5f, null).Play("BuildingFalling");
        _jumping = Obj("JumpingMouse");
        Clips(_jumping, "Jump", 1f, null);
        // The landing spot at (7, 1) is where the mouse reappears after the jump.
        Obj("Landing", _jumping, 7, 1);
        _jumpSound = Sound(_jumping);
        _jumping.SetActive(false);
        _mouse = Obj("Mouse", null, 2, 5);
        Add<BoxCollider>(_mouse);
        // The mouse squeaks from awake until the jump starts.
        _squeak = Sound(_mouse, true);
        Add<tk2dSpriteAnimator>(Obj("MouseHead", Obj("Body", _mouse))).AddClip("WinkingHappy", 10, 4, true);
        Add<RescueBuildingController>(Obj("Rescue"), "_mouseAudio", _jumpSound, "_mouseInitialAudio", _squeak,
            "Building", _building, "JumpingMouse", _jumping, "RegularMouse", _mouse);
        _cheese = Clips(Obj("Cheese"), "Wobble", 1f, "loop");
        _cheese.Play("Wobble");
        // The message name is used as the scene spells it.
        Add<RescueGameController>(Obj("Game"), "_mouseCatchedMessage", "MouseCathed", "_cheeseAnimation", _cheese);
        var spot = Obj("TrampolineSpot");
        Add<TriggerMessenger>(spot, "TriggerEnterMessage", "trampDroppedIntoPlace");
        return spot;
    }

    [Fact]
    public void Job16_Trampoline_StopsBuilding_MouseJumpsToSafety()
    {
        var spot = BuildBuilding();
        Play();
        Listen("IncrementScore", "MouseRescue", "StartEscape", "mouseSafe");
        Run(1f);
        Assert.True(_building.animation.IsPlaying("BuildingFalling"));
        var tramp = Add<BoxCollider>(Obj("Trampoline"));
        Contact(spot, "OnTriggerEnter", tramp);
        // A second trampoline entry must not rescue or score again.
        Contact(spot, "OnTriggerEnter", tramp);
        Assert.Equal(new[] { "IncrementScore", "MouseRescue" }, Sent);
        Assert.True(_building.animation.IsPlaying("BuildingStopping"));
        // BuildingStopping lasts 0.5 s; by 0.6 s the building is still and the jump has started.
        Run(0.6f);
        Assert.False(_building.animation.isPlaying);
        Assert.True(_jumping.activeSelf);
        Assert.False(_mouse.activeSelf);
        Assert.False(_squeak.isPlaying);
        Assert.True(_jumpSound.isPlaying);
        // The 1 s jump is over by 1.1 s: the mouse stands on the landing spot without collider or
        // sound.
        Run(1.1f);
        Assert.False(_jumping.activeSelf);
        Assert.True(_mouse.activeSelf);
        Assert.Null(_mouse.GetComponent<Collider>());
        Assert.False(_mouse.GetComponent<AudioSource>().enabled);
        Assert.Equal(new Vector3(7, 1, 0), _mouse.transform.position);
        Assert.True(_mouse.transform.FindChild("Body/MouseHead").GetComponent<tk2dSpriteAnimator>().IsPlaying("WinkingHappy"));
        Assert.Equal(new[] { "IncrementScore", "MouseRescue", "StartEscape", "mouseSafe" }, Sent);
        Assert.Empty(Debug.Errors);
    }

    [Fact]
    public void Rescue_MouseCaughtFirst_ScoresOnce_FreezesCheese_TrampolineNoLongerRescues()
    {
        BuildBuilding();
        Play();
        Listen("IncrementScore", "MouseRescue");
        // Catching the mouse first scores once and sets every cheese animation's speed to 0.
        Send("MouseCathed");
        foreach (AnimationState s in _cheese)
        {
            Assert.Equal(0f, s.speed);
        }
        // A trampoline arriving after the catch neither rescues nor stops the building.
        Send("trampDroppedIntoPlace");
        Run(2f);
        Assert.Equal(new[] { "IncrementScore" }, Sent);
        Assert.True(_building.animation.IsPlaying("BuildingFalling"));
        Assert.False(_jumping.activeSelf);
    }

    [Fact]
    public void Job16_BallJumpsOrFails_BombFuseBurnsDownAndExplodes()
    {
        var ball = Obj("Ball");
        // JumpDown has no end event; BallJumpDownFail sends FailAnimationComplete at 0.6 s.
        Clips(ball, "JumpDown", 0.5f, null, "BallJumpDownFail", 0.6f, "FailAnimationComplete");
        var mesh = Add<MeshRenderer>(Obj("Mesh", ball));
        // The scene's effects do not play on awake.
        var boom = Add<ParticleSystem>(Obj("Explode"));
        boom.Stop();
        // Emission starts off so the test can see the failure turn it on.
        boom.enableEmission = false;
        Add<RescueBallController>(ball, "Explode", boom);
        var bomb = Obj("Bomb");
        var collapse = Add<ParticleSystem>(Obj("CollapseEffect", bomb));
        collapse.Stop();
        // The fuse burns by moving _HideTex.x from 0.5 towards 0, about 0.245 a second: 0.255
        // after 1 s, near 0 after 2.1 s.
        var fuze = Add<MeshRenderer>(Obj("Fuze")).sharedMaterial.textureOffsets;
        var flash = Obj("FuzeFlash");
        Clips(flash, "Flash", 0.2f, "loop");
        var sparks = Add<ParticleSystem>(flash);
        Add<RescueBombController>(bomb);
        Play();
        Listen("rescueBallAnimationFinished", "failCompete", "bombExploding");

        Send("jumpDown");
        Run(1f);
        Assert.Equal(new[] { "rescueBallAnimationFinished" }, Sent);
        // The message data carries the name of the clip that finished.
        Assert.Equal("JumpDown", SentMessages[0].Data);
        Send("failBall");
        Run(1f);
        Assert.Equal(2, Count("rescueBallAnimationFinished"));
        Assert.Equal(1, Count("failCompete"));
        Assert.Equal("BallJumpDownFail", SentMessages.FindLast(m => m.Data != null).Data);
        Assert.True(boom.isPlaying && boom.enableEmission);
        Assert.False(mesh.enabled);

        Sent.Clear();
        Assert.Equal(0.5f, fuze["_HideTex"].x);
        Send("bombActivate");
        Assert.True(flash.animation.isPlaying);
        Run(1f);
        Assert.Equal(0.255f, fuze["_HideTex"].x, 0.001f);
        // Nothing explodes while the fuse still has length left.
        Assert.Empty(Sent);
        Run(1.1f);
        Assert.Equal(new[] { "bombExploding" }, Sent);
        Assert.InRange(fuze["_HideTex"].x, 0f, 0.011f);
        Assert.False(sparks.isPlaying);
        Assert.True(collapse.isPlaying);
        Assert.Empty(Debug.Errors);
    }

    GameObject _pivot;
    tk2dSprite _mirrorSprite;
    AudioSource _mirrorAudio;

    GameObject BuildMirror()
    {
        _pivot = Obj("MirrorPivot");
        // The mirror starts turned -60 degrees; opening turns it to 0 (w = 1), closing turns it
        // back.
        _pivot.transform.rotation = Quaternion.AngleAxis(-60, Vector3.forward);
        var mirror = Obj("Mirror", _pivot);
        _mirrorSprite = Add<tk2dSprite>(Obj("MirrorSprite", mirror));
        // The collection holds both names: "MirrorOn" while lit, "Mirror" while dark.
        _mirrorSprite.Collection = new tk2dSpriteCollectionData("Mirror", "MirrorOn");
        _mirrorAudio = Sound(mirror);
        Add<RescueMirrorController>(mirror, "_lightOn", new AudioClip("on", 1f), "_lightOff", new AudioClip("off", 1f),
            "_mirrorSprite", _mirrorSprite);
        return mirror;
    }

    [Fact]
    public void Job16_FrogEatsThreeCandiesAndJumpsOut_MirrorTurnsAndLights()
    {
        var frog = Obj("RescueFrog");
        Sound(frog);
        Clips(frog, "JumpOut", 0.5f, "JumpOutAnimationComplete");
        var body = Obj("Frog", Obj("FrogWithEyes", frog));
        var tongue = Obj("Toungue", body);
        foreach (var n in new[] { "ToungueOutFrog", "ToungueInFrog", "Chowing" })
        {
            // Add reuses the existing animator, so all three clips land on one component.
            Add<tk2dSpriteAnimator>(body).AddClip(n, 10, 3);
        }
        foreach (var n in new[] { "ToungueOut", "ToungueIn", "Empty" })
        {
            Add<tk2dSpriteAnimator>(tongue).AddClip(n, 10, 3);
        }
        Obj("FrogsMouth", null, 1, 2);
        var mouth = Obj("MouthTrigger");
        Add<TriggerMessenger>(mouth, "TriggerEnterMessage", "frogCatchedSomething");
        Add<RescueFrogController>(frog, "_candyCatch", new AudioClip("catch", 0.2f), "_chewing", new AudioClip("chew", 0.2f),
            "_jumping", new AudioClip("jump", 0.2f));
        var candies = new Collider[3];
        for (int i = 0; i < 3; i++)
        {
            // Each candy has a rigidbody; a catch makes it kinematic.
            candies[i] = Add<BoxCollider>(Obj("Candy" + i, null, 5, 5));
            Add<Rigidbody>(candies[i].gameObject);
        }
        var mirror = BuildMirror();
        Play();
        Listen("IncrementScore", "candyEated", "winCompete", "mirrorOpened", "mirrorClosed");

        for (int i = 0; i < 3; i++)
        {
            Contact(mouth, "OnTriggerEnter", candies[i]);
            Assert.True(candies[i].rigidbody.isKinematic);
            if (i < 2)
            {
                // One candy at a time: a catch while chewing is ignored.
                Contact(mouth, "OnTriggerEnter", candies[i + 1]);
                Assert.False(candies[i + 1].rigidbody.isKinematic);
            }
            Run(1f);
            // Unity's == null is true for a destroyed object: each candy is eaten by the end of
            // chewing.
            Assert.True(candies[i] == null);
            Assert.Equal(i + 1, Count("candyEated"));
            Assert.Equal(i + 1, Count("IncrementScore"));
            Assert.Equal(0, Count("winCompete"));
        }
        // The third candy starts JumpOut, and winCompete follows only at the clip's end.
        Assert.True(frog.animation.IsPlaying("JumpOut"));
        Run(0.6f);
        Assert.Equal(1, Count("winCompete"));

        // Taps are ignored until rescueMirrorActivate.
        Tap(mirror);
        Run(1.1f);
        Assert.Equal(0, Count("mirrorOpened"));
        Send("rescueMirrorActivate");
        Tap(mirror);
        Run(1.1f);
        Assert.Equal(1, Count("mirrorOpened"));
        // Compared to 3 decimals, since the turn ends by interpolation.
        Assert.Equal(1f, _pivot.transform.rotation.w, 3);
        Assert.Equal("MirrorOn", _mirrorSprite.SpriteName);
        Assert.Equal("on", _mirrorAudio.clip.name);
        Assert.True(_mirrorAudio.isPlaying);
        Tap(mirror);
        Run(1.1f);
        Assert.Equal(1, Count("mirrorClosed"));
        Assert.Equal("Mirror", _mirrorSprite.SpriteName);
        Assert.Equal(Quaternion.AngleAxis(-60, Vector3.forward).w, _pivot.transform.rotation.w, 3);
        Assert.Empty(Debug.Errors);
    }

    [Fact]
    public void Rescue_Mirror_TouchDuringTurnReversesUnannounced_DeactivateClosesLitMirror()
    {
        var mirror = BuildMirror();
        Play();
        Listen("mirrorOpened", "mirrorClosed");
        Send("rescueMirrorActivate");
        Tap(mirror);
        Run(0.5f);
        // A tap halfway reverses the turn; the mirror ends closed with no message.
        Tap(mirror);
        Run(1.1f);
        Assert.Empty(Sent);
        Assert.Equal("Mirror", _mirrorSprite.SpriteName);
        Tap(mirror);
        Run(1.1f);
        // Deactivating a lit mirror closes it, announces the close and plays the off clip.
        Send("rescueMirrorDeactivate");
        Run(1.1f);
        Assert.Equal(new[] { "mirrorOpened", "mirrorClosed" }, Sent);
        Assert.Equal("off", _mirrorAudio.clip.name);
        // A deactivated mirror ignores taps.
        Tap(mirror);
        Run(1.1f);
        Assert.Equal(2, Sent.Count);
        // Deactivated while it turns open, it neither lights nor announces an open mirror.
        Send("rescueMirrorActivate");
        Tap(mirror);
        Run(0.5f);
        Send("rescueMirrorDeactivate");
        Run(1.1f);
        Assert.Equal(2, Sent.Count);
        Assert.Equal("Mirror", _mirrorSprite.SpriteName);
    }
}
