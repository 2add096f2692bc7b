/*
 * Popup ("GoToInAppPopup") telling the player coins or sticker packs ran out, with a button that
 * opens the in-app page on categoryToGo, and a close button.
 */
using UnityEngine;

public class UIGoToInAppPopup : UIPopup
{
    public static UIInAppPage.InAppCategories categoryToGo;

    void Signal_OnGoToInAppRelease(UIButton button)
    {
        UIManager managerUI = UIManager.Instance;
        UIRoot.Instance.GetComponent<StrawberryInterfaceSounds>().PlayClick();
        managerUI.PopPopup();
        managerUI.GoToPage("InAppPage");
        managerUI.ActivePage.GetComponent<UIInAppPage>().ShowCategory(categoryToGo);
    }

    void Signal_OnCloseRelease(UIButton button)
    {
        UIRoot.Instance.GetComponent<StrawberryInterfaceSounds>().PlayClick();
        UIManager.Instance.PopPopup();
    }

    void OnAndroidBackButtonRelease()
    {
        Signal_OnCloseRelease(null);
    }
}
