using UnityEngine;
using Xunit;

public class SubscribeTests : SceneTest
{
    MathUnlocker _gate;
    GameObject _form, _button, _locker;
    tk2dUITextInput _email;
    tk2dUIToggleControl _age;

    public SubscribeTests()
    {
        // SubscribeShown is static, so without this reset a test that runs after another would
        // start with the form already counted as shown.
        FTSubscribeCounter.SubscribeShown = false; // a new app run
    }

    // The start scene: gate, the parents' form (asks the gate at start) and a Subscribe-type locker.
    void Build()
    {
        _gate = GateRulesTests.BuildGate();
        _form = Obj("Form");
        _email = Add<tk2dUITextInput>(Obj("Email", _form));
        _age = Add<tk2dUIToggleControl>(Obj("Age", _form));
        _button = Obj("SubscribeButton", _form);
        Obj("CloseSubscribe", _form);
        // The controller reaches the form, address field and age toggle only through these
        // serialized names.
        Add<FTSubscribeController>(Obj("Subscribe"), "_form", _form, "_email", _email, "_confirmAge", _age);
        // The form starts hidden so the test can prove it opens only after the gate is solved.
        _form.SetActive(false);
        _locker = Obj("Locker");
        Add<LockerController>(_locker, "_purchaseId", "subscribe", "_sprites", new tk2dSprite[0]);
    }

    void Type(string address, bool adult)
    {
        _email.Text = address;
        _age.IsOn = adult;
        Tap(_button);
    }

    [Fact]
    public void Job04_ParentsSubscription_GoodAddressIsSavedAndUnlocks()
    {
        string key = ForParentsHelper.Instance.PrefKeySubscribeEmail;
        // Listen runs before Build and Play so that messages sent at start are counted too.
        Listen(MathUnlocker.ShowMessage, SubscribeController.SubscribedMessage);
        Build();
        Play();
        Assert.True(GateRulesTests.Shown(_gate));
        GateRulesTests.Solve(_gate);
        Run(0.5f);
        Assert.True(_form.activeSelf);
        // Solving the gate opens the form in place and loads no level.
        Assert.Empty(EngineHost.LoadedLevels);
        // The same scene loaded again in this run does not ask again.
        var again = Obj("SubscribeAgain");
        Add<FTSubscribeController>(again, "_form", _form, "_email", _email, "_confirmAge", _age);
        EngineHost.Step();
        Object.Destroy(again);
        EngineHost.Step();
        // One ShowMessage in total shows the second controller did not ask the gate again.
        Assert.Equal(1, Count(MathUnlocker.ShowMessage));

        // The first try has no dot after the domain and the second has the age box off; neither
        // may save or unlock.
        Type("parent@example", true);
        Type("parent@example.com", false);
        Assert.True(_form.activeSelf && _locker.activeSelf);
        Assert.Equal(0, Count(SubscribeController.SubscribedMessage));
        Assert.Equal("", PlayerPrefs.GetString(key, ""));
        Type("parent@example.com", true);
        Assert.False(_form.activeSelf || _locker.activeSelf);
        Assert.Equal(1, Count(SubscribeController.SubscribedMessage));
        Assert.Equal("parent@example.com", PlayerPrefs.GetString(key, ""));
        Assert.Empty(Debug.Errors);
    }

    [Fact]
    public void Subscribe_GateClosedUnsolved_LoadsMain()
    {
        Build();
        Play();
        Tap((GameObject)Get(_gate, "_closeButton"));
        Assert.False(_form.activeSelf);
        Run(0.5f);
        // Closing the gate unsolved skips the form and, after the wait, loads Main.
        Assert.Equal(new[] { "Main" }, EngineHost.LoadedLevels);
    }

    /// <summary>
    /// Null and empty input must give false rather than throw.
    /// </summary>
    [Theory]
    [InlineData("parent@example.com", true)]
    [InlineData("a.b+c@mail.example.org", true)]
    [InlineData(null, false)]
    [InlineData("", false)]
    [InlineData("parent.example.com", false)]
    [InlineData("@example.com", false)]
    [InlineData("parent@example", false)]
    [InlineData("parent@example.", false)]
    [InlineData("parent@.com", false)]
    [InlineData("a@b@example.com", false)]
    [InlineData("par ent@example.com", false)]
    public void IsValidEmail_AcceptsPlainAddressesOnly(string address, bool valid)
    {
        Assert.Equal(valid, ForParentsHelper.IsValidEmail(address));
    }
}
