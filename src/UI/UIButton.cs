/*
 * A UI button. Press() and Release(), for a touch that begins and ends on it, fire onPressedEvent
 * and onReleaseEvent with the button as argument, unless UIManager.disableInputs is set.
 */
using UnityEngine;

public class UIButton : MonoBehaviour
{
    public Signal onPressedEvent = new Signal();
    public Signal onReleaseEvent = new Signal();
    public int inputLayer;

    private bool InputsDisabled
    {
        get
        {
            UIManager manager = UIManager.Instance;
            return null != manager && manager.disableInputs;
        }
    }

    public void Press()
    {
        if (!InputsDisabled)
        {
            onPressedEvent.Send(this);
        }
    }

    public void Release()
    {
        if (!InputsDisabled)
        {
            onReleaseEvent.Send(this);
        }
    }
}
