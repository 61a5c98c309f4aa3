using UnityEngine;
using Xunit;

public class AutoLadderTests : SceneTest
{
    // Messages that the scene's fireman, pump and fire scripts send (none of them is in src/).
    static void Say(string name, object data = null)
    {
        // Sent with a null sender; data is the message payload that Last reads back.
        SceneMessenger.Instance.Send(name, null, data);
    }

    static GameObject Trigger(string name, string message, float y = 0)
    {
        var go = Obj(name, null, 0, y);
        Add<BoxCollider>(go).isTrigger = true;
        Add<TriggerMessenger>(go, "TriggerEnterMessage", message);
        return go;
    }

    object Last(string name)
    {
        // Payload of the latest message of that name, so a name sent twice (firemanSwitchToDrag)
        // gives the second.
        return SentMessages[Sent.LastIndexOf(name)].Data;
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void Job13_Mission_FiresOutBeforeBuildingBurns_CompletesMission(bool inTime)
    {
        var body = Add<BoxCollider>(Obj("BodyCollider"));
        var placeHolder = Obj("FireplaceFiremanHolder");
        var carHolder = Obj("FiremanHolder");
        var fireplace = Trigger("Fireplace", "fireplaceTrigger");
        var sign = Trigger("Sign", "signTrigger");
        var burnt = Obj("BuildingBurnt");
        Add<tk2dSprite>(burnt).color = new Color(1, 1, 1, 0);
        var pipe = Obj("Pipe");
        var bones = Obj("Bones", pipe);
        // Three bones so each case is checked: the first welded to the shaft, the second tagged
        // Untouchable, the last left Untagged.
        for (int i = 0; i < 3; i++)
        {
            Obj("Bone" + i, bones);
        }
        Add<AutoLadderPipeController>(pipe);
        // Starts inactive; only the pipeInCarDropped handling has to turn it on.
        pipe.SetActive(false);
        var shaft = Obj("PipeShaft");
        Add<Rigidbody>(shaft);
        var reel = Add<HingeJoint>(shaft);
        var doorHint = Obj("SmallDoorTransparent");
        Add<tk2dSprite>(doorHint);
        // Starts hidden; firemanDropped must show it and smallDoorOpen hide it again.
        doorHint.SetActive(false);
        var wheel = Add<WheelCollider>(Obj("Wheel"));
        // Starts at 1 rather than 0, so the release check proves the old torque is put back and
        // not reset.
        wheel.brakeTorque = 1;
        Add<AutolladderCarFixer>(Obj("Fixer"), "_fixedElements", new Collider[] { body }, "_wheels", new[] { wheel });
        Add<AutoLadderCarController>(Obj("Car"), "SmallDoorTransparent", doorHint, "PipeShaft", shaft, "PipeShaftJoint", reel);
        Add<AutoLadderGlobalController>(Obj("Global"), "Pipe", pipe, "BuildingBurnt", burnt);
        Play();
        Listen("firemanSwitchToDrag", "brakeCar", "unBrakeCar", "firemanSwitchToControl", "allFiresQuenched",
            "buildingWasBurnt", "missionComplete");

        // Holding the car brakes its wheels until the finger lifts.
        EasyTouch.Press(body.gameObject, default(Vector3));
        Assert.Equal(15f, wheel.brakeTorque);
        EasyTouch.Release();
        Assert.Equal(1f, wheel.brakeTorque);

        Contact(fireplace, "OnTriggerEnter", body);
        Assert.Same(placeHolder, Last("firemanSwitchToDrag"));
        Say("firemanDropped", placeHolder);
        Assert.Equal(1, Count("brakeCar"));
        Assert.True(doorHint.activeSelf);
        Say("smallDoorOpen");
        Assert.False(doorHint.activeSelf);
        Tap(shaft);
        Assert.Equal(-300f, reel.motor.targetVelocity);

        // The hose dropped in the car is replaced by the scene's pipe, welded to the reel.
        var loose = Obj("LoosePipe");
        Say("pipeInCarDropped", loose);
        EngineHost.Step();
        Assert.True(loose == null && pipe.activeSelf);
        Assert.Same(shaft.rigidbody, bones.transform.GetChild(0).GetComponent<FixedJoint>().connectedBody);
        Assert.Equal("Untouchable", bones.transform.GetChild(1).gameObject.tag);
        Assert.Equal("Untagged", bones.transform.GetChild(2).gameObject.tag);
        Say("waterpumpConnected");
        Assert.Equal(0, Count("firemanSwitchToControl"));
        Say("firemanGotPipe");
        Assert.Equal(1, Count("firemanSwitchToControl"));

        // Spraying holds the 10 s burn timer.
        Say("quenchingStart");
        // 12 s of spraying is past the 10 s timer, yet nothing burns; the late case then needs
        // only 10.5 s more.
        Run(12);
        Say("quenchingStop");
        Assert.Equal(0, Count("buildingWasBurnt"));
        if (inTime)
        {
            Say("quenchingStart");
            // Two fireQuenched messages are needed: allFiresQuenched comes only with the second.
            Say("fireQuenched");
            Assert.Equal(0, Count("allFiresQuenched"));
            Say("fireQuenched");
            Assert.Equal(1, Count("allFiresQuenched"));
            Say("quenchingStop");
        }
        else
        {
            Run(10.5f);
        }
        Assert.Equal(inTime ? 0 : 1, Count("buildingWasBurnt"));
        Assert.Same(carHolder, Last("firemanSwitchToDrag"));
        Say("firemanDropped", carHolder);
        Assert.Equal(1, Count("unBrakeCar"));
        Contact(sign, "OnTriggerEnter", Add<BoxCollider>(Obj("Stone")));
        Assert.Equal(0, Count("missionComplete"));
        Contact(sign, "OnTriggerEnter", body);
        Assert.Equal(1, Count("missionComplete"));
        // The payload tells whether the building was saved: true only in the in-time case.
        Assert.Equal(inTime, Last("missionComplete"));
        // A saved building does not burn down later.
        Run(10.5f);
        Assert.Equal(inTime ? 0 : 1, Count("buildingWasBurnt"));
        Assert.Empty(Debug.Errors);
    }

    [Fact]
    public void Job13_Horn_ScaresSparrowOncePerBeep_ItFliesAfterEnoughBeeps()
    {
        Add<AutoLadderGlobalController>(Obj("Global"));
        var horn = Obj("Horn");
        var sound = Add<AudioSource>(horn);
        // No play on awake, so PlayCount counts only the beeps from taps.
        sound.playOnAwake = false;
        sound.clip = new AudioClip("beep", 0.5f);
        Add<Horn>(horn);
        var farHorn = Obj("FarHorn", null, 20);
        Add<Horn>(farHorn);
        var sparrow = Obj("Sparrow", null, 3);
        var anim = Add<Animation>(sparrow);
        // Clip lengths set the timing below: 0.5 s waking, a 1 s rest loop, and 0.5 s flight
        // before the sparrow is gone.
        anim.AddClip(AnimationClip.Make(0.5f), "SparrowRest");
        anim.AddClip(AnimationClip.Make(1f, true), "SparrowTrueRest");
        anim.AddClip(AnimationClip.Make(0.5f), "SparrowFly");
        Add<SparrowController>(sparrow);
        Play();
        Listen("sparrowScare", "sparrowHasFlown");

        Tap(farHorn);
        Assert.False(anim.isPlaying);
        Tap(horn);
        Assert.True(anim.IsPlaying("SparrowRest"));
        // A beep while it is still waking is not counted.
        Tap(horn);
        Run(1);
        Assert.True(anim.IsPlaying("SparrowTrueRest"));
        Tap(horn);
        Run(1);
        Tap(horn);
        Assert.True(anim.IsPlaying("SparrowFly"));
        // One sparrowScare for each of the five taps so far, the far horn's included, but only the
        // near horn's four taps play its sound.
        Assert.Equal(5, Count("sparrowScare"));
        Assert.Equal(4, sound.PlayCount);
        Run(1);
        Assert.Equal(1, Count("sparrowHasFlown"));
        Assert.True(sparrow == null);
        Tap(horn);
        Assert.Equal(5, Count("sparrowScare"));
        Assert.Empty(Debug.Errors);
    }

    [Fact]
    public void Job13_LadderTouchesMouse_MouseRidesDownAndRunsOff()
    {
        var ladder = Trigger("Ladder2", "ladderTrigger", 5);
        // The mouse of AutoLadderSaveController walks down the ladder and is gone.
        var mouse = Obj("Mouse", null, 0, 6);
        Add<BoxCollider>(mouse);
        Add<Animation>(mouse).AddClip(AnimationClip.Make(1f), "GoDown");
        Add<AutoLadderSaveController>(Obj("Saver"));
        // The panicking mouse of AutoladderSavingMouse slides down the ladder on the car.
        var car = Add<Rigidbody>(Obj("Car"));
        // A moving car, so the rescue can be seen to stop it.
        car.velocity = new Vector3(3, 0, 0);
        var stopper = Obj("CarStopper");
        // Stopper off and drags on at the start; the rescue swaps them and the landing swaps them
        // back.
        stopper.SetActive(false);
        var drags = Obj("DragCollection");
        var saved = Obj("SavingMouse", Obj("MouseHolder", null, 2, 8), 2, 8);
        var legs = Add<tk2dSpriteAnimator>(Obj("Legs", saved));
        Add<tk2dSprite>(legs.gameObject).Collection = new tk2dSpriteCollectionData("legs", "legsSliding");
        legs.AddClip("Run", 10, 4, true);
        var head = Add<tk2dSpriteAnimator>(Obj("Head", saved));
        head.AddClip("WinkingHappy", 10, 2, true);
        Add<Animation>(saved);
        var panic = Add<AirdromeMouse>(saved, "_mouseHead", head, "_mouseLegs", legs, "_mousePanicByDefault", false);
        var ground = Obj("Ground", null, -1, 0);
        Add<AutoladderSavingMouse>(saved, "_airdromeMouseScript", panic, "_ladderFirstPoint", Obj("First", null, 1, 7).transform,
            "_ladderLastPoint", Obj("Last", null, 0, 2).transform, "_groundPoint", ground.transform, "_ladder", ladder.transform,
            "_car", car.transform, "_dragCollection", drags, "_mouseLegs", legs, "_mouseHead", head, "_carStopper", stopper,
            "_appreciateSound", new AudioClip("thanks", 1f), "_slidingSound", new AudioClip("slide"));
        Play();
        Listen("mouseSaved", "MouseRescue");

        Contact(ladder, "OnTriggerEnter", mouse.collider);
        Assert.Same(ladder.transform, mouse.transform.parent);
        Assert.Equal(1, Count("MouseRescue"));
        Assert.True(stopper.activeSelf && !drags.activeSelf && !panic.enabled);
        Assert.Equal(Vector3.zero, car.velocity);
        Assert.Equal("thanks", saved.audio.clip.name);
        // 1.1 s is just past the 1 s GoDown clip, after which the first mouse is destroyed.
        Run(1.1f);
        Assert.True(mouse == null);
        Assert.Equal(1, Count("mouseSaved"));
        Assert.Equal("legsSliding", legs.Sprite.SpriteName);
        Assert.True(head.IsPlaying("WinkingHappy"));
        Run(2.8f);
        // Down at the ground point the mouse leaves the car and runs off to the left.
        Assert.True(!stopper.activeSelf && drags.activeSelf && saved.transform.parent == null);
        Assert.True(legs.IsPlaying("Run"));
        Assert.Equal(ground.transform.position.y, saved.transform.position.y, 3);
        Assert.True(saved.transform.position.x < ground.transform.position.x - 1);
        Assert.Empty(Debug.Errors);
    }
}
