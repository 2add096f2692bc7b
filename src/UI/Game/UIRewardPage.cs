/*
 * The reward page, and the flying prize sprites it shares with the missions panel: a sprite is
 * launched from a start point, arcs to the counter icon while its scale goes from one value to
 * another, and is hidden and freed when it lands.
 */
using UnityEngine;

public class UIRewardPage : UIPage
{
    public class AnimatedObject
    {
        public GameObject obj;
        public SpriteRenderer rndr;
        public float startAnimTime = -1f;    //launch time, -1 while not flying
    }

    /// <summary>
    /// First sprite of the pool that is not flying, or null when all are busy.
    /// </summary>
    public static AnimatedObject GetFreeAnimatedObject(AnimatedObject[] pool)
    {
        foreach (AnimatedObject a in pool)
        {
            if (null != a.obj && (a.startAnimTime < 0f || !a.obj.activeSelf))
                return a;
        }
        return null;
    }

    /// <summary>
    /// Moves every flying sprite from start to end over animTime seconds (eased), raised by an arc
    /// of arcHeight at mid-flight, scaling from scaleFrom to scaleTo. Landed sprites are hidden.
    /// </summary>
    public static void UpdateAnimatedObject(AnimatedObject[] objs, Vector3 start, Vector3 end, float scaleFrom, float scaleTo, float arcHeight, float animTime)
    {
        float now = TimeManager.Instance.MasterSource.TotalTime;

        foreach (AnimatedObject a in objs)
        {
            if (null == a || null == a.obj || a.startAnimTime < 0f || !a.obj.activeSelf)
                continue;

            float t = (now - a.startAnimTime) / animTime;

            if (t >= 1f)
            {
                a.obj.SetActive(false);
                a.startAnimTime = -1f;
                continue;
            }

            float k = t * t * (3f - 2f * t);
            a.obj.transform.position = start + (end - start) * k + new Vector3(0f, arcHeight * 4f * t * (1f - t), 0f);
            a.obj.transform.localScale = Vector3.one * Mathf.Lerp(scaleFrom, scaleTo, k);
        }
    }
}
