// Stand-in for the native alert dialog: the alert is logged and the button a caller chose in buttonIndex (none by default) is pressed a frame later.
using System.Collections;
using UnityEngine;

public static class AlertViewBindings
{
    // Button to press: 0 the cancel button, 1.. the other buttons in order, -1 none (the alert stays open).
    public static int buttonIndex = -1;

    /// <summary>
    /// The pressed button's title reaches the game through NativeDispatcher's
    /// "alertButtonClicked" event. The last argument is not used here.
    /// </summary>
    public static void AlertBox(string title, string message, string cancelButton, string[] otherButtons, bool option)
    {
        Debug.Log("Alert \"" + title + "\" " + message + " [" + cancelButton + "] [" + string.Join("] [", otherButtons) + "]");
        if (buttonIndex >= 0)
        {
            NativeDispatcher dispatcher = NativeDispatcher.Instance;
            dispatcher.StartCoroutine(Press(dispatcher, 0 == buttonIndex ? cancelButton : otherButtons[buttonIndex - 1]));
        }
    }

    static IEnumerator Press(NativeDispatcher dispatcher, string button)
    {
        yield return null;
        Debug.Log("Alert button pressed: " + button);
        dispatcher.DispatchEvent("alertButtonClicked", button);
    }
}
