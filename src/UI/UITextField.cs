/*
 * A text label of the UI; text is the string it shows.
 */
using UnityEngine;

public class UITextField : MonoBehaviour
{
    public string text = "";
}
