using UnityEngine;
using Xunit;

public class AirdromeTests : SceneTest
{
    static AnimationClip Clip(float length, bool loop, params object[] eventsAndTimes)
    {
        var clip = AnimationClip.Make(length, loop);
        // Arguments alternate name and time, so an odd count throws at i + 1. Each time is unboxed
        // as float, so it must be written as a float literal such as 1f; a double or an int throws
        // InvalidCastException.
        for (int i = 0; i < eventsAndTimes.Length; i += 2)
        {
            clip.AddEvent(new AnimationEvent { functionName = (string)eventsAndTimes[i], time = (float)eventsAndTimes[i + 1] });
        }
        return clip;
    }

    // The panicking mouse: head and legs animators, and the scene's clips (the panic clip starts the
    // failure countdown, then the big panic, which flips the legs; the saving clip ends in safety).
    static AirdromeMouse Mouse(GameObject ground)
    {
        var mouse = Obj("Mouse", null, 1, 2);
        var anim = Add<Animation>(mouse);
        // Jump fires at the start and Panic at the end of the 1 s clip.
        anim.AddClip(Clip(1f, false, "Jump", 0f, "Panic", 1f), "AirdromePanicAnimation");
        // Loops every 0.4 s: SetLegsPanicUpSprite at 0.1 s and SetLegsPanicNormalSprite at 0.3 s.
        anim.AddClip(Clip(0.4f, true, "SetLegsPanicUpSprite", 0.1f, "SetLegsPanicNormalSprite", 0.3f), "AirdromeBigPanicAnimation");
        // MouseNowSafe fires only when the 2 s clip has played to its end.
        anim.AddClip(Clip(2f, false, "MouseNowSafe", 2f), "AirdromeMouseSaving");
        Add<Rigidbody>(mouse);
        Add<BoxCollider>(mouse);
        var head = Add<tk2dSpriteAnimator>(Obj("Head", mouse));
        head.AddClip("Winking", 10, 2, true);
        head.AddClip("LookBack", 10, 5);
        head.AddClip("WinkingHappy", 10, 2, true);
        var legs = Obj("Legs", mouse);
        Add<tk2dSprite>(legs).Collection = new tk2dSpriteCollectionData("LegsPanic1", "LegsPanic2", "LegsFailure2", "LegsFailure2a");
        Add<tk2dSpriteAnimator>(legs).AddClip("LegsFailure", 10, 3);
        return Add<AirdromeMouse>(mouse, "_mouseHead", head, "_mouseLegs", legs.GetComponent<tk2dSpriteAnimator>(),
            "_targetFallingPosition", ground.transform, "_plantiveSound", new AudioClip("cry", 2f),
            "_appreciateSound", new AudioClip("thanks", 1f));
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void Job12_Airdrome_FiresOutInTimeAndRescue_OrPlaneAndMouseFail(bool inTime)
    {
        Listen("IncrementScore", "PlaneDone", "PlaneFail", "MouseRescue", "MouseFail", "mouseSafe", "connectRamp", "ExtintionFinish");
        var water = Obj("Water");
        var extintion = Add<Extintion>(water);
        var plane = Obj("Plane", null, 10, 0);
        var a = FireTests.Pair("FireA", plane);
        var b = FireTests.Pair("FireB", plane);
        GameObject fireA = FireTests.Part(a).gameObject, fireB = FireTests.Part(b).gameObject;
        Add<Animation>(plane).AddClip(Clip(8f, false, "DamageComplete", 8f), "PlaneDamage");
        Add<HingeJoint>(plane);
        var blast = Add<ParticleSystem>(Obj("Blast", plane));
        var body = Obj("Body", plane);
        Add<Renderer>(body);
        var wreck = Obj("Wreck", plane);
        var parts = new[] { Obj("Wing", wreck), Obj("Tail", wreck) };
        foreach (var part in parts)
        {
            // Wreck parts start inactive and kinematic; only a failed plane must turn on, free and
            // tag all of them, as checked below.
            Add<Rigidbody>(part).isKinematic = true;
            part.SetActive(false);
        }
        Add<PlaneController>(plane, "_fireControllers", new[] { fireA.transform.parent.GetComponent<FireController>() },
            "_particleSystem", blast, "_hiddenObjects", new[] { body }, "_burnedParts", parts, "_fountain", extintion,
            "_fires", new[] { fireA, fireB });
        var hitch = Add<BoxCollider>(Obj("Hitch", plane));

        var car = Obj("Car");
        Add<Rigidbody>(car);
        var attractor = Add<HingeJointAttractor>(car);
        Add<LinkController>(plane, "_collider1", hitch, "_carJointAttractor", attractor);
        var ramp = Obj("Ramp", car, 1, 1);
        Add<tk2dSprite>(ramp);
        Add<tk2dSpriteAnimator>(ramp).AddClip("Deploy", 10, 3);
        Add<Rigidbody>(ramp);
        Add<BoxCollider>(ramp);
        var rampPoint = Obj("RampPoint", null, 3, 2);
        Add<RampController>(ramp, "_attractPoint", rampPoint.transform, "_onSafeColliderEnter", "rampSafe",
            "_startSafeMessage", "connectRamp", "_endSpriteScale", new Vector3(2, 1, 1));

        var ground = Obj("Ground", null, 4, -3);
        var mouse = Mouse(ground);
        Add<AirdromeGameController>(Obj("Game"), "_passenger", mouse, "_extintionScript", extintion,
            "_fireSmokePairs", new[] { a, b });
        Play();

        // The car tows the plane in and lets it go.
        Contact(car, "OnTriggerEnter", hitch);
        Assert.Same(plane.rigidbody, car.GetComponent<HingeJoint>().connectedBody);
        SceneMessenger.Instance.Send("TransportPlaneCompleted");
        EngineHost.Step();
        // Checked with == rather than Assert.Null: a destroyed Unity object compares equal to null
        // only through its overloaded operator.
        Assert.True(car.GetComponent<HingeJoint>() == null);
        Assert.Equal(1, Count("IncrementScore"));

        SceneMessenger.Instance.Send("startFire");
        Run(4f);
        if (inTime)
        {
            // Both fires out before the plane's damage starts.
            FireTests.Hose(water, a);
            FireTests.Hose(water, b);
        }
        Run(2f);
        Assert.True(mouse.animation.IsPlaying("AirdromeBigPanicAnimation"));
        if (inTime)
        {
            SceneMessenger.Instance.Send("rampSafe");
        }
        // The runs total 16 s after startFire: 4 before hosing, 2 more, then 10, twice the 8 s
        // PlaneDamage clip.
        Run(10f);

        Assert.Equal(inTime ? 1 : 0, Count("PlaneDone"));
        Assert.Equal(inTime ? 0 : 1, Count("PlaneFail"));
        Assert.Equal(inTime, plane.GetComponent<HingeJoint>() != null);
        Assert.Equal(inTime, body.renderer.enabled);
        Assert.Equal(inTime ? 0 : 50, blast.EmittedCount);
        foreach (var part in parts)
        {
            Assert.Equal(!inTime, part.activeSelf && !part.rigidbody.isKinematic && part.tag == "Untouchable");
        }
        Assert.Equal(inTime, wreck.transform.parent != null);

        Assert.Equal(inTime ? 1 : 0, Count("connectRamp"));
        // A rescued ramp ends unparented from the car, within 0.01 of RampPoint.
        Assert.Equal(inTime, ramp.transform.parent == null && Vector3.Distance(ramp.transform.position, rampPoint.transform.position) < 0.01f);
        Assert.Equal(inTime ? 1 : 0, Count("MouseRescue"));
        Assert.Equal(inTime ? 1 : 0, Count("mouseSafe"));
        Assert.Equal(inTime ? 0 : 1, Count("MouseFail"));
        // The ground object is the mouse's _targetFallingPosition, so only a failed mouse must end
        // within 0.2 of it.
        Assert.Equal(!inTime, Vector3.Distance(mouse.transform.position, ground.transform.position) < 0.2f);
        var legs = mouse.transform.FindChild("Legs").GetComponent<tk2dSpriteAnimator>();
        Assert.Equal(inTime ? null : "LegsFailure", legs.CurrentClip == null ? null : legs.CurrentClip.name);
        // Scores: the transport, then each plane fire and the rescue.
        Assert.Equal(inTime ? 4 : 1, Count("IncrementScore"));
        if (!inTime)
        {
            // The fires that "stopFire" stopped can no longer be put out.
            FireTests.Hose(water, a);
            Run(1f);
            Assert.Equal(0, Count("ExtintionFinish") + Count("PlaneDone"));
        }
        Assert.Empty(Debug.Errors);
    }

    [Fact]
    public void Job12_AirdromeMouse_SavingMessageRescuesIt()
    {
        Listen("MouseRescue", "MouseFail");
        var mouse = Mouse(Obj("Ground", null, 4, -3));
        Set(mouse, "_savingMessage", "saveMouse");
        Play();
        Run(1f);
        SceneMessenger.Instance.Send("saveMouse");
        // 12 s covers the 2 s saving clip with room to spare, so a MouseFail arriving late would
        // still be counted.
        Run(12f);
        Assert.Equal(1, Count("MouseRescue"));
        Assert.Equal(0, Count("MouseFail"));
    }
}
