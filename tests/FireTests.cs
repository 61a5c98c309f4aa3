using System;
using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class FireTests : SceneTest
{
    // A fire as the scenes hold it: FireController over its children "Fire" and "Smoke".
    internal static Extintion.FireSmokePair Pair(string name, GameObject parent = null)
    {
        var go = Obj(name, parent);
        var pair = new Extintion.FireSmokePair();
        Set(pair, "Fire", Add<ParticleSystem>(Obj("Fire", go)));
        Set(pair, "Smoke", Add<ParticleSystem>(Obj("Smoke", go)));
        Add<FireController>(go);
        return pair;
    }

    internal static ParticleSystem Part(Extintion.FireSmokePair pair, string part = "Fire")
    {
        return (ParticleSystem)Get(pair, part);
    }

    // Water particles hitting the pair's fire, more than enough to put it out.
    internal static void Hose(GameObject water, Extintion.FireSmokePair pair)
    {
        for (int i = 0; i < 150; i++)
        {
            // The collided object is the pair's Fire child; hits on other objects match no pair.
            water.SendMessage("OnParticleCollision", Part(pair).gameObject);
        }
    }

    [Fact]
    public void Job10_FireGrowsAndStops_WaterPutsPairOutOnce()
    {
        Listen("ExtintionFinish");
        var a = Pair("FireA");
        var b = Pair("FireB");
        var water = Obj("Water");
        Add<Extintion>(water, "FireSmokePairs", new[] { a, b });
        Play();
        SceneMessenger.Instance.Send("startFire");
        Assert.Equal(0.5f, Part(a).emissionRate);
        Run(6.1f);
        // b is read here: both pairs grow, from 0.5 at start to 1.5 after 6.1 s.
        Assert.Equal(1.5f, Part(b).emissionRate);
        Hose(water, a);
        Assert.Equal(1, Count("ExtintionFinish"));
        // The sender is the pair itself, not its Fire object.
        Assert.Same(a, SentMessages[0].Sender);
        // Smoke stops at once on extinction; the fire itself is checked 3.5 s later.
        Assert.False(Part(a, "Smoke").isPlaying);
        Run(3.5f);
        // The fire stays out (its growth goes on) and its sound has faded; the other one burns on.
        Assert.False(Part(a).isPlaying);
        Assert.True(Part(a).gameObject.transform.parent.gameObject.audio.volume <= 0);
        Assert.True(Part(b).isPlaying && Part(b, "Smoke").isPlaying);
        SceneMessenger.Instance.Send("stopFire");
        // stopFire stops fire and smoke together at once; the sound fades within 1 s.
        Assert.False(Part(b).isPlaying || Part(b, "Smoke").isPlaying);
        Run(1f);
        Assert.True(Part(b).gameObject.transform.parent.gameObject.audio.volume <= 0);
        // Started again, the fire has its sound back.
        SceneMessenger.Instance.Send("startFire");
        // Restarting sets full volume at once, with no fade in.
        Assert.Equal(1f, Part(b).gameObject.transform.parent.gameObject.audio.volume);
        // stopFire is not an extinction, so the count stays at 1.
        Assert.Equal(1, Count("ExtintionFinish"));
        Assert.Empty(Debug.Errors);
    }

    [Fact]
    public void Job10_HydrantSpraysWhileHeld_WaterPushesBlock_WashingScoresOnce()
    {
        Listen("IncrementScore", "OnFollowPoint", "OnFollowPlayer", "DisableWater");
        var water = Obj("Water");
        var emitter = Add<ParticleEmitter>(water);
        Add<WaterAudioController>(water, "_waterSound", new AudioClip("water", 1f));
        var hydrant = Obj("Hydrant");
        var spray = Obj("SprayPoint");
        Add<HydrantController>(hydrant, "_water", water, "_pointToFollow", spray.transform);
        var fountain = Obj("Fountain");
        Add<WaterFountainController>(fountain);
        var block = Obj("Block");
        block.layer = LayerMask.NameToLayer("FireBlock");
        var body = Add<Rigidbody>(block);
        var block2 = Obj("Block2");
        block2.layer = block.layer;
        var body2 = Add<Rigidbody>(block2);
        var wall = Obj("Wall");
        var nozzle = Obj("Nozzle");
        var jet = Add<ParticleEmitter>(Obj("Jet"));
        var stopper = Add<BoxCollider>(Obj("Stopper"));
        Add<WaterDisabler>(nozzle, "_water", jet, "_waterDisabler", stopper);
        var tip = Obj("Tip");
        var tipJet = Add<ParticleEmitter>(Obj("TipJet"));
        Add<TipWaterDisabler>(Obj("TipHolder"), "_water", tipJet, "_waterDisabler", Add<BoxCollider>(Obj("TipStopper")), "_tip", tip);
        var animal = Obj("Animal");
        var dirt = Add<tk2dSprite>(Obj("Dirt", animal));
        Add<AnimalWashingController>(animal, "_waterFontain", fountain, "_dirt", dirt);
        Play();

        Assert.Equal(0f, emitter.maxEmission);
        EasyTouch.Press(hydrant, hydrant.transform.position);
        EngineHost.Step();
        // One step after the press the emitter is at 50.
        Assert.Equal(50f, emitter.maxEmission);
        Assert.True(water.audio.isPlaying);
        Assert.Equal(new[] { "OnFollowPoint" }, Sent);
        Assert.Same(spray.transform, SentMessages[0].Sender);
        EasyTouch.Release();
        Run(0.2f);
        Assert.Equal(0f, emitter.maxEmission);
        // Within 0.2 s of release the water is off and its sound has faded.
        Assert.True(water.audio.volume <= 0);
        Assert.Equal(1, Count("OnFollowPlayer"));
        // The nozzle sprays once its pipe check finds no pipe in the way, until let go.
        EasyTouch.Press(nozzle, nozzle.transform.position);
        Run(0.3f);
        Assert.Equal(300f, jet.maxEmission);
        EasyTouch.Release();
        Assert.Equal(0f, jet.maxEmission);
        // Release turns the spray off at once, hides the stopper and sends DisableWater.
        Assert.False(stopper.gameObject.activeSelf);
        Assert.Equal(1, Count("DisableWater"));
        // A quick tap, let go before the pipe check, leaves the nozzle and the tip dry.
        foreach (var held in new[] { nozzle, tip })
        {
            EasyTouch.Press(held, held.transform.position);
            EngineHost.Step();
            EasyTouch.Release();
            Run(0.3f);
        }
        Assert.Equal(0f, jet.maxEmission);
        Assert.Equal(0f, tipJet.maxEmission);

        // Hits in quick succession build up the push on blocks in the FireBlock layer only, also
        // when the water goes from one block to another.
        for (int i = 0; i < 4; i++)
        {
            fountain.SendMessage("OnParticleCollision", block);
            fountain.SendMessage("OnParticleCollision", wall);
            fountain.SendMessage("OnParticleCollision", block2);
            EngineHost.Step();
        }
        Assert.True(body.velocity.x > 0 && body2.velocity.x > 0);
        // The wall is not in the FireBlock layer, so it gets no FireBlock component.
        Assert.Null(wall.GetComponent<FireBlock>());

        for (int i = 0; i < 1000; i++)
        {
            animal.SendMessage("OnParticleCollision", fountain);
        }
        // Going by these checks, each hit takes about 0.0005 off alpha. 1000 hits leave about 0.5,
        // and the 2100 in all pass the 2000 needed to reach 0.
        Assert.InRange(dirt.color.a, 0.45f, 0.55f);
        Assert.Equal(0, Count("IncrementScore"));
        for (int i = 0; i < 1100; i++)
        {
            animal.SendMessage("OnParticleCollision", fountain);
        }
        Assert.True(dirt.color.a <= 0);
        // Scored once, only when the dirt is fully gone.
        Assert.Equal(1, Count("IncrementScore"));
        Assert.Empty(Debug.Errors);
    }

    [Theory]
    [InlineData(typeof(TankSceneController))]
    [InlineData(typeof(CurvedLadderCarSceneController))]
    [InlineData(typeof(AutoLadderGameController))]
    public void Job11_EachFireOut_ScoresOnce(Type scene)
    {
        Listen("IncrementScore");
        var a = Pair("FireA");
        var b = Pair("FireB");
        var water = Obj("Water");
        var game = Obj("Game").AddComponent(scene);
        Set(game, "_extintionScript", Add<Extintion>(water));
        Set(game, "_fireSmokePairs", new[] { a, b });
        bool ladder = scene == typeof(AutoLadderGameController);
        var cheese = ladder ? Add<Animation>(Obj("Cheese")) : null;
        // Only the ladder scene has the cheese animation; the others leave it unset.
        if (ladder)
        {
            cheese.AddClip(AnimationClip.Make(1f, true), "Shake");
            Set(game, "_cheeseAnimaiton", cheese);
        }
        Play();
        Hose(water, a);
        Assert.Equal(1, Count("IncrementScore"));
        Hose(water, b);
        Assert.Equal(2, Count("IncrementScore"));
        if (ladder)
        {
            cheese.Play("Shake");
            SceneMessenger.Instance.Send("MouseCathed");
            SceneMessenger.Instance.Send("MouseRescue");
            // MouseCathed and MouseRescue score once each (2 → 4) and stop the shake.
            Assert.Equal(4, Count("IncrementScore"));
            Assert.False(cheese.isPlaying);
        }
        Assert.Empty(Debug.Errors);
    }

    [Fact]
    public void Extintion_FinishesEachPairOnce_OtherPairUnaffected()
    {
        Listen("ExtintionFinish");
        var water = Obj("Water");
        var extintion = Add<Extintion>(water);
        var finished = new List<GameObject>();
        extintion.OnExtintionFinish += finished.Add;
        Play();
        // Before a scene hands its pairs over, water hits find none.
        water.SendMessage("OnParticleCollision", Obj("Wall"));
        var a = Pair("FireA");
        var b = Pair("FireB");
        extintion.FireSmokePairs = new[] { a, b };
        EngineHost.Step();
        Hose(water, a);
        Run(1f);
        // Hosing a finished pair again sends nothing more.
        Hose(water, a);
        Assert.Equal(1, Count("ExtintionFinish"));
        Assert.Equal(new[] { Part(a).gameObject }, finished);
        // b keeps its emission rate of 10 and its smoke while a goes out.
        Assert.Equal(10f, Part(b).emissionRate);
        Assert.True(Part(b, "Smoke").isPlaying);
        Hose(water, b);
        Assert.Equal(new object[] { a, b }, SentMessages.ConvertAll(m => m.Sender));
        Assert.Equal(new[] { Part(a).gameObject, Part(b).gameObject }, finished);
        Assert.Empty(Debug.Errors);
    }
}
