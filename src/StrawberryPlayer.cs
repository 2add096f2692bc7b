/*
 * The running character, on a child of StrawberryGame's GameObject; its children hold the worn
 * shop items. During a run it measures the meters run from its own movement along z, and keeps
 * the coins and fruit collected in the run. The counts stay readable after the run ends.
 */
using UnityEngine;

public class StrawberryPlayer : MonoBehaviour
{
    protected bool running;
    protected float startZ;
    protected float meters;
    protected int coins;
    protected int fruits;

    /// <summary>
    /// A new run starts counting from the current position with empty pickups; a continuation
    /// after save-me keeps them.
    /// </summary>
    public void BeginRun(bool newRun)
    {
        if (newRun)
        {
            startZ = transform.position.z;
            meters = 0f;
            coins = 0;
            fruits = 0;
        }
        running = true;
    }

    public void EndRun()
    {
        running = false;
    }

    void Update()
    {
        if (running)
        {
            meters = transform.position.z - startZ;
        }
    }

    /// <summary>
    /// Meters run in the current run, or in the last one once it ended.
    /// </summary>
    public float GetMetersBeforeDeath()
    {
        return meters;
    }

    public int GetFruits()
    {
        return fruits;
    }

    public void SetFruits(int count)
    {
        fruits = count;
    }

    public int GetCoins()
    {
        return coins;
    }

    public void SetCoins(int count)
    {
        coins = count;
    }
}
