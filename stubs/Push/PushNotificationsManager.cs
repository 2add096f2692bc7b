// Stand-in for the push notifications service: Init registers the device, which is only logged.
using UnityEngine;

public class PushNotificationsManager : Manager<PushNotificationsManager>
{
    public static PushNotificationsManager Instance
    {
        get { return Get(); }
    }

    public void Init()
    {
        Debug.Log("Push notifications: registered; none arrive on this machine");
    }
}
