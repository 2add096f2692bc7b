// Stand-in for the rewarded-video coins service: it keeps its settings; no videos play on this machine.
using UnityEngine;

public class StrawberryCoinsServiceManager : Manager<StrawberryCoinsServiceManager>
{
    public int videoLimitPerDay;
    public int coinsForVideo;
    public int saveMeWithVideoLimit;
    public bool translationsReady;

    public static StrawberryCoinsServiceManager Instance
    {
        get { return Get(); }
    }

    public void SetConfigParameters(int videoLimitPerDay, int coinsForVideo, int saveMeWithVideoLimit)
    {
        this.videoLimitPerDay = videoLimitPerDay;
        this.coinsForVideo = coinsForVideo;
        this.saveMeWithVideoLimit = saveMeWithVideoLimit;
    }

    public void OnTranslationsReady()
    {
        translationsReady = true;
        Debug.Log("Video coins: " + coinsForVideo + " coins a video, " + videoLimitPerDay + " a day");
    }
}
