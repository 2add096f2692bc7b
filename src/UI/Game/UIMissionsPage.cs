/*
 * The daily missions page ("MissionsPage"). Its single prize counter shows whichever prize is
 * counting; the counter's parent holds "CounterIcon" and a "counter_inc" Animation, and
 * counterAnim slides the counter in and out ("stickerPackFruitsPanelEnter"/"...Exit").
 */
using UnityEngine;

public class UIMissionsPage : UIPage
{
    public UITextField tfCounter;
    public Animation counterAnim;
}
