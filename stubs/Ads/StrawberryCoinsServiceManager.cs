// Stand-in for the rewarded-video coins service: it keeps the coins a video gives; no videos play on this machine.
using UnityEngine;

public class StrawberryCoinsServiceManager : Manager<StrawberryCoinsServiceManager>
{
    int videoLimitPerDay;
    public int coinsForVideo;

    public static StrawberryCoinsServiceManager Instance
    {
        get { return Get(); }
    }

    public void SetConfigParameters(int videoLimitPerDay, int coinsForVideo, int saveMeWithVideoLimit)
    {
        this.videoLimitPerDay = videoLimitPerDay;
        this.coinsForVideo = coinsForVideo;
    }

    public void OnTranslationsReady()
    {
        Debug.Log("Video coins: " + coinsForVideo + " coins a video, " + videoLimitPerDay + " a day");
    }
}
