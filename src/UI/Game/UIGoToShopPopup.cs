/*
 * Popup ("GoToShopPopup") telling the player something is missing, with a button that opens the
 * shop page on the tab set by SetNextShopType, and a close button.
 */
using UnityEngine;

public class UIGoToShopPopup : UIPopup
{
    protected UIShopPage.ShopType nextShopType;

    public void SetNextShopType(UIShopPage.ShopType type)
    {
        nextShopType = type;
    }

    void Signal_OnGoToShopRelease(UIButton button)
    {
        UIManager managerUI = UIManager.Instance;
        UIRoot.Instance.GetComponent<StrawberryInterfaceSounds>().PlayClick();
        managerUI.PopPopup();
        managerUI.GoToPage("ShopPage");
        managerUI.ActivePage.GetComponent<UIShopPage>().ShowTab(nextShopType);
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
