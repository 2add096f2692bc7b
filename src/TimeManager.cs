/*
 * Game clock. The master time source advances each frame by UnityEngine.Time.deltaTime;
 * the static time/deltaTime read the master source of the live instance.
 */
using UnityEngine;

public class TimeSource
{
    /// <summary>Seconds since the previous frame.</summary>
    public float DeltaTime;
    /// <summary>Seconds since the source started.</summary>
    public float TotalTime;

    public void Advance(float deltaTime)
    {
        DeltaTime = deltaTime;
        TotalTime += deltaTime;
    }
}

public class TimeManager : Manager<TimeManager>
{
    public static TimeManager Instance { get { return Get(); } }

    public static float time { get { return Instance.MasterSource.TotalTime; } }

    public static float deltaTime { get { return Instance.MasterSource.DeltaTime; } }

    public TimeSource MasterSource = new TimeSource();

    private void Update()
    {
        MasterSource.Advance(Time.deltaTime);
    }
}
