/*
 * Initializes Unity Ads with the inspector id and copies the inspector settings into statics,
 * which a marketplace XML callback may override for the day period and locales. Check decides
 * whether ads are allowed: either more than Days days have passed since the first recorded run, or
 * the current locale is listed. Show plays an ad only when one is ready and Check has allowed it.
 */
using UnityEngine;
using System.Collections.Generic;
using AssetsCore;
using System.Xml;

public class AdsService : MonoBehaviour {
    public string AdsId;
    public List<string> Locales;
    public int DayPeriod;
    public static string Id;
    public static List<string> LocaleList;
    public static int Days;
    internal static bool ShowAds;

    void Awake()
    {
        UnityEngine.Advertisements.Advertisement.Initialize(AdsId);

        // If this callback runs after Awake, LocaleList still sees its changes, because it refers
        // to the same Locales list; ads="false" leaves that list empty.
        Marketplace.CheckLoad(() =>
        {
            XmlElement cel = (XmlElement)Marketplace.Document.GetElementsByTagName("marketplace")[0];
            if (cel.HasAttribute("dayPeriod"))
            {
                Days = DayPeriod = int.Parse(cel.GetAttribute("dayPeriod"));
            }
            if (cel.HasAttribute("ads"))
            {
                Locales.Clear();
                if (bool.Parse(cel.GetAttribute("ads")))
                {
                    Locales.Add(Localization.Current);
                }
            }
        });

        Id = AdsId;
        LocaleList = Locales;
        Days = DayPeriod;
    }

    public static void Check()
    {
        Debug.Log(Id + " " + Days + " " + LocaleList.Count);
        if (!PlayerPrefs.HasKey("ads_days"))
        {
            // Stores whole UTC days since 1970, recording the day Check first ran.
            int secondsSinceEpoch = (int)System.DateTime.UtcNow.Subtract(new System.DateTime(1970, 1, 1, 0, 0, 0)).TotalDays;
            PlayerPrefs.SetInt("ads_days", secondsSinceEpoch);
            PlayerPrefs.Save();
        }
        int days = (int)System.DateTime.UtcNow.Subtract(new System.DateTime(1970, 1, 1, 0, 0, 0)).TotalDays - PlayerPrefs.GetInt("ads_days");
        // A Days value of zero or less turns the time rule off; with Days = 3, ads start once 4
        // days have passed since the first run.
        if (days > Days && Days > 0)
        {
            ShowAds = true;
        }
        else foreach (string locale in LocaleList)
            {
                if (Localization.Current == locale)
                {
                    ShowAds = true;
                    break;
                }
            }
    }

    public static void Show()
    {
        if (UnityEngine.Advertisements.Advertisement.IsReady() && ShowAds) UnityEngine.Advertisements.Advertisement.Show();
    }
}
