using UnityEngine;
using Xunit;

public class LadderCaveTests : SceneTest
{
    // An object with a renderer and a tk2d sprite whose collection holds these sprite names.
    static GameObject Sprite(string name, GameObject parent, params string[] names)
    {
        var go = Obj(name, parent);
        Add<MeshRenderer>(go);
        Add<tk2dSprite>(go).Collection = new tk2dSpriteCollectionData(names);
        return go;
    }

    static Animation Anim(GameObject go, bool loop, params string[] clips)
    {
        var a = Add<Animation>(go);
        foreach (var c in clips)
        {
            a.AddClip(AnimationClip.Make(1f, loop), c);
        }
        return a;
    }

    static void Near(Vector3 expected, Vector3 actual)
    {
        Assert.True(Vector3.Distance(expected, actual) < 0.01f, "expected " + expected + ", was " + actual);
    }

    [Fact]
    public void Job18_LadderRescue_DocksScoresMouseWalksDownAndRunsOff_TapPlaysFailGag()
    {
        var car = Obj("Car");
        var carCatch = Add<BoxCollider>(Obj("CarCatch", car));
        var ladder = Obj("Ladder", car, 1, 0);
        Add<Rigidbody>(ladder);
        var ladderCol = Add<BoxCollider>(ladder);
        var spot = Obj("Spot", null, 5, 3);
        var house = Sprite("House", null);
        var swing = Anim(house, true, "SwingHouse");
        var cheese = Add<CheeseAnimationStopper>(house, "_cheeseChilds", new[] { Obj("Cheese", house) });
        var planer = Obj("PlanerMouse", house, 5, 6);
        var voice = Add<AudioSource>(planer);
        var mouse = Sprite("Mouse", planer);
        var mouseAnim = Anim(mouse, true, "GoingDownTheStairs", "AirdromeMouseRun", "EyeMoving");
        var salvation = new AnimationClip(); // the mouse climbs 2 units across to the ladder's top
        salvation.SetCurve("", typeof(Transform), "localPosition.x", new AnimationCurve(new Keyframe(0, 0), new Keyframe(1, 2)));
        mouseAnim.AddClip(salvation, "Salvation");
        var legs = Add<tk2dSpriteAnimator>(Obj("Legs", mouse));
        foreach (var clip in new[] { "Stand", "Sit", "Jump", "Walk" })
        {
            legs.AddClip(clip, 10, 4, true);
        }
        var eye = Sprite("Eye", mouse);
        var hands = new[] { Sprite("HandL", mouse), Sprite("HandR", mouse) };
        var explosion = Add<ParticleSystem>(Obj("Explosion", house));
        Add<SavingMouseControll>(mouse, "_eye", eye, "_nose", Sprite("Nose", mouse), "_mustsche", Sprite("Mustache", mouse),
            "_mouth", Sprite("Mouth", mouse), "_dust", Add<ParticleSystem>(Obj("Dust", mouse)), "_explosionFire", explosion,
            "_house", house, "_hands", hands);
        Add<RetroFailController>(house, "_scene", Obj("Scene"), "_planerMouse", planer, "_mouseLegs", legs.gameObject, "_mouse", mouse,
            "_savingPoint", Obj("SavingPoint", null, 7, 0), "_ladder", ladder, "_placeOfSalvationTrigger", spot, "_mouseCollider", Add<BoxCollider>(mouse));
        var thanks = new AudioClip("Thanks", 2);
        Add<LadderController>(ladder, "_carCatchTrigger", carCatch, "_placeOfSalvationTrigger", Add<BoxCollider>(spot),
            "_planerMouse", planer, "_mouseSalvationSound", thanks);
        Add<DragStopper>(ladder);
        Add<BodyAttractor>(spot, "_attractedCollider", ladderCol, "_textureObject", Obj("LadderTexture", ladder),
            "_sendAfterJointMessage", true, "_countPointForFinish", 10);
        foreach (var hand in hands)
        {
            // Hidden at start, so the check after the tap shows the gag reveals them.
            hand.renderer.enabled = false;
        }
        Play();
        Listen("IncrementScore", "Saving", "MouseSalvated", "DropBody");

        // Tapping the mouse: the house blows up, the hands show, then the pirate eye.
        Tap(mouse);
        // 5.1 s covers the whole gag: the explosion, the sprite swaps and the eye.
        Run(5.1f);
        Assert.Equal(10, explosion.EmittedCount);
        Assert.Equal(2, house.GetComponent<tk2dSprite>().spriteId);
        Assert.Equal(3, mouse.GetComponent<tk2dSprite>().spriteId);
        Assert.True(hands[1].renderer.enabled && eye.renderer.enabled && mouseAnim.IsPlaying("EyeMoving"));

        // The ladder is lifted out of the car and dragged next to the spot, which pulls it in.
        EasyTouch.Press(ladder, ladder.transform.position);
        EngineHost.Step();
        // Placed 0.5 units short of the spot (5, 3) on both axes, so the attractor has to pull it
        // the rest of the way.
        ladder.transform.position = new Vector3(4.5f, 2.5f, 0);
        EasyTouch.Move(ladder.transform.position);
        EngineHost.Step();
        EasyTouch.Release();
        // Dragging lifts the ladder out of the car, leaving it with no parent.
        Assert.Null(ladder.transform.parent);
        Contact(spot, "OnTriggerEnter", ladderCol);
        Run(0.5f);
        Near(spot.transform.position, ladder.transform.position);
        Assert.Equal(new[] { "IncrementScore", "Saving" }, Sent);
        Assert.True(mouseAnim.IsPlaying("Salvation") && voice.isPlaying && voice.clip == thanks);
        // Both ladder colliders stay off while the mouse crosses.
        Assert.False(ladderCol.enabled || carCatch.enabled);

        // Lined up with the saving point, the mouse walks down; 3 s later it runs off and the ladder is free.
        Run(1f);
        Assert.True(mouseAnim.IsPlaying("GoingDownTheStairs") && legs.IsPlaying("Walk"));
        Assert.Equal(0f, swing["SwingHouse"].speed);
        // Unity's overloaded == counts a destroyed object as null; Assert.Null would see the C#
        // reference, which is still set.
        Assert.True(cheese == null);
        Run(3.5f);
        Assert.Equal(1, Count("MouseSalvated"));
        // The mouse layer started at x 5, so x past 5.5 shows it ran off.
        Assert.True(mouseAnim.IsPlaying("AirdromeMouseRun") && planer.transform.position.x > 5.5f);
        Assert.True(ladderCol.enabled && ladder.tag == "Untagged" && !ladder.rigidbody.isKinematic);
        // Same overloaded comparison: the spot's collider has been destroyed.
        Assert.True(spot.GetComponent<Collider>() == null);
        Run(25f);
        // The mouse layer is gone 25 s later, and no body was dropped.
        Assert.False(planer.activeSelf);
        Assert.Equal(0, Count("DropBody"));
        Assert.Empty(Debug.Errors);
    }

    [Fact]
    public void Job18_Attractor_TurnsTheShortWayToItsAngle_TouchTakesTheStarBack()
    {
        Listen("IncrementScore", "DecrementScore");
        var body = Obj("Body", null, 1, 1);
        Add<Rigidbody>(body);
        var bodyCol = Add<BoxCollider>(body);
        body.transform.eulerAngles = new Vector3(0, 0, 10);
        var spot = Obj("Spot", null, 3, 1);
        Add<BodyAttractor>(spot, "_attractedCollider", bodyCol, "_textureObject", Obj("Texture", body),
            "_giveStarForJointing", true, "_angularOfFinishState", 200f, "_countPointForFinish", 10);
        Play();
        Contact(spot, "OnTriggerEnter", bodyCol);
        Run(0.5f);
        Near(spot.transform.position, body.transform.position);
        // From 10° the short way to 200° is 170° back through 0°, not 190° forward. The assertion
        // checks the end angle to one decimal place.
        Assert.Equal(200f, body.transform.eulerAngles.z, 1);
        Assert.Equal(1, Count("IncrementScore"));
        Tap(body);
        Assert.Equal(1, Count("DecrementScore"));
        Assert.False(body.rigidbody.isKinematic);
    }

    [Fact]
    public void Job19_CaveHole_OpensOnlyWhenReady_FollowsFingerOverBats_CandiesDarkenAndScore()
    {
        var cam = Obj("Camera");
        cam.tag = "MainCamera";
        cam.transform.position = new Vector3(0, 0, -10);
        Add<Camera>(cam);
        var box = Obj("Constraint");
        box.transform.localScale = new Vector3(10, 8, 1);
        // Layer 2 is the engine's Ignore Raycast layer.
        box.layer = 2;
        var hole = Sprite("Hole", null, "PlugHole", "Hole 1");
        hole.layer = 2;
        Add<BoxCollider>(hole);
        var holeSprite = hole.GetComponent<tk2dSprite>();
        var sides = new GameObject[4];
        for (int i = 0; i < 4; i++)
        {
            sides[i] = Sprite("Side" + i, null);
        }
        var cover = Sprite("Cover", null);
        Anim(cover, false, "Uncover");
        var cave = Obj("Cave");
        cave.transform.position = new Vector3(0, 0, 5);
        var caveCol = Add<BoxCollider>(cave);
        var bats = new GameObject[3];
        var eyes = new tk2dSprite[3];
        var flaps = new GameObject[3];
        for (int i = 0; i < 3; i++)
        {
            // Bats at x -2, 0 and 2, with the middle one higher (y 2).
            bats[i] = Obj("Bat" + i, null, 2 * i - 2, i == 1 ? 2 : 1);
            Add<BoxCollider>(bats[i]);
            eyes[i] = Sprite("Eyes" + i, bats[i], "OpenEyes", "CloseEyes", "CowboyEyes").GetComponent<tk2dSprite>();
            flaps[i] = Obj("Flap" + i, bats[i]);
            Anim(flaps[i], false, "Flap");
        }
        var dino = Add<BoxCollider>(Obj("Dino", null, 20, 0));
        Add<CaveShadowController>(Obj("Shadow"), "_dino", dino, "_cover", cover, "_holeSprite", holeSprite, "_bottomLine", Sprite("Line", null),
            "_rightSide", sides[0], "_leftSide", sides[1], "_topSide", sides[2], "_bottomSide", sides[3], "_hole", hole,
            "_constraintCollider", Add<BoxCollider>(box), "_bats", bats, "_batsEyeSprite", eyes, "_batsAnimation", flaps, "_cave", cave);
        var blackout = Add<Animator>(Obj("Blackout"));
        var candies = new[] { Obj("Candy0", null, 20, 5), Obj("Candy1", null, 21, 5) };
        var keeper = Obj("Keeper");
        Add<CandyKeeper>(keeper, "_candy", candies, "_cave", caveCol, "_cover", blackout.gameObject, "_bats", flaps, "_dino", dino);
        Add<AudioSource>(candies[0]).clip = new AudioClip("Knock", 1);
        Add<CandyContorller>(candies[0], "_collisionObject", new[] { cave });
        Play();
        Listen("BatOutCave", "IncrementScore", "DecrementScore");

        // The hole opens only once the light is on, the car is in the zone and the stone is out.
        SceneMessenger.Instance.Send("LightOn");
        SceneMessenger.Instance.Send("InZone");
        // Two of the three conditions are not enough to open the hole.
        Assert.NotEqual("Hole 1", holeSprite.SpriteName);
        SceneMessenger.Instance.Send("StoneOutCave");
        Assert.Equal("Hole 1", holeSprite.SpriteName);
        Assert.True(hole.collider.enabled);

        // The finger drags the hole over each bat in turn; the third uncovers the cave.
        EasyTouch.Press(hole, hole.transform.position);
        foreach (var bat in bats)
        {
            EasyTouch.Move(bat.transform.position);
            EngineHost.Step();
            Near(bat.transform.position, hole.transform.position);
            // A bat's collider is off once the hole has covered it.
            Assert.False(bat.collider.enabled);
        }
        EasyTouch.Release();
        Assert.Equal(1, Count("BatOutCave"));
        Assert.All(eyes, e => Assert.Equal("CowboyEyes", e.SpriteName));
        Assert.True(cover.renderer.enabled && cover.animation.isPlaying && caveCol.enabled);
        Assert.False(sides[0].renderer.enabled || sides[3].renderer.enabled || hole.renderer.enabled);

        // Candies in the cave darken it (one star off); taking them all out gives the star back.
        foreach (var candy in candies)
        {
            Contact(keeper, "OnTriggerEnter", Add<BoxCollider>(candy));
        }
        // Two candies inside give the Blackout2 state; with all out, the state is
        // TransparentState0 again.
        Assert.Equal("Blackout2", blackout.PlayedState);
        Assert.False(caveCol.enabled);
        foreach (var candy in candies)
        {
            Contact(keeper, "OnTriggerExit", candy.collider);
        }
        Assert.Equal("TransparentState0", blackout.PlayedState);
        Assert.True(caveCol.enabled && flaps[0].animation.isPlaying);
        Contact(keeper, "OnTriggerExit", caveCol);
        Assert.Equal(new[] { "BatOutCave", "DecrementScore", "IncrementScore" }, Sent);
        // The cave is in the candy's collision list, so hitting it plays the knock.
        Contact(candies[0], "OnCollisionEnter", new Collision(caveCol));
        Assert.True(candies[0].audio.isPlaying);
        Assert.Empty(Debug.Errors);
    }

    [Fact]
    public void Job19_CaveProps_StuffSettlesInTruck_DinoTurns_LeftWingMovesFromItsOwnPlace()
    {
        var truck = Obj("TruckBottom");
        truck.transform.position = new Vector3(0, 0, 2);
        var inside = Obj("Inside", truck);
        var insideCol = Add<BoxCollider>(inside);
        Add<TriggerMessenger>(inside, "TriggerEnterMessage", "InTruck", "TriggerExitMessage", "OutTruck");
        var sides = new[] { Add<BoxCollider>(Obj("Side1")), Add<BoxCollider>(Obj("Side2")) };
        var stuff = Obj("Stuff");
        stuff.transform.position = new Vector3(5, 0, 6);
        var stuffCol = Add<BoxCollider>(stuff);
        Add<StuffControll>(stuff, "_triggerEnterMessage", "InTruck", "_triggerExitMessage", "OutTruck", "_ground", Obj("Ground"),
            "_truckBottom", truck, "_zCoordinateTranslate", -1f, "_truckInsideTrigger", insideCol, "_side1Trigger", sides[0], "_side2Trigger", sides[1]);
        var dino = Obj("Dino", null, -3, 4);
        Add<Rigidbody>(dino);
        var dinoCol = Add<BoxCollider>(dino);
        var turner = Obj("Turner", null, 3, -2);
        Add<BoxCollider>(turner);
        Add<AudioSource>(turner).clip = new AudioClip("Click", 1);
        Add<TurnerDorDino>(turner, "_dino", dino);
        var bat = Obj("Bat");
        var batAnim = Anim(bat, false, "WingsAnimation");
        var right = Obj("RightWing", bat, 1, 0);
        var left = Obj("LeftWing", bat, -1, 0);
        Add<WingsController>(bat, "_rightWings", right, "_lefttWings", left, "_bat", bat);
        var eye = Sprite("BatEye", bat, "OpenEyes", "CloseEyes").GetComponent<tk2dSprite>();
        Add<BatWinking>(bat, "_batsEyeSprite", eye);
        // The inside trigger starts off; pressing the stuff turns it on and the two sides off.
        insideCol.enabled = false;
        Play();

        // Stuff dragged over the truck and let go settles on the truck bed's depth.
        EasyTouch.Press(stuff, stuff.transform.position);
        EngineHost.Step();
        Assert.True(insideCol.enabled);
        Assert.False(sides[0].enabled || sides[1].enabled);
        stuff.transform.position = new Vector3(0, 0, 6);
        EasyTouch.Move(stuff.transform.position);
        Contact(inside, "OnTriggerEnter", stuffCol);
        EasyTouch.Release();
        // Settled depth is the truck's z of 2 plus _zCoordinateTranslate of -1, so 1.
        Assert.Equal(1f, stuff.transform.position.z, 4);
        Run(0.1f);
        // 0.1 s after release, the sides are back on and the inside trigger is off.
        Assert.True(sides[0].enabled && sides[1].enabled && !insideCol.enabled);

        // The dino dropped on the turner snaps onto it, tilted, and turns with it.
        Contact(turner, "OnTriggerEnter", dinoCol);
        // Snapped tilted at 350°, which is -10°.
        Assert.Equal(350f, dino.transform.eulerAngles.z, 2);
        Near(turner.transform.position, dino.transform.position);
        Assert.True(dino.transform.parent == turner.transform && dino.rigidbody.isKinematic && turner.audio.isPlaying);

        // The animation event spreads the wings, each from its own place.
        Contact(bat, "SpreadWings", null);
        Near(new Vector3(1.5f, 0, 0.1f), right.transform.localPosition);
        // Each wing moves from its own start: right from x 1 to 1.5, left from x -1 to -1.4. Both
        // go to z 0.1.
        Near(new Vector3(-1.4f, 0, 0.1f), left.transform.localPosition);
        Assert.True(batAnim.IsPlaying("WingsAnimation"));

        // The bat blinks within 2.5 s and opens its eyes again.
        bool closed = false, reopened = false;
        for (int f = 0; f < 150; f++)
        {
            EngineHost.Step();
            closed |= eye.SpriteName == "CloseEyes";
            // Open eyes count only after a closed frame, so the check needs a full blink.
            reopened |= closed && eye.SpriteName == "OpenEyes";
        }
        Assert.True(reopened);
        Assert.Empty(Debug.Errors);
    }
}
