/*
 * Interface sounds, on the UIRoot object: a click, and the looping reward sound that plays while a
 * prize counts up. There is no audio output here, so each clip that starts or stops is logged,
 * and only while the sounds setting is on.
 */
using UnityEngine;

public class StrawberryInterfaceSounds : MonoBehaviour
{
    public string clickClip = "ui_click";
    public string rewardClip = "ui_reward_count";

    protected bool rewardPlaying;

    public void PlayClick()
    {
        Play(clickClip);
    }

    public void PlayReward()
    {
        if (rewardPlaying)
            return;

        rewardPlaying = true;
        Play(rewardClip);
    }

    public void StopReward()
    {
        if (!rewardPlaying)
            return;

        rewardPlaying = false;
        if (SoundsManager.Instance.SoundsActive)
            Debug.Log("Sound stop: " + rewardClip);
    }

    protected void Play(string clip)
    {
        if (SoundsManager.Instance.SoundsActive)
            Debug.Log("Sound play: " + clip);
    }
}
