/*
 * The popup ("MissionsPopup") over which the daily missions reward plays. A progress bar fills
 * one third per prize, a mark lights up when each prize (1 fruit, 2 coins, 3 sticker pack) has
 * finished counting, and the exit clip closes the popup once it has played.
 */
using UnityEngine;

public class UIMissionsPopup : UIPopup
{
    public Transform bar;               //fill, scaled along x from 0 to 1
    public GameObject[] prizeMarks;     //fruit, coins, pack
    public Animation popupAnim;
    public string exitClip = "MissionsPopupExit";

    protected bool exiting;

    void OnShow(UIPopup popup)
    {
        exiting = false;
        foreach (GameObject mark in prizeMarks)
        {
            mark.SetActive(false);
        }
    }

    public void OnPrize(int kind)
    {
        prizeMarks[kind - 1].SetActive(true);
    }

    public void UpdateBar(float value)
    {
        bar.localScale = new Vector3(value, 1f, 1f);
    }

    public void PlayExitAnimation()
    {
        popupAnim.Play(exitClip);
        exiting = true;
    }

    void Update()
    {
        if (exiting && !popupAnim.IsPlaying(exitClip))
        {
            exiting = false;
            UIManager.Instance.PopPopup();
        }
    }
}
