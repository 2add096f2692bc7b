/*
 * The iCloud store of saved data. Android builds have none, so Instance is null unless a scene
 * adds the component.
 */
using UnityEngine;

public class StrawberryCloudManager : Manager<StrawberryCloudManager>
{
    public bool iCloudIsEnabled;

    public static StrawberryCloudManager Instance { get { return Get(); } }
}
