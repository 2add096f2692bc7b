/*
 * Marks a GameObject as a popup, found by UIManager under its GameObject name; its
 * components get OnShow(UIPopup) when it is pushed.
 */
using UnityEngine;

public class UIPopup : MonoBehaviour
{
}
