using UnityEngine;
using Xunit;

public class PurchaseTests : SceneTest
{
    /// <summary>
    /// The locked locker opens this link only once the gate is solved.
    /// </summary>
    const string Link = "http://apps.example/firefighters";
    MathUnlocker _gate;
    GameObject _window, _buy, _form;
    tk2dTextMesh _price;

    // A lock over an item of the shipped configuration: its sprite is greyed while locked, the lock hides when unlocked.
    static GameObject Locker(string id, PurchaseWindowController window = null, bool gate = true)
    {
        var go = Obj("Locker-" + id);
        Add<LockerController>(go, "_purchaseId", id, "_sprites", new[] { Add<tk2dSprite>(Obj("Sprite", go)) },
            "_purchaseWindowController", window, "_useChildProtection", gate);
        return go;
    }

    /// <summary>
    /// A locker counts as greyed when its sprite's red channel is below 0.7.
    /// </summary>
    static bool Grey(GameObject locker)
    {
        return locker.GetComponentInChildren<tk2dSprite>().color.r < 0.7f;
    }

    // The shop scene: store set-up, gate, purchase window, subscribe form, and a locker of each type.
    GameObject[] Shop()
    {
        Add<SmartIAPInitialization>(Obj("IAP"));
        _gate = GateRulesTests.BuildGate();
        _window = Obj("PurchaseWindow");
        _buy = Obj("Buy", _window);
        _price = Add<tk2dTextMesh>(Obj("Price", _window));
        var window = Add<PurchaseWindowController>(Obj("Purchases"), "_purchaseWindow", _window,
            "_closeButton", Obj("Close", _window), "_purchaseButton", _buy, "_price", _price);
        // The window and form start hidden, so an active one proves the locker opened it.
        _window.SetActive(false);
        _form = Obj("Form");
        Add<SubscribeController>(Obj("Subscribe"), "_form", _form, "_email", Add<tk2dUITextInput>(Obj("Email", _form)),
            "_confirmAge", Add<tk2dUIToggleControl>(Obj("Age", _form)));
        _form.SetActive(false);
        return new[] { Locker("free"), Locker("full", window), Locker("locked"), Locker("subscribe") };
    }

    /// <summary>
    /// Acts as a relaunch: the engine is cleared, prefs are read back from storage, and the next
    /// scene loads afresh.
    /// </summary>
    static void Restart()
    {
        EngineHost.Reset();
        PlayerPrefs.Reload();
        EngineHost.Loading = true;
    }

    [Fact]
    public void Job03_LockedContent_InAppUnlocksOnlyOnReportedPurchase()
    {
        SmartIAP.SetItem("full_version", "0.99", "USD");
        var l = Shop();
        Play();
        var agent = SmartIAPAgent.Current;
        Assert.True(agent != null && agent.gameObject.activeSelf);
        Assert.Equal(SmartIAPStoreSelection.GooglePlay, agent.store);
        Assert.Equal("", agent.googlePlayPublicKey);
        Assert.Contains("full_version", agent.nonconsumableProductSkus);
        // The free item is never locked, so its locker hides at start; the other three stay
        // greyed.
        Assert.False(l[0].activeSelf);
        Assert.True(l[1].activeSelf && Grey(l[1]) && Grey(l[2]) && Grey(l[3]));

        // With the gate on, nothing opens until the puzzle is solved.
        Tap(l[2]);
        Assert.Empty(Application.OpenedUrls);
        GateRulesTests.Solve(_gate);
        Assert.Equal(new[] { Link }, Application.OpenedUrls);
        Tap(l[3]);
        GateRulesTests.Solve(_gate);
        Assert.True(_form.activeSelf);

        Tap(l[1]);
        Assert.True(GateRulesTests.Shown(_gate));
        Assert.False(_window.activeSelf);
        GateRulesTests.Solve(_gate);
        Assert.True(_window.activeSelf);
        Assert.Equal("0.99 USD", _price.text);
        // Buying sends the request and closes the window, but the lock stays until the store
        // reports the purchase.
        Tap(_buy);
        Run(1);
        Assert.Equal(new[] { "full_version" }, SmartIAP.PurchaseRequests);
        Assert.False(_window.activeSelf);
        Assert.True(l[1].activeSelf);

        // Only the reported purchase unlocks, and the unlock survives a relaunch.
        SmartIAPAgent.ReportPurchase("full_version");
        Assert.False(l[1].activeSelf);
        Restart();
        l = Shop();
        Play();
        Assert.False(l[1].activeSelf);
        Assert.Empty(Debug.Errors);
    }

    [Fact]
    public void Locker_WithoutGateOrWindow_EachTypeActsAtOnce_UnknownIdLogs()
    {
        // Listening proves that no gate or form is shown without child protection.
        Listen(MathUnlocker.ShowMessage, SubscribeController.OpenSubscribeFormMessage);
        var l = new[] { Locker("free", null, false), Locker("full", null, false), Locker("locked", null, false),
            Locker("subscribe", null, false), Locker("nope", null, false) };
        Play();
        Assert.False(l[0].activeSelf);
        Assert.False(Grey(l[4]));
        // Every other locker stays on its tap: acting is not unlocking.
        for (int i = 1; i < 5; i++)
        {
            Tap(l[i]);
            Assert.True(l[i].activeSelf);
        }
        Assert.Equal(0, Count(MathUnlocker.ShowMessage));
        Assert.Equal(new[] { "full_version" }, SmartIAP.PurchaseRequests);
        Assert.Equal(new[] { Link }, Application.OpenedUrls);
        Assert.Equal(1, Count(SubscribeController.OpenSubscribeFormMessage));
        // Both errors carry the unknown id's message, since every other id is handled.
        Assert.Equal(new[] { "Purchase id incorrect!", "Purchase id incorrect!" }, Debug.Errors);
    }

    [Fact]
    public void Locker_UnpaidStore_StaysLocked_ThroughSubscriptionAndRestart()
    {
        var full = Locker("full", null, false);
        var sub = Locker("subscribe", null, false);
        Play();
        Tap(full);
        Run(1);
        Assert.Single(SmartIAP.PurchaseRequests);
        // Subscribing unlocks only the subscribe locker; the full version still waits for the
        // store.
        PlayerPrefs.SetString(ForParentsHelper.Instance.PrefKeySubscribeEmail, "parent@example.com");
        SceneMessenger.Instance.Send(SubscribeController.SubscribedMessage);
        Assert.False(sub.activeSelf);
        Assert.True(full.activeSelf);
        Restart();
        full = Locker("full", null, false);
        Play();
        Assert.True(full.activeSelf && Grey(full));
        // A request the store never reported writes no "purchased" pref.
        Assert.Equal(-1, PlayerPrefs.GetInt("purchased", -1));
    }
}
