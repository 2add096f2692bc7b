/*
 * Marks a scrolling container; objects under it count as in the scroller.
 */
using UnityEngine;

public class UIScroller : MonoBehaviour
{
}
