// Stand-in for the interstitial/video ads service: it keeps its trigger points and the ad-free days after a purchase, and shows no ads.
using System;
using System.Collections.Generic;
using UnityEngine;
using DALTETEC.Core;

public class StrawberryChartboostManager : Manager<StrawberryChartboostManager>
{
    // Day number (days since 0001-01-01, UTC) from which ads may show again.
    const string kAdsFreeUntilKey = "cbfu";

    bool enableChartboost;
    int disableDays;
    // Trigger point id -> enabled.
    public Dictionary<string, bool> triggerPoints = new Dictionary<string, bool>();
    int adsFreeUntil;

    public static StrawberryChartboostManager Instance
    {
        get { return Get(); }
    }

    protected override void Awake()
    {
        base.Awake();
        ReloadData();
    }

    public void SetConfigParameters(bool enableChartboost, int disableDays, int limitPerSession, int limitPerDay, int videoLimitPerDay, bool videoFirst, int timeMinAfterLastInterstitial, int timeAfterGameLaunch)
    {
        this.enableChartboost = enableChartboost;
        this.disableDays = disableDays;
    }

    public void SetTriggerPoint(string id, bool enabled, int probability, int counterMin, int counterMax)
    {
        triggerPoints[id] = enabled;
    }

    public void OnConfigParametersParsed()
    {
        Debug.Log("Ads: enabled " + enableChartboost + ", " + triggerPoints.Count + " trigger points; no ads on this machine");
    }

    /// <summary>
    /// After an in-app purchase no ads show for disableDays days.
    /// </summary>
    public void OnInappDone()
    {
        adsFreeUntil = (int)(DateTime.UtcNow.Ticks / TimeSpan.TicksPerDay) + disableDays;
        EncryptedPlayerPrefs.SetInt(kAdsFreeUntilKey, adsFreeUntil);
        EncryptedPlayerPrefs.Save();
    }

    public void ReloadData()
    {
        adsFreeUntil = EncryptedPlayerPrefs.GetInt(kAdsFreeUntilKey, 0);
    }

    public void Save(StreamedPersistentData data)
    {
        data.SetInt(kAdsFreeUntilKey, adsFreeUntil);
    }
}
