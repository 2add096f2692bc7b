/*
 * Keeps which tutorials are pending or running, in EncryptedPlayerPrefs. A new install starts
 * with the first-time (controls) tutorial, and the daily bonus waits until it is over; the end of
 * the first run ends it. The sticker book and cook lab tutorial flags are stored state.
 * The flags also go into the loader's sync data, so the cloud copy carries them; OnReloadData
 * re-reads the state after cloud data replaced local storage.
 */
using UnityEngine;
using DALTETEC.Core;

public class StrawberryTutorialManager : Manager<StrawberryTutorialManager>
{
    const string kFirstTimeKey = "tut_ft";
    const string kStickerKey = "tut_st";
    const string kCooklabKey = "tut_cl";
    const string kDailyKey = "tut_dy";

    [System.NonSerialized]
    public bool firstTimeTutorial;
    [System.NonSerialized]
    public bool stickerTutorialActive;
    [System.NonSerialized]
    public bool cooklabTutorialActive;
    [System.NonSerialized]
    public bool canShowDailyAfterTutorial;

    protected override void Awake()
    {
        base.Awake();
        OnReloadData();
    }

    public void OnReloadData()
    {
        firstTimeTutorial = EncryptedPlayerPrefs.GetBool(kFirstTimeKey, true);
        stickerTutorialActive = EncryptedPlayerPrefs.GetBool(kStickerKey, false);
        cooklabTutorialActive = EncryptedPlayerPrefs.GetBool(kCooklabKey, false);
        canShowDailyAfterTutorial = EncryptedPlayerPrefs.GetBool(kDailyKey, false);
        Sync();
    }

    void Sync()
    {
        StreamedPersistentData syncData = StrawberryDataLoader.Get().GetSyncData();
        syncData.SetBool(kFirstTimeKey, firstTimeTutorial);
        syncData.SetBool(kStickerKey, stickerTutorialActive);
        syncData.SetBool(kCooklabKey, cooklabTutorialActive);
        syncData.SetBool(kDailyKey, canShowDailyAfterTutorial);
    }

    // Sent by StrawberryGame to the managers when a run really ends.
    private void OnQuitGame()
    {
        if (firstTimeTutorial)
        {
            firstTimeTutorial = false;
            canShowDailyAfterTutorial = true;
            EncryptedPlayerPrefs.SetBool(kFirstTimeKey, false);
            EncryptedPlayerPrefs.SetBool(kDailyKey, true);
            EncryptedPlayerPrefs.Save();
            Sync();
        }
    }
}
