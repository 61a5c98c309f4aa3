using UnityEngine;
using Xunit;

public class FigureTntTests : SceneTest
{
    /// <summary>
    /// With playOnAwake off, PlayCount and isPlaying show only plays the scripts start.
    /// </summary>
    static AudioSource Sound(GameObject go, float length)
    {
        var s = Add<AudioSource>(go);
        s.playOnAwake = false;
        s.clip = new AudioClip(go.name, length);
        return s;
    }

    static void Beep(GameObject horn)
    {
        EasyTouch.Press(horn, horn.transform.position);
        EngineHost.Step();
        EasyTouch.Release();
    }

    static GameObject Figure(string name, GameObject parent, float x)
    {
        var f = Obj(name, parent, x, 0);
        Add<Rigidbody>(f);
        Add<BoxCollider>(f);
        Add<FigureController>(f);
        return f;
    }

    [Fact]
    public void Job22_SecondHornMakesSparrowFlyAndScore_TntBurstsIntoConfettiThatGoesAway()
    {
        Listen("SparrowMustFlyMessage", "IncrementScore");
        var sparrow = Obj("Sparrow");
        var clips = Add<Animation>(sparrow);
        clips.AddClip(AnimationClip.Make(2f), "SparrowRest");
        clips.AddClip(AnimationClip.Make(1f, true), "SparrowFly");
        var tnt = Obj("TNT");
        Add<MeshRenderer>(tnt);
        var trigger = Obj("WakeUpTrigger");
        var horn = Obj("Horn");
        var hornSound = Sound(horn, 0.5f);
        Add<BeepController>(horn, "_sparrow", sparrow, "_tnt", tnt, "_wakeUpSparrowTrigger", trigger);
        var confetti = new Rigidbody[2];
        for (int i = 0; i < confetti.Length; i++)
        {
            var c = Obj("Confetti" + i, null, 0.5f + i, 0);
            Add<MeshRenderer>(c).enabled = false;
            Add<BoxCollider>(c);
            confetti[i] = Add<Rigidbody>(c);
        }
        var blast = Obj("Blast");
        var smoke = Add<ParticleSystem>(Obj("Smoke"));
        var fire = Add<ParticleSystem>(Obj("Fire"));
        Sound(blast, 1f);
        Add<ConfettiControll>(blast, "_point", Obj("Point").transform, "_confetti", confetti, "_tnt", tnt,
            "_smoke", smoke, "_fire", fire, "_explosionFire", Add<ParticleSystem>(Obj("ExplosionFire")));
        Play();
        // Before "MayAwakeSparrow" the horn still sounds, but the sparrow does not rest.
        Beep(horn);
        Assert.False(clips.IsPlaying("SparrowRest"));
        Assert.Equal(1, hornSound.PlayCount);

        SceneMessenger.Instance.Send("MayAwakeSparrow");
        Run(1f);
        Beep(horn);
        Assert.True(clips.IsPlaying("SparrowRest"));
        Assert.Equal(0, Count("SparrowMustFlyMessage"));
        // A beep during the rest does nothing; four seconds later the same beep sends the sparrow
        // off and switches off its wake-up trigger.
        Run(4f);
        Beep(horn);
        Assert.Equal(1, Count("SparrowMustFlyMessage"));
        Assert.False(trigger.activeSelf);
        Run(3f);
        Assert.True(clips.IsPlaying("SparrowFly"));
        Assert.Equal(1, Count("IncrementScore"));

        // The TNT goes off about 4 s later: one smoke burst, fire emission off, the TNT hidden,
        // and the confetti shown and thrown in +x.
        Run(4.1f);
        Assert.Equal(1, smoke.EmittedCount);
        Assert.False(fire.enableEmission);
        Assert.False(tnt.renderer.enabled);
        Assert.True(confetti[0].renderer.enabled);
        Assert.True(confetti[0].velocity.x > 0 && confetti[1].velocity.x > 0);
        // After a second the confetti loses its colliders but stays active, and it is destroyed
        // within the next 10 s.
        Run(1f);
        Assert.False(confetti[0].collider.enabled);
        Assert.True(confetti[0].gameObject.activeSelf);
        Run(10f);
        Assert.True(confetti[0].gameObject == null && confetti[1].gameObject == null);
        Assert.Empty(Debug.Errors);
    }

    [Fact]
    public void Job23_FiguresSnapOnAndScore_DisconnectFreesThem_TakingOneOutTakesItBack()
    {
        Listen("IncrementCount", "IncrementScore", "DecrementScore");
        var table = Obj("Table");
        var a = Figure("FigureA", table, 3f);
        var b = Figure("FigureB", table, 8f);
        var dockA = Obj("DockA");
        Add<FixedJointDistanceConnector>(dockA, "Target", a, "ConnectMessage", "IncrementCount");
        var dockB = Obj("DockB", null, 5f, 0);
        // DockA takes its figure as a kinematic child, while DockB holds its figure with a
        // FixedJoint.
        Add<FixedJointDistanceConnector>(dockB, "Target", b, "ConnectMessage", "IncrementCount", "MakeKinematic", false);
        var counter = Obj("Counter");
        var sound = Sound(counter, 0.3f);
        Add<FigureCounter>(counter, "_incrementScore", true, "_decrementScore", true, "_countFigureForMessaging", 2);
        Add<FigureAudioController>(counter);
        var zone = Obj("LoadZone");
        Add<TriggerMessenger>(zone, "TriggerExitMessage", "DecrementCount");
        Play();
        // While deactivated the docks ignore figures in range, so no count arrives before
        // activation.
        SceneMessenger.Instance.Send("fixedJointConnectorDeactivate");
        a.transform.position = new Vector3(0.5f, 0, 0);
        b.transform.position = new Vector3(5.5f, 0.2f, 0);
        Run(0.1f);
        Assert.Equal(0, Count("IncrementCount"));

        SceneMessenger.Instance.Send("fixedJointConnectorActivate");
        Run(0.3f);
        Assert.Equal(2, Count("IncrementCount"));
        Assert.Equal(2, sound.PlayCount);
        // The score goes up once, when the count reaches _countFigureForMessaging 2.
        Assert.Equal(1, Count("IncrementScore"));
        Assert.Same(dockA.transform, a.transform.parent);
        Assert.True(a.rigidbody.isKinematic);
        Assert.Equal(0f, a.transform.localPosition.x, 3);
        Assert.Same(b.rigidbody, dockB.GetComponent<FixedJoint>().connectedBody);
        // B moves from (5.5, 0.2) onto the dock at (5, 0, 0).
        Assert.Equal(new Vector3(5, 0, 0), b.transform.position);

        SceneMessenger.Instance.Send("fixedJointConnectorDisconnect");
        EngineHost.Step();
        Assert.Same(table.transform, a.transform.parent);
        Assert.False(a.rigidbody.isKinematic);
        Assert.Null(dockB.GetComponent<FixedJoint>());
        // Taking a figure out of the load zone sends DecrementCount, and that takes the score
        // back.
        Contact(zone, "OnTriggerExit", a.collider);
        Assert.Equal(1, Count("DecrementScore"));
        Assert.Empty(Debug.Errors);
    }
}
