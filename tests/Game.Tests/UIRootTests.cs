/*
 * UIRoot (popups, daily bonus and missions, purchases, back key and focus) and the small UI
 * scripts, run through the game as the host builds it.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;
using StrawberryShortcake.Shop;

/// <summary>
/// Each test builds its own world through Start or Fresh, because the engine is shared static
/// state, and then reads results back through the UIManager singleton and the scene's child
/// objects.
/// </summary>
public class UIRootTests
{
    /// <summary>
    /// A component added to a page to count back presses routed to it through the
    /// OnAndroidBackButtonRelease message, so the back-key test can tell whether a press reached
    /// the page.
    /// </summary>
    class BackProbe : MonoBehaviour
    {
        public int n;
        void OnAndroidBackButtonRelease() { n++; }
    }

    static UIManager UI => UIManager.Instance;
    static StrawberryDataLoader L => StrawberryDataLoader.Instance;
    /// <summary>
    /// Reads the encrypted flag under kUserHackedPurchasesKey, or 0 when it is unset; the
    /// refused-receipt test waits for it to become nonzero.
    /// </summary>
    static int Hacked() => EncryptedPlayerPrefs.GetInt(StrawberryOmniataManager.kUserHackedPurchasesKey, 0);
    /// <summary>
    /// Looks up a descendant of the UI manager by a slash-separated path such as
    /// "ShopPage/FruitTab".
    /// </summary>
    static GameObject Child(string path) => UI.transform.FindChild(path).gameObject;
    /// <summary>
    /// The billing events are private static fields of AndroidInAppPurchase, so reflection lets the
    /// tests clear or fire them without going through a store.
    /// </summary>
    static FieldInfo Billing(string e) => typeof(AndroidInAppPurchase).GetField(e, BindingFlags.NonPublic | BindingFlags.Static);
    /// <summary>
    /// Invokes whatever delegate the field holds with args; on a null field DynamicInvoke throws,
    /// so this only works after Start has let the scene subscribe.
    /// </summary>
    static void Raise(string e, params object[] args) => ((Delegate)Billing(e).GetValue(null)).DynamicInvoke(args);

    // A fresh world whose billing events hold no handlers of earlier worlds.
    static void Fresh()
    {
        // Assigning null drops every subscriber at once, before the new scene subscribes again
        // during TestGame.Start.
        foreach (string e in new[] { "BeginProcessing", "ProvideContent", "RestoreContent", "FinishTransaction", "InAppValidation" })
            Billing(e).SetValue(null, null);
        TestGame.FreshWorld();
    }

    /// <summary>
    /// Returns the UIRoot of a newly built scene after its first frame.
    /// </summary>
    static UIRoot Start()
    {
        Fresh();
        return TestGame.Start().uiRoot;
    }

    /// <summary>
    /// Checks that the front popup has the given name and that its CakeText matches the localized
    /// string for key; NotEmpty comes first so a key with no text cannot pass by matching an empty
    /// field.
    /// </summary>
    static void Shows(string popup, string key)
    {
        Assert.Equal(popup, UI.FrontPopup.name);
        string text = UI.FrontPopup.transform.FindChild("PopupElements/CakeTexts/CakeText").GetComponent<UITextField>().text;
        Assert.NotEmpty(text);
        Assert.Equal(L.GetLocaleString(key), text);
    }

    /// <summary>
    /// Queues an Escape key-up and runs one frame, so the back handling finishes before the
    /// caller's next assertion.
    /// </summary>
    static void Back()
    {
        EngineHost.QueueKeyUp(KeyCode.Escape);
        EngineHost.RunFrame();
    }

    [Fact]
    public void PopupsShowTheirTextAndLeadToTheirShop()
    {
        UIRoot root = Start();
        // The unlocked-items popup writes its analytics event to standard output, so Console is
        // redirected for that one call and restored in finally even if the call throws.
        StringWriter log = new StringWriter();
        TextWriter stdout = Console.Out;
        Console.SetOut(log);
        try { root.ShowUnlockedItemsPopup(); } finally { Console.SetOut(stdout); }
        Shows("UnlockedPopup", "popup_unlockingfruitpuppyrecipes");
        Assert.Contains("mc_ui_popup {menu=, popup=unlocked_items}", log.ToString());
        root.ShowGoodLuckPopup();
        Shows("BadCakePopup", "popup_ingame_tutorial_final");
        root.ShowNotificationPopup("store_purchase_aborted");
        Shows("BadCakePopup", "store_purchase_aborted");
        root.ShowNotEnoughCoinsPopup();
        Shows("GoToInAppPopup", "popup_notenoughcoins");
        // The GoToInApp popup keeps the in-app category its button will open in a static field.
        Assert.Equal(UIInAppPage.InAppCategories.Coins, UIGoToInAppPopup.categoryToGo);
        root.ShowNoPacksPopup();
        Shows("GoToInAppPopup", "popup_no_sticker_pack");
        // Sends the popup's button signal; after the no-packs popup, the in-app page must open on
        // its packs tab.
        UI.FrontPopup.SendMessage("Signal_OnGoToInAppRelease", null);
        Assert.True(Child("InAppPage/PacksTab").activeSelf && !Child("InAppPage/CoinsTab").activeSelf);

        // The not-enough-fruit popup leads to the fruit tab, and the locked-characters popup leads
        // to the dress tab.
        root.ShowNotEnoughFruitsPopup();
        Shows("GoToShopPopup", "cooklab_recipescreen_notenoughfruit");
        UI.FrontPopup.SendMessage("Signal_OnGoToShopRelease", null);
        Assert.True(Child("ShopPage/FruitTab").activeSelf && !Child("ShopPage/DressTab").activeSelf);
        root.ShowUnlockCharactersPopup();
        Shows("GoToShopPopup", "popup_recipeclassblocked");
        UI.FrontPopup.SendMessage("Signal_OnGoToShopRelease", null);
        Assert.True(Child("ShopPage/DressTab").activeSelf && !Child("ShopPage/FruitTab").activeSelf);
    }

    [Fact]
    public void DailyBonusAndMissionsWaitForTheTutorial()
    {
        UIRoot root = Start();
        StrawberryTutorialManager tutorial = StrawberryTutorialManager.Get();
        StrawberryDailyEventsManager daily = StrawberryDailyEventsManager.Instance;
        // While the tutorial is still running, neither call shows the bonus popup or gives
        // missions.
        root.ShowDailyBonusPopup();
        root.GiveDailyMissions();
        Assert.Null(UI.FrontPopup);
        Assert.Equal(0, root.GetActiveMissionsNumber());

        // Once the tutorial flags allow it, both calls proceed and clear their pending flags, so
        // the bonus popup and the three missions are not given a second time.
        tutorial.firstTimeTutorial = false;
        tutorial.canShowDailyAfterTutorial = true;
        root.ShowDailyBonusPopup();
        root.GiveDailyMissions();
        Assert.Equal("DailyBonusPopup", UI.FrontPopup.name);
        Assert.Equal(3, root.GetActiveMissionsNumber());
        Assert.False(daily.DailyPopupHasToShow || daily.HasToGiveDailyMissions);

        // The first day of restored data only resets the bonus.
        UI.PopPopup();
        daily.DailyPopupHasToShow = true;
        // The restored data is four zero bytes, CLZF2-compressed and base64-encoded as ReloadData
        // expects; the tutorial flags are set again afterwards so the tutorial cannot be what
        // hides the popup.
        L.ReloadData(Convert.ToBase64String(CLZF2.Compress(new byte[4])));
        tutorial.firstTimeTutorial = false;
        tutorial.canShowDailyAfterTutorial = true;
        root.ShowDailyBonusPopup();
        Assert.Null(UI.FrontPopup);
        Assert.False(daily.DailyPopupHasToShow);
    }

    // Prizes follow the day's order: fruit, coins, then a pack; rewarded missions come first.
    [Fact]
    public void FillMissionDataQueuesPrizesInTheDaysOrder()
    {
        UIRoot root = Start();
        // Each counter "dmc"+i for the three rows is set to one large value and Init rereads them;
        // the test then expects no active missions.
        StrawberryMissions.Instance.GetNewMissions();
        UIMissionPanel[] rows = UIRoot.Instance.ingameMissionPanels.missionsPanels;
        for (int i = 0; i < 3; i++)
            EncryptedPlayerPrefs.SetInt("dmc" + i, 100000);
        StrawberryMissions.Instance.Init();
        root.FillMissionData(rows);
        // The prizes read in row order: the selected unlock fruit's sprite, named "fruit_" plus
        // its type, then coins, then a pack.
        Assert.Equal("fruit_" + StrawberryShopItemsManager.Instance.GetSelectedUnlockFruit().fruitType, rows[0].prizeIcon.sprite.name);
        Assert.Same(root.ingameMissionPanels.CoinsSprite, rows[1].prizeIcon.sprite);
        Assert.Same(root.ingameMissionPanels.PacketSprite, rows[2].prizeIcon.sprite);
        Assert.Equal(0, root.GetActiveMissionsNumber());

        // After mission 0 is rewarded, its prize icon is hidden and its icon is drawn at half
        // alpha, while rows 1 and 2 keep their prizes.
        StrawberryMissions.Instance.OnMissionRewarded(0);
        root.FillMissionData(rows);
        Assert.False(rows[0].prizeIcon.gameObject.activeSelf);
        Assert.Equal(0.5f, rows[0].Icon.color.a);
        Assert.Same(root.ingameMissionPanels.CoinsSprite, rows[1].prizeIcon.sprite);
        Assert.Same(root.ingameMissionPanels.PacketSprite, rows[2].prizeIcon.sprite);
    }

    [Fact]
    public void PurchasesGiveTheProductOrShowTheFailure()
    {
        // Fresh is used instead of Start because coins_small must already be owned when the scene
        // is built; the scene then credits 2000 coins for it, and finally empties the static list
        // for later tests.
        Fresh();
        StrawberryPersistentData data = StrawberryPersistentData.Instance;
        int coins = data.GetTotalCoins() + 2000;
        AndroidInAppPurchase.ownedProductsNames.Add("coins_small");
        try { TestGame.Start(); } finally { AndroidInAppPurchase.ownedProductsNames.Clear(); }
        Assert.Equal(coins, data.GetTotalCoins());

        // Without any billing event, a direct purchase shows the failure popup and leaves the
        // coins unchanged.
        InAppUtils.PurchaseProduct(InAppUtils.GetProductIdFromName("coins_big"));
        Shows("BadCakePopup", "store_purchase_failed");
        Assert.Equal(coins, data.GetTotalCoins());

        // BeginProcessing shows the loading popup; ProvideContent for coins_big then adds 10000
        // coins, shows the success text and sets "cbfu" above zero.
        Raise("BeginProcessing", "coins_big");
        Assert.Equal("LoadingPopup", UI.FrontPopup.name);
        Raise("ProvideContent", "coins_big");
        Shows("BadCakePopup", "store_purchase_successful");
        Assert.Equal(coins + 10000, data.GetTotalCoins());
        Assert.True(EncryptedPlayerPrefs.GetInt("cbfu", 0) > 0);

        UIButton button = UIRoot.Instance.transform.FindChild("InAppButton").GetComponent<UIButton>();
        GameObject badge = button.transform.FindChild("notificationsBadge").gameObject;
        // With an active offer on the all-characters pack, the in-app button shows its badge and
        // bounces; once RestoreContent unlocks that pack, which includes Orange, both stop.
        L.GetPack("purchase_all_chars").activeSpecialOffer = 0;
        UIRoot.Instance.BounceInappButton(button);
        Assert.True(badge.activeSelf && button.animation.IsPlaying("bounce"));
        Raise("RestoreContent", "purchase_all_chars");
        Assert.True(StrawberryShopItemsManager.Instance.IsFruitUnlocked(FruitType.Orange));
        UIRoot.Instance.BounceInappButton(button);
        Assert.False(badge.activeSelf || button.animation.IsPlaying("bounce"));
    }

    [Fact]
    public void RefusedReceiptMarksThePurchaseWrong()
    {
        Start();
        // Port 0 lets the system choose a free loopback port, and the listener then serves as the
        // HTTP proxy the validation request goes through.
        TcpListener server = new TcpListener(IPAddress.Loopback, 0);
        server.Start();
        // Answers one request with a refusal and returns its body.
        Task<string> posted = Task.Run(() =>
        {
            using (TcpClient client = server.AcceptTcpClient())
            {
                StreamReader reader = new StreamReader(client.GetStream());
                int length = 0;
                // Headers are read up to the blank line; "Content-Length:" is 15 characters, so
                // Substring(15) leaves the number, and int.Parse accepts its leading space.
                for (string line; (line = reader.ReadLine()) != "";)
                    if (line.StartsWith("Content-Length:")) length = int.Parse(line.Substring(15));
                char[] body = new char[length];
                reader.ReadBlock(body, 0, length);
                string refusal = "{\"data\":\"x\",\"result_code\":1}";
                byte[] answer = Encoding.UTF8.GetBytes("HTTP/1.1 200 OK\r\nContent-Length: " + refusal.Length + "\r\n\r\n" + refusal);
                client.GetStream().Write(answer, 0, answer.Length);
                return new string(body);
            }
        });
        // DefaultProxy is shared by every HttpClient, so it is saved here and restored in finally.
        IWebProxy proxy = HttpClient.DefaultProxy;
        HttpClient.DefaultProxy = new WebProxy("http://127.0.0.1:" + ((IPEndPoint)server.LocalEndpoint).Port);
        try
        {
            // Fires the validation event with a receipt naming coins_big's id and the signature
            // "sig", which the game then posts through the proxy.
            Raise("InAppValidation", "{\"productId\":\"" + InAppUtils.GetProductIdFromName("coins_big") + "\"}", "sig");
            // The request and its reply run on other threads, so frames run every 10 ms, at most
            // 500 times (about 5 seconds), until the flag appears.
            for (int i = 0; i < 500 && Hacked() == 0; i++)
            {
                EngineHost.RunFrame();
                Thread.Sleep(10);
            }
        }
        finally
        {
            HttpClient.DefaultProxy = proxy;
            server.Stop();
        }
        // Result waits for the server task; the posted body must carry the signature as
        // signed_receipt.
        Assert.Contains("\"signed_receipt\":\"sig\"", posted.Result);
        Assert.Equal(1, Hacked());
    }

    [Fact]
    public void BackKeyGoesToThePopupThePageOrTheQuitDialog()
    {
        Start();
        BackProbe page = Child("ShopPage").AddComponent<BackProbe>();
        UI.GoToPage("ShopPage");
        UI.PushPopup("GoToShopPopup");
        // Back closes GoToShopPopup without reaching the page, while with NotifyCakeAvail or
        // MissionsPopup in front the press goes to the page and MissionsPopup stays open.
        Back();
        Assert.Null(UI.FrontPopup);
        UI.PushPopup("NotifyCakeAvail");
        Back();
        UI.PushPopup("MissionsPopup");
        Back();
        Assert.Equal(2, page.n);
        Assert.Equal("MissionsPopup", UI.FrontPopup.name);
        UI.PopPopup();
        UI.PopPopup();
        // With the stack emptied, back reaches the page; while disableInputs is set it reaches
        // nothing.
        Back();
        Assert.Equal(3, page.n);
        UI.disableInputs = true;
        Back();
        Assert.Equal(3, page.n);
        UI.disableInputs = false;

        // On StartPage, back opens the quit alert and buttonIndex picks its answer: 0 keeps the
        // game running and 1 requests a quit. The extra frame lets the answer be handled, and the
        // index is reset in finally.
        UI.GoToPage("StartPage");
        try
        {
            AlertViewBindings.buttonIndex = 0;
            Back();
            EngineHost.RunFrame();
            Assert.False(EngineHost.QuitRequested);
            AlertViewBindings.buttonIndex = 1;
            Back();
            EngineHost.RunFrame();
            Assert.True(EngineHost.QuitRequested);
        }
        finally { AlertViewBindings.buttonIndex = -1; }
    }

    [Fact]
    public void LosingFocusBlocksInputAndPausesTheRun()
    {
        UIRoot root = Start();
        root.LockInput();
        Assert.True(root.IsInputLocked());
        root.UnlockInput();
        Assert.False(root.IsInputLocked());
        try
        {
            // Losing focus disables input without a popup outside a run and restores it on return,
            // but on IngamePage it pushes PausePopup; the static focus flag is reset in finally.
            AndroidUtils.hasFocus = false;
            EngineHost.RunFrame();
            Assert.True(UI.disableInputs);
            Assert.Null(UI.FrontPopup);
            AndroidUtils.hasFocus = true;
            EngineHost.RunFrame();
            Assert.False(UI.disableInputs);
            UI.GoToPage("IngamePage");
            AndroidUtils.hasFocus = false;
            EngineHost.RunFrame();
            Assert.Equal("PausePopup", UI.FrontPopup.name);
        }
        finally { AndroidUtils.hasFocus = true; }
    }

    [Fact]
    public void SalesPopupRaysAndMissionsPanelAnimations()
    {
        Start();
        UISalesPopup sales = Child("SalesPopup").GetComponent<UISalesPopup>();
        // true selects the big-sale text and icon.
        sales.InitPopup(true);
        Assert.Equal(L.GetLocaleString("popup_special_offer_big_sale"), sales.tfText.text);
        Assert.NotEmpty(sales.tfText.text);
        Assert.True(sales.bigSalesIcon.activeSelf && !sales.smallSalesIcon.activeSelf);
        // GetBool defaults to true, so reading false proves that pushing the popup wrote the flag.
        EncryptedPlayerPrefs.SetBool("sop", true);
        UI.PushPopup("SalesPopup");
        Assert.False(EncryptedPlayerPrefs.GetBool("sop", true));
        Transform rays = sales.bigSalesIcon.transform.FindChild("Rays");
        // After 30 frames the rays stand at 345 degrees, checked to one decimal place.
        EngineHost.RunFrames(30);
        Assert.Equal(345f, rays.eulerAngles.z, 1);
        // Back, the block button and the shop button each close the popup; the shop button also
        // opens InAppPage.
        Back();
        Assert.Null(UI.FrontPopup);
        UI.PushPopup("SalesPopup");
        sales.SendMessage("Signal_OnBlockButtonRelease", null);
        Assert.Null(UI.FrontPopup);
        UI.PushPopup("SalesPopup");
        sales.SendMessage("Signal_OnShopRelease", null);
        Assert.Null(UI.FrontPopup);
        Assert.Equal("InAppPage", UI.ActivePageName);

        // Each call starts its own clip on panelsAnim.
        UIIngameMissions missions = UIRoot.Instance.GetComponentInChildren<UIIngameMissions>();
        missions.PlayEnterAnim();
        Assert.True(missions.panelsAnim.IsPlaying("GameMissionPanelAnimEnter"));
        missions.PlayExitAnim();
        Assert.True(missions.panelsAnim.IsPlaying("GameMissionPanelAnimExit"));
    }
}
