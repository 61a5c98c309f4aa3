using System;
using System.Collections.Generic;
using System.Linq;
using AssetsCore;
using UnityEngine;
using UnityEngine.Advertisements;
using Xunit;

public class RateAdsTests : MarketTest
{
    GameObject[] _stars = new GameObject[5];

    GameObject RateView()
    {
        for (int i = 0; i < _stars.Length; i++)
        {
            // Each star sits at its own x, so a press hits exactly one star.
            _stars[i] = Obj("Star" + i, null, i);
            Add<MeshRenderer>(Obj("Light", _stars[i]));
        }
        var view = Obj("RateUs");
        Add<RateUs>(view, "_stars", _stars);
        return view;
    }

    static void LoadCatalogue(string rootAttributes = "")
    {
        Catalogue(rootAttributes);
        Market();
    }

    [Theory]
    [InlineData(5, "http://rate.example/firefighters")]
    [InlineData(2, "mailto:info@apps.example?subject=")]
    public void Job06_RateUs_StarsLight_GateThenOpensRatingUrlOrMail(int stars, string url)
    {
        LoadCatalogue();
        Gate();
        GameObject view = RateView();
        Play();
        Assert.True(Until(() => Marketplace.IsLoad));
        // Pressing star n lights stars 1 to n, shown by each star's Light renderer.
        EasyTouch.Press(_stars[stars - 1], _stars[stars - 1].transform.position);
        EngineHost.Step();
        Assert.Equal(stars, _stars.Count(s => s.transform.GetChild(0).GetComponent<MeshRenderer>().enabled));
        EasyTouch.Release();
        EngineHost.Step();
        Assert.True(GateContent.activeSelf);
        // A wrong answer opens nothing and keeps the view up for another try.
        AnswerGate(false);
        Assert.Empty(Application.OpenedUrls);
        Assert.True(view.activeSelf);
        AnswerGate(true);
        // StartsWith, since the link may carry more after this prefix.
        Assert.StartsWith(url, Assert.Single(Application.OpenedUrls));
        Assert.Equal(1, PlayerPrefs.GetInt("RateUs"));
        Assert.False(view.activeSelf);
        Assert.Empty(Debug.Errors);
    }

    static void FirstCheckDaysAgo(int days)
    {
        // A negative count writes nothing, so the service's own first check records today as day
        // 0.
        if (days >= 0)
        {
            // ads_days holds the Unix-epoch day of the first check; subtracting backdates it, e.g.
            // day 20000 minus 3 gives 19997.
            PlayerPrefs.SetInt("ads_days", (int)DateTime.UtcNow.Subtract(new DateTime(1970, 1, 1)).TotalDays - days);
        }
    }

    static void Ads(int dayPeriod, params string[] locales)
    {
        Add<AdsService>(Obj("Ads"), "AdsId", "ads-id", "DayPeriod", dayPeriod, "Locales", new List<string>(locales));
    }

    static int CheckAndShow()
    {
        AdsService.Check();
        AdsService.Show();
        // Zero shows means Check left ads off.
        return Advertisement.ShownCount;
    }

    [Fact]
    public void Job07_Ads_CatalogueDayPeriodOverridesInspector_ShowOnlyWhenAllowed()
    {
        LoadCatalogue("dayPeriod=\"2\"");
        Ads(30);
        Play();
        Assert.True(Until(() => Marketplace.IsLoad));
        // A few frames after the catalogue loads, before the service is checked.
        Run(0.2f);
        Assert.Equal(0, CheckAndShow());
        // Three days ago exceeds the catalogue's period of 2, though the inspector's 30 would not.
        FirstCheckDaysAgo(3);
        Assert.Equal(1, CheckAndShow());
        Assert.Empty(Debug.Errors);
    }

    [Theory]
    [InlineData(-1, 1, "", false)]   // the first check starts the count at day 0
    [InlineData(3, 2, "", true)]
    [InlineData(2, 2, "", false)]    // not before the period has passed
    [InlineData(400, 0, "", false)]  // a period of 0 turns the day rule off
    [InlineData(-1, 5, "en", true)]  // the current locale is listed
    [InlineData(-1, 5, "ru", false)]
    public void Check_TurnsAdsOnAfterDayPeriodOrForListedLocale(int daysAgo, int dayPeriod, string locale, bool on)
    {
        FirstCheckDaysAgo(daysAgo);
        Ads(dayPeriod, locale == "" ? new string[0] : new[] { locale });
        Play();
        Assert.Equal(on ? 1 : 0, CheckAndShow());
    }

    [Theory]
    [InlineData("true", "", true)]     // ads="true" lists the current locale
    [InlineData("false", "en", false)] // ads="false" empties the inspector's list
    public void Check_CatalogueAdsAttributeReplacesLocales(string ads, string locale, bool on)
    {
        LoadCatalogue("ads=\"" + ads + "\"");
        Ads(30, locale == "" ? new string[0] : new[] { locale });
        Play();
        Assert.True(Until(() => Marketplace.IsLoad));
        Run(0.2f);
        Assert.Equal(on ? 1 : 0, CheckAndShow());
    }
}
