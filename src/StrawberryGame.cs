/*
 * The gameplay manager. All managers live on its GameObject: it sends them OnSessionBegin when the
 * game starts or the app resumes and OnSessionEnd when the app pauses or quits, hooks the stickers
 * manager to its run signals once the scene is ready, sends OnStartGame / OnQuitGame for a new run
 * and its end, fires onStartGame / onQuitGame with their flags, and gives bought products.
 */
using System;
using UnityEngine;
using StrawberryShortcake.Shop;

public class StrawberryGame : Manager<StrawberryGame>
{
    [Flags]
    public enum StartGameFlags
    {
        None = 0,
        FromSaveMe = 1  // the run goes on after a save-me
    }

    [Flags]
    public enum QuitGameFlags
    {
        None = 0,
        ToSaveMe = 1    // the run stops for the save-me offer and may go on
    }

    public StrawberryPlayer player;

    // Targets receive the StartGameFlags / QuitGameFlags of each start and quit.
    public Signal onStartGame = new Signal();
    public Signal onQuitGame = new Signal();

    // True between OnSessionBegin and OnSessionEnd, so a pause followed by a quit ends it once.
    protected bool inSession;

    public static StrawberryGame Instance { get { return Get(); } }

    protected override void Awake()
    {
        base.Awake();
        player = GetComponentInChildren<StrawberryPlayer>();
    }

    void Start()
    {
        StrawberryStickersManager.Instance.OnGameLoaded();
        BeginSession();
    }

    void OnApplicationPause(bool paused)
    {
        if (paused)
        {
            EndSession();
        }
        else
        {
            BeginSession();
        }
    }

    void OnApplicationQuit()
    {
        EndSession();
    }

    protected void BeginSession()
    {
        if (!inSession)
        {
            inSession = true;
            gameObject.SendMessage("OnSessionBegin", SendMessageOptions.DontRequireReceiver);
        }
    }

    protected void EndSession()
    {
        if (inSession)
        {
            inSession = false;
            gameObject.SendMessage("OnSessionEnd", SendMessageOptions.DontRequireReceiver);
        }
    }

    /// <summary>
    /// Starts a run. A continuation after save-me keeps the run's meters and pickups and is not
    /// told to the managers as a new run; the signal carries the flags either way.
    /// </summary>
    public void StartGame(StartGameFlags flags)
    {
        bool newRun = (flags & StartGameFlags.FromSaveMe) == 0;
        player.BeginRun(newRun);
        if (newRun)
        {
            gameObject.SendMessage("OnStartGame", SendMessageOptions.DontRequireReceiver);
        }
        onStartGame.Send(flags);
    }

    /// <summary>
    /// Stops the run. A real end (not into save-me) tells the managers and banks the coins and
    /// the fruit the player collected: the fruit is the selected character's.
    /// </summary>
    public void QuitGame(QuitGameFlags flags)
    {
        player.EndRun();
        onQuitGame.Send(flags);
        if ((flags & QuitGameFlags.ToSaveMe) == 0)
        {
            gameObject.SendMessage("OnQuitGame", SendMessageOptions.DontRequireReceiver);

            StrawberryPersistentData data = StrawberryPersistentData.Instance;
            FruitType fruit = StrawberryShopItemsManager.Instance.GetSelectedCharacterFruit();
            data.SetTotalCoins(data.GetTotalCoins() + player.GetCoins());
            data.SetFruitQuantity(fruit, data.GetFruitQuantity(fruit) + player.GetFruits());
        }
    }

    /// <summary>
    /// Gives the pack whose id is the product name. A new purchase (the default) is saved at
    /// once; products the store reports as already owned are only given back.
    /// </summary>
    public void GiveInApp(string productName, bool newPurchase = true)
    {
        Pack pack = StrawberryDataLoader.Instance.GetPack(productName);
        if (pack == null)
        {
            Debug.LogWarning("No pack for product " + productName);
            return;
        }
        pack.GiveToPlayer();
        if (newPurchase)
        {
            StrawberryDataLoader.Instance.SaveData();
        }
    }

    /// <summary>
    /// The receipt server accepted the purchase: it counts as revenue. The billing bridge
    /// reports no price, so currency and total are sent empty.
    /// </summary>
    public void InAppPurchaseValidationSuccess(string productName)
    {
        StrawberryOmniataManager.Instance.TrackPurchase(InAppUtils.GetProductIdFromName(productName), string.Empty, string.Empty, false);
    }

    /// <summary>
    /// The receipt server refused the purchase: the player is marked as a hacked purchaser, which
    /// mc_info reports from now on, and the purchase is tracked as a wrong one.
    /// </summary>
    public void InAppPurchaseValidationFailed(string productName)
    {
        EncryptedPlayerPrefs.SetInt(StrawberryOmniataManager.kUserHackedPurchasesKey, 1);
        EncryptedPlayerPrefs.Save();
        StrawberryOmniataManager.Instance.TrackPurchase(InAppUtils.GetProductIdFromName(productName), string.Empty, string.Empty, true);
    }
}
