using UnityEngine;
using Xunit;

public class HoseTests : SceneTest
{
    GameObject _cam, _car, _roll, _last, _fireMan, _hand, _tower, _valve, _disconnecter, _grip, _finish;
    Collider _handCatch, _cover, _tweaker, _regulator, _puller;
    ParticleEmitter _water;
    tk2dSprite _towerWater;

    static T With<T>(string name, GameObject parent = null, float x = 0, float y = 0) where T : Component
    {
        return Add<T>(Obj(name, parent, x, y));
    }

    static AudioSource Sound(GameObject go)
    {
        var s = go.AddComponent<AudioSource>();
        // Off at start, so isPlaying is true only when the code under test starts the sound.
        s.playOnAwake = false;
        s.clip = new AudioClip(go.name, 0.5f);
        return s;
    }

    // The engine reports a trigger contact only between enabled colliders of active objects.
    static void Enter(GameObject target, Collider other)
    {
        var own = target.GetComponent<Collider>();
        if (other.enabled && other.gameObject.activeInHierarchy && (own == null || own.enabled))
        {
            target.SendMessage("OnTriggerEnter", other);
        }
    }

    static Vector3 Pos(GameObject go, float dx = 0, float dy = 0)
    {
        return go.transform.position + new Vector3(dx, dy, 0);
    }

    // The hose level: truck with its reel and hose; the last pipe (the nozzle) goes to the fireman's hand
    // (LustPipeController) or, in the water tower level, into the tower (PipeController).
    void Build(bool tower)
    {
        Add<EasyTouch>(Obj("EasyTouch"));
        _car = Obj("Car");
        var carBody = Add<Rigidbody>(_car);
        Add<BoxCollider>(_car);
        Add<CarController>(_car);
        _cam = Obj("Camera");
        _cam.tag = "MainCamera";
        Add<Camera>(_cam);
        Add<Ortho2dCamera>(_cam, "_player", _car.transform);
        _water = With<ParticleEmitter>("Water");
        // Water starts at zero, so any emission seen later comes from the controls.
        _water.maxEmission = 0;
        _roll = Obj("Roll", _car, -1, 1);
        var reel = Add<Rigidbody>(_roll);
        _roll.AddComponent<HingeJoint>();
        _roll.AddComponent<HingeJoint>();
        Add<BoxCollider>(_roll);
        Add<RollTouch>(_roll);
        var bones = Obj("Bones");
        var pipes = Obj("Pipes", bones);
        var first = With<Rigidbody>("Pipe1", pipes);
        pipes.SetActive(false);
        _last = Obj("LastPipe", bones, 3, 0);
        var lastBody = Add<Rigidbody>(_last);
        Add<BoxCollider>(_last);
        _fireMan = Obj("FireMan", null, 10, 0);
        var fireManCollider = Add<BoxCollider>(_fireMan);
        _hand = Obj("Hand", _fireMan, 10.5f, 1);
        Add<BoxCollider>(_hand);
        _handCatch = With<BoxCollider>("HandCatch", _hand, 11, 1.5f);
        // The hand catch starts off; the hose code has to turn it on before a pipe can be caught.
        _handCatch.enabled = false;
        var hydrants = With<BoxCollider>("Hydrants");
        var catcher = With<BoxCollider>("PipeCatcher", _roll);
        var carCatch = With<BoxCollider>("CarCatch", _car);
        Add<RollMotor>(_roll, "_lastPipe", _last, "_bonesTransform", bones.transform, "_handCatchTrigger", _handCatch,
            "_hand", _hand, "_fireMan", _fireMan, "_pipes", pipes, "_firstPipe", first, "_hydrants", hydrants,
            "_pipeCatcher", catcher, "_waterEmitter", _water, "_rollSound", new AudioClip("roll", 1f),
            "_doorCatchTrigger", With<BoxCollider>("DoorCatch", _car).gameObject);
        _finish = Obj("Finish", null, 40, 0);
        Add<RetroFinish>(_finish, "_car", _car.collider);
        if (!tower)
        {
            Add<LustPipeController>(_last, "_roll", reel, "_handCatchTrigger", _handCatch, "_fireManCollider", fireManCollider,
                "_fireManHand", _hand, "_bonesTransform", bones.transform, "_carCatchTrigger", carCatch, "_hydrants", hydrants);
            Add<RetroFireManController>(_fireMan, "_hand", _hand, "_handCatchTrigger", _handCatch.gameObject,
                "_firemanCollider", fireManCollider);
            Add<RetroFireManHandController>(_hand, "_gameObjectsForHandControl", new[] { _hand }, "_water", _water);
            return;
        }
        Add<PipeController>(_last, "_roll", reel, "_carCatchTrigger", carCatch);
        _disconnecter = Obj("Disconnecter", null, 20, 7);
        Add<BoxCollider>(_disconnecter).enabled = false;
        Add<DisconnecterForPipe>(_disconnecter);
        _tower = Obj("TowerCatcher", null, 20, 8);
        // The tower trigger starts off, and Enter drops a contact while the receiver's own
        // collider is off, so DragIntoTower reaches the tower only if dragging the pipe turns that
        // trigger on.
        Add<BoxCollider>(_tower).enabled = false;
        Add<WaterTowerCatcher>(_tower, "_disconnecter", _disconnecter, "_lastPipe", _last, "_car", carBody,
            "_rollRigidbody", reel, "_water", _water);
        _valve = Obj("Valve", null, 25, 5);
        Add<Rigidbody>(_valve);
        Add<BoxCollider>(_valve);
        Sound(_valve);
        Add<ValveController>(_valve, "_water", _water, "_texture", Obj("ValveWheel", _valve, 25, 5));
        var tank = Obj("TowerWater", null, 20, 12);
        _towerWater = Add<tk2dSprite>(tank);
        _towerWater.scale = new Vector3(1, 7, 1);
        Sound(tank);
        _cover = With<BoxCollider>("PipeCover", _roll);
        _tweaker = With<BoxCollider>("PipeTweaker", _roll);
        _regulator = With<BoxCollider>("Regulator", _roll);
        _puller = With<BoxCollider>("PipePuller");
        Add<WaterController>(tank, "_towerCatcher", _tower, "_lastPipe", lastBody, "_car", carBody, "_pipeCover", _cover,
            "_pipeTweaker", _tweaker, "_regulator", _regulator, "_pipePuller", _puller, "_rollRigidbody", reel);
        _grip = Obj("PumpGrip", null, 30, 2);
        Add<Rigidbody>(_grip);
        Add<BoxCollider>(_grip);
        Add<PumpGripController>(_grip, "_water", _water);
    }

    // Drags the last pipe from the reel to the tower; the pipe meets the tower's trigger on the way.
    void DragIntoTower()
    {
        EasyTouch.Press(_last, Pos(_last));
        EasyTouch.Move(Pos(_tower), _last);
        EngineHost.Step();
        Enter(_tower, _last.collider);
        EasyTouch.Release();
        EngineHost.Step();
    }

    // Reel turning: only Z rotation free, forced angular velocity, roll sound playing.
    void AssertReelTurns(bool turns)
    {
        var body = _roll.rigidbody;
        // Exact equality: any extra frozen axis, or a frozen Z rotation, counts as not turning.
        Assert.Equal(turns, body.constraints == (RigidbodyConstraints.FreezePositionZ | RigidbodyConstraints.FreezeRotationX | RigidbodyConstraints.FreezeRotationY));
        Assert.Equal(turns, _roll.GetComponents<AudioSource>()[0].isPlaying);
        if (turns)
        {
            // The velocity is cleared first, so a single step shows it being forced to (0, 0, -3)
            // and not carried over.
            body.angularVelocity = Vector3.zero;
            EngineHost.Step();
            Assert.Equal(new Vector3(0, 0, -3), body.angularVelocity);
        }
    }

    [Fact]
    public void Job17_ReelTapTurnsReel_NozzleStaysInFiremansHand_CameraFollowsHim_SpraysOnlyWithPipeInHand()
    {
        Build(false);
        Play();
        Listen("brakeCar", "OnFollowPoint", "unBrakeCar", "OnFollowPlayer");
        // Dropped away from the hand: its trigger is live 0.1 s after the release only.
        EasyTouch.Press(_last, Pos(_last));
        EasyTouch.Move(Pos(_last, 2), _last);
        EngineHost.Step();
        EasyTouch.Release();
        Run(0.2f);
        Enter(_last, _handCatch);
        Assert.Empty(Sent);
        AssertReelTurns(false);
        Tap(_roll);
        AssertReelTurns(true);
        // Before the pipe is in the hand, a touch gives no water.
        EasyTouch.Press(null, Pos(_hand, 3, 1));
        Assert.Equal(0f, _water.maxEmission);
        EasyTouch.Release();

        EasyTouch.Press(_last, Pos(_last));
        // Grabbing the pipe stops the reel.
        AssertReelTurns(false);
        EasyTouch.Move(Pos(_handCatch.gameObject), _last);
        EngineHost.Step();
        EasyTouch.Release();
        Enter(_last, _handCatch);
        Assert.Equal(new[] { "brakeCar", "OnFollowPoint" }, Sent);
        Run(3f);
        Assert.Same(_hand.transform, _last.transform.parent);
        // The nozzle snaps to the HandCatch position (11, 1.5) and stays there with the hand as
        // its parent.
        Assert.Equal(new Vector3(11, 1.5f, 0), _last.transform.position);
        Assert.True(_last.rigidbody.isKinematic);
        Assert.False(_last.collider.enabled);
        Assert.Equal("Untouchable", _fireMan.tag);
        Assert.True(_car.rigidbody.isKinematic);
        // After 3 s the camera is over the fireman at x = 10.
        Assert.Equal(10f, _cam.transform.position.x, 0.01f);
        // Any touch sprays; the finger aims the hand and does not scroll the view.
        EasyTouch.Press(null, Pos(_hand, 3, 1));
        Assert.Equal(300f, _water.maxEmission);
        var view = _cam.transform.position;
        // The camera is checked before any step, so the aiming drag itself must not scroll it.
        EasyTouch.Move(Pos(_hand, 3, 3));
        Assert.Equal(view, _cam.transform.position);
        EngineHost.Step();
        Assert.Equal(15f, _hand.transform.eulerAngles.z, 0.01f);
        EasyTouch.Release();
        Assert.Equal(0f, _water.maxEmission);

        // Holding the hand throws the pipe back to the hose.
        EasyTouch.Press(_hand, Pos(_hand));
        EngineHost.Step();
        EasyTouch.Release();
        Assert.Equal(new[] { "brakeCar", "OnFollowPoint", "unBrakeCar", "OnFollowPlayer" }, Sent);
        Assert.Equal("Bones", _last.transform.parent.name);
        Assert.False(_last.rigidbody.isKinematic);
        Assert.True(_last.collider.enabled);
        Assert.Equal("Untagged", _fireMan.tag);
        Assert.Equal(0f, _hand.transform.eulerAngles.z);
        Assert.False(_car.rigidbody.isKinematic);
        EasyTouch.Press(null, Pos(_hand, 3, 1));
        Assert.Equal(0f, _water.maxEmission);
        EasyTouch.Release();
        Run(3f);
        // With the pipe given back, the camera returns to the car at x = 0.
        Assert.Equal(0f, _cam.transform.position.x, 0.01f);
        // Scrolling is on again: a drag on empty ground moves the view, which then stays.
        EasyTouch.Press(null, new Vector3(5, 0, 0));
        EasyTouch.Move(new Vector3(6, 0, 0));
        EasyTouch.Release();
        Run(1f);
        // A drag of 1 unit to the right moves the view left, to between -2 and -0.5.
        Assert.InRange(_cam.transform.position.x, -2f, -0.5f);
        Assert.Empty(Debug.Errors);
    }

    // Circles the finger round the valve; returns the most water seen on the way.
    float TurnValve(int steps)
    {
        float most = 0;
        EasyTouch.Press(_valve, Pos(_valve, 1));
        for (int i = 1; i <= steps; i++)
        {
            // The finger steps 0.3 rad round the valve's centre at radius 1, starting where Press
            // put it. 160 steps make 48 rad, about 7.6 turns.
            EasyTouch.Move(Pos(_valve, Mathf.Cos(i * 0.3f), Mathf.Sin(i * 0.3f)), _valve);
            EngineHost.Step();
            most = System.Math.Max(most, _water.maxEmission);
        }
        EasyTouch.Release();
        EngineHost.Step();
        return most;
    }

    [Fact]
    public void Job17_LastPipeInTowerLocksTruck_ValveFillsTankAndScores_DisconnectFreesTruck_FinishEndsLevel()
    {
        Build(true);
        Play();
        Listen("LastPipeInTower", "IncrementScore", "LastPipeNotInTower", "FinishAchieved");
        DragIntoTower();
        Assert.Equal(new[] { "LastPipeInTower" }, Sent);
        Assert.True(_car.rigidbody.isKinematic);
        Assert.True(_roll.rigidbody.isKinematic);
        Assert.True(_last.rigidbody.isKinematic);
        Assert.Equal(new Vector3(20, 8, 0), _last.transform.position);
        Assert.False(_tower.collider.enabled);
        Assert.True(_disconnecter.collider.enabled);

        TurnValve(160);
        Assert.Equal(1, Count("IncrementScore"));
        Assert.Equal(0f, _water.maxEmission);
        // The valve lowers the tank sprite's Y scale from the 7 set in Build: 7 - 1.59 = 5.41
        // after the 160 steps.
        Assert.Equal(7f - 1.59f, _towerWater.scale.y, 0.001f);

        // The tap turns the disconnecter off at once, but the truck stays locked until the 0.2 s
        // that follow.
        Tap(_disconnecter);
        Assert.False(_disconnecter.collider.enabled);
        Assert.True(_car.rigidbody.isKinematic);
        Run(0.2f);
        Assert.Equal(1, Count("LastPipeNotInTower"));
        Assert.False(_car.rigidbody.isKinematic);
        Assert.False(_last.rigidbody.isKinematic);
        Assert.False(_roll.rigidbody.isKinematic);
        // The tower catcher is hidden for a moment after the disconnect and is back within 1 s.
        Assert.False(_tower.activeSelf);
        Assert.True(_cover.enabled && _tweaker.enabled && _regulator.enabled);
        Assert.False(_puller.enabled);
        AssertReelTurns(true);
        Run(1f);
        Assert.True(_tower.activeSelf);

        Contact(_finish, "OnTriggerEnter", _car.collider);
        Assert.Equal(true, SentMessages[Sent.IndexOf("FinishAchieved")].Data);
        Assert.Empty(Debug.Errors);
    }

    [Fact]
    public void Job17_PumpSpraysWhileDragged_StopsSixSecondsAfterRelease_NotWithPipeInTower()
    {
        Build(true);
        Play();
        EasyTouch.Press(_grip, Pos(_grip));
        EasyTouch.Move(Pos(_grip, 0, 1), _grip);
        // Spraying starts on the drag itself, before any step.
        Assert.Equal(300f, _water.maxEmission);
        EasyTouch.Release();
        Run(5.9f);
        Assert.Equal(300f, _water.maxEmission);
        // Water stops between 5.9 s and 6.1 s after release.
        Run(0.2f);
        Assert.Equal(0f, _water.maxEmission);
        DragIntoTower();
        EasyTouch.Press(_grip, Pos(_grip));
        EasyTouch.Move(Pos(_grip, 0, 1), _grip);
        // With the pipe in the tower, the pump gives no water.
        Assert.Equal(0f, _water.maxEmission);
        EasyTouch.Release();
        Assert.Empty(Debug.Errors);
    }

    [Fact]
    public void Hose_ValveOutsideTower_SpraysWithoutScoring_StepsCountOn_FullTankDisconnectsOnce()
    {
        Build(true);
        Play();
        Listen("IncrementScore", "LastPipeNotInTower");
        // Turning outside the tower sprays but sends nothing. After the drag, 3 more steps already
        // score, so the 200 earlier steps still count toward filling.
        Assert.True(TurnValve(200) > 0);
        Assert.Empty(Sent);
        DragIntoTower();
        TurnValve(3);
        Assert.Equal(new[] { "IncrementScore" }, Sent);
        TurnValve(310);
        Run(0.2f);
        // One disconnect for the full tank, even with 310 steps of turning left over.
        Assert.Equal(new[] { "IncrementScore", "LastPipeNotInTower" }, Sent);
        Assert.False(_car.rigidbody.isKinematic);
        Assert.Empty(Debug.Errors);
    }

    [Fact]
    public void Hose_ReelJoinsNozzleOnlyAfterRegulator_DragOrArrivingCarFreesIt()
    {
        Build(true);
        // The pipe already has one hinge, so the count shows whether the catcher adds a second
        // one.
        _last.AddComponent<HingeJoint>();
        var catcher = _roll.transform.FindChild("PipeCatcher").gameObject;
        Add<PipeCatch>(catcher, "_pipeForJoint", _last, "_roll", _roll.rigidbody, "_lastPipe", _last.rigidbody, "_createHingeJoint", true);
        Add<Regulator>(_regulator.gameObject, "_lastPipe", _last.collider);
        var bound = With<BoxCollider>("Bound");
        Add<PullPipe>(_puller.gameObject, "_lastPipe", _last.rigidbody, "_pipeTweaker", _tweaker, "_pipeCover", _cover,
            "_regulator", _regulator, "_car", _car, "_bound", bound);
        Play();
        // Without the regulator contact first, the catcher adds no joint.
        Enter(catcher, _last.collider);
        Assert.Single(_last.GetComponents<HingeJoint>());
        Enter(_regulator.gameObject, _last.collider);
        Enter(catcher, _last.collider);
        var joints = _last.GetComponents<HingeJoint>();
        Assert.Equal(2, joints.Length);
        // The added hinge is the second component and links to the reel; the catcher then turns
        // itself off.
        Assert.Same(_roll.rigidbody, joints[1].connectedBody);
        Assert.False(catcher.collider.enabled);
        // The cover has fixed the pipe too; a drag frees it of both joints and of the regulator's leave.
        _last.AddComponent<FixedJoint>();
        EasyTouch.Press(_last, Pos(_last));
        EasyTouch.Release();
        EngineHost.Step();
        Assert.Single(_last.GetComponents<HingeJoint>());
        Assert.Null(_last.GetComponent<FixedJoint>());
        // The reel tap turns the catcher on again. The next contact still adds no hinge, because
        // the drag undid the regulator contact.
        Tap(_roll);
        Assert.True(catcher.collider.enabled);
        Enter(catcher, _last.collider);
        Assert.Single(_last.GetComponents<HingeJoint>());

        _last.AddComponent<FixedJoint>();
        Enter(_puller.gameObject, _last.collider);
        Assert.True(_tweaker.enabled && bound.enabled);
        // The arriving car, not the pipe, frees the fixed joint and turns off all four colliders.
        Enter(_puller.gameObject, _car.collider);
        EngineHost.Step();
        Assert.Null(_last.GetComponent<FixedJoint>());
        Assert.False(_tweaker.enabled || _cover.enabled || _regulator.enabled || bound.enabled);
        Assert.Empty(Debug.Errors);
    }

    [Fact]
    public void Hose_FiremanOnSeatSitsInTruck_TouchTakesHimOut_SeatLiveAgainOnlyWithDoorOpen()
    {
        Build(false);
        _car.transform.parent = Obj("Level").transform;
        Add<Rigidbody>(_fireMan);
        var body = With<tk2dSprite>("FireManTexture", _fireMan, 10);
        body.Collection = new tk2dSpriteCollectionData("Body", "fireManSitting");
        var arm = Obj("HandTexture", _hand);
        Add<tk2dSprite>(arm);
        var armView = Add<MeshRenderer>(arm);
        var doorSide = With<BoxCollider>("DoorSide", _fireMan);
        var seat = Obj("Seat", _car, 1, 1);
        Add<BoxCollider>(seat);
        Add<FireManCatcher>(seat, "_car", _car, "_fireManTexture", body.gameObject, "_handTexture", arm, "_fireMan", _fireMan,
            "_fireManHand", _hand, "_handCatchTrigger", _handCatch, "_fireManCollider", _fireMan.collider, "_doorNowOpen", true,
            "_colliderForDoor", doorSide);
        Play();
        Listen("FireManSitDown");
        Enter(seat, doorSide);
        Assert.Equal(new[] { "FireManSitDown" }, Sent);
        Assert.Same(_car.transform, _fireMan.transform.parent);
        Assert.Equal(new Vector3(1, 1, 0), _fireMan.transform.position);
        Assert.Equal("fireManSitting", body.SpriteName);
        Assert.False(armView.enabled || _handCatch.gameObject.activeSelf || seat.collider.enabled || _fireMan.collider.enabled);
        // Closing and reopening the door turns the fireman's collider on again.
        Send("DoorNowClose");
        Send("DoorNowOpen");
        Assert.True(_fireMan.collider.enabled);

        EasyTouch.Press(_fireMan, Pos(_fireMan));
        Assert.Null(_fireMan.transform.parent);
        Assert.Equal("Body", body.SpriteName);
        Assert.True(armView.enabled && _handCatch.gameObject.activeSelf);
        Assert.False(_fireMan.rigidbody.isKinematic);
        EasyTouch.Release();
        Assert.True(seat.collider.enabled);
        Send("DoorNowClose");
        // Once the door is closed, the seat stays off, even after a tap on the fireman.
        Assert.False(seat.collider.enabled);
        EasyTouch.Tap(_fireMan, Pos(_fireMan));
        Assert.False(seat.collider.enabled);
        Assert.Empty(Debug.Errors);
    }

    static void Send(string name)
    {
        SceneMessenger.Instance.Send(name);
    }
}
