/*
 * Runs the cookbook by loading one category's recipes, or a single recipe, from additive scenes
 * and checking recipes against the fruit held in persistent data. It spends fruit when a recipe is
 * cooked and, at each game start, picks a recipe to suggest after a reward. The three coroutines
 * take turns through the shared processing flag, so loads and unloads never run their bodies at
 * once. Two EncryptedPlayerPrefs keys carry state between sessions: the fruit just unlocked and
 * the number of starts since the last recipe was cooked.
 */
using UnityEngine;
using StrawberryShortcake.Shop;
using System.Collections;
using System.Collections.Generic;

[AddComponentMenu("Strawberry Shortcake/Managers/StrawberryRecipesManager")]
public class StrawberryRecipesManager : Manager<StrawberryRecipesManager> {

    public enum CookbookTypes : int
    {
        CupCakes,
        Cakes,
        IceCreams,
        SuperCakes
    }

    /// <summary>
    /// The suggested recipe with its show history. counter counts consecutive picks of the same
    /// recipe id, shownCounter counts how often it was shown, and lastShownCounter records counter
    /// at the last show. As a struct held in a field, it is changed in place through
    /// recipeToShowAfterReward; a copy would not share these counts.
    /// </summary>
    public struct RecipeAfterReward
    {
        StrawberryDataLoader.Recipe recipe;
        string title, description;
        int counter, shownCounter, lastShownCounter;
        /// <summary>
        /// Marks a suggestion chosen because the recipe is short of fruit; every Reset clears it,
        /// so callers set it after Reset.
        /// </summary>
        public bool almostAvail { get; internal set; }

        /// <summary>
        /// Clears the suggestion and all of its counters.
        /// </summary>
        internal void Reset()
        {
            recipe = new StrawberryDataLoader.Recipe();
            title = null;
            description = null;
            counter = 0;
            shownCounter = 0;
            lastShownCounter = 0;
            almostAvail = false;
        }

        /// <summary>
        /// Picking the same id again only increments counter and keeps the show history; a new id
        /// restarts counter at 1 and forgets earlier shows. The title key gets a random suffix from
        /// 1 to 4, because the integer Random.Range excludes its upper bound.
        /// </summary>
        internal void Reset(StrawberryDataLoader.Recipe _recipe, string _description)
        {
            if (_recipe.id == recipe.id)
            {
                ++counter;
            }
            else
            {
                counter = 1;
                shownCounter = 0;
                lastShownCounter = 0;
            }
            recipe = _recipe;
            title = StrawberryDataLoader.Instance.GetLocaleString("popup_cookenforcing_congratulation" + Random.Range(1, 5));
            description = _description;
            almostAvail = false;
        }

        public string GetRecipeId()
        {
            return recipe.id;
        }

        public string GetTitle()
        {
            return title;
        }

        public string GetDescription()
        {
            return description;
        }

        /// <summary>
        /// Requires a recipe id, fewer shows than the configured maxCount, and either no show yet
        /// or more than sessionsInBetween picks since the last show. Example with sessionsInBetween
        /// 2: a recipe shown at counter 3 becomes valid again at counter 6, since 6 - 3 = 3 &gt; 2.
        /// </summary>
        public bool IsValid()
        {
            var loader = StrawberryDataLoader.Instance;
            return !string.IsNullOrEmpty(recipe.id)
                && shownCounter < loader.cookbookEnforcing.maxCount
                && (lastShownCounter == 0 || (counter - lastShownCounter) > loader.cookbookEnforcing.sessionsInBetween);
        }

        /// <summary>
        /// Adds the check that the fruit held now covers every ingredient.
        /// </summary>
        public bool IsValidAndDoable()
        {
            return IsValid() && StrawberryRecipesManager.Instance.RecipeIsDoable(recipe.ingredients);
        }

        /// <summary>
        /// Called when the suggestion is displayed; stamping lastShownCounter with counter starts
        /// the wait that IsValid enforces.
        /// </summary>
        public void OnShow()
        {
            ++shownCounter;
            lastShownCounter = counter;
        }

        /// <summary>
        /// True only if the recipe was shown after the latest Reset, because each same-id Reset
        /// raises counter above lastShownCounter.
        /// </summary>
        public bool HasBeenShown()
        {
            return lastShownCounter > 0 && lastShownCounter == counter;
        }

    }

    /// <summary>
    /// Prefs key holding the int value of the fruit type just unlocked, or -1 when there is none.
    /// OnStartGame favors recipes that use it, and UpdateIngredients clears it once such a recipe
    /// is cooked.
    /// </summary>
    public const string kFruitJustUnlocked = "fju";
    /// <summary>
    /// Prefs key counting game starts since a recipe was last cooked; OnStartGame increments it and
    /// UpdateIngredients sets it to 0.
    /// </summary>
    protected const string kSessionsWithoutCooklabKey = "swcl";

    /// <summary>
    /// Recipes of the loaded category, detached from their scene root; LoadCakes fills it and
    /// UnloadCupcakes empties it.
    /// </summary>
    protected List<UICake> recipeList = new List<UICake>();
    /// <summary>
    /// These flags are set when a load or unload starts, before it completes, so they show what was
    /// requested rather than that the objects are ready.
    /// </summary>
    [System.NonSerialized]
    public bool cakesLoaded;
    [System.NonSerialized]
    public bool singleCakeLoaded;

    protected UICake currentRecipe;
    protected UICake singleRecipe;
    protected CookbookTypes currentCookbookType = CookbookTypes.CupCakes;
    [System.NonSerialized]
    public RecipeAfterReward recipeToShowAfterReward;
    /// <summary>
    /// Held by whichever coroutine is working; the others wait until it is released.
    /// </summary>
    protected bool processing = false;

    public static StrawberryRecipesManager Instance
    {
        get
        {
            return Manager<StrawberryRecipesManager>.Get();
        }
    }

    // ########################### START PUBLIC SCOPE #############################

    #region Public methods

    /// <summary>
    /// Returns true if the cupcake creation process is loading the required data
    /// </summary>
    public bool IsLoading()
    {
        return processing;
    }

    /// <summary>
    /// Set the type of cakes in the cookbook
    /// </summary>
    public void SetCurrentCookbookType (CookbookTypes t)
    {
        currentCookbookType = t;
    }

    /// <summary>
    /// Returns the type of the cakes in the cookbook
    /// </summary>
    public CookbookTypes GetCurrentCookbookType()
    {
        return currentCookbookType;
    }

    /// <summary>
    /// Returns the currently browsed cupcake
    /// </summary>
    public UICake GetCurrentRecipe ()
    {
        return currentRecipe;
    }

    /// <summary>
    /// Sets the input recipe as the selected one
    /// </summary>
    public void SetCurrentRecipe (UICake recipe)
    {
        // Only the id is persisted, taken from the object's name; the UICake reference lives in
        // memory only.
        currentRecipe = recipe;
        SetCurrentRecipeId(recipe.name);
    }

    /// <summary>
    /// Sets the recipe with given id as the selected one
    /// </summary>
    public void SetCurrentRecipeId (string id)
    {
        EncryptedPlayerPrefs.SetString("currRecipe", id);
    }

    /// <summary>
    /// Returns the singly loaded cake
    /// </summary>
    public UICake GetSingleRecipe()
    {
        return singleRecipe;
    }

    /// <summary>
    /// Returns the id of the currently browsed cupcake
    /// </summary>
    public string GetCurrentRecipeId()
    {
        return EncryptedPlayerPrefs.GetString("currRecipe", string.Empty);
    }

    /// <summary>
    /// Returns the list of the loaded cakes
    /// </summary>
    public List<UICake> GetRecipesList()
    {
        return recipeList;
    }

    /// <summary>
    /// Loads all cakes
    /// </summary>
    public void StartLoadCakes()
    {
        // Each category has its own scene, cakes_group0 to cakes_group3 in enum order; the default
        // covers any other value.
        string sceneName = "cakes_group0";
        switch (currentCookbookType)
        {
            case CookbookTypes.CupCakes:
                sceneName = "cakes_group0";
                break;
            case CookbookTypes.Cakes:
                sceneName = "cakes_group1";
                break;
            case CookbookTypes.IceCreams:
                sceneName = "cakes_group2";
                break;
            case CookbookTypes.SuperCakes:
                sceneName = "cakes_group3";
                break;
        }
        StartCoroutine(LoadCakes(sceneName));
    }

    /// <summary>
    /// Loads single cake from input id
    /// </summary>
    public void StartLoadSingleCake (string cakeId)
    {
        // Looks up the recipe to learn its category, which chooses the scene and also becomes the
        // current cookbook type.
        StrawberryDataLoader.Recipe recips = new StrawberryDataLoader.Recipe();
        var cupIndex = -1;
        StrawberryDataLoader.Instance.GetRecipe(cakeId, ref recips, ref cupIndex);
        string sceneName = "cakes_group0";
        switch (recips.type)
        {
            case CookbookTypes.CupCakes:
                sceneName = "cakes_group0";
                break;
            case CookbookTypes.Cakes:
                sceneName = "cakes_group1";
                break;
            case CookbookTypes.IceCreams:
                sceneName = "cakes_group2";
                break;
            case CookbookTypes.SuperCakes:
                sceneName = "cakes_group3";
                break;
        }
        SetCurrentCookbookType(recips.type);

        // No single cake loaded means load it; a different cake means unload the old one first;
        // the same id already loaded means nothing to do.
        if (!singleCakeLoaded)
        {
            StartCoroutine(LoadCakeFromId(sceneName, cakeId));
        }
        else if (singleRecipe.name != cakeId)
        {
            UnloadSingleCake();
            StartCoroutine(LoadCakeFromId(sceneName, cakeId));
        }
    }

    /// <summary>
    /// Frees the objects containing the data of the cakes
    /// </summary>
    public void StartUnloadCupcake ()
    {
        StartCoroutine(UnloadCupcakes());
    }

    /// <summary>
    /// Expects a loaded single recipe. It is detached and destroyed with asset destruction allowed,
    /// and then unused assets are released.
    /// </summary>
    public void UnloadSingleCake ()
    {
        singleCakeLoaded = false;
        singleRecipe.transform.parent = null;
        DestroyImmediate(singleRecipe.gameObject, true);
        singleRecipe = null;

        Resources.UnloadUnusedAssets();
    }

    /// <summary>
    /// True only if every ingredient count is covered, so an empty list is doable. Example: needing
    /// 3 of a fruit while holding 2 returns false.
    /// </summary>
    public bool RecipeIsDoable(StrawberryDataLoader.RecipeIngredient[] ingr)
    {
        bool toRet = true;
        for (int i = 0; i < ingr.Length; i++)
            if (StrawberryPersistentData.Instance.GetFruitQuantity(ingr[i].type) < ingr[i].count)
                toRet = false;
        return toRet;
    }

    /// <summary>
    /// Checks the recipe as if the player held delta more of fruitType. It is true only when the
    /// recipe uses that fruit and every count is then met. Example: needing 5 and 3 of two fruits
    /// while holding 3 and 3, with delta 2 on the first, gives 3 + 2 = 5, so the result is true.
    /// </summary>
    public bool RecipeIsAlmostDoable(StrawberryDataLoader.RecipeIngredient[] ingr, StrawberryShortcake.Shop.FruitType fruitType, int delta)
    {
        bool toRet = true;
        bool isDifferent = false;
        for (int i = 0; i < ingr.Length; i++)
        {
            bool isCurr = (ingr[i].type == fruitType);
            isDifferent |= isCurr;
            if (StrawberryPersistentData.Instance.GetFruitQuantity(ingr[i].type) + (isCurr ? delta : 0) < ingr[i].count)
                toRet = false;
        }
        return isDifferent && toRet;
    }

    public bool RecipeIsLocked (StrawberryDataLoader.RecipeIngredient[] ingr)
    {
        StrawberryShopItemsManager shopManager = StrawberryShopItemsManager.Instance;
        if (ingr.Length > shopManager.GetUnlockedFruitsNumber())
            return true;
        bool toRet = false;
        // The recipe is locked when any of its ingredient fruits is not yet unlocked in the shop.
        for (int i=0; i<ingr.Length; i++)
        {
            if (!shopManager.IsFruitUnlocked(ingr[i].type))
                toRet = true;
        }
        return toRet;
    }

    /// <summary>
    /// Categories open as more fruits unlock: Cakes need at least 2, IceCreams 3 and SuperCakes 4,
    /// while CupCakes are never locked. With 3 unlocked fruits, only SuperCakes stay locked.
    /// </summary>
    public bool RecipeTypeIsLocked (CookbookTypes type)
    {
        switch (type)
        {
            case CookbookTypes.SuperCakes:
                return StrawberryShopItemsManager.Instance.GetUnlockedFruitsNumber() <= 3;
            case CookbookTypes.IceCreams:
                return StrawberryShopItemsManager.Instance.GetUnlockedFruitsNumber() <= 2;
            case CookbookTypes.Cakes:
                return StrawberryShopItemsManager.Instance.GetUnlockedFruitsNumber() <= 1;
            case CookbookTypes.CupCakes:
            default:
                return false;
        }
    }

    /// <summary>
    /// Remove the ingredients from input list
    /// </summary>
    public void UpdateIngredients (StrawberryDataLoader.RecipeIngredient[] ingredients)
    {
        // Cooking resets the inactivity count that OnStartGame uses.
        EncryptedPlayerPrefs.SetInt(kSessionsWithoutCooklabKey, 0);
        var justUnlockedFruit = EncryptedPlayerPrefs.GetInt(kFruitJustUnlocked, -1);
        // The just-unlocked marker is cleared only when the cooked recipe actually uses that
        // fruit.
        if (justUnlockedFruit > -1 && System.Array.Exists(ingredients, (i) => (int)i.type == justUnlockedFruit)) {
            EncryptedPlayerPrefs.SetInt(kFruitJustUnlocked, -1);
        }
        // Counts are subtracted with no availability check, so the recipe is expected to be
        // doable.
        for (int i = 0; i < ingredients.Length; ++i)
        {
            int currQuantity = StrawberryPersistentData.Instance.GetFruitQuantity(ingredients[i].type);
            currQuantity -= ingredients[i].count;
            StrawberryPersistentData.Instance.SetFruitQuantity(ingredients[i].type, currQuantity);
        }
    }

    #endregion

    // ############################# END PUBLIC SCOPE #############################

    private IEnumerator LoadCakes(string cakesSceneName)
    {
        cakesLoaded = true;
        // Waits one frame at a time while another load or unload holds processing.
        while (processing)
        {
            yield return new WaitForEndOfFrame();
        }
        processing = true;

        // The scene loads additively, leaving the current scene in place; its recipes sit under an
        // object tagged CupCakeRoot.
        yield return Application.LoadLevelAdditiveAsync(cakesSceneName);
        var root = GameObject.FindGameObjectWithTag("CupCakeRoot");
        var newCakes = root.GetComponentsInChildren<UICake>();
        foreach (var newCake in newCakes) {
            // Recipes whose fruit is still locked are destroyed; the rest are detached first so
            // that destroying the root does not take them with it.
            if (RecipeIsLocked(newCake.GetIngredients())) {
                DestroyImmediate(newCake.gameObject);
            }
            else {
                newCake.transform.parent = null;
                // Appends without clearing, so the previous category must be unloaded first or the
                // two lists mix.
                recipeList.Add(newCake);
            }
        }
        DestroyImmediate(root);
        // The sort uses UICake's own ordering.
        recipeList.Sort ();
        // The active UI page is notified by message once the list is ready.
        Manager<UIManager>.Get().ActivePage.SendMessage("CakesLoaded");
        processing = false;
    }

    private IEnumerator LoadCakeFromId(string cakesSceneName, string id)
    {
        singleCakeLoaded = true;
        while (processing)
        {
            yield return new WaitForEndOfFrame();
        }
        processing = true;

        yield return Application.LoadLevelAdditiveAsync(cakesSceneName);

        var root = GameObject.FindGameObjectWithTag("CupCakeRoot");
        var newCakes = root.GetComponentsInChildren<UICake>();
        foreach (var newCake in newCakes)
        {
            // Only the object named exactly as the id survives; if none matches, singleRecipe
            // keeps its previous value.
            if (newCake.name.Equals(id))
            {
                newCake.transform.parent = null;
                singleRecipe = newCake;
            }
            else
            {
                DestroyImmediate(newCake.gameObject);
            }
        }
        DestroyImmediate(root);
        processing = false;
    }

    private IEnumerator UnloadCupcakes()
    {
        cakesLoaded = false;
        while (processing)
        {
            yield return new WaitForEndOfFrame();
        }
        processing = true;

        // Destroys with asset destruction allowed, as UnloadSingleCake does.
        for (int i = 0, recipeListCount = recipeList.Count; i < recipeListCount; i++)
        {
            DestroyImmediate(recipeList[i].gameObject, true);
        }
        recipeList.Clear();
        // processing is released before the asset cleanup, so another load may start while
        // Resources.UnloadUnusedAssets is still running.
        processing = false;

        yield return Resources.UnloadUnusedAssets();
    }

    private void OnStartGame()
    {
        // Picks the recipe to suggest after a reward; while the cooklab or sticker tutorial runs,
        // no suggestion is made.
        StrawberryTutorialManager tutMgr = Manager<StrawberryTutorialManager>.Get();
        if (tutMgr.cooklabTutorialActive || tutMgr.stickerTutorialActive)
        {
            recipeToShowAfterReward.Reset();
            return;
        }

        // Counts one more start without cooking.
        var num = EncryptedPlayerPrefs.GetInt(kSessionsWithoutCooklabKey, 0) + 1;
        EncryptedPlayerPrefs.SetInt(kSessionsWithoutCooklabKey, num);

        // Candidates are scanned from the end of the sorted list, so the last entries are tried
        // first.
        var ingredientsDescrs = StrawberryDataLoader.Instance.GetSortedRecipes();
        bool found = false;
        var justUnlockedFruit = EncryptedPlayerPrefs.GetInt(kFruitJustUnlocked, -1);
        // Read before any Reset, because Reset would replace the id and clear almostAvail.
        var currRecipeId = recipeToShowAfterReward.GetRecipeId();
        var lastStepAlmost = recipeToShowAfterReward.almostAvail;
        // First priority: a doable recipe that uses the fruit just unlocked.
        if (justUnlockedFruit > -1) {
            for (var i = ingredientsDescrs.Length - 1; i >= 0; --i)
            {
                if (RecipeTypeIsLocked(ingredientsDescrs[i].type))
                    continue;

                var ing = ingredientsDescrs[i].ingredients;
                if (!RecipeIsLocked(ing) && RecipeIsDoable(ing) && System.Array.Exists(ing, (ingredient) => (int)ingredient.type == justUnlockedFruit))
                {
                    // need to enforce this recipe due to new fruit just unlocked
                    recipeToShowAfterReward.Reset(ingredientsDescrs[i], StrawberryDataLoader.Instance.GetLocaleString("popup_cookenforcing_oncharunlock"));
                    found = true;
                    break;
                }
            }
        }
        // Holds up to four candidates and is shared by the inactivity pass and the near-miss pass.
        StrawberryDataLoader.Recipe[] availableRecipes = new StrawberryDataLoader.Recipe[4];
        int nOfAvail = 0;
        // Second priority applies after more than sessionsForInactivity starts without cooking;
        // with a limit of 3, the fourth such start enters. The current suggestion is kept if it is
        // still doable, so its counters carry on; otherwise one of the first four doable recipes
        // is picked at random.
        if (!found && num > StrawberryDataLoader.Instance.cookbookEnforcing.sessionsForInactivity)
        {
            // Looking for one made already, preferably super cake, ice cream or cake
            for (var i = ingredientsDescrs.Length - 1; i >= 0; --i)
            {
                if (RecipeTypeIsLocked(ingredientsDescrs[i].type))
                    continue;

                var ing = ingredientsDescrs[i].ingredients;
                if (!RecipeIsLocked(ing) && RecipeIsDoable(ing))
                {
                    if (!string.IsNullOrEmpty(currRecipeId) && currRecipeId == ingredientsDescrs[i].id)
                    {
                        recipeToShowAfterReward.Reset(ingredientsDescrs[i], StrawberryDataLoader.Instance.GetLocaleString("popup_cookenforcing_oninactivity"));
                        found = true;
                        break;
                    }
                    availableRecipes[nOfAvail++] = ingredientsDescrs[i];
                    // Scanning stops at four candidates, so the current suggestion is kept only if
                    // it is reached before that.
                    if (nOfAvail == 4) break;
                }
            }
            if (!found && nOfAvail > 0)
            {
                // The integer Random.Range excludes its upper bound, giving an index from 0 to
                // nOfAvail - 1.
                recipeToShowAfterReward.Reset(availableRecipes[Random.Range(0, nOfAvail)], StrawberryDataLoader.Instance.GetLocaleString("popup_cookenforcing_oninactivity"));
                found = true;
            }
        }
        // Third priority: a recipe not yet doable but reachable with meetingQuotaDelta more of the
        // selected character's fruit. The current suggestion is kept only if it was also a near
        // miss last time.
        if (!found)
        {
            nOfAvail = 0;
            FruitType type = StrawberryShopItemsManager.Instance.GetSelectedCharacterFruit();
            // Looking for closer one (missing 1-2 fruits preferably from character)
            for (var i = ingredientsDescrs.Length - 1; i >= 0; --i)
            {
                if (RecipeTypeIsLocked(ingredientsDescrs[i].type))
                    continue;

                var ing = ingredientsDescrs[i].ingredients;
                if (!RecipeIsLocked(ing) && !RecipeIsDoable(ing) && RecipeIsAlmostDoable(ing, type, StrawberryDataLoader.Instance.cookbookEnforcing.meetingQuotaDelta))
                {
                    if (lastStepAlmost && !string.IsNullOrEmpty(currRecipeId) && currRecipeId == ingredientsDescrs[i].id)
                    {
                        recipeToShowAfterReward.Reset(ingredientsDescrs[i], StrawberryDataLoader.Instance.GetLocaleString("popup_cookenforcing_onmeetingquota"));
                        // Reset clears almostAvail, so it is set again afterwards.
                        recipeToShowAfterReward.almostAvail = true;
                        found = true;
                        break;
                    }
                    availableRecipes[nOfAvail++] = ingredientsDescrs[i];
                    if (nOfAvail == 4) break;
                }
            }
            if (!found && nOfAvail > 0)
            {
                recipeToShowAfterReward.Reset(availableRecipes[Random.Range(0, nOfAvail)], StrawberryDataLoader.Instance.GetLocaleString("popup_cookenforcing_onmeetingquota"));
                recipeToShowAfterReward.almostAvail = true;
                found = true;
            }
        }
        // Nothing qualified, so the suggestion is cleared.
        if (!found)
        {
            recipeToShowAfterReward.Reset();
        }

        // A valid suggestion has its recipe loaded ahead of time, through the same single-cake
        // path.
        if (recipeToShowAfterReward.IsValid())
        {
            StartLoadSingleCake(recipeToShowAfterReward.GetRecipeId());
        }
    }
}
