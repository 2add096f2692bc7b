/*
 * Marks a GameObject as a UI page, found by UIManager under its GameObject name.
 */
using UnityEngine;

public class UIPage : MonoBehaviour
{
}
