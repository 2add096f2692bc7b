/*
 * Marks a popup as a notification: the back key then goes to the page, not to it.
 */
using UnityEngine;

public class UINotification : MonoBehaviour
{
}
