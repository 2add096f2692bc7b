/*
 * Acts as the scene's UI hub: it sits under the UIManager, shows popups with localized text and
 * tracking, fills mission panels from the active missions, and connects Android in-app purchase
 * events to the game. A purchase starts with BeginProcessing pushing a loading popup.
 * ProvideContent, FinishTransaction and EndProcessing act only while that popup is still in front.
 * Separately, each receipt is posted as JSON, and the server's result code decides whether the
 * game is told that validation passed or failed. Update watches app focus and the back key, and
 * sends the back key to the front popup, the active page or a quit dialog.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

[AddComponentMenu("Strawberry Shortcake/UI/UIRoot")]
public class UIRoot : Manager<UIRoot> {
    /// <summary>
    /// Endpoint that AndroidInAppPurchase_ValidateInapp posts receipt data to.
    /// </summary>
    const string ANDRIOD_INAPP_VALIDATION_URL = "http://services.example/receiptValidation/index.php";
	// Stores a reference to the Gameplay manager
	protected StrawberryGame gameplayManager;
	
	// Locks or unlocks the global inputs
	protected bool inputLocked;
	
	// Stores a reference to the UI manager
	protected UIManager managerUI;
	
	/// <summary>
	/// Not serialized, so it is only set at runtime, when Awake takes the first
	/// UIIngameMissionsPanel found among the children.
	/// </summary>
	[System.NonSerialized]
	public UIIngameMissionsPanel ingameMissionPanels;
	
	// Singleton instance of the UIRoot
	public static UIRoot Instance{
		get{
            return Manager<UIRoot>.Get();
		}
	}

    /// <summary>
    /// Shows the bonus at most once each time DailyPopupHasToShow is raised, because the flag is
    /// cleared before anything else. A running first-time or sticker tutorial, or a tutorial that
    /// does not yet allow it, blocks the popup and leaves the flag set for a later call.
    /// </summary>
    public void ShowDailyBonusPopup()
    {
        StrawberryTutorialManager tutorialManager = Manager<StrawberryTutorialManager>.Get();
        bool tutorialIsShowing = tutorialManager.firstTimeTutorial || tutorialManager.stickerTutorialActive || !tutorialManager.canShowDailyAfterTutorial;

        StrawberryDailyEventsManager dailyEventsManager = StrawberryDailyEventsManager.Instance;
		if(dailyEventsManager.DailyPopupHasToShow && !tutorialIsShowing)
        {
            dailyEventsManager.DailyPopupHasToShow = false;

            StrawberryDataLoader dataLoader = StrawberryDataLoader.Instance;
            // With restored data on day 1, the bonus counter is reset and no popup appears for
            // that day.
            if (dataLoader.HasRestoredData() && dailyEventsManager.DaysCounter == 1)
            {
                // Just reset the bonus number for the first day (day counter =1)
                dailyEventsManager.ResetToFirstDay();
            }
            else
            {
                UIManager.Instance.PushPopup("DailyBonusPopup");
            }
        }
    }

    /// <summary>
    /// Unlike the bonus popup, this ignores canShowDailyAfterTutorial. Only the first-time and
    /// sticker tutorials hold missions back, and the flag stays set until they end.
    /// </summary>
    public void GiveDailyMissions()
    {
        StrawberryTutorialManager tutorialManager = Manager<StrawberryTutorialManager>.Get();
        bool tutorialIsShowing = tutorialManager.firstTimeTutorial || tutorialManager.stickerTutorialActive;

        if (StrawberryDailyEventsManager.Instance.HasToGiveDailyMissions && !tutorialIsShowing)
        {
            StrawberryDailyEventsManager.Instance.HasToGiveDailyMissions = false;

            StrawberryMissions.Instance.GetNewMissions();
        }
    }

    /// <summary>
    /// Counts valid missions whose count is still below n, skipping invalid slots. Example:
    /// missions at 3/5 and 5/5 plus one invalid slot give 1.
    /// </summary>
    public int GetActiveMissionsNumber()
    {
        int activeMissionsNumber = 0;

        StrawberryMissions.Mission[] missions = null;
        // GetActiveMissions fills the array through ref, and the loop below reads it without a
        // null check.
        StrawberryMissions.Instance.GetActiveMissions(ref missions);
   
        foreach (StrawberryMissions.Mission mission in missions)
        {
            if (!mission.isValid)
            {
                continue;
            }

            if (mission.count < mission.n)
            {
                activeMissionsNumber++;
            }
        }

        return activeMissionsNumber;
    }

    /// <summary>
    /// Fills one panel per valid mission, in mission order, and hides the rest, so missionsPanels
    /// needs at least as many entries as there are valid missions. A first pass counts rewarded
    /// missions and completed-but-unrewarded ones to size prizeDatas. A second pass sets texts,
    /// icons and state, and gives each newly completed mission a prize.
    /// </summary>
    public void FillMissionData(UIMissionPanel[] missionsPanels)
	{
        int rewardToGive = 0;

        UIIngameMissionsPanel.PrizeDatas[] prizeDatas;

		StrawberryMissions.Mission[] missions = null;
		StrawberryMissions.Instance.GetActiveMissions( ref missions );

        // number of rewarded missions
        rewardToGive = 0;

        int numberOfCompletedMissions = 0;
		
		foreach (StrawberryMissions.Mission mission in missions) 
		{
			if( !mission.isValid )
			{
				continue;
			}

           
            // Already rewarded missions raise rewardToGive, which later picks the prize slot. Only
            // unrewarded missions that reached total need a prize entry.
            if (mission.rewarded)
            {
                rewardToGive++;
            }
            else if (mission.count >= mission.total)
            {
                numberOfCompletedMissions++;
            }
		}

        prizeDatas = new UIIngameMissionsPanel.PrizeDatas[numberOfCompletedMissions];

        int missionCounter = 0;
        int panelCounter = 0;
		foreach (StrawberryMissions.Mission mission in missions) 
		{
			if( !mission.isValid )
			{
				continue;
			}

			// panelCounter advances only for valid missions, so panels stay packed even when
			// invalid slots sit between missions.
			missionsPanels[panelCounter].gameObject.SetActive(true);
            missionsPanels[panelCounter].tfPartial.gameObject.SetActive(false);
				
			missionsPanels [panelCounter].Icon.sprite = Manager<UIDatas>.Get ().GetMissionIcon (mission.clazz);
			missionsPanels [panelCounter].tfLeft.text = mission.count.ToString ();
			// On the missions page a single-run mission gets the total without the slash, and the
			// next two lines hide tfLeft and tfTotal in that same case.
			missionsPanels [panelCounter].tfTotal.text = (mission.singleRun && Manager<UIManager>.Get ().ActivePageName.Equals ("MissionsPage")) ? mission.total.ToString () : "/" + mission.total.ToString ();
			missionsPanels [panelCounter].tfLeft.gameObject.SetActive (!(Manager<UIManager>.Get ().ActivePageName.Equals ("MissionsPage") && mission.singleRun));
			missionsPanels [panelCounter].tfTotal.gameObject.SetActive (!(Manager<UIManager>.Get ().ActivePageName.Equals ("MissionsPage") && mission.singleRun));
			// tfPartial shows for single-run missions on every page except the in-game page.
			missionsPanels [panelCounter].tfPartial.gameObject.SetActive (!Manager<UIManager>.Get ().ActivePageName.Equals ("IngamePage") && mission.singleRun);
			
			// The description key is built from the lower-cased mission class, and single-run
			// missions get a second localized line.
			missionsPanels [panelCounter].tfDescription.text = StrawberryDataLoader.Instance.GetLocaleString ("daily_mission_" + mission.clazz.ToString ().ToLower ()) + (mission.singleRun ? "\n" + StrawberryDataLoader.Instance.GetLocaleString ("daily_missions_single_run") : string.Empty);

			StrawberryMissions.MissionStates newState = StrawberryMissions.MissionStates.InProgress;
			
            // activeInHierarchy also depends on the panel's parents being active, so tfPartial
            // text is only written while it can be seen.
            if (missionsPanels[panelCounter].tfPartial.gameObject.activeInHierarchy)
            {
                missionsPanels[panelCounter].tfPartial.text = mission.n.ToString();
            }
			
			bool missionCompleted = mission.count >= mission.total;
			
			if( missionCompleted ) 
			{
				if( !mission.rewarded )
				{   
					newState = StrawberryMissions.MissionStates.Completed;
                    // Scale, rotation and ray size are reset first, because the sticker pack
                    // branch changes them and panels are reused between fills.
                    missionsPanels[panelCounter].prizeIcon.transform.localScale = Vector3.one;
                    missionsPanels[panelCounter].prizeIcon.transform.localEulerAngles = Vector3.zero;
                    missionsPanels[panelCounter].prizeIcon.transform.FindChild("rays").localScale = Vector3.one*0.2F;

                    // Frutti
                    if (rewardToGive < 1)
                    {
                        // The prize depends on how many rewards were counted before: 0 gives
                        // fruit, 1 coins, 2 a medium sticker pack. Example: with one rewarded
                        // mission and two new completions, the first gets coins and the second the
                        // pack. From 3 on no branch matches and only the panel is stored.
                        missionsPanels[panelCounter].prizeIcon.sprite = Manager<UIDatas>.Get().GetFruitSprite(StrawberryShopItemsManager.Instance.GetSelectedUnlockFruit().fruitType);
                        prizeDatas[missionCounter].type = UIDailyBonusPopup.DailyPrizesTypes.Fruits;
                        prizeDatas[missionCounter].quantity = UIIngameMissionsPanel.fruitMissionPrize;
                    }
                    else if (rewardToGive < 2) // Coins
                    {
                        // Coin and pack sprites come from the first UIIngameMissionsPanel among
                        // the children, inactive ones included.
                        missionsPanels[panelCounter].prizeIcon.sprite = GetComponentsInChildren<UIIngameMissionsPanel>(true)[0].CoinsSprite;
                        prizeDatas[missionCounter].type = UIDailyBonusPopup.DailyPrizesTypes.Coins;
                        prizeDatas[missionCounter].quantity = UIIngameMissionsPanel.coinsMissionPrize;
                    }
                    else if (rewardToGive < 3) // Sticker pack
                    {

                        // The pack sprite is tilted 30 degrees, halved in size, and given larger
                        // rays.
                        missionsPanels[panelCounter].prizeIcon.transform.localEulerAngles = Vector3.forward * 30;
                        missionsPanels[panelCounter].prizeIcon.transform.localScale = Vector3.one * 0.5F;
                        missionsPanels[panelCounter].prizeIcon.sprite = GetComponentsInChildren<UIIngameMissionsPanel>(true)[0].PacketSprite;
                        missionsPanels[panelCounter].prizeIcon.transform.FindChild("rays").localScale = Vector3.one * 0.4F;
                        prizeDatas[missionCounter].type = UIDailyBonusPopup.DailyPrizesTypes.MediumStickerPack;
                        prizeDatas[missionCounter].quantity = 1;
                    }

                    // missionCounter runs over exactly the completed unrewarded missions the first
                    // pass counted, so it stays within prizeDatas.
                    prizeDatas[missionCounter].panel = missionsPanels[panelCounter];
                    missionCounter++;
                    // Moves the next completed mission on to the following prize.
                    rewardToGive++;
                }
				else		
				{
					// Incomplete missions keep the InProgress state set above.
					newState = StrawberryMissions.MissionStates.Rewarded;
				}
			}
			
			missionsPanels[panelCounter].SetState(newState);
			
			panelCounter ++;
        }
		
		// Panels past the last valid mission are hidden so leftovers from an earlier fill don't
		// show.
		for (int hideMissionCounter = panelCounter; hideMissionCounter < missionsPanels.Length; hideMissionCounter ++)
		{
			missionsPanels[hideMissionCounter].gameObject.SetActive(false);
		}
	}
	
	// Returns if the global inpout is locked or not
	public bool IsInputLocked(){

		return inputLocked;
	}


    /// <summary>
    /// Each of these popup methods pushes a named popup first, because the text is then written
    /// into FrontPopup's CakeText child and must land on the new popup. Tracking is skipped when
    /// its manager has no instance.
    /// </summary>
    public void ShowUnlockedItemsPopup()
	{
        UIManager uiManager = Manager<UIManager>.Get();
        uiManager.PushPopup("UnlockedPopup");
        uiManager.FrontPopup.transform.FindChild("PopupElements/CakeTexts/CakeText").GetComponent<UITextField>().text = StrawberryDataLoader.Instance.GetLocaleString("popup_unlockingfruitpuppyrecipes");
        if (StrawberryOmniataManager.Instance != null)
        {
            StrawberryOmniataManager.Instance.TrackUiPopup("unlocked_items");
        }
	}
	
	public void ShowNotEnoughFruitsPopup()
	{
        UIManager uiManager = Manager<UIManager>.Get();
        uiManager.PushPopup("GoToShopPopup");
        uiManager.FrontPopup.transform.FindChild("PopupElements/CakeTexts/CakeText").GetComponent<UITextField>().text = StrawberryDataLoader.Instance.GetLocaleString("cooklab_recipescreen_notenoughfruit");
        // Tells the go-to-shop popup which shop tab to open next: fruit here, dress in
        // ShowUnlockCharactersPopup.
        uiManager.FrontPopup.GetComponent<UIGoToShopPopup>().SetNextShopType(UIShopPage.ShopType.Fruit);
        if (StrawberryOmniataManager.Instance != null)
        {
            StrawberryOmniataManager.Instance.TrackUiPopup("not_enough_fruits");
        }
	}
	
	public void ShowUnlockCharactersPopup()
	{
        UIManager uiManager = Manager<UIManager>.Get();
        uiManager.PushPopup("GoToShopPopup");
        uiManager.FrontPopup.transform.FindChild("PopupElements/CakeTexts/CakeText").GetComponent<UITextField>().text = StrawberryDataLoader.Instance.GetLocaleString("popup_recipeclassblocked");
        uiManager.FrontPopup.GetComponent<UIGoToShopPopup>().SetNextShopType(UIShopPage.ShopType.Dress);
        if (StrawberryOmniataManager.Instance != null)
        {
            StrawberryOmniataManager.Instance.TrackUiPopup("unlock_characters");
        }
	}
	
	public void ShowGoodLuckPopup()
	{
        UIManager uiManager = Manager<UIManager>.Get();
        uiManager.PushPopup("BadCakePopup");
        uiManager.FrontPopup.transform.FindChild("PopupElements/CakeTexts/CakeText").GetComponent<UITextField>().text = StrawberryDataLoader.Instance.GetLocaleString("popup_ingame_tutorial_final");
        if (StrawberryOmniataManager.Instance != null)
        {
            StrawberryOmniataManager.Instance.TrackUiPopup("good_luck");
            // Besides the popup, this also reports the controls tutorial step.
            StrawberryOmniataManager.Instance.TrackTutorial("controls");
        }
	}

    public void ShowNoMoreAdsPopup()
    {
    }   

	public void ShowNotEnoughCoinsPopup()
	{
        UIManager uiManager = Manager<UIManager>.Get();
        uiManager.PushPopup("GoToInAppPopup");
        // categoryToGo is static, so it is set on the class rather than on the pushed popup and
        // stays until changed.
        UIGoToInAppPopup.categoryToGo = UIInAppPage.InAppCategories.Coins;
        uiManager.FrontPopup.transform.FindChild("PopupElements/CakeTexts/CakeText").GetComponent<UITextField>().text = StrawberryDataLoader.Instance.GetLocaleString("popup_notenoughcoins");
        if (StrawberryOmniataManager.Instance != null)
        {
            StrawberryOmniataManager.Instance.TrackUiPopup("not_enough_coins");
        }
	}

    public void ShowNoPacksPopup()
    {
        UIManager uiManager = Manager<UIManager>.Get();
        uiManager.PushPopup("GoToInAppPopup");
        UIGoToInAppPopup.categoryToGo = UIInAppPage.InAppCategories.Stickerpacks;
        uiManager.FrontPopup.transform.FindChild("PopupElements/CakeTexts/CakeText").GetComponent<UITextField>().text = StrawberryDataLoader.Instance.GetLocaleString("popup_no_sticker_pack");
        if (StrawberryOmniataManager.Instance != null)
        {
            StrawberryOmniataManager.Instance.TrackUiPopup("no_packs");
        }
    }



	/// <summary>
	/// textCode is a locale key, not display text. The purchase handlers below pass their outcome
	/// keys through here.
	/// </summary>
	public void ShowNotificationPopup( string textCode )
	{
        UIManager uiManager = Manager<UIManager>.Get();
        uiManager.PushPopup("BadCakePopup");
        uiManager.FrontPopup.transform.FindChild("PopupElements/CakeTexts/CakeText").GetComponent<UITextField>().text = StrawberryDataLoader.Instance.GetLocaleString( textCode );
        if (StrawberryOmniataManager.Instance != null)
        {
            StrawberryOmniataManager.Instance.TrackUiPopup("notification");
        }
	}

    /// <summary>
    /// Restarts the button's bounce only when its notification badge ends up visible. That needs no
    /// sticker or cooklab tutorial running, the all-characters pack not owned, a special offer
    /// index of 0 or more, and a stored encrypted flag still false.
    /// </summary>
    public void BounceInappButton(UIButton button)
    {
        Animation buttonAnim = button.gameObject.animation;
        // reset anim
        buttonAnim.Rewind();
        buttonAnim.Stop();

        bool canShow = !(Manager<StrawberryTutorialManager>.Get().stickerTutorialActive || Manager<StrawberryTutorialManager>.Get().cooklabTutorialActive);
        StrawberryShortcake.Shop.Pack specialPack = StrawberryDataLoader.Instance.GetPack("purchase_all_chars");
        int specialOfferIndex = specialPack.activeSpecialOffer;
        bool hasExclusiveSpecialOffer = specialPack.owned;

        bool prodSpecialOfferWasBought = EncryptedPlayerPrefs.GetBool("eis", false);

        GameObject notificationObject = button.transform.FindChild("notificationsBadge").gameObject;
        notificationObject.SetActive(canShow && !hasExclusiveSpecialOffer && specialOfferIndex >= 0 && !prodSpecialOfferWasBought);

        // activeInHierarchy is also false when the button itself is inactive, and then no
        // animation plays.
        if (notificationObject.activeInHierarchy)
        {
            buttonAnim.Play();
        }
    }

	// Locks global input
	public void LockInput(){
		
		inputLocked = true;
	}
	
	// Unlocks global input
	public void UnlockInput(){
		
		inputLocked = false;
	}

    /// <summary>
    /// Last seen focus state. It starts true, so a focused start triggers nothing in the first
    /// Update.
    /// </summary>
    private bool androidHasFocusBackup = true;
	
	// Initializes the game manager
	protected void Awake() {
		base.Awake ();

        // Reparented under UIManager with a local offset of 7 along z and no rotation.
        transform.parent = UIManager.Instance.transform;
		transform.localPosition = Vector3.forward*7;
		transform.localRotation = Quaternion.identity;
				
		managerUI = UIManager.Instance;
		
		// References and purchase handlers are set up before owned products are granted.
		GetReferences();
		RegisterInAppEvents ();

        // Index 0 throws if no UIIngameMissionsPanel exists among the children, inactive ones
        // included.
        ingameMissionPanels = GetComponentsInChildren<UIIngameMissionsPanel>(true)[0];

        GiveOwnedProducts();
    }

    void GetReferences()
    {
        if (gameplayManager == null)
        {
            gameplayManager = StrawberryGame.Instance;
        }
    }

	void RegisterInAppEvents() {
		// Handlers are added with +=, so every Awake of a UIRoot adds one more subscription to
		// each event.
		InAppUtils.PurchaseProduct = AndroidInAppPurchase.PurchaseProduct;

		AndroidInAppPurchase.BeginProcessing += InAppPurchase_BeginProcessing;
		AndroidInAppPurchase.ProvideContent += InAppPurchase_ProvideContent;
		AndroidInAppPurchase.RestoreContent += InAppPurchase_RestoreContent;
		AndroidInAppPurchase.FinishTransaction += InAppPurchase_FinishTransaction;
		
		AndroidInAppPurchase.InAppValidation += AndroidInAppPurchase_ValidateInapp;
    }
	
	/// <summary>
	/// Grants nothing while the owned list is null. Each owned name goes to GiveInApp with false,
	/// as restores do, while new purchases use the one-argument call.
	/// </summary>
	void GiveOwnedProducts() {
		if( AndroidInAppPurchase.ownedProductsNames == null )
			return;
		
		foreach( string ownedProductName in AndroidInAppPurchase.ownedProductsNames ) {
			StrawberryGame.Instance.GiveInApp(ownedProductName, false);
		}
	}
	
	/// <summary>
	/// The loading popup marks a pending purchase, and the later handlers check for it by name.
	/// </summary>
	void InAppPurchase_BeginProcessing( string productName ) {
		UIManager.Instance.PushPopup("LoadingPopup");
	}
	
	/// <summary>
	/// Content is granted only while the loading popup is still in front. It is popped before
	/// GiveInApp, and the success notice is pushed last so it ends up in front.
	/// </summary>
	void InAppPurchase_ProvideContent( string productName ) {
		UIPopup loadingPopup = UIManager.Instance.FrontPopup;
        if (loadingPopup != null && "LoadingPopup" == loadingPopup.name)
        {
            UIManager.Instance.PopPopup();
			StrawberryGame.Instance.GiveInApp(productName);

            if (StrawberryChartboostManager.Instance != null)
            {
                StrawberryChartboostManager.Instance.OnInappDone();
            }

			ShowNotificationPopup("store_purchase_successful"); 
		}
	}
	
	/// <summary>
	/// Restores are granted whatever popup is showing, and no notice is shown.
	/// </summary>
	void InAppPurchase_RestoreContent( string productName ) {
		StrawberryGame.Instance.GiveInApp(productName, false);
		
        if (StrawberryChartboostManager.Instance != null)
        {
            StrawberryChartboostManager.Instance.OnInappDone();
        }
	}
	
	/// <summary>
	/// A successful transaction does nothing here. A failure replaces the loading popup with a
	/// failure notice.
	/// </summary>
	void InAppPurchase_FinishTransaction( bool success ) {
		if( !success ) {
			UIPopup loadingPopup = UIManager.Instance.FrontPopup;
			if(loadingPopup != null && "LoadingPopup" == loadingPopup.name) {
				UIManager.Instance.PopPopup();
				ShowNotificationPopup("store_purchase_failed"); 
			}
		}
	}
	
	/// <summary>
	/// Uses the same loading-popup guard and shows the aborted notice instead.
	/// </summary>
	void InAppPurchase_EndProcessing( string productName ) {
		UIPopup loadingPopup = UIManager.Instance.FrontPopup;
		if(loadingPopup != null && "LoadingPopup" == loadingPopup.name) {
			UIManager.Instance.PopPopup();
			ShowNotificationPopup("store_purchase_aborted");
		}
	}
	
	/// <summary>
	/// The product id is read from the purchase JSON before sending, so the coroutine can report on
	/// it. Giving WWW a body makes it send a POST.
	/// </summary>
	void AndroidInAppPurchase_ValidateInapp(string purchaseData, string signature) {
		string productId = AndroidInAppPurchase_GetProductIdFromPurchaseData(purchaseData);
		byte[] dataBytes = AndroidInAppPurchase_CreateValidationRequestParameters(purchaseData, signature);		
        WWW request = new WWW(ANDRIOD_INAPP_VALIDATION_URL, dataBytes);
		StartCoroutine(AndroidInAppPurchase_WaitForInAppValidationResponse(request, productId));
	}
	
	/// <summary>
	/// Returns an empty string when productId is absent.
	/// </summary>
	string AndroidInAppPurchase_GetProductIdFromPurchaseData(string purchaseData) {
		Dictionary<string, object> decodedPurchaseData = MiniJSON.Json.Deserialize(purchaseData) as Dictionary<string, object>;
		
		if (decodedPurchaseData.ContainsKey("productId")){
			return (string)decodedPurchaseData["productId"];
		}

		return string.Empty;
	}
	
	/// <summary>
	/// Builds a UTF-8 JSON body holding the bundle id, the OS type, the raw purchase data and the
	/// signature.
	/// </summary>
	byte[] AndroidInAppPurchase_CreateValidationRequestParameters(string purchaseData, string signature) {
		Dictionary<string, object> requestData = new Dictionary<string, object>();
		requestData.Add("bundle_id", iOSUtils.GetBundleIdentifier());
		requestData.Add("os_type", "android");
		requestData.Add("receipt", purchaseData);
		requestData.Add("signed_receipt", signature);
		
		string jsonData = MiniJSON.Json.Serialize(requestData);
		return System.Text.Encoding.UTF8.GetBytes(jsonData);
	}
	
	/// <summary>
	/// Yielding a WWW resumes after the request ends. When error is set, nothing further is called,
	/// so neither success nor failure reaches the game.
	/// </summary>
	IEnumerator AndroidInAppPurchase_WaitForInAppValidationResponse(WWW response, string productId) {
		yield return response;
		
		// No error, handle it
		if (response.error == null){
			AndroidInAppPurchase_handleInappValidationResult(response.text, productId);
		}
	}
	
	void AndroidInAppPurchase_handleInappValidationResult(string responseText, string productId) {
		string receiptId = string.Empty;
		long resultCode = -1;
		// MiniJSON returns whole numbers as long, hence the long cast on result_code.
		Dictionary<string, object> decodedResponseData = MiniJSON.Json.Deserialize(responseText) as Dictionary<string, object>;
		if (decodedResponseData.ContainsKey("data")){
			receiptId = (string)decodedResponseData["data"];
		}
		if (decodedResponseData.ContainsKey("result_code")){
			resultCode = (long)decodedResponseData["result_code"];
		}
		
		bool validationSuccesfull = false;
		// Only result code 0 counts as success. Codes 1 to 6, a missing code left at -1, or any
		// other value lead to the failure call.
		switch (resultCode) {
		case 0:
			validationSuccesfull = true;
			break;
		case 1:
			validationSuccesfull = false;
			break;
		case 2:
			validationSuccesfull = false;
			break;
		case 3:
			validationSuccesfull = false;
			break;
		case 4:
			validationSuccesfull = false;
			break;
		case 5:
			validationSuccesfull = false;
			break;
		case 6:
			validationSuccesfull = false;
			break;
		}
		
		// The validated id is mapped back to a product name before the game is told.
		string productName = InAppUtils.GetProductNameFromId(productId);
		if (validationSuccesfull) {
			StrawberryGame.Instance.InAppPurchaseValidationSuccess(productName);
		}
		else {
			StrawberryGame.Instance.InAppPurchaseValidationFailed(productName);
		}
	}
	
	// Manage inputs
	void Update() {
        // Runs once per focus change: inputs are disabled while unfocused, and the pause check
        // runs.
        if (androidHasFocusBackup != AndroidUtils.HasFocus())
        {
            androidHasFocusBackup = AndroidUtils.HasFocus();
            UIManager.Instance.disableInputs = !androidHasFocusBackup;
            ManageAndroidHasFocusPause();
        }
        // Every unfocused frame forces inputs off again, even if something else turned them back
        // on.
        if (!androidHasFocusBackup)
        {
            UIManager.Instance.disableInputs = true;
        }

        // Unity reports the Android back key as Escape. The native activity is asked first and
        // returns whether Unity should handle the press.
        if ((Input.GetKeyDown(KeyCode.Escape) && !UIManager.Instance.disableInputs))
        {
            bool manageEvent = true;
            using (AndroidJavaClass activity = new AndroidJavaClass("com.norronor.berryrush.BerryRushActivity") )
            {
                manageEvent = activity.CallStatic<bool>("unityBackPressed");
            }
            Debug.Log("ANDROID BACK BUTTON PRESSED, manageEvent: " + manageEvent);
            if (manageEvent)
            {
                // A front popup other than MissionsPopup gets the back event, unless it is a
                // UINotification, in which case the page gets it. With no popup, the start page
                // opens the quit dialog and any other page gets the event.
                if (managerUI.FrontPopup != null && !managerUI.FrontPopup.name.Equals("MissionsPopup"))
                {
                    if (managerUI.FrontPopup.GetComponent<UINotification>() == null)
                    {
                        managerUI.FrontPopup.SendMessage("OnAndroidBackButtonRelease", SendMessageOptions.DontRequireReceiver);
                    }
                    else
                    {
                        managerUI.ActivePage.SendMessage("OnAndroidBackButtonRelease", SendMessageOptions.DontRequireReceiver);
                    }
                }
                else if (managerUI.ActivePageName.Equals("StartPage"))
                {
                    Android_OpenQuitDialog();
                }
                else
                {
                    managerUI.ActivePage.SendMessage("OnAndroidBackButtonRelease", SendMessageOptions.DontRequireReceiver);
                }
            }
        }
	}

    /// <summary>
    /// Acts only on losing focus in the in-game page, with no popup or one of the three notify
    /// popups in front. An existing PausePopup is brought forward, otherwise one is pushed and
    /// tracked.
    /// </summary>
    void ManageAndroidHasFocusPause()
    {
        if (!androidHasFocusBackup && "IngamePage" == UIManager.Instance.ActivePageName)
        {
            UIPopup popup = UIManager.Instance.FrontPopup;
            bool showPause = popup == null || (popup != null && (popup.name.Equals("NotifyCakeAvail") || popup.name.Equals("NotifyCakeAlmostAvail") || popup.name.Equals("NotifyNewRecord")));
            
            if (showPause && !UIManager.Instance.BringPopupToFront("PausePopup"))
            {
                UIManager.Instance.PushPopup("PausePopup");
                if (StrawberryOmniataManager.Instance != null)
                {
                    StrawberryOmniataManager.Instance.TrackUiPopup("pause");
                }
            }
        }
    }

    /// <summary>
    /// Shows a native alert with "no" as cancel and "yes" as the only other button, then listens
    /// for the click.
    /// </summary>
    public void Android_OpenQuitDialog()
    {
        AlertViewBindings.AlertBox(string.Empty, StrawberryDataLoader.Instance.GetLocaleString("quit_confirm"), StrawberryDataLoader.Instance.GetLocaleString("no"), new string[] { StrawberryDataLoader.Instance.GetLocaleString("yes") }, false);
        NativeDispatcher.Instance.RegisterEvent("alertButtonClicked", onExitPopupClicked);
    }

    void onExitPopupClicked(string btnName)
    {
        // The listener is removed on any click, so each dialog registers it fresh. Quitting needs
        // the clicked label to equal the localized "yes".
        NativeDispatcher.Instance.RemoveEvent("alertButtonClicked");
        if (btnName == StrawberryDataLoader.Instance.GetLocaleString("yes"))
        {
            Application.Quit();
        }
    }
}
