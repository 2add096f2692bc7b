/*
 * Daily events: at each session begin, a new calendar day since the last session asks for the
 * daily bonus popup and for new daily missions, and counts consecutive days (a missed day starts
 * again at 1). The flags, the counter and the last day are kept in EncryptedPlayerPrefs.
 */
using System;
using UnityEngine;

public class StrawberryDailyEventsManager : Manager<StrawberryDailyEventsManager>
{
    const string kLastDayKey = "de_day";
    const string kCounterKey = "de_cnt";
    const string kPopupKey = "de_pop";
    const string kMissionsKey = "de_mis";

    public static StrawberryDailyEventsManager Instance { get { return Get(); } }

    public bool DailyPopupHasToShow
    {
        get { return EncryptedPlayerPrefs.GetBool(kPopupKey, false); }
        set { EncryptedPlayerPrefs.SetBool(kPopupKey, value); }
    }

    public bool HasToGiveDailyMissions
    {
        get { return EncryptedPlayerPrefs.GetBool(kMissionsKey, false); }
        set { EncryptedPlayerPrefs.SetBool(kMissionsKey, value); }
    }

    // Consecutive days played, 1 on the first one.
    public int DaysCounter
    {
        get { return EncryptedPlayerPrefs.GetInt(kCounterKey, 0); }
        protected set { EncryptedPlayerPrefs.SetInt(kCounterKey, value); }
    }

    private void OnSessionBegin()
    {
        DateTime last = EncryptedPlayerPrefs.GetUtcDate(kLastDayKey);
        DateTime today = DateTime.Now.Date;
        if (last.Ticks != 0 && last.ToLocalTime().Date >= today)
        {
            return;
        }

        DaysCounter = (last.Ticks != 0 && last.ToLocalTime().Date == today.AddDays(-1)) ? DaysCounter + 1 : 1;
        DailyPopupHasToShow = true;
        HasToGiveDailyMissions = true;
        EncryptedPlayerPrefs.SetUtcDate(kLastDayKey, DateTime.UtcNow);
        EncryptedPlayerPrefs.Save();
    }

    /// <summary>
    /// Starts the series again from today as its first day.
    /// </summary>
    public void ResetToFirstDay()
    {
        DaysCounter = 1;
        EncryptedPlayerPrefs.SetUtcDate(kLastDayKey, DateTime.UtcNow);
        EncryptedPlayerPrefs.Save();
    }
}
