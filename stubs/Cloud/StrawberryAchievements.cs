// Stand-in for the Google Play achievements service: it signs in through GooglePlayServicesManager and logs saved progress.
using UnityEngine;

namespace StrawberryShortcake.Achievements
{
    public class StrawberryAchievements : Manager<StrawberryAchievements>
    {
        public static StrawberryAchievements Instance
        {
            get { return Get(); }
        }

        public void AuthenticatePlayServices()
        {
            GooglePlayServicesManager.Instance.SignIn();
        }

        public void SaveProgress()
        {
            Debug.Log("Achievements: progress saved" + (GooglePlayServicesManager.Instance.IsLoggedIn ? "" : " locally (not signed in)"));
        }
    }
}
