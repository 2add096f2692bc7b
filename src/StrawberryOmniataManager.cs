/*
 * Sends the game's analytics events: each Track method builds a dictionary of string fields and
 * passes it, with an event name, to the implementation component. Awake attaches that component
 * and initializes it with the API key and the user id. Awake must therefore run before any Track
 * call, because every one of them uses implementation. Session begin and end share the start time
 * and a run counter that OnStartGame increments. TrackUiMenu stores the last menu so that
 * TrackUiPopup can report which page a popup belongs to.
 */
using Ionic.Zip;
using System;
using System.Collections.Generic;
using UnityEngine;
using StrawberryShortcake.Shop;

// OmniataManager
public class StrawberryOmniataManager : Manager<StrawberryOmniataManager>
{

    const long ticksPerSecond = 1000;

    #region inspector
    
    public string developmentApiKey = "DEVELOPMENT_API_KEY";
    public string iOsApiKey = "IOS_API_KEY";
    public string androidApiKey = "ANDROID_API_KEY";
    public string amazonApiKey = "AMAZON_API_KEY";

    #endregion

    /// <summary>
    /// Stored flag in EncryptedPlayerPrefs; when it reads 1, mc_info reports the player as a hacked
    /// purchaser in the user_var field.
    /// </summary>
    public const string kUserHackedPurchasesKey = "user_hacked_purchases";
    /// <summary>
    /// Stored flag that gates the tutorial step "run" in TrackTutorial; it is set to 1 after that
    /// step is sent.
    /// </summary>
    public const string kTrackRunOnceKey = "tr_run_once";

    /// <summary>
    /// Receives every event; it is set once in Awake and never replaced.
    /// </summary>
    private OmniataImplementation implementation;

    private string apiKey;

    private bool isJailbroken;

    /// <summary>
    /// Last menu passed to TrackUiMenu, empty until the first one arrives; TrackUiPopup reports it
    /// as the popup's page.
    /// </summary>
    private string lastTrackedPage;

    /// <summary>
    /// Holds Time.realtimeSinceStartup, in seconds, taken when the session begins; OnSessionEnd
    /// subtracts it to get the session length.
    /// </summary>
    private float ticksAtSessionBegin;

    /// <summary>
    /// Runs started in the current session: reset at session begin, incremented by OnStartGame, and
    /// reported as n_of_runs when the session ends.
    /// </summary>
    private int nOfRuns;

    /// <summary>
    /// True between OnSessionBegin and OnSessionEnd.
    /// </summary>
    private bool sessionGuard;

    #region Singleton

    public static StrawberryOmniataManager Instance
    {
        get
        {
            return Manager<StrawberryOmniataManager>.Get();
        }
    }

    #endregion

    #region Unity callbacks

    /// <summary>
    /// The order matters: the key and the implementation component must exist before Initialize
    /// hands the key and user id to it. The jailbreak flag is read first so that later mc_info
    /// events can report it. DontDestroyOnLoad keeps this object, and so the attached
    /// implementation, alive across scene loads.
    /// </summary>
    void Awake()
    {
        base.Awake();
        DontDestroyOnLoad(gameObject);
        DetectJailbroken();
        sessionGuard = false;
        lastTrackedPage = string.Empty;
        SetApiKey();
        SetImplementation();
        Initialize();
    }

    #endregion

    #region Awake init methods

    private void SetApiKey()
    {
        apiKey = androidApiKey;
    }

    private void SetImplementation()
    {
        // The implementation is added as a component on this same object, so it shares the
        // object's lifetime.
        implementation = gameObject.AddComponent<VoidOmniataImplementation>();
    }

    /// <summary>
    /// check if the device has been jailbroken
    /// </summary>
    private void DetectJailbroken()
    {
        isJailbroken = PluginsUtils.IsJailbroken;
    }

    private void Initialize()
    {
        implementation.Initialize(apiKey, UserIdHelper.Instance.GetUserId());
    }

    #endregion

    #region Session handling

    void OnSessionBegin()
    {
        sessionGuard = true;
        // Real time, unaffected by time scale, so paused time still counts toward the session
        // length.
        ticksAtSessionBegin = Time.realtimeSinceStartup;
        implementation.TrackSessionBegin();
        // After the begin session we track the dynamic user information
        TrackMcInfo();

        // After tracking the dynamic user we track general user information
        TrackUser();
        
        // Runs are counted per session, so the counter restarts here.
        nOfRuns = 0;
    }

    private void OnSessionEnd()
    {
        // Whole seconds, rounded down: a session begun at 12.4 and ended at 95.9 reports 83.
        var sessionDurationSeconds = Mathf.Floor(Time.realtimeSinceStartup - ticksAtSessionBegin);
        
        var data = new Dictionary<string, string>();
        data.Add("session_time", sessionDurationSeconds.ToString());
        data.Add("n_of_runs", nOfRuns.ToString());
        data.Add("sound_on", SoundsManager.Instance.SoundsActive.ToString());
        data.Add("music_on", SoundsManager.Instance.MusicActive.ToString());
        
        implementation.TrackEvent("mc_session_finished", data);
        
        sessionGuard = false;
    }

    #endregion

    #region MC track functions
    
    /// <summary>
    /// Snapshot of the player: coins, version, jailbreak and hacked-purchase flags, and the count
    /// of every fruit type except Blackberry. Keys are "fruits_" plus the lower-case enum name, so
    /// a type named Strawberry becomes fruits_strawberry.
    /// </summary>
    public void TrackMcInfo()
    {
        var data = new Dictionary<string, string>();
        data.Add("coins", StrawberryPersistentData.Instance.GetTotalCoins().ToString());
        
        string gameVersion;
        gameVersion = iOSUtils.GetVersionString();
        gameVersion =  AndroidUtils.GetVersionName();
        
        data.Add("game_version", gameVersion);
        data.Add("user_state", isJailbroken ? "1" : "0");

        var isHackedPurchasing = EncryptedPlayerPrefs.GetInt(kUserHackedPurchasesKey, 0) == 1;
        data.Add("user_var", isHackedPurchasing ? "1" : "0");
        
        // fruit quantity data
        foreach (FruitType type in Enum.GetValues(typeof(FruitType)))
        {
            if (type != FruitType.Blackberry)
            {
                data.Add("fruits_" + type.ToString().ToLowerInvariant(), StrawberryPersistentData.Instance.GetFruitQuantity(type).ToString());
            }
        }

        // The cloud field is added only when a cloud manager instance exists, so this event may
        // lack icloud_is_enabled.
        if ((StrawberryCloudManager.Instance != null)) {
            data.Add ("icloud_is_enabled", StrawberryCloudManager.Instance.iCloudIsEnabled.ToString ());
            Debug.Log ("###---### iCloud is enabled? " + StrawberryCloudManager.Instance.iCloudIsEnabled);
        }
		
        implementation.TrackEvent("mc_info", data);
    }

    /// <summary>
    /// Sends om_user with no fields.
    /// </summary>
    public void TrackUser()
    {
        var data = new Dictionary<string, string>();

        implementation.TrackEvent("om_user", data);
    }

    /// <summary>
    /// The recipe type is sent as a short lower-case name from GetRecipeTypeString.
    /// </summary>
    public void TrackRecipe(RecipeTracking recipeTracking)
    {
        var data = new Dictionary<string, string>();
        data.Add("n_of_color_changes", recipeTracking.NumColorChanges.ToString());
        data.Add("n_of_undo", recipeTracking.NumUndos.ToString());
        data.Add("n_of_clear_all", recipeTracking.NumClearAll.ToString());
        data.Add("photo_taken", recipeTracking.PhotoTaken.ToString());
        data.Add("recipe_type", GetRecipeTypeString(recipeTracking.RecipeType));
        
        implementation.TrackEvent("mc_recipe", data);
    }

    /// <summary>
    /// One event per finished run; the sticker flag is sent as "1" or "0", and the counts as plain
    /// integers.
    /// </summary>
    public void TrackRun(string characterUsed, int coinsCollected, int coinsSpawned, int distanceCovered, int fruitCollected, int fruitSpawned, string killingObstacle, string puppyUsed, int runTimeSeconds, bool stickerTaken)
    {
        var data = new Dictionary<string, string>();
        data.Add("character_used", characterUsed);
        data.Add("coins_collected", coinsCollected.ToString());
        data.Add("coins_spawned", coinsSpawned.ToString());
        data.Add("distance_covered", distanceCovered.ToString());
        data.Add("fruit_collected", fruitCollected.ToString());
        data.Add("fruit_spawned", fruitSpawned.ToString());
        data.Add("killing_obstacle", killingObstacle.ToString());
        data.Add("puppy_used", puppyUsed.ToString());
        data.Add("run_time", runTimeSeconds.ToString());
        data.Add("blue_stickerpack_taken", stickerTaken ? "1" : "0");
        
        implementation.TrackEvent("mc_run", data);
    }

    public void TrackUiMenu(string menu)
    {
        lastTrackedPage = menu;

        var data = new Dictionary<string, string>();
        data.Add("menu", menu);

        implementation.TrackEvent("mc_ui_menu", data);
    }

    public void TrackUiPopup(string popup)
    {
        // because each popup is related to a specific page
        // we need to send to omniata the name of the page in special variable
        var page = lastTrackedPage;
        var data = new Dictionary<string, string>();
        data.Add("menu", page);
        data.Add("popup", popup);


        implementation.TrackEvent("mc_ui_popup", data);
    }

	/// <summary>
	/// Only fruit types listed in ShopUtils.fruitsOrder are reported. The same fields go to one of
	/// two event names, depending on hackedPurchase.
	/// </summary>
	public void TrackPurchase(string productId, string currencyCode, string expense, bool hackedPurchase, string promotionId)
	{
		var data = new Dictionary<string, string>();
		data.Add("coins", StrawberryPersistentData.Instance.GetTotalCoins().ToString());

		foreach (FruitType type in Enum.GetValues(typeof(FruitType))) {
			if (Array.IndexOf (ShopUtils.fruitsOrder, type) >= 0) {
				data.Add("fruits_" + type.ToString().ToLowerInvariant(), StrawberryPersistentData.Instance.GetFruitQuantity(type).ToString());
			}
		}
        
		data.Add("promotion_id", promotionId);
		data.Add("product_id", productId);
		data.Add("total", expense.ToString());
		data.Add("currency_code", currencyCode);

		// Hacked purchase are tracked with a different event name
		if (hackedPurchase)
		{
			implementation.TrackEvent("mc_wrong_purchase", data);
		}
		else
		{
			implementation.TrackEvent("om_revenue", data);
		}
	}

    /// <summary>
    /// Overload without a promotion: promotion_id is sent as an empty string.
    /// </summary>
    public void TrackPurchase(string productId, string currencyCode, string expense, bool hackedPurchase)
    {
        TrackPurchase(productId, currencyCode, expense, hackedPurchase, string.Empty);
    }

	/// <summary>
	/// Sends the same coin and shop-fruit snapshot as a real purchase, plus the soft currency name
	/// in lower case and the amount spent.
	/// </summary>
	public void TrackVirtualPurchase(string product_id, CurrencyType currencyType, int total, string promotionId = "")
	{
		var data = new Dictionary<string, string>();
		data.Add("coins", StrawberryPersistentData.Instance.GetTotalCoins().ToString());
		foreach (FruitType type in Enum.GetValues(typeof(FruitType))) {
			if (Array.IndexOf (ShopUtils.fruitsOrder, type) >= 0) {
				data.Add("fruits_" + type.ToString().ToLowerInvariant(), StrawberryPersistentData.Instance.GetFruitQuantity(type).ToString());
			}
		}
        
		data.Add("promotion_id", promotionId);
		data.Add("product_id", product_id);
		data.Add("soft_currency", currencyType.ToString().ToLowerInvariant());
		data.Add("total", total.ToString());

		implementation.TrackEvent("mc_virtual_purchase", data);
	}

    /// <summary>
    /// type is "video" when video ads were used and "coins" otherwise, even when an in-app purchase
    /// was used; that case shows only in the separate iAP field.
    /// </summary>
    public void TrackSaveMe(int count, bool clicked, bool usedInAppPurch, bool usedVideoAds, float timePassed, float timeRemaining)
    {
        var data = new Dictionary<string, string>();
        data.Add("number", count.ToString());
        data.Add("clicked", clicked.ToString());
        data.Add("type", usedVideoAds ? "video" : "coins");
        data.Add("time_passed", timePassed.ToString());
        data.Add("time_remaining", timeRemaining.ToString());
        data.Add("coins", StrawberryPersistentData.Instance.GetTotalCoins().ToString());
        foreach (FruitType type in Enum.GetValues(typeof(FruitType)))
        {
            if (Array.IndexOf(ShopUtils.fruitsOrder, type) >= 0)
            {
                data.Add("fruits_" + type.ToString().ToLowerInvariant(), StrawberryPersistentData.Instance.GetFruitQuantity(type).ToString());
            }
        }
        data.Add("iAP", usedInAppPurch.ToString());

        implementation.TrackEvent("mc_save_me", data);
    }

    public void TrackTutorial(string stepId)
    {
        // Every step other than "run" passes this test; "run" passes only until the stored run flag
        // reads 1.
        var track = !stepId.Equals("run") || EncryptedPlayerPrefs.GetInt(kTrackRunOnceKey, 0) == 0;
        // Nothing is sent unless the tutorial manager reports a first-time tutorial.
        if (Manager<StrawberryTutorialManager>.Get().firstTimeTutorial && track)
        {
            var data = new Dictionary<string, string>();
            data.Add("tutorial_step", stepId.ToString());

            implementation.TrackEvent("mc_tutorial", data);
            if (stepId.Equals("run"))
            {
                EncryptedPlayerPrefs.SetInt(kTrackRunOnceKey, 1);
            }
        }
    }

    public void TrackVideoAds(bool completed, int coinsEarned)
    {
        var data = new Dictionary<string, string>();
        data.Add("video_ads_watched", completed ? "1" : "0");

        // coins is added only for a completed video, so an abandoned one carries just
        // video_ads_watched = 0.
        if (completed)
        {
            data.Add("coins", coinsEarned.ToString());
        }

        implementation.TrackEvent("mc_video_ads", data);
    }

    public void TrackDailyMission(string type, int daily_completed_count)
    {
        var data = new Dictionary<string, string>();
        data.Add("daily_mission_type", type);
        data.Add("daily_missions_completed", daily_completed_count.ToString());

        implementation.TrackEvent("mc_mission", data);
    }

    public void TrackDailyBonus(int day_count)
    {
        var data = new Dictionary<string, string>();
        // The day count arrives zero-based and is reported one-based: 0 becomes "1".
        data.Add("day", (day_count + 1).ToString());
        
        implementation.TrackEvent("mc_daily_bonus", data);
    }

    public void TrackSticker(bool pageCompleted, string stickerId, string stickerType)
    {
        var data = new Dictionary<string, string>();
        data.Add("sticker_page_completed", pageCompleted ? "1" : "0");
        data.Add("sticker_id", stickerId);
        data.Add("sticker_type", stickerType);
        implementation.TrackEvent("mc_sticker", data);
    }

    public void TrackStickerEconomy(int quantity, StrawberryBonus.Type currencyType, string eventType)
    {
        var data = new Dictionary<string, string>();

        // Any bonus type other than Coin is counted as fruit, under fruit_collected; soft_currency
        // carries the enum name unchanged.
        if (currencyType == StrawberryBonus.Type.Coin)
        {
            data.Add("coins_collected", quantity.ToString());
        }
        else
        {
            data.Add("fruit_collected", quantity.ToString());
        }

        data.Add("soft_currency", currencyType.ToString());
        data.Add("type", eventType);

        implementation.TrackEvent("mc_sticker_economy", data);
    }

    public void TrackStateChange(string previous_state, float time)
    {
        var data = new Dictionary<string, string>();
        data.Add("previous_state", previous_state);
        data.Add("state_time", time.ToString());
        
        implementation.TrackEvent("mc_state_change", data);
    }

    public void TrackCloudDataRestore(bool restoredSuccessfully)
    {
        var data = new Dictionary<string, string>();
        data.Add("restored_successfully", restoredSuccessfully.ToString());
        
        implementation.TrackEvent("mc_icloud_restore", data);
    }

    #endregion

    #region Load/Unload events

    /// <summary>
    /// Counts the run and turns event processing off during play; OnQuitGame turns it back on.
    /// </summary>
    public void OnStartGame()
    {
        nOfRuns++;
        implementation.ProcessEvents = false;
    }

    public void OnQuitGame()
    {
        implementation.ProcessEvents = true;
    }

    #endregion

    #region Data sanitization

    private string GetDob()
    {
        // format the current UTC date in the expected format
        var dob = System.DateTime.UtcNow;
        var sanitizedDob = dob.ToString("yyyy-MM-dd");
        return sanitizedDob;
    }

    /// <summary>
    /// Maps each cookbook type to the name sent in mc_recipe; a value outside the four cases yields
    /// an empty string.
    /// </summary>
    private string GetRecipeTypeString(StrawberryRecipesManager.CookbookTypes recipeType)
    {
        var recipeTypeString = string.Empty;
        switch (recipeType)
        {
            case StrawberryRecipesManager.CookbookTypes.CupCakes:
                recipeTypeString = "cupcake";
                break;
            case StrawberryRecipesManager.CookbookTypes.Cakes:
                recipeTypeString = "cake";
                break;
            case StrawberryRecipesManager.CookbookTypes.IceCreams:
                recipeTypeString = "icecream";
                break;
            case StrawberryRecipesManager.CookbookTypes.SuperCakes:
                recipeTypeString = "special_cake";
                break;
        }
        return recipeTypeString;
    }

    #endregion
}
