/*
 * The engine's part of the start: builds the scene objects the scripts look up (the managers'
 * GameObject, the UI manager with UIRoot and the pages and popups found by name, the missions
 * panel under UIRoot), hands the loader the two TextAssets from src/Data and wakes them in the
 * engine's order: every object exists before any Awake, the managers wake before the UI.
 * Scenes and prefabs are engine data that is not written, so this builds their objects instead.
 */
using System;
using System.IO;
using UnityEngine;
using StrawberryShortcake.Stickers;

public class GameScene
{
    public GameObject managers;
    public GameObject ui;
    public StrawberryGame game;
    public StrawberryDataLoader loader;
    public UIRoot uiRoot;
    public UIIngameMissionsPanel missionsPanel;

    public static GameScene Build(string dataFolder)
    {
        GameScene scene = new GameScene();

        GameObject m = scene.managers = Inactive("Managers", null);
        scene.game = m.AddComponent<StrawberryGame>();
        Add<StrawberryPlayer>("Player", m).gameObject.AddComponent<StrawberryShopItem>().id = "strawberry_dress_0";
        m.AddComponent<TimeManager>();
        StrawberryDataLoader loader = scene.loader = m.AddComponent<StrawberryDataLoader>();
        loader.configuration = new TextAsset(File.ReadAllText(Path.Combine(dataFolder, "config.xml")));
        loader.localization = new TextAsset(File.ReadAllText(Path.Combine(dataFolder, "localization.xml")));
        string url = Environment.GetEnvironmentVariable("GAME_CONFIG_URL");
        if (!string.IsNullOrEmpty(url))
        {
            loader.configurationZipURL = url;
        }
        m.AddComponent<StrawberryTutorialManager>();
        m.AddComponent<StrawberryOmniataManager>();
        m.AddComponent<StrawberryRecipesManager>();
        m.AddComponent<StrawberryStickersManager>();
        m.AddComponent<StrawberryDailyEventsManager>();
        m.AddComponent<StrawberryBoostsManager>();
        m.AddComponent<StrawberryTrack>();
        m.AddComponent<StrawberryMissions>();
        m.AddComponent<StrawberryShopItemsManager>();
        m.AddComponent<StrawberryChartboostManager>();
        m.AddComponent<StrawberryCoinsServiceManager>();
        m.AddComponent<PushNotificationsManager>();
        m.AddComponent<GooglePlayServicesManager>();
        m.AddComponent<StrawberryShortcake.Achievements.StrawberryAchievements>();
        m.AddComponent<NativeDispatcher>();
        m.AddComponent<UIDatas>();

        GameObject u = scene.ui = Inactive("UI", null);
        u.AddComponent<UIManager>();
        Inactive("StartPage", u).AddComponent<UIPage>().gameObject.SetActive(true);
        Inactive("ShopPage", u).AddComponent<UIShopPage>();
        Inactive("InAppPage", u).AddComponent<UIInAppPage>();
        Inactive("CookbookPage", u).AddComponent<UICookbookPage>();
        foreach (string name in new string[] { "UnlockedPopup", "BadCakePopup", "LoadingPopup", "PausePopup", "NotifyCakeAvail" })
        {
            TextPopup<UIPopup>(name, u);
        }
        TextPopup<UIGoToShopPopup>("GoToShopPopup", u);
        TextPopup<UIGoToInAppPopup>("GoToInAppPopup", u);
        Inactive("DailyBonusPopup", u).AddComponent<UIDailyBonusPopup>();
        UIMissionsPopup missionsPopup = Inactive("MissionsPopup", u).AddComponent<UIMissionsPopup>();
        missionsPopup.bar = new GameObject("Bar").transform;
        missionsPopup.bar.parent = missionsPopup.transform;
        missionsPopup.prizeMarks = new GameObject[] { Obj("Mark0", missionsPopup.gameObject), Obj("Mark1", missionsPopup.gameObject), Obj("Mark2", missionsPopup.gameObject) };
        missionsPopup.popupAnim = missionsPopup.gameObject.AddComponent<Animation>();
        UISalesPopup sales = Inactive("SalesPopup", u).AddComponent<UISalesPopup>();
        sales.gameObject.AddComponent<UIPopup>();
        sales.tfText = Add<UITextField>("Text", sales.gameObject);
        sales.bigSalesIcon = Obj("BigSale", sales.gameObject);
        sales.smallSalesIcon = Obj("SmallSale", sales.gameObject);

        UIStickerBookPage book = Inactive("StickerBookPage", u).AddComponent<UIStickerBookPage>();
        book.pageAnimated = Inactive("PageTurn", book.gameObject).AddComponent<Animation>();
        book.scroller = Add<UIScroller>("Scroller", book.gameObject);
        GameObject decoration = Inactive("Decoration", book.gameObject);
        decoration.AddComponent<SpriteRenderer>();
        decoration.AddComponent<UIButton>();
        book.decorationPrototype = decoration.AddComponent<UIStickerDecoration>();
        m.GetComponent<StrawberryStickersManager>().stickerMissingMaterial = new Material();

        GameObject r = Obj("UIRoot", u);
        r.AddComponent<StrawberryInterfaceSounds>();
        UIIngamePage ingame = Inactive("IngamePage", r).AddComponent<UIIngamePage>();
        ingame.tfScore = Counter("Score", "ScoreIcon", ingame.gameObject);
        ingame.tfCoins = Counter("Coins", "CoinsIcon", ingame.gameObject);
        UIMissionsPage missionsPage = Inactive("MissionsPage", r).AddComponent<UIMissionsPage>();
        missionsPage.tfCounter = Counter("Counter", "CounterIcon", missionsPage.gameObject);
        missionsPage.counterAnim = missionsPage.tfCounter.transform.parent.gameObject.AddComponent<Animation>();

        UIIngameMissionsPanel panel = scene.missionsPanel = Obj("IngameMissionsPanel", r).AddComponent<UIIngameMissionsPanel>();
        panel.CoinsSprite = new Sprite();
        panel.PacketSprite = new Sprite();
        panel.PackIconSprite = new Sprite();
        panel.panelAnim = panel.gameObject.AddComponent<Animation>();
        panel.tfPacks = Counter("Packs", "PacksIcon", panel.gameObject);
        panel.packsAnchorAnim = panel.tfPacks.transform.parent.gameObject.AddComponent<Animation>();
        panel.missionCompletedFX = Add<ParticleSystem>("MissionCompletedFX", panel.gameObject);
        panel.missionsPanels = new UIMissionPanel[3];
        for (int i = 0; i < panel.missionsPanels.Length; i++)
        {
            UIMissionPanel row = panel.missionsPanels[i] = Add<UIMissionPanel>("Mission" + i, panel.gameObject);
            row.tfPartial = Add<UITextField>("Partial", row.gameObject);
            row.tfLeft = Add<UITextField>("Left", row.gameObject);
            row.tfTotal = Add<UITextField>("Total", row.gameObject);
            row.tfDescription = Add<UITextField>("Description", row.gameObject);
            row.Icon = Add<SpriteRenderer>("Icon", row.gameObject);
            row.prizeIcon = Add<SpriteRenderer>("Prize", row.gameObject);
            Obj("rays", row.prizeIcon.gameObject);
        }
        // The in-run counters replay "counter_inc" on their holders while a mission prize counts up.
        ingame.tfScore.transform.parent.gameObject.AddComponent<Animation>();
        ingame.tfCoins.transform.parent.gameObject.AddComponent<Animation>();

        GameObject inApp = Obj("InAppButton", r);
        inApp.AddComponent<UIButton>();
        inApp.AddComponent<Animation>().AddClip("bounce", 1f);
        Inactive("notificationsBadge", inApp);
        scene.uiRoot = r.AddComponent<UIRoot>();

        // UIRoot's jobs: the shop tabs and in-app categories the go-to popups open, a notification
        // popup (the back key passes it to the page), the sale's turning rays and the missions
        // panels' enter and exit clips.
        UIShopPage shopPage = u.transform.FindChild("ShopPage").GetComponent<UIShopPage>();
        shopPage.tabs = new GameObject[] { Obj("FruitTab", shopPage.gameObject), Obj("DressTab", shopPage.gameObject) };
        UIInAppPage inAppPage = u.transform.FindChild("InAppPage").GetComponent<UIInAppPage>();
        inAppPage.categories = new GameObject[] { Obj("CoinsTab", inAppPage.gameObject), Obj("PacksTab", inAppPage.gameObject) };
        u.transform.FindChild("NotifyCakeAvail").gameObject.AddComponent<UINotification>();
        Add<UIRotationAnim>("Rays", sales.bigSalesIcon);
        UIIngameMissions ingameMissions = Add<UIIngameMissions>("IngameMissions", r);
        ingameMissions.panelsAnim = ingameMissions.gameObject.AddComponent<Animation>();
        ingameMissions.panelsAnim.AddClip("GameMissionPanelAnimEnter", 0.5f);
        ingameMissions.panelsAnim.AddClip("GameMissionPanelAnimExit", 0.5f);

        m.SetActive(true);
        u.SetActive(true);
        RegisterCakeScenes();
        return scene;
    }

    // The cookbook scenes "cakes_group0".."cakes_group3", one per cookbook type: a root tagged
    // CupCakeRoot holding one UICake per recipe of that type, named by its id. The recipes are
    // read when the scene loads; they are laid out last first, as scene order is not the
    // cookbook's order (the recipes manager sorts them).
    static void RegisterCakeScenes()
    {
        foreach (StrawberryRecipesManager.CookbookTypes type in Enum.GetValues(typeof(StrawberryRecipesManager.CookbookTypes)))
        {
            EngineHost.RegisterScene("cakes_group" + (int)type, () =>
            {
                GameObject root = new GameObject("CakesGroup" + (int)type) { tag = "CupCakeRoot" };
                StrawberryDataLoader.Recipe[] recipes = StrawberryDataLoader.Instance.GetSortedRecipes();
                for (int i = recipes.Length - 1; i >= 0; i--)
                {
                    if (recipes[i].type == type)
                    {
                        Add<UICake>(recipes[i].id, root);
                    }
                }
            });
        }
    }

    static GameObject Obj(string name, GameObject parent)
    {
        GameObject go = new GameObject(name);
        if (null != parent)
        {
            go.transform.parent = parent.transform;
        }
        return go;
    }

    static GameObject Inactive(string name, GameObject parent)
    {
        GameObject go = Obj(name, parent);
        go.SetActive(false);
        return go;
    }

    static T Add<T>(string name, GameObject parent) where T : Component
    {
        return Obj(name, parent).AddComponent<T>();
    }

    // A popup whose text sits at PopupElements/CakeTexts/CakeText.
    static T TextPopup<T>(string name, GameObject parent) where T : UIPopup
    {
        GameObject popup = Inactive(name, parent);
        Add<UITextField>("CakeText", Obj("CakeTexts", Obj("PopupElements", popup)));
        return popup.AddComponent<T>();
    }

    // A counter text whose parent carries the icon and the counter animation.
    static UITextField Counter(string name, string iconName, GameObject parent)
    {
        GameObject holder = Obj(name + "Holder", parent);
        Add<SpriteRenderer>(iconName, holder);
        return Add<UITextField>(name, holder);
    }
}
