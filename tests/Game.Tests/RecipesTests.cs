/*
 * Checks the recipes manager on a freshly started game: loading and unloading a cookbook category
 * or a single recipe over several frames, which recipes and categories the unlocked fruits open,
 * when held fruit makes a recipe doable or nearly doable, how cooking spends fruit, and which
 * recipe a run start suggests afterwards. Fruit unlocks go through shop items, and fruit counts
 * are written to persistent data before each check, so the manager reads the same stored state the
 * game uses.
 */
using System;
using System.IO;
using System.Linq;
using StrawberryShortcake.Shop;
using UnityEngine;
using C = StrawberryRecipesManager.CookbookTypes;

public class RecipesTests
{
    /// <summary>
    /// Starts from empty storage each time, so no unlock, fruit count or suggestion count carries
    /// over from another test.
    /// </summary>
    static StrawberryRecipesManager Start()
    {
        TestGame.StartFresh();
        return StrawberryRecipesManager.Instance;
    }

    // Through the shop's own UnlockFruit items, as a purchase gives them.
    static void Unlock(params string[] fruits)
    {
        foreach (string f in fruits)
            ((ShopItem)StrawberryDataLoader.Instance.GetItemFromId("unlock_" + f)).Give();
    }

    /// <summary>
    /// Only strawberries and oranges are given; lemons and blueberries are set to zero so a
    /// recipe's doability rests on the two given counts alone.
    /// </summary>
    static void Fruits(int strawberry, int orange)
    {
        StrawberryPersistentData d = StrawberryPersistentData.Instance;
        d.SetFruitQuantity(FruitType.Strawberry, strawberry);
        d.SetFruitQuantity(FruitType.Orange, orange);
        d.SetFruitQuantity(FruitType.Lemon, 0);
        d.SetFruitQuantity(FruitType.Blueberry, 0);
    }

    /// <summary>
    /// Reads a recipe's ingredient array from the loaded data; the new recipe and the index -1 only
    /// serve as ref slots for GetRecipe, and its boolean result is ignored here.
    /// </summary>
    static StrawberryDataLoader.RecipeIngredient[] Ing(string id)
    {
        StrawberryDataLoader.Recipe r = new StrawberryDataLoader.Recipe();
        int i = -1;
        StrawberryDataLoader.Instance.GetRecipe(id, ref r, ref i);
        return r.ingredients;
    }

    /// <summary>
    /// Suggestion descriptions share the "popup_cookenforcing_" key prefix, so tests compare
    /// against the localized text of a key suffix rather than literal wording.
    /// </summary>
    static string Text(string key) { return StrawberryDataLoader.Instance.GetLocaleString("popup_cookenforcing_" + key); }

    /// <summary>
    /// Each call starts a new run, and three frames let the run start's work finish, including
    /// choosing the suggested recipe and preloading it as the single recipe.
    /// </summary>
    static void Run()
    {
        StrawberryGame.Instance.StartGame(StrawberryGame.StartGameFlags.None);
        EngineHost.RunFrames(3);
    }

    [Fact]
    public void BrowsingACategoryLoadsItsUnlockedRecipesSortedThenFreesThem()
    {
        StrawberryRecipesManager rm = Start();
        UIManager.Instance.GoToPage("CookbookPage");
        UIPage page = UIManager.Instance.ActivePage;
        Unlock("orange", "lemon");
        // Error output is captured so that the loads and the category switch can be checked to
        // write nothing to it.
        TextWriter stderr = Console.Error;
        StringWriter errors = new StringWriter();
        Console.SetError(errors);
        rm.SetCurrentCookbookType(C.CupCakes);
        // Loading spreads over frames: IsLoading is true at once and false two frames later.
        rm.StartLoadCakes();
        Assert.True(rm.IsLoading());
        EngineHost.RunFrames(2);

        Assert.False(rm.IsLoading());
        // With orange and lemon unlocked, three cupcakes load, the list holds them in descending
        // id order, and each one is a cake placed on the cookbook page.
        Assert.Equal(new[] { "cupcake_2", "cupcake_1", "cupcake_0" }, rm.GetRecipesList().Select(c => c.name));
        Assert.Equal(rm.GetRecipesList(), page.GetComponentsInChildren<UICake>());
        Assert.Null(GameObject.FindGameObjectWithTag("CupCakeRoot"));

        // Another category replaces the page's cakes once the first is unloaded.
        rm.StartUnloadCupcake();
        rm.SetCurrentCookbookType(C.Cakes);
        rm.StartLoadCakes();
        EngineHost.RunFrames(3);
        Console.SetError(stderr);
        // Of the cakes, only cake_0 is on the page in this state, and no step wrote an error.
        Assert.Equal(new[] { "cake_0" }, page.GetComponentsInChildren<UICake>().Select(c => c.name));
        Assert.Equal("", errors.ToString());

        // An unload asked during a load waits for it, then frees every loaded recipe.
        rm.StartLoadCakes();
        // The unload is asked right after a new load starts, so the manager still reports loading
        // until that load is done.
        rm.StartUnloadCupcake();
        Assert.True(rm.IsLoading());
        EngineHost.RunFrames(3);
        Assert.False(rm.IsLoading());
        Assert.Empty(rm.GetRecipesList());
        Assert.Empty(UnityEngine.Object.FindObjectsOfType<UICake>());
    }

    [Fact]
    public void OneRecipeLoadsAloneIsReplacedOrKeptAndItsIdOutlivesTheSession()
    {
        StrawberryRecipesManager rm = Start();
        // Loading one recipe also sets the current category to its own, here Cakes, and puts one
        // cake in the scene.
        rm.StartLoadSingleCake("cake_0");
        EngineHost.RunFrames(2);
        UICake cake = rm.GetSingleRecipe();
        Assert.Equal("cake_0", cake.name);
        Assert.Equal(C.Cakes, rm.GetCurrentCookbookType());
        Assert.Single(UnityEngine.Object.FindObjectsOfType<UICake>());

        // Asking again for the id already loaded keeps the same object instead of loading it anew.
        rm.StartLoadSingleCake("cake_0");
        EngineHost.RunFrames(2);
        Assert.Same(cake, rm.GetSingleRecipe());

        rm.StartLoadSingleCake("icecream_1");
        EngineHost.RunFrames(2);
        // Unity's overloaded == reports a destroyed object as null, so this shows the previous
        // cake was destroyed when another id was loaded.
        Assert.True(cake == null);
        Assert.Equal("icecream_1", rm.GetSingleRecipe().name);
        Assert.Equal(C.IceCreams, rm.GetCurrentCookbookType());
        rm.SetCurrentRecipe(rm.GetSingleRecipe());
        rm.UnloadSingleCake();
        Assert.Empty(UnityEngine.Object.FindObjectsOfType<UICake>());

        // Reset and Start without a fresh world keep stored data, so the id read back after the
        // restart comes from storage.
        EngineHost.Reset();
        TestGame.Start();
        Assert.Equal("icecream_1", StrawberryRecipesManager.Instance.GetCurrentRecipeId());
    }

    [Fact]
    public void RecipesAreDoableOnHeldFruitAndLockedOnShopFruits()
    {
        StrawberryRecipesManager rm = Start();
        // cake_0 is doable with 20 strawberries and 10 oranges but not with 9 oranges, so one
        // fruit short is enough to fail.
        Fruits(20, 10);
        Assert.True(rm.RecipeIsDoable(Ing("cake_0")));
        Fruits(20, 9);
        Assert.False(rm.RecipeIsDoable(Ing("cake_0")));

        // At first only cupcake_0 is open; unlocking orange opens cupcake_1 and cake_0 while
        // cake_1 stays locked.
        Assert.False(rm.RecipeIsLocked(Ing("cupcake_0")));
        Assert.True(rm.RecipeIsLocked(Ing("cupcake_1")));
        Assert.True(rm.RecipeIsLocked(Ing("cake_0")));
        Unlock("orange");
        Assert.False(rm.RecipeIsLocked(Ing("cupcake_1")));
        Assert.False(rm.RecipeIsLocked(Ing("cake_0")));
        Assert.True(rm.RecipeIsLocked(Ing("cake_1")));
    }

    [Fact]
    public void CategoriesOpenWithTheNumberOfUnlockedFruits()
    {
        StrawberryRecipesManager rm = Start();
        C[] all = (C[])Enum.GetValues(typeof(C));
        var locked = new System.Collections.Generic.List<string>();
        foreach (string f in new[] { null, "blueberry", "lemon", "orange" })
        {
            if (f != null) Unlock(f);
            // The locked categories after each step are joined into one string, so the four steps
            // compare as one sequence.
            locked.Add(string.Join(",", all.Where(rm.RecipeTypeIsLocked)));
        }
        // Each unlocked fruit opens the next category: Cakes after one, IceCreams after two,
        // SuperCakes after three.
        Assert.Equal(new[] { "Cakes,IceCreams,SuperCakes", "IceCreams,SuperCakes", "SuperCakes", "" }, locked);
    }

    [Fact]
    public void AlmostDoableOnlyWhenTheRecipeUsesTheGivenFruit()
    {
        StrawberryRecipesManager rm = Start();
        // With no strawberries, cake_0 is almost doable when given 20 strawberries but not 19;
        // cupcake_1 is almost doable given oranges even at 0, but not given strawberries, a fruit
        // it does not use.
        Fruits(0, 10);
        Assert.True(rm.RecipeIsAlmostDoable(Ing("cake_0"), FruitType.Strawberry, 20));
        Assert.False(rm.RecipeIsAlmostDoable(Ing("cake_0"), FruitType.Strawberry, 19));
        Assert.True(rm.RecipeIsAlmostDoable(Ing("cupcake_1"), FruitType.Orange, 0));
        Assert.False(rm.RecipeIsAlmostDoable(Ing("cupcake_1"), FruitType.Strawberry, 50));
    }

    [Fact]
    public void CookingSpendsFruitAndClearsTheJustUnlockedFruitItUses()
    {
        StrawberryRecipesManager rm = Start();
        Unlock("orange");
        Fruits(30, 15);
        // cupcake_0 costs 10 strawberries (30 to 20), and the just-unlocked flag still names
        // Orange afterwards.
        rm.UpdateIngredients(Ing("cupcake_0"));
        Assert.Equal(20, StrawberryPersistentData.Instance.GetFruitQuantity(FruitType.Strawberry));
        Assert.Equal((int)FruitType.Orange, EncryptedPlayerPrefs.GetInt(StrawberryRecipesManager.kFruitJustUnlocked, -1));

        // cake_0 takes 20 strawberries and 10 oranges (20 to 0 and 15 to 5); cooking with the
        // orange removes the flag, so reading it gives the -1 default.
        rm.UpdateIngredients(Ing("cake_0"));
        Assert.Equal(0, StrawberryPersistentData.Instance.GetFruitQuantity(FruitType.Strawberry));
        Assert.Equal(5, StrawberryPersistentData.Instance.GetFruitQuantity(FruitType.Orange));
        Assert.Equal(-1, EncryptedPlayerPrefs.GetInt(StrawberryRecipesManager.kFruitJustUnlocked, -1));
    }

    [Fact]
    public void ARunStartSuggestsARecipeWithTheNewFruitAndPreloadsIt()
    {
        StrawberryRecipesManager rm = Start();
        Unlock("orange");
        Fruits(20, 10);
        // With orange just unlocked and enough fruit for cake_0, the suggestion is cake_0 with the
        // fruit-unlock text, and that recipe is already loaded as the single recipe.
        Run();
        Assert.Equal("cake_0", rm.recipeToShowAfterReward.GetRecipeId());
        Assert.Equal(Text("oncharunlock"), rm.recipeToShowAfterReward.GetDescription());
        Assert.NotEqual("", rm.recipeToShowAfterReward.GetTitle());
        Assert.Equal("cake_0", rm.GetSingleRecipe().name);

        StrawberryTutorialManager tut = StrawberryTutorialManager.Get();
        for (int i = 0; i < 2; i++)
        {
            // The first pass has only the cooklab tutorial active and the second only the sticker
            // tutorial; either one leaves the suggestion without a recipe id.
            tut.cooklabTutorialActive = i == 0;
            tut.stickerTutorialActive = i == 1;
            Run();
            Assert.Null(rm.recipeToShowAfterReward.GetRecipeId());
        }
    }

    [Fact]
    public void SuggestionPrefersInactivityToANearMissAndCookingRestartsTheCount()
    {
        StrawberryRecipesManager rm = Start();
        Unlock("orange");
        Fruits(15, 20);
        rm.UpdateIngredients(Ing("cupcake_1"));
        // Cupcakes are doable; cake_0 lacks 5 strawberries, within the near-miss quota.
        for (int i = 1; i <= 5; i++)
        {
            // While the near miss holds, five run starts in a row suggest cake_0 as almost
            // available, with the quota text.
            Run();
            Assert.Equal("cake_0", rm.recipeToShowAfterReward.GetRecipeId());
            Assert.True(rm.recipeToShowAfterReward.almostAvail);
            Assert.Equal(Text("onmeetingquota"), rm.recipeToShowAfterReward.GetDescription());
        }

        // The sixth run start switches to one of the doable cupcakes with the inactivity text, and
        // the next run keeps that same choice.
        Run();
        string id = rm.recipeToShowAfterReward.GetRecipeId();
        Assert.Contains(id, new[] { "cupcake_0", "cupcake_1" });
        Assert.False(rm.recipeToShowAfterReward.almostAvail);
        Assert.Equal(Text("oninactivity"), rm.recipeToShowAfterReward.GetDescription());
        Run();
        Assert.Equal(id, rm.recipeToShowAfterReward.GetRecipeId());

        // Cooking the suggested cupcake, with cake_0 again five strawberries short, brings the
        // near-miss suggestion back, so cooking restarts the count.
        rm.UpdateIngredients(Ing(id));
        Fruits(15, 10);
        Run();
        Assert.Equal("cake_0", rm.recipeToShowAfterReward.GetRecipeId());
    }

    [Fact]
    public void ASuggestionIsValidAgainOnlyAfterTheSpacingAndUpToTheShowLimit()
    {
        StrawberryRecipesManager rm = Start();
        Unlock("orange");
        Fruits(20, 10);
        var valid = new System.Collections.Generic.List<bool>();
        for (int i = 1; i <= 10; i++)
        {
            Run();
            // Each run start makes a new suggestion that has not been shown yet.
            Assert.False(rm.recipeToShowAfterReward.HasBeenShown());
            valid.Add(rm.recipeToShowAfterReward.IsValid());
            if (i == 1)
            {
                // IsValidAndDoable rechecks held fruit: one orange short makes it false, and
                // restoring the count makes it true.
                Fruits(20, 9);
                Assert.False(rm.recipeToShowAfterReward.IsValidAndDoable());
                Fruits(20, 10);
                Assert.True(rm.recipeToShowAfterReward.IsValidAndDoable());
            }
            if (valid[i - 1])
            {
                // Only a valid suggestion is marked as shown, so the spacing counts shows rather
                // than runs.
                rm.recipeToShowAfterReward.OnShow();
                Assert.True(rm.recipeToShowAfterReward.HasBeenShown());
            }
        }
        // Valid on runs 1, 4 and 7: each show is followed by two invalid runs, and after the third
        // show every run stays invalid.
        Assert.Equal(new[] { true, false, false, true, false, false, true, false, false, false }, valid);
    }
}
