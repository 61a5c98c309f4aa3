using UnityEngine;
using Xunit;

public class DrivingTests : SceneTest
{
    // A finger held on go for some frames (each raises TouchDown), then lifted.
    static void Hold(GameObject go, int frames = 1)
    {
        EasyTouch.Press(go, go.transform.position);
        for (int i = 0; i < frames; i++)
        {
            EngineHost.Step();
        }
        EasyTouch.Release();
    }

    /// <summary>
    /// Every clip is added at 10 fps; the antenna test reads that rate back.
    /// </summary>
    static tk2dSpriteAnimator Clips(GameObject go, params string[] names)
    {
        var animator = Add<tk2dSpriteAnimator>(go);
        foreach (var n in names)
        {
            animator.AddClip(n, 10, 5);
        }
        return animator;
    }

    [Fact]
    public void Job25_DriveButtonPushesCarOnceEngineRuns_HatchTapOpensAndCloses_WheelsTurn()
    {
        Listen("HatchOpen", "HatchClose");
        var car = Obj("Car");
        var body = Add<Rigidbody>(car);
        var hatch = Obj("Hatch", car);
        var hatchClips = Clips(hatch, "Open", "Close");
        Add<HatchController>(hatch, "_openingClipName", "Open", "_closingClipName", "Close", "_hatchSound", new AudioClip("hatch", 0.3f));
        // The hatch is listed as a door of the engine, so the engine sees its state.
        Add<CarEngine>(car, "_MaxSpeed", 10f, "_doors", new MonoBehaviour[] { hatch.GetComponent<HatchController>() });
        Add<PhysicIterationIncreaser>(car);
        // The car's centre of mass takes COM's local position under the car, (0, -1, 0).
        Add<COM>(Obj("COM", car, 0, -1), "_car", body);
        var wheel = Obj("Wheel", car);
        Add<LazyWheelTurner>(wheel, "_carRigidBody", body, "_coef", 0.5f);
        var button = Obj("DriveButton");
        Add<CarButtonController>(button, "_caRigidbody", body, "_force", new Vector3(1, 0, 0), "_useCaMaxSpeed", true, "ButtonName", "Drive");
        Play();
        Assert.Equal(new Vector3(0, -1, 0), body.centerOfMass);
        Assert.Equal(11, body.solverIterationCount);
        // Right after Play the engine is not running yet, so a press leaves the car still.
        Hold(button);
        Assert.Equal(0f, body.velocity.x);

        // After half a second the engine runs; holding the named "Drive" input for two steps then
        // brings the car to 8.
        Run(0.5f);
        Input.HoldButton("Drive", true);
        EngineHost.Step();
        EngineHost.Step();
        Input.HoldButton("Drive", false);
        Assert.Equal(8f, body.velocity.x);
        // The hatch sound plays on opening here and on closing later, which gives the PlayCount of
        // 2.
        Tap(hatch);
        Assert.True(hatchClips.IsPlaying("Open"));
        Assert.Equal(1, Count("HatchOpen"));
        // At 8 the car is still under the top speed of 10, so this hold pushes it to 12; the next
        // one starts past 10.
        Hold(button);
        Hold(button);
        // Past the engine's top speed the button pushes no more.
        Assert.Equal(12f, body.velocity.x);
        // A tap right after opening is ignored; the hatch closes only on a tap 0.6 s later.
        Tap(hatch);
        Assert.Equal(0, Count("HatchClose"));
        Run(0.6f);
        Tap(hatch);
        Assert.True(hatchClips.IsPlaying("Close"));
        Assert.Equal(1, Count("HatchClose"));
        Assert.Equal(2, hatch.GetComponent<AudioSource>().PlayCount);

        // The wheel starts from zero so its turn after one step can be read directly; 12 × _coef
        // 0.5 gives the expected 6.
        wheel.transform.localRotation = Quaternion.identity;
        EngineHost.Step();
        Assert.Equal(6f, wheel.transform.localEulerAngles.x, 2);
        Assert.Empty(Debug.Errors);
    }

    /// <summary>
    /// A door that always affects the engine, opened and shut by the test itself.
    /// </summary>
    class EngineDoor : MonoBehaviour, IDoor
    {
        internal bool Open;
        public bool GetDoorState() { return Open; }
        public bool GetAffectsEngine() { return true; }
    }

    [Fact]
    public void CarEngine_StopsWhileAnEngineDoorIsOpen_RunsAgainWhenClosed()
    {
        var car = Obj("Car");
        var body = Add<Rigidbody>(car);
        var door = Add<EngineDoor>(Obj("Door", car));
        Add<CarEngine>(car, "_doors", new MonoBehaviour[] { door });
        var button = Obj("DriveButton");
        Add<CarButtonController>(button, "_caRigidbody", body, "_force", new Vector3(1, 0, 0), "ButtonName", "Drive");
        Play();
        // The engine must be running first, or the zero velocity below would prove nothing.
        Run(0.6f);
        door.Open = true;
        // One step lets the engine see the open door before the button is pressed.
        EngineHost.Step();
        Hold(button);
        Assert.Equal(0f, body.velocity.x);
        door.Open = false;
        // Once the door is shut, the engine needs time again before a press moves the car.
        Run(0.6f);
        Hold(button);
        Assert.Equal(1f, body.velocity.x);
    }

    [Fact]
    public void Job25_StandsGoUpAndDown_DriverSitsInAndGetsOut()
    {
        var launcher = Obj("Launcher");
        var stands = new[] { Clips(Obj("Stand1"), "StandUp1", "StandDown1"), Clips(Obj("Stand2"), "StandUp2", "StandDown2") };
        var standCollider = Add<BoxCollider>(Obj("StandCollider"));
        var light = Add<Animation>(Obj("Light"));
        light.AddClip(AnimationClip.Make(0.3f), "ZoomIn");
        light.AddClip(AnimationClip.Make(0.3f), "ZoomOut");
        Add<SecondStandController>(launcher, "_standsAnimaitons", stands, "_animationLauncher", launcher,
            "_standCollider", standCollider, "_lightAnimation", light);
        var rod = Add<Rigidbody>(Obj("Rod"));
        var cylinder = Add<Rigidbody>(Obj("Cylinder"));
        var grip = Add<BoxCollider>(Obj("Grip"));
        Add<TouchFixing>(Obj("Fixing"), "_cylinder", cylinder, "_rod", rod, "_touchedElements", new Collider[] { grip });

        var road = Obj("Road");
        var car = Obj("Car", road, 10, 0);
        var door = Obj("DoorTrigger", car, 12, 1);
        var doorCollider = Add<BoxCollider>(door);
        var driver = Obj("Driver", road, 2, 0);
        driver.transform.position = new Vector3(2, 0, -1);
        Add<Rigidbody>(driver);
        var driverCollider = Add<BoxCollider>(driver);
        var texture = Add<tk2dSprite>(Obj("Texture", driver));
        var handTexture = Add<tk2dSprite>(Obj("HandTexture", driver));
        var hand = Add<BoxCollider>(Obj("Hand", driver));
        Add<FireManController>(driver, "_xAncor", 0.5f, "_yAncor", -1f, "_doorCatchTrigger", door, "_fireManTexture", texture.gameObject,
            "_fireManHandTexture", handTexture.gameObject, "_fireManHand", hand.gameObject, "_car", car);
        var mover = Obj("Mover", null, 0, 0);
        mover.transform.position = new Vector3(0, 0, 3);
        Add<FiremanMover>(mover, "_fireman", driver, "_deltaZ", 2f);
        Play();
        Assert.Same(rod, cylinder.GetComponent<FixedJoint>().connectedBody);

        // While the finger stays down the light zooms out; only the release brings zoom-in and
        // raises the stands.
        EasyTouch.Press(launcher, launcher.transform.position);
        EngineHost.Step();
        Assert.True(light.IsPlaying("ZoomOut"));
        EasyTouch.Release();
        Assert.True(light.IsPlaying("ZoomIn"));
        Assert.True(stands[0].IsPlaying("StandUp1") && stands[1].IsPlaying("StandUp2"));
        // Raised stands have a solid collider; lowered ones turn it back into a trigger.
        Assert.False(standCollider.isTrigger);
        Run(1f);
        Tap(launcher);
        Assert.True(stands[0].IsPlaying("StandDown1") && stands[1].IsPlaying("StandDown2"));
        Assert.True(standCollider.isTrigger);

        // Touching the grip removes the joint for as long as the touch lasts, and release rebuilds
        // it to the rod.
        EasyTouch.Press(grip.gameObject, grip.transform.position);
        EngineHost.Step();
        Assert.Null(cylinder.GetComponent<FixedJoint>());
        EasyTouch.Release();
        Assert.Same(rod, cylinder.GetComponent<FixedJoint>().connectedBody);

        // Inside the mover the driver is shifted by _deltaZ 2, from -1 to -3, and leaving restores
        // -1.
        Contact(mover, "OnTriggerEnter", driverCollider);
        Assert.Equal(-3f, driver.transform.position.z);
        Contact(mover, "OnTriggerExit", driverCollider);
        Assert.Equal(-1f, driver.transform.position.z);

        // At the door trigger the driver is parented to the car, made kinematic, drawn at half
        // scale, and his hand collider is off.
        Contact(driver, "OnTriggerEnter", doorCollider);
        Assert.Equal(12.5f, driver.transform.position.x, 3);
        Assert.Equal(0f, driver.transform.position.y, 3);
        Assert.Same(car.transform, driver.transform.parent);
        Assert.True(driver.rigidbody.isKinematic && driver.GetComponent<FireManController>().DriverInCar);
        Assert.Equal(0.5f, texture.scale.x);
        Assert.False(hand.enabled);

        // While he is pressed the door trigger stays off, so it cannot take him back in; it
        // returns on release.
        EasyTouch.Press(driver, driver.transform.position);
        Assert.False(door.activeSelf);
        Assert.Same(road.transform, driver.transform.parent);
        Assert.False(driver.rigidbody.isKinematic || driver.GetComponent<FireManController>().DriverInCar);
        Assert.Equal(1f, handTexture.scale.x);
        Assert.True(hand.enabled);
        EasyTouch.Release();
        Assert.True(door.activeSelf);
        Assert.Empty(Debug.Errors);
    }

    [Fact]
    public void Job25_BigDoorAndAntennaAnimate_CarBumpSounds()
    {
        var bigDoor = Obj("BigDoor");
        Add<BigDoorController>(bigDoor);
        var antenna = Obj("Antenna");
        var antennaClips = Clips(antenna, "Antena");
        Add<AntenaAnimation>(antenna, "_sound", new AudioClip("antenna", 0f));
        var bumper = Obj("Bumper");
        var wall = Add<BoxCollider>(Obj("Wall"));
        Add<SoundCreator>(bumper, "_createSoundColliders", new Collider[] { wall }, "_audioClip", new AudioClip("bump", 0.2f));
        Play();
        // Each door message needs 0.6 s before the scale settles, at -0.5 when open and 1 when
        // shut.
        SceneMessenger.Instance.Send("bigDoorOpen");
        Run(0.6f);
        Assert.Equal(-0.5f, bigDoor.transform.localScale.x, 3);
        SceneMessenger.Instance.Send("bigDoorClose");
        Run(0.6f);
        Assert.Equal(1f, bigDoor.transform.localScale.x, 3);

        Assert.Equal(10f, antennaClips.GetClipByName("Antena").fps);
        // The clip and its sound play only while the antenna is held, and both stop on release.
        EasyTouch.Press(antenna, antenna.transform.position);
        Run(0.3f);
        var antennaSound = antenna.GetComponent<AudioSource>();
        Assert.True(antennaClips.IsPlaying("Antena") && antennaSound.isPlaying);
        EasyTouch.Release();
        Assert.False(antennaClips.IsPlaying("Antena") || antennaSound.isPlaying);

        var bumperSound = bumper.GetComponent<AudioSource>();
        // A collider that is not listed in _createSoundColliders makes no sound.
        Contact(bumper, "OnCollisionEnter", new Collision(Add<BoxCollider>(Obj("Stone"))));
        Assert.False(bumperSound.isPlaying);
        Contact(bumper, "OnCollisionEnter", new Collision(wall));
        Assert.True(bumperSound.isPlaying);
        Assert.Empty(Debug.Errors);
    }
}
