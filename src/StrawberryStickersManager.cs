/*
 * Tracks how far a run must go to earn a sticker pack, decides when to push pack offers after a
 * stretch of sessions without new packs, and picks stickers and decorations from loaded decks.
 * ReadStickerpacksXml supplies the tuning, AddDeck registers decks, and Init then restores the
 * stored distance, chains the decks and loads their resources. OnGameLoaded hooks the run start
 * and quit signals. A run start updates session counters in EncryptedPlayerPrefs, a taken sticker
 * raises the target distance, and a long run without one lowers it. Entering and leaving the book
 * starts and stops decoration loading and unloads decorations to free memory.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System;
using DALTETEC.XML;
using StrawberryShortcake.Stickers;
using DALTETEC.Core;
using StrawberryShortcake;

/// <summary>
/// A manager which handles all stickers in the game
/// </summary>
[AddComponentMenu("Strawberry Shortcake/Stickers/StrawberryStickersManager")]
public class StrawberryStickersManager : Manager<StrawberryStickersManager>
{
    /// <summary>
    /// Count is the number of real pack types (3), not a type itself, and it matches the length of
    /// stickerPackTextures.
    /// </summary>
    public enum StickerPackType { Small = 0, Medium, Big, Count }; //Order is important

    /// <summary>
    /// Distance tuning read from the distance node in ReadStickerpacksXml. It is compared against
    /// GetMetersBeforeDeath at quit, and min and max bound stickerDistance after every change made
    /// here.
    /// </summary>
    protected struct StickerPackDistance
    {
        public float start;
        public float min;
        public float max;
        public float deltaOnSuccess;
        public float deltaOnSuccessSaveMe;
        public float deltaOnFailure;
    }

    /// <summary>
    /// Key under which stickerDistance is kept in EncryptedPlayerPrefs and in the synced data
    /// written by Save.
    /// </summary>
    private const string kStickerDistanceKey = "sd";
    /// <summary>
    /// Key for the number of run starts counted since the last reset; Stickers_OnStartGame
    /// increments it and zeroes it on its early-out path.
    /// </summary>
    public const string kSessionsWithoutPacksKey = "swp";
    /// <summary>
    /// Key for the pack count seen at the last enforcing run start, compared to detect packs gained
    /// since then.
    /// </summary>
    private const string kLastPacksCountKey = "lpc";

    public string bundlesUrl = "http://www.studio.example";

    public Texture[] stickerPackTextures = new Texture[3];

    public Material stickerMissingMaterial; //material to use when we don't own a sticker

    public Material stickerPackMaterial; //material to use on the sticker pack sprite

    public GameObject stickerBackground; //background used when drawing a sticker
    public GameObject stickerPlus;       //plus sign
    public Texture stickerBgDecoration;  //Texture to use when attaching a deck
    public Texture stickerBgStandard;    //Texture to use when attaching a standard sticker
    public Texture stickerBgSpecial;     //Texture to use when attaching a special sticker
    public Texture stickerBgBonus;       //Texture to use when attaching a bonus sticker

    public Sprite bonusCoinSprite;                                //bonus coin sprite
    protected StickerPackDistance stickerPackDistance;            //parameters to get a sticker
    /// <summary>
    /// Loaded in Init, clamped to [min, max] whenever a sticker is taken or a run fails, and
    /// written back to prefs right away.
    /// </summary>
    protected float stickerDistance;                              //current sticker distance

    protected bool gameStarted;                                   //is set to true when we start a new game and get the sticker params
    protected bool saveMeUsed;                                    //is set to true when we use save item on a game
    /// <summary>
    /// Cleared only at a fresh run start, not at a save-me continuation, so a sticker taken before
    /// save-me still counts at quit.
    /// </summary>
    protected bool stickerTaken;                                  //has taken a sticker this run? set to false on start

    /// <summary>
    /// Inner per-deck coroutine, kept so OnExitFromStickersBook can stop it in the middle of a
    /// load.
    /// </summary>
    protected System.Collections.IEnumerator loadDecoCoroutine;   //current load deco coroutine
    protected System.Collections.IEnumerator loadAllDecoCoroutine; //current load all decos coroutine

    /// <summary>
    /// Keyed by deck id; AddDeck throws on a duplicate id and GetDeckById throws on an unknown one.
    /// </summary>
    protected Dictionary<string, Deck> decks = new Dictionary<string, Deck>(); //decks in the GUI
    protected int sessionsForInactivity;                          //number of sessions without packs to start enforcing
    protected int enforcingMaxCount;                              //max number of times we have to enforce
    protected int sessionsInBetween;                              //number of sessions in between when a deck is not completed
    /// <summary>
    /// Set once run starts pass sessionsForInactivity; only the early-out path of
    /// Stickers_OnStartGame clears it.
    /// </summary>
    protected bool shouldEnforce;                                 //Is this a time we should enforce? We enforce if we have X sessions without a pack
    protected int enforceCounter;                                 //counter that is increased each session
    protected int enforceShownCounter;                            //counter that is increased when a pack is enforced
    protected int enforceLastShownCounter;                        //last session when we enforced

    //Probability of getting a bonus when stickering a pack
    public int bonusCoinProbability = 30;

    /// <summary>
    /// Gets the manager singleton instance.
    /// </summary>
    public static StrawberryStickersManager Instance { get { return Get(); } }

    /// <summary>
    /// Load the decorations for all of the decks
    /// </summary>
    /// <param name="callback">The callback when it is finished</param>
    /// <returns>The enumerator for the coroutine</returns>
    private IEnumerator LoadAllDecorations(Action callback)
    {
        // Decks load one after another. Each inner coroutine is stored before it runs so that a
        // stop request can halt it. The callback runs only if the whole loop finishes, so stopping
        // the load through OnExitFromStickersBook skips it.
        loadDecoCoroutine = null;

        //Load the decorations
        foreach (Deck deck in decks.Values)
        {
            yield return StartCoroutine(loadDecoCoroutine = deck.LoadDecorations());
        }

        loadDecoCoroutine = null;

        //We are done, call the callback
        callback();

        // Cleared last so OnExitFromStickersBook does not try to stop a coroutine that already
        // finished.
        loadAllDecoCoroutine = null;
    }

    /// <summary>
    /// Was a sticker taken in the last run? 
    /// </summary>
    /// <returns>True if we got a sticker in the last run.</returns>
    public bool HasTakenStickerLastRun()
    {
        return stickerTaken;
    }

    /// <summary>
    /// Pick a given number of decorations, puts them on the specified list
    /// </summary>
    /// <param name="count">Number of decorations to get</param>
    /// <param name="output">Where to insert the stickers</param>
    public void PickDecorations(int count, List<StickerDecoration> output)
    {
        // Cap on the candidate pool: with count 2, at most the 8 least-owned decorations stay
        // eligible.
        int maxBeforeFilterForVariability = count * 4;

        List<StickerDecoration> eligibleDecorations = new List<StickerDecoration>();

        //Get all decorations from all available decks
        foreach (Deck deck in decks.Values)
        {
            // Decks that have not finished loading contribute nothing.
            if (!deck.isDone)
                continue;

            deck.GetAllDecorations(eligibleDecorations);
        }

        //Sort by repeated stickers
        eligibleDecorations.Sort((StickerDecoration d0, StickerDecoration d1) => { return d0.numOwn.CompareTo(d1.numOwn); });

        //Limit results to get variability
        int cnt = eligibleDecorations.Count;

        // After the ascending sort by numOwn, trimming the tail drops the most-owned decorations.
        if (cnt > maxBeforeFilterForVariability)
        {
            eligibleDecorations.RemoveRange(maxBeforeFilterForVariability, cnt - maxBeforeFilterForVariability);
            cnt = maxBeforeFilterForVariability;
        }

        // Each pick removes its decoration, so one call never returns the same one twice; count
        // must not exceed the candidates available.
        for (int i = 0; i < count; i++)
        {
            //Get a random sticker
            int dec = Mathf.Clamp(Mathf.Abs(RNG.Get(0, cnt - 1)), 0, cnt - 1);

            // With a null output the picks are still made but discarded.
            if (null != output)
                output.Add(eligibleDecorations[dec]);

            eligibleDecorations.RemoveAt(dec);

            cnt--;
        }
    }

    /// <summary>
    /// Picks a set of decorations.
    /// </summary>
    /// <param name="count">Number of decorations to get.</param>
    public void PickDecorations(int count)
    {
        PickDecorations(count, null);
    }

    /// <summary>
    /// Picks a set of stickers.
    /// </summary>
    /// <param name="count">Number of stickers to pick.</param>
    /// <param name="wantsSpecial">True if we want special.</param>
    /// <param name="isBoughtWithInApp">If the sticker is bought with in app, never get random stickers and variability is disregarded.</param>
    /// <param name="output">Output list.</param>
    public void PickStickers(int count, bool wantsSpecial, bool isBoughtWithInApp, List<Sticker> output)
    {
        Deck.GetStickersFlags flags = wantsSpecial ? Deck.GetStickersFlags.Special : Deck.GetStickersFlags.NonSpecial;

        // In-app picks ask only for stickers the player does not own yet.
        if (isBoughtWithInApp)
            flags |= Deck.GetStickersFlags.NotOwned;

        // Count of unowned stickers matching the flags, gathered only for non in-app picks; it
        // widens the candidate cap below.
        int numLeft = 0;

        List<Sticker> eligibleStickers = new List<Sticker>();

        //Get all stickers from all available decks
        foreach (Deck deck in decks.Values)
        {
            if (!deck.isDone)
                continue;

            deck.GetAllStickers(eligibleStickers, flags);

            // Passing a null list uses GetAllStickers only for its returned count.
            if (!isBoughtWithInApp)
                numLeft += deck.GetAllStickers(null, flags | Deck.GetStickersFlags.NotOwned);
        }
           
        // Fallback when nothing matched, for example an in-app pick when every matching sticker is
        // already owned: the NotOwned filter is dropped and the decks are scanned again.
        if(eligibleStickers.Count == 0)
        {
            //Pick any other stickers, ignoring whether they are owned
            flags &= ~Deck.GetStickersFlags.NotOwned;

            foreach (Deck deck in decks.Values)
            {
                if (!deck.isDone)
                    continue;

                deck.GetAllStickers(eligibleStickers, flags);
            }
        }

        //Randomise order
        eligibleStickers.Shuffle<List<Sticker>, Sticker>();

        //Sort stickers by repeated so we can get a more variable array (avoid getting repeatedly the repeated ones)
        eligibleStickers.Sort((Sticker s0, Sticker s1) => 
        {
            // Unowned stickers sort first, with those on pages holding fewer owned stickers ahead
            // of the others. Owned stickers compare equal, so the shuffle is what randomises their
            // order.
            if(!s0.owned && !s1.owned)
                return s0.ownedStickersInPage.CompareTo(s1.ownedStickersInPage);

            //Sort with different owned status

            if(!s0.owned)
                return -1;

            if(!s1.owned)
                return 1;

            return 0;
        });

        // Example: count 3 with numLeft 10 keeps max(12, 30) = 30 candidates; an in-app pick with
        // count 3 keeps 18.
        int maxBeforeFilterForVariability = isBoughtWithInApp? count * 6 : Mathf.Max(count * 4, numLeft * 3);

        //Limit results to get variability
        int cnt = eligibleStickers.Count;

        if(cnt > maxBeforeFilterForVariability)
        {
            eligibleStickers.RemoveRange(maxBeforeFilterForVariability, cnt - maxBeforeFilterForVariability);
            cnt = maxBeforeFilterForVariability;
        }

        // Picks are not removed from the list, so the same sticker can be returned more than once
        // in one call.
        for(int i = 0; i < count; i++)
        {
            //Get a random sticker
            int sticker = Mathf.Clamp(Mathf.Abs(RNG.Get(0, cnt - 1)), 0, cnt - 1);

            if(null != output)
                output.Add(eligibleStickers[sticker]);
        }
    }

    /// <summary>
    /// Picks a set of stickers.
    /// </summary>
    /// <param name="count">Number of stickers to choose.</param>
    /// <param name="wantsSpecial">If set to <c>true</c> wants special.</param>
    /// <param name="isBoughtWithInApp">If set to <c>true</c> is bought with in app.</param>
    public void PickStickers(int count, bool wantsSpecial, bool isBoughtWithInApp)
    {
        PickStickers(count, wantsSpecial, isBoughtWithInApp, null);
    }

    /// <summary>
    /// Reads the stickerpacks xml from the specified node.
    /// </summary>
    /// <param name="node">The xml node.</param>
    public void ReadStickerpacksXml(XMLNode node)
    {
        // Defaults apply when an attribute is absent: 5 inactive sessions, 3 enforced shows, 2
        // sessions between shows.
        sessionsForInactivity = node.GetAttributeAsInt("sessionsForInactivity", 5);
        enforcingMaxCount = node.GetAttributeAsInt("enforcingCount", 3);
        sessionsInBetween = node.GetAttributeAsInt("sessionsInBetween", 2);

        foreach(XMLNode child in node.children)
        {
            if(child.tagName.Equals("distance"))
            {
                // Defaults are 800 start, range 600 to 3600, +500 on success, 0 on success after
                // save-me and -100 on failure.
                stickerPackDistance.start = child.GetAttributeAsFloat("start", 800);
                stickerPackDistance.min = child.GetAttributeAsFloat("min", 600);
                stickerPackDistance.max = child.GetAttributeAsFloat("max", 3600);

                stickerPackDistance.deltaOnSuccess = child.GetAttributeAsFloat("deltaOnSuccess", 500);
                stickerPackDistance.deltaOnSuccessSaveMe = child.GetAttributeAsFloat("deltaOnSuccessSaveMe", 0);
                stickerPackDistance.deltaOnFailure = child.GetAttributeAsFloat("deltaOnFailure", -100);
            }
        }
    }

    /// <summary>
    /// Determines if we should show stickers after a reward is broadcasted
    /// </summary>
    /// <returns>True if should show</returns>
    public bool ShouldShowPacksAfterReward()
    {
        // Example with sessionsInBetween 2: after a show at enforceCounter 3, the next show needs
        // enforceCounter 6. Each enforcing streak allows at most enforcingMaxCount shows.
        return shouldEnforce && enforceShownCounter < enforcingMaxCount &&
            (enforceLastShownCounter == 0 || enforceCounter - enforceLastShownCounter > sessionsInBetween);
    }

    /// <summary>
    /// Called when we have to try to show stickers after a reward is made
    /// </summary>
    public void OnShowPacksAfterReward()
    {
        // Must be called when packs are actually shown so that the spacing and the cap in
        // ShouldShowPacksAfterReward take effect.
        enforceShownCounter++;
        enforceLastShownCounter = enforceCounter;
    }

    /// <summary>
    /// Add a deck from code
    /// </summary>
    /// <param name="deck">Deck.</param>
    public void AddDeck(Deck deck)
    {
        // Decks must be added before Init to be linked into the prev/next chain.
        decks.Add(deck.id, deck);
    }

    /// <summary>
    /// Loads all of the assetbundles for decks.
    /// </summary>
    /// <returns>The enumerator for the coroutine.</returns>
    private IEnumerator LoadAllAssetBundles()
    {
        foreach (Deck deck in decks.Values)
        {
            // Each deck's resources finish loading before the next deck starts.
            yield return StartCoroutine(deck.LoadResources());
        }

        // Runs once after every deck has loaded, releasing assets nothing references any more.
        Resources.UnloadUnusedAssets();
    }

    /// <summary>
    /// Init manager
    /// </summary>
    public void Init()
    {
        // Falls back to stickerPackDistance.start, so ReadStickerpacksXml must run first or the
        // fallback is zero.
        stickerDistance = EncryptedPlayerPrefs.GetFloat(kStickerDistanceKey, stickerPackDistance.start);

        Deck prev = null;

        // Links the decks into a prev/next chain in dictionary enumeration order; the first deck
        // has no prev and the last has no next.
        foreach (Deck deck in decks.Values)
        {
            if (prev != null)
                prev.next = deck;

            deck.prev = prev;
            deck.next = null;
            prev = deck;
        }

        // Starts the load without waiting, so decks report isLoading or isDone only later.
        StartCoroutine(LoadAllAssetBundles());
    }

    /// <summary>
    /// Saves the sticker manager data
    /// </summary>
    /// <param name="syncData">Data to sync into</param>
    public void Save(StreamedPersistentData syncData)
    {
        // Written both to local encrypted prefs and to the sync data, under the same key.
        EncryptedPlayerPrefs.SetFloat(kStickerDistanceKey, stickerDistance);
        syncData.SetFloat(kStickerDistanceKey, stickerDistance);

        Dictionary<string, Deck>.ValueCollection values = decks.Values;

        foreach (Deck deck in values)
        {
            deck.SaveData(syncData);
        }
    }

    /// <summary>
    /// Reloads all of the persistent data
    /// </summary>
    public void ReloadData()
    {
        // Keeps the larger of the in-memory and stored distances, so a reload never lowers the
        // target.
        stickerDistance = Mathf.Max(stickerDistance, EncryptedPlayerPrefs.GetFloat(kStickerDistanceKey, stickerDistance));

        Dictionary<string, Deck>.ValueCollection values = decks.Values;

        foreach (Deck deck in values)
        {
            deck.ReloadData();
        }
    }

    /// <summary>
    /// Called when we enter the sticker book
    /// </summary>
    public void OnEnterStickersBook(Action callback)
    {
        // Stored so OnExitFromStickersBook can stop it; the callback fires once every deck's
        // decorations are loaded.
        StartCoroutine(loadAllDecoCoroutine = LoadAllDecorations(callback));
    }

    /// <summary>
    /// Gets a deck by id
    /// </summary>
    /// <returns>The deck</returns>
    /// <param name="id">Identifier</param>
    public Deck GetDeckById(string id)
    {
        return decks[id];
    }

    /// <summary>
    /// Gets all decks at the moment of calling. This is not optimised anymore, so don't abuse this
    /// </summary>
    public void GetAllDecks(List<Deck> allDecks)
    {
        // The list is cleared first, and decks that are still loading are included alongside
        // finished ones.
        allDecks.Clear();

        foreach (Deck deck in decks.Values)
        {
            if (deck.isDone || deck.isLoading)
            {
                allDecks.Add(deck);
            }
        }
    }

    /// <summary>
    /// Called when we exit the sticker book
    /// </summary>
    public void OnExitFromStickersBook()
    {
        //If we have deco coroutine loading stop it
        if (null != loadAllDecoCoroutine)
        {
            // Both the inner deck load and the outer loop are stopped, and both references are
            // cleared.
            if (null != loadDecoCoroutine)
            {
                StopCoroutine(loadDecoCoroutine);
                loadDecoCoroutine = null;
            }

            StopCoroutine(loadAllDecoCoroutine);
            loadAllDecoCoroutine = null;
        }


        //Unload the dupplicate decorations so we don't have so many references
        foreach (Deck deck in decks.Values)
        {
            // Unloading runs even if no load was in progress.
            deck.UnloadDecorations();
        }

        Resources.UnloadUnusedAssets();
    }

    /// <summary>
    /// Called from the stickerbook pack page. We save memory by unloading stuff (because it can create a lot of textures at once)
    /// </summary>
    public void OnExitFromStickerPackPage()
    {
        //Unload the dupplicate decorations so we don't have so many references
        foreach (Deck deck in decks.Values)
        {
            deck.UnloadDecorations();
        }

        Resources.UnloadUnusedAssets();
    }

    /// <summary>
    /// Gets the sticker distance.
    /// </summary>
    /// <returns>The sticker distance.</returns>
    public float GetStickerDistance()
    {
        return stickerDistance;
    }

    /// <summary>
    /// Gets the next sorting order for a new decoration in a page. Beware: stickers always are between -1 and 19
    /// </summary>
    /// <returns>The current sorting order.</returns>
    /// <param name="deckId">Deck identifier.</param>
    /// <param name="pageIndex">Page index.</param>
    public int GetNextSortingOrderOffset(string deckId, int pageIndex)
    {
        // Starting at -1 makes a page with no decorations yield 0; if the highest offset found is
        // 4, the result is 5.
        int sortingOrder = -1;

        foreach (Deck deck in decks.Values)
        {
            sortingOrder = Mathf.Max(sortingOrder, deck.GetMaxSortingOrderOffset(deckId, pageIndex));
        }

        return sortingOrder + 1;
    }

    /// <summary>
    /// Called when a decoration was removed
    /// </summary>
    /// <param name="deckId">Deck identifier.</param>
    /// <param name="pageIndex">Page index.</param>
    /// <param name="sortingOrderOffset">Sorting order offset of that decoration.</param>
    public void OnDecorationRemoved(string deckId, int pageIndex, int sortingOrderOffset)
    {
        // Every deck receives the call with the deck id, page and offset of the removed
        // decoration.
        foreach (Deck deck in decks.Values)
        {
            deck.OnDecorationRemoved(deckId, pageIndex, sortingOrderOffset);
        }
    }

    /// <summary>
    /// Called when the game is loaded
    /// </summary>
    public void OnGameLoaded()
    {
        // Targets are bound by method name, so renaming Stickers_OnStartGame or
        // Stickers_OnQuitGame breaks these hooks.
        StrawberryGame.Instance.onStartGame.AddTarget(gameObject, "Stickers_OnStartGame");
        StrawberryGame.Instance.onQuitGame.AddTarget(gameObject, "Stickers_OnQuitGame");

        gameStarted = false;
        saveMeUsed = false;
    }

    /// <summary>
    /// Called when we start a new run
    /// </summary>
    /// <param name="flags">Signal flags</param>
    private void Stickers_OnStartGame(StrawberryGame.StartGameFlags flags)
    {
        // A continuation after save-me keeps the run's state and only marks saveMeUsed, which
        // changes the success delta.
        if ((flags & StrawberryGame.StartGameFlags.FromSaveMe) == 0)
        {
            gameStarted = true;
            saveMeUsed = false;
            stickerTaken = false;

            int packsCount = StrawberryPersistentData.Instance.GetStickerPacksCount();

            StrawberryTutorialManager sTutormgr = StrawberryTutorialManager.Get();

            // With no packs held or a tutorial active, all enforcement counters and both stored
            // keys are reset and nothing is counted.
            if (0 == packsCount || sTutormgr.cooklabTutorialActive || sTutormgr.stickerTutorialActive)
            {
                shouldEnforce = false;
                enforceCounter = 0;

                enforceShownCounter = 0;
                enforceLastShownCounter = 0;

                EncryptedPlayerPrefs.SetInt(kSessionsWithoutPacksKey, 0);
                EncryptedPlayerPrefs.SetInt(kLastPacksCountKey, 0);
                //Early out
                return;
            }

            // Counts this run start; with the default sessionsForInactivity of 5, the sixth
            // counted start begins enforcing.
            int sessions = EncryptedPlayerPrefs.GetInt(kSessionsWithoutPacksKey, 0) + 1;

            EncryptedPlayerPrefs.SetInt(kSessionsWithoutPacksKey, sessions);

            if (sessions > sessionsForInactivity)
            {
                shouldEnforce = true;

                // If no pack was gained since the last enforcing start, the streak grows;
                // otherwise it restarts at 1 with the show counters cleared.
                if (packsCount <= EncryptedPlayerPrefs.GetInt(kLastPacksCountKey, 0))
                    enforceCounter++;
                else
                {
                    enforceCounter = 1;

                    enforceShownCounter = 0;
                    enforceLastShownCounter = 0;
                }

                EncryptedPlayerPrefs.SetInt(kLastPacksCountKey, packsCount);
            }
        }
        else
        {
            saveMeUsed = true;
        }
    }

    /// <summary>
    /// Example: 800 + deltaOnSuccess 500 = 1300, within [600, 3600]. After a save-me the default
    /// delta is 0, so the distance stays the same.
    /// </summary>
    public void OnStickerTaken()
    {
        stickerTaken = true;

        stickerDistance += saveMeUsed ? stickerPackDistance.deltaOnSuccessSaveMe : stickerPackDistance.deltaOnSuccess;
        stickerDistance = Mathf.Clamp(stickerDistance, stickerPackDistance.min, stickerPackDistance.max);

        EncryptedPlayerPrefs.SetFloat(kStickerDistanceKey, stickerDistance);
    }

    /// <summary>
    /// Called when we quit game
    /// </summary>
    /// <param name="flags">Signal flags</param>
    private void Stickers_OnQuitGame(StrawberryGame.QuitGameFlags flags)
    {
        // Quitting into save-me is ignored; the run is settled only on a real quit.
        if ((flags & StrawberryGame.QuitGameFlags.ToSaveMe) == 0)
        {
            gameStarted = false;

            // Example: with stickerDistance 1300 the run must pass max(325, 600) = 600 meters
            // without a sticker for the target to drop.
            if (StrawberryTrack.Instance.ShouldShowStickerPack() && !stickerTaken && StrawberryGame.Instance.player.GetMetersBeforeDeath() > Mathf.Max(stickerDistance * 0.25f, stickerPackDistance.min))
            {
                // Example: 1300 + deltaOnFailure -100 = 1200, then clamped to [600, 3600].
                stickerDistance += stickerPackDistance.deltaOnFailure;
                stickerDistance = Mathf.Clamp(stickerDistance, stickerPackDistance.min, stickerPackDistance.max);

                EncryptedPlayerPrefs.SetFloat(kStickerDistanceKey, stickerDistance);
            }
            else if (stickerTaken)
            {
                // A sticker taken during the run is granted as one small pack at quit.
                StrawberryPersistentData.Instance.GiveStickerPack(StickerPackType.Small, 1, false);
            }
        }
    }
}
