/*
 * One daily-mission row: icon, description and progress texts, and the prize icon that shows
 * while the mission is completed but not yet rewarded, with its "rays" child turning behind it.
 * A rewarded mission's icon is dimmed.
 */
using UnityEngine;

public class UIMissionPanel : MonoBehaviour
{
    public UITextField tfPartial;
    public UITextField tfLeft;
    public UITextField tfTotal;
    public UITextField tfDescription;
    public SpriteRenderer Icon;
    public SpriteRenderer prizeIcon;
    public float raysSpeed = 90f;        //degrees per second

    protected StrawberryMissions.MissionStates state;

    public void SetState(StrawberryMissions.MissionStates newState)
    {
        state = newState;
        prizeIcon.gameObject.SetActive(state == StrawberryMissions.MissionStates.Completed);
        Icon.color = state == StrawberryMissions.MissionStates.Rewarded ? new Color(1f, 1f, 1f, 0.5f) : Color.white;
    }

    public void UpdateRays()
    {
        if (state != StrawberryMissions.MissionStates.Completed)
            return;

        Transform rays = prizeIcon.transform.FindChild("rays");
        rays.localEulerAngles = rays.localEulerAngles + Vector3.forward * raysSpeed * TimeManager.deltaTime;
    }
}
