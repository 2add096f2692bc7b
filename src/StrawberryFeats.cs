/*
 * The player's feats: counts the missions rewarded, kept in EncryptedPlayerPrefs, and reports
 * each rewarded mission with the running count to analytics (mc_mission).
 */
using UnityEngine;

public class StrawberryFeats
{
    const string kMissionsRewardedKey = "feat_missions";

    static StrawberryFeats instance;

    public static StrawberryFeats Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new StrawberryFeats();
            }
            return instance;
        }
    }

    public void OnMissionRewarded(string missionId)
    {
        int count = EncryptedPlayerPrefs.GetInt(kMissionsRewardedKey, 0) + 1;
        EncryptedPlayerPrefs.SetInt(kMissionsRewardedKey, count);
        StrawberryOmniataManager.Instance.TrackDailyMission(missionId, count);
    }
}
