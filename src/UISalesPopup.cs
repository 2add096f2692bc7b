/*
 * Sale popup: InitPopup picks big or small sale text and icon, and showing it clears a stored
 * flag. Every button and the back key play a click and pop the popup, and the shop button then
 * opens the in-app page.
 */
using UnityEngine;

[AddComponentMenu("Strawberry Shortcake/UI/UISalesPopup")]
public class UISalesPopup : MonoBehaviour {
	
	public UITextField tfText;
    public GameObject bigSalesIcon;
    public GameObject smallSalesIcon;

    public void InitPopup(bool bigSale)
    {
        tfText.text = StrawberryDataLoader.Instance.GetLocaleString(bigSale ? "popup_special_offer_big_sale" : "popup_special_offer_sale");
        bigSalesIcon.SetActive(bigSale);
        smallSalesIcon.SetActive(!bigSale);
    }

    void OnShow( UIPopup popup ) {
		// Clears the stored flag each time the popup is shown.
		EncryptedPlayerPrefs.SetBool( "sop", false );
	}
	
	void Signal_OnCloseRelease( UIButton button ) {
		UIRoot.Instance.GetComponent<StrawberryInterfaceSounds>().PlayClick();
		UIManager.Instance.PopPopup();
	}
	
	void Signal_OnBlockButtonRelease( UIButton button ) {
		UIRoot.Instance.GetComponent<StrawberryInterfaceSounds>().PlayClick();
		UIManager.Instance.PopPopup();
	}
	
	void Signal_OnShopRelease( UIButton button ) {
		UIManager managerUI = UIManager.Instance;
		UIRoot.Instance.GetComponent<StrawberryInterfaceSounds>().PlayClick();
		managerUI.PopPopup();
		managerUI.GoToPage( "InAppPage" );
	}
	
	void OnAndroidBackButtonRelease() {
		// Back acts as close, and the null button is never read.
		Signal_OnCloseRelease(null);
	}
}
