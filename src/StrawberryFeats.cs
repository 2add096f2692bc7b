/*
 * The player's feats: counts the missions rewarded, kept in EncryptedPlayerPrefs, and reports
 * each rewarded mission with the running count to analytics (mc_mission).
 */
using UnityEngine;

public class StrawberryFeats
{
    const string kMissionsRewardedKey = "feat_missions";

    public static readonly StrawberryFeats Instance = new StrawberryFeats();

    public void OnMissionRewarded(string missionId)
    {
        int count = EncryptedPlayerPrefs.GetInt(kMissionsRewardedKey, 0) + 1;
        EncryptedPlayerPrefs.SetInt(kMissionsRewardedKey, count);
        StrawberryOmniataManager.Instance.TrackDailyMission(missionId, count);
    }
}
