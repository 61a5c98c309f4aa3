using System.Collections.Generic;
using UnityEngine;
using Xunit;

public class RocketForestTests : SceneTest
{
    // An object with a renderer and a tk2d sprite whose collection holds these sprite names.
    static tk2dSprite Sprite(string name, GameObject parent, params string[] names)
    {
        var go = Obj(name, parent);
        Add<MeshRenderer>(go);
        var s = Add<tk2dSprite>(go);
        // The collection holds these names, so the controllers can switch sprites by name.
        s.Collection = new tk2dSpriteCollectionData(names);
        return s;
    }

    static Animation Anim(GameObject go, float length, bool loop = false)
    {
        var a = Add<Animation>(go);
        a.AddClip(AnimationClip.Make(length, loop), "Clip");
        return a;
    }

    [Fact]
    public void Job20_RocketTargets_TapPlacesCrossRocketHitsTargetDrops_ThirdHitScores()
    {
        var screen = Obj("Screen");
        // The launcher sits at (0, -4), so the expected turn is atan2(y + 4, x): 63.4 degrees for
        // a target at (3, 2).
        var launcher = Obj("Launcher", null, 0, -4);
        Add<RocketLauncherController>(launcher, "_objectsToRotate", new List<GameObject> { screen });
        var slot = Obj("Slot", null, 0, -3.5f); // beside the turning launcher: the rocket flies unturned
        // "kapsyla" is the flying rocket, "klyaksa" the hit.
        var rocket = Sprite("Rocket", slot, "kapsyla", "klyaksa");
        Add<AudioSource>(rocket.gameObject).clip = new AudioClip("Whoosh", 1);
        Add<TransformTranslateController>(rocket.gameObject);
        Add<RocketController>(rocket.gameObject, "_rocket", rocket.gameObject, "_rocketParent", slot.transform);
        var targets = new GameObject[3];
        var boards = new Collider[3];
        var lamps = new GameObject[3];
        for (int i = 0; i < 3; i++)
        {
            // Targets stand at x = -3, 0 and 3, at height 2.
            targets[i] = Obj("Target" + i, null, 3 * i - 3, 2);
            // Each target's clip loops for 2 s.
            Anim(targets[i], 2, true);
            Add<TransformTranslateController>(targets[i]);
            // Positions are world positions, so each board sits exactly on its target.
            boards[i] = Add<BoxCollider>(Obj("Board" + i, targets[i], 3 * i - 3, 2));
            lamps[i] = Obj("Lamp" + i);
            lamps[i].SetActive(false);
        }
        // Targets drop to the origin, hence the expected height of 0.
        var fall = Obj("FallDown", null, 0, 0);
        var cross = Obj("Cross");
        var crossSprite = Sprite("CrossSprite", cross);
        Add<AdvancedTargetController>(cross, "_screen", screen, "_targetsColliders", boards, "_lamps", lamps, "_cross", crossSprite, "_fallDownTarget", fall.transform);
        Play();
        Listen("IncrementScore");

        for (int i = 0; i < 3; i++)
        {
            Assert.Equal(0, Count("IncrementScore"));
            // A touch on the screen turns the launcher to it; the tap places the cross and launches.
            Vector3 p = targets[i].transform.position;
            EasyTouch.Press(screen, p);
            // One frame between press and release lets the launcher turn before the tap fires.
            EngineHost.Step();
            EasyTouch.Release();
            Assert.Equal(Mathf.Atan2(p.y + 4, p.x) * 180 / Mathf.PI, launcher.transform.eulerAngles.z, 1);
            Assert.True(Vector3.Distance(p, cross.transform.position) < 0.001f && crossSprite.renderer.enabled);
            // The rocket leaves its slot while flying.
            Assert.Null(rocket.transform.parent);
            // The cross's trigger is told it overlaps this target's board.
            Contact(cross, "OnTriggerEnter", boards[i]);

            // The rocket reaches the cross, lights the lamp and sticks to the target while it drops.
            Run(1f);
            Assert.True(lamps[i].activeSelf);
            Assert.Equal("klyaksa", rocket.SpriteName);
            Assert.Same(targets[i].transform, rocket.transform.parent);
            // After the drop the target hides, the rocket returns to its slot as "kapsyla" and the
            // cross hides.
            Run(2f);
            Assert.False(targets[i].activeSelf);
            Assert.Equal(0f, targets[i].transform.position.y, 1);
            Assert.Same(slot.transform, rocket.transform.parent);
            Assert.Equal("kapsyla", rocket.SpriteName);
            Assert.False(crossSprite.renderer.enabled);
        }
        // Only the third hit scores, and only once.
        Assert.Equal(1, Count("IncrementScore"));
        Assert.Empty(Debug.Errors);
    }

    [Theory]
    [InlineData(true)]
    [InlineData(false)]
    public void Job21_ForestFire_CarStartsCountdown_FiresOutInTimeStopIt_TooLateFails(bool putOut)
    {
        var car = Add<BoxCollider>(Obj("Car"));
        var trees = Obj("SmallTrees");
        // The 3 s tree animations are the countdown: past 3 s the trees fail.
        var treesAnim = Anim(trees, 3);
        var pair = new EggFailureController.EggFirePair
        {
            EggUp = Sprite("EggUp", trees), EggDown = Sprite("EggDown", trees), Fire = Add<ParticleSystem>(Obj("Fire", trees)),
            Smoke = Add<ParticleSystem>(Obj("Smoke", trees)), FailEffect = Add<ParticleSystem>(Obj("Burst", trees))
        };
        Add<EggFailureController>(trees, "_eggFirePair", new[] { pair }, "_car", car, "_treesOnFireAnimation", treesAnim);
        var bigTree = Obj("BigTree");
        var bigAnim = Anim(bigTree, 3);
        var fire = Add<ParticleSystem>(Obj("BigFire", bigTree));
        var bird = Sprite("Bird", bigTree);
        var failSprite = Sprite("BirdFail", bigTree);
        // The falling bird stays hidden until the tree fails.
        failSprite.renderer.enabled = false;
        var birdFail = Add<tk2dSpriteAnimator>(failSprite.gameObject);
        birdFail.AddClip("Fall", 10, 20);
        Add<BirdFailureController>(bigTree, "_carCollider", car, "_firedTreeAnimation", bigAnim, "_fire", fire,
            "_smoke", Add<ParticleSystem>(Obj("BigSmoke", bigTree)), "_finalEffect", Add<ParticleSystem>(Obj("Feathers", bigTree)),
            "_birdBody", bird, "_birdEyes", Sprite("BirdEyes", bigTree), "_birdFail", birdFail);
        var finish = Obj("Finish");
        Add<FinishController>(finish, "_carCollider", car);
        Play();
        Listen("TurnEggBoundsOn", "TurnBigTreeBoundsOn", "OnSmallTreesFailure", "OnBigTreeFailure", "OnFinishAchieved");

        // Nothing counts down before the car arrives.
        Run(4f);
        Assert.Empty(Sent);
        Contact(trees, "OnTriggerEnter", car);
        Contact(bigTree, "OnTriggerEnter", car);
        Assert.Equal(new[] { "TurnEggBoundsOn", "TurnBigTreeBoundsOn" }, Sent);
        Run(2f);
        if (putOut)
        {
            // A zero emission rate counts as the fire being out; one frame lets the controllers
            // see it.
            pair.Fire.emissionRate = 0;
            fire.emissionRate = 0;
        }
        EngineHost.Step();
        Assert.Equal(!putOut, treesAnim.isPlaying);
        Assert.Equal(!putOut, bigAnim.isPlaying);

        // By 3.5 s the countdown has passed, so only fires left burning fail.
        Run(1.5f);
        Assert.Equal(putOut ? 0 : 1, Count("OnSmallTreesFailure"));
        Assert.Equal(putOut ? 0 : 1, Count("OnBigTreeFailure"));
        Assert.Equal(putOut, pair.EggUp.renderer.enabled && pair.EggDown.renderer.enabled);
        Assert.Equal(putOut ? 0 : 20, pair.FailEffect.EmittedCount);
        Assert.Equal(putOut, bird.renderer.enabled);
        Assert.Equal(!putOut, failSprite.renderer.enabled && birdFail.IsPlaying("Fall") && !fire.enableEmission);

        Contact(finish, "OnTriggerEnter", car);
        Assert.Equal(1, Count("OnFinishAchieved"));
        Assert.Empty(Debug.Errors);
    }
}
