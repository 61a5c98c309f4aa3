using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class WiringTests : SceneTest
{
    static Collider Col(string name)
    {
        return Add<BoxCollider>(Obj(name));
    }

    [Fact]
    public void Job01_SceneWiring_ContactsAndMessagesSwitchThings()
    {
        // Only listened names are recorded in Sent, in send order.
        Listen("truckIn", "truckOut", "groupIn");
        Collider truck = Col("Truck"), other = Col("Other"), exit = Col("Exit"), plain = Col("Plain"), filtered = Col("Filtered"), lamp = Col("Lamp");
        var zone = Add<TriggerMessenger>(Obj("Zone"), "Target", truck, "TriggerEnterMessage", "truckIn", "TriggerExitMessage", "truckOut");
        var group = Add<TriggerMessengerForGroups>(Obj("Group"), "Targets", new[] { other }, "TriggerEnterMessage", "groupIn", "DeactivateOnEnter", true);
        var seen = new List<Collider>();
        Add<TriggerEventsTranslator>(zone.gameObject).On_TriggerEnter += seen.Add;
        var delegator = Add<MessageDelegator>(zone.gameObject);
        delegator.OnTriggerExitMessage += seen.Add;
        delegator.OnCollisionEnterMessage += c => seen.Add(c.collider);
        // The exit trigger starts off; the gate turns it on while the truck is inside and off
        // again when it leaves.
        exit.enabled = false;
        var gate = Add<TriggerSwitcher>(Obj("Gate"), "_truckTriggerForExit", exit, "_trukCollider", truck).gameObject;
        var thing = Obj("Thing");
        Add<ActivatorRecursive>(thing, "Active", false);
        GameObject a = Obj("A"), b = Obj("B");
        Add<ColliderDisabler>(plain.gameObject);
        Add<ColliderDisabler>(filtered.gameObject, "_checkingDisableMessageSender", true, "_goalDisableMessageSender", new[] { a },
            "_checkingEnableMessageSender", true, "_goalEnableMessageSender", new[] { a });
        var touch = Obj("EasyTouch");
        Add<EasyTouch>(touch);
        Add<EasyTouchMessageController>(touch);
        var light = Add<tk2dSprite>(Obj("Light"));
        var lightRenderer = Add<MeshRenderer>(light.gameObject);
        Add<VisibleController>(Obj("Switch"), "_collider", lamp, "_sprite", light);
        var faller = Obj("Faller");
        Add<SelfDestroyer>(faller, "YLimit", -5f);
        Add<IgnoreCollisionList>(Obj("Ignore"), "_originCollider", truck, "_ignoredCollider", new[] { other },
            "_originCollider1", other, "_ignoredCollider1", new Collider[0]);
        Play();

        // Contacts: only the target collider makes the named message, with the messenger as sender and the collider as data.
        Contact(zone.gameObject, "OnTriggerEnter", other);
        // The translator and delegator see every collider, so seen ends as other, truck, truck,
        // other even though only the truck makes messages.
        Contact(zone.gameObject, "OnTriggerEnter", truck);
        Contact(zone.gameObject, "OnTriggerExit", truck);
        Contact(zone.gameObject, "OnCollisionEnter", new Collision(other));
        Contact(group.gameObject, "OnTriggerEnter", truck);
        Contact(group.gameObject, "OnTriggerEnter", other);
        // Other on the zone and the truck on the group are not targets, so they add nothing.
        Assert.Equal(new[] { "truckIn", "truckOut", "groupIn" }, Sent);
        Assert.Equal(new object[] { zone, truck, zone, truck, group, other },
            SentMessages.SelectMany(m => new[] { m.Sender, m.Data }));
        Assert.Equal(new[] { other, truck, truck, other }, seen);
        // DeactivateOnEnter switches the group object off after its message.
        Assert.False(group.gameObject.activeSelf);
        Contact(gate, "OnTriggerEnter", truck);
        Assert.True(exit.enabled);
        Contact(gate, "OnTriggerExit", truck);
        Assert.False(exit.enabled);
        // The first ignore pair is applied at start; the second pair has an empty list and ignores
        // nothing.
        Assert.True(Physics.IsIgnored(other, truck));

        var m = SceneMessenger.Instance;
        Assert.False(thing.activeSelf);
        m.Send("activateThing");
        Assert.True(thing.activeSelf);
        m.Send("deactivateThing");
        Assert.False(thing.activeSelf);

        // The filtered collider obeys only messages whose data names A.
        m.Send("DisableCollider", this, b);
        // The plain collider obeys any DisableCollider message.
        Assert.Equal((false, true), (plain.enabled, filtered.enabled));
        m.Send("DisableCollider", this, a);
        Assert.False(filtered.enabled);
        m.Send("EnableCollider", this, new[] { b });
        Assert.Equal((true, false), (plain.enabled, filtered.enabled));
        m.Send("EnableCollider", this, new[] { a });
        Assert.True(filtered.enabled);

        // Each tap flips the light; while easy touch is disabled the tap does nothing, so only the
        // third tap turns it back on.
        Tap(lamp.gameObject);
        Assert.False(lightRenderer.enabled);
        m.Send("easyTouchDisable");
        Tap(lamp.gameObject);
        Assert.False(lightRenderer.enabled);
        m.Send("easyTouchEnable");
        Tap(lamp.gameObject);
        Assert.True(lightRenderer.enabled);

        Assert.True(faller != null);
        // Below YLimit of -5 the object destroys itself on the next step.
        faller.transform.position = new Vector3(0, -6, 0);
        EngineHost.Step();
        // A destroyed Unity object compares equal to null.
        Assert.True(faller == null);
        Assert.Empty(Debug.Errors);
    }

    class Owner
    {
        internal readonly List<string> Got = new List<string>();

        internal void A(SceneMessage m)
        {
            Got.Add("A");
        }

        internal void B(SceneMessage m)
        {
            Got.Add("B");
        }
    }

    [Fact]
    public void SceneMessenger_Send_ReachesHandlersOfThatNameInSubscriptionOrderWithOneMessage()
    {
        var m = SceneMessenger.Instance;
        var got = new List<(int, SceneMessage)>();
        // Subscribing out of numeric order shows handlers run in subscription order, not sorted.
        foreach (int k in new[] { 2, 0, 1 })
        {
            m.Subscribe("go", msg => got.Add((k, msg)));
        }
        m.Subscribe("other", msg => got.Add((9, msg)));
        object sender = new object(), data = 5;
        m.Send("go", sender, data);
        Assert.Equal(new[] { 2, 0, 1 }, got.Select(g => g.Item1));
        // All handlers receive the same message object.
        Assert.All(got, g => Assert.Same(got[0].Item2, g.Item2));
        Assert.Same(sender, got[0].Item2.Sender);
        Assert.Same(data, got[0].Item2.Data);
        got.Clear();
        m.Send("go", sender);
        m.Send("nobody");
        // Three: the go handlers ran once with no data, the handler for other never ran, and a
        // name with no subscribers is ignored.
        Assert.Equal(3, got.Count);
        Assert.Null(got[0].Item2.Data);
    }

    [Fact]
    public void SceneMessenger_UnsubscribeByOwner_DropsAllItsHandlersOnly_AndMissingOnesAreIgnored()
    {
        var m = SceneMessenger.Instance;
        Owner x = new Owner(), y = new Owner();
        m.Subscribe("one", x.A);
        m.Subscribe("two", x.B);
        m.Subscribe("one", y.A);
        m.Subscribe("two", y.B);
        m.Unsubscribe(x);
        // Repeating an unsubscribe, or removing a handler never added under that name, is ignored.
        m.Unsubscribe(x);
        m.Unsubscribe("one", x.B);
        m.Unsubscribe("none", y.A);
        m.Send("one");
        m.Send("two");
        Assert.Empty(x.Got);
        Assert.Equal(new[] { "A", "B" }, y.Got);
        m.Unsubscribe("one", y.A);
        m.Send("one");
        m.Send("two");
        Assert.Equal(new[] { "A", "B", "B" }, y.Got);
    }

    [Fact]
    public void SceneMessenger_HandlersChangingSubscriptionsDuringSend_DoNotBreakIt()
    {
        var m = SceneMessenger.Instance;
        var log = new List<string>();
        Action<SceneMessage> second = _ => log.Add("second"), third = _ => log.Add("third"), late = _ => log.Add("late");
        Action<SceneMessage> first = null;
        // Changes made during a send: the removed second is skipped at once, and the added late
        // runs only from the next send.
        first = _ =>
        {
            log.Add("first");
            m.Unsubscribe("s", first);
            m.Unsubscribe("s", second);
            m.Subscribe("s", late);
        };
        m.Subscribe("s", first);
        m.Subscribe("s", second);
        m.Subscribe("s", third);
        m.Send("s");
        Assert.Equal(new[] { "first", "third" }, log);
        log.Clear();
        m.Send("s");
        Assert.Equal(new[] { "third", "late" }, log);
    }

    [Fact]
    public void SceneMessenger_SameHandlerAndNameTwice_KeepsOneSubscription()
    {
        var m = SceneMessenger.Instance;
        var o = new Owner();
        m.Subscribe("beep", o.A);
        // The same handler under the same name is kept once; under another name it is a separate
        // subscription.
        m.Subscribe("beep", o.A);
        m.Subscribe("honk", o.A);
        m.Send("beep");
        Assert.Single(o.Got);
        m.Unsubscribe("beep", o.A);
        m.Send("beep");
        m.Send("honk");
        Assert.Equal(2, o.Got.Count);
    }
}
