/*
 * Checks how StrawberryDataLoader fills the game from its bundled XML or from a downloaded
 * password-protected zip, and what its shop, locale, recipe and pack lookups return. Tests start
 * either with StartFresh or with FreshWorld plus preferences written through EncryptedPlayerPrefs
 * before Start; Restart keeps saved data, so a start can see a zip saved by an earlier one. Zip
 * builds archives from the bundled files with one price, one string and the version changed, so
 * the assertions can tell which source was loaded. Environment variables choose the language and
 * config URL and are cleared in finally blocks.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using System.Text;
using Ionic.Zip;
using StrawberryShortcake.Shop;
using UnityEngine;
using P = EncryptedPlayerPrefs;

public class DataLoaderTests
{
    /// <summary>
    /// A property, so every use asks StrawberryDataLoader.Instance again after a restart.
    /// </summary>
    static StrawberryDataLoader L => StrawberryDataLoader.Instance;
    /// <summary>
    /// Where a downloaded config is saved; tests either write it themselves or check that it
    /// appeared.
    /// </summary>
    static string ZipPath => Path.Combine(Application.persistentDataPath, "config_v6.zip");
    /// <summary>
    /// 800 in the bundled config and 777 in every archive from Zip, so it shows which config was
    /// loaded.
    /// </summary>
    static int Price => L.GetItemFromId("strawberry_dress_1").price;
    static string Ids(IEnumerable<IShopItem> items) => string.Join(",", items.Select(i => i.id));
    // 60: a field of any access, static or not.
    static object Field(Type t, string name, object o) => t.GetField(name, (System.Reflection.BindingFlags)60).GetValue(o);

    // The bundled files, version v and two values changed, zipped with the running loader's password.
    static byte[] Zip(int v, bool withLocalization)
    {
        using (ZipFile zip = new ZipFile())
        using (MemoryStream ms = new MemoryStream())
        {
            // Taken from the loader's private field, so the loader can open the archive built
            // here.
            zip.Password = (string)Field(typeof(StrawberryDataLoader), "configurationZipPwd", L);
            zip.AddEntry("config.xml", Edit("config.xml", "price=\"800\"/>", "price=\"777\"/>", v));
            // Leaving localization out builds an incomplete archive.
            if (withLocalization)
                zip.AddEntry("localization.xml", Edit("localization.xml", ">Yes<", ">Yep<", v));
            zip.Save(ms);
            return ms.ToArray();
        }
    }

    static byte[] Edit(string file, string from, string to, int v)
    {
        string text = File.ReadAllText(Path.Combine(TestGame.DataFolder, file));
        // Every version="1" becomes the given version, so Zip(2, ...) yields version="2"; if a
        // literal is absent the text stays unchanged.
        return Encoding.UTF8.GetBytes(text.Replace(from, to).Replace("version=\"1\"", "version=\"" + v + "\""));
    }

    static void Restart()
    {
        // Resets the engine but keeps saved files and preferences, unlike StartFresh.
        EngineHost.Reset();
        TestGame.Start();
    }

    static int MissionSlots()
    {
        StrawberryMissions.Mission[] m = null;
        // The missions come back through the ref argument, which starts as null.
        StrawberryMissions.Instance.GetActiveMissions(ref m);
        return m.Length;
    }

    /// <summary>
    /// Null removes the variable again.
    /// </summary>
    static void Language(string code) => Environment.SetEnvironmentVariable("GAME_LANGUAGE", code);

    [Fact]
    public void BundledDataFillsEveryPartAndProductsGoToBilling()
    {
        TestGame.StartFresh();
        Assert.Equal(1500, L.GetBoost(StrawberryBonus.Type.Shield).upgradePrices[1]);
        Assert.NotNull(StrawberryStickersManager.Instance.GetDeckById("friends"));
        Assert.Equal(3, MissionSlots());
        Assert.Equal(2000, L.GetPack("coins_small").coins);
        Assert.True(StrawberryChartboostManager.Instance.triggerPoints["game_over"]);
        Assert.Equal(100, StrawberryCoinsServiceManager.Instance.coinsForVideo);
        // The in-app product table is a private static field, hence the null target; its keys are
        // full product ids, mapped back to names before comparing.
        var products = (Dictionary<string, bool>)Field(typeof(AndroidInAppPurchase), "products", null);
        Assert.Equal("coins_big,coins_small,purchase_all_chars,stickerpacks_3", string.Join(",", products.Keys.Select(L.GetProductNameFromId).OrderBy(k => k)));
        Assert.False(products["com.example.runner.purchase_all_chars"]);
    }

    [Fact]
    public void DownloadedZipIsSavedAndUsedAtTheNextStart()
    {
        TestGame.StartFresh();
        byte[] zip = Zip(2, true);
        // Binding to port 0 gets a free port from the system; it is released at once so
        // HttpListener can take it.
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        string url = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port + "/";
        probe.Stop();
        HttpListener server = new HttpListener();
        server.Prefixes.Add(url);
        server.Start();
        int served = 0;
        Task.Run(() =>
        {
            // Counts every request and answers with the zip only at /cfg/config_v6.zip, with an
            // empty 404 elsewhere; the loop ends when the listener stops.
            for (HttpListenerContext c; server.IsListening; served++)
            {
                try { c = server.GetContext(); } catch (HttpListenerException) { return; }
                bool found = c.Request.Url.AbsolutePath == "/cfg/config_v6.zip";
                c.Response.StatusCode = found ? 200 : 404;
                c.Response.Close(found ? zip : new byte[0], false);
            }
        });
        try
        {
            Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
            // none/ answers 404, so nothing is saved; cfg/ serves the zip, which is saved but used
            // only at the next start, so the price stays 800 both times.
            foreach (string dir in new[] { "none/", "cfg/" })
            {
                Environment.SetEnvironmentVariable("GAME_CONFIG_URL", url + dir);
                int before = served;
                Restart();
                // At least 20 frames, then more until the server has counted a new request, giving
                // up after 1000 frames of about 10 ms.
                for (int i = 0; i < 20 || (served == before && i < 1000); i++)
                {
                    Thread.Sleep(10);
                    EngineHost.RunFrame();
                }
                Assert.Equal(800, Price);
                Assert.Equal(dir == "cfg/", File.Exists(ZipPath));
            }
            Assert.Equal(zip, File.ReadAllBytes(ZipPath));
            // Without network the restart loads the saved version 2 zip, so the price turns to
            // 777.
            Application.internetReachability = NetworkReachability.NotReachable;
            Restart();
            Assert.Equal(777, Price);
        }
        finally
        {
            Environment.SetEnvironmentVariable("GAME_CONFIG_URL", null);
            // Closing stops the listener, which ends the serving loop.
            server.Close();
        }
    }

    [Fact]
    public void ZipWinsOnlyWhenNewerAndAnIncompleteZipFallsBackToBundled()
    {
        TestGame.StartFresh();
        // A newer complete zip wins (777, "Yep"); version 1 is not newer than the bundled version
        // 1, and version 3 lacks localization, so both fall back to the bundled 800 and "Yes".
        foreach (var (v, loc, price) in new[] { (2, true, 777), (1, true, 800), (3, false, 800) })
        {
            File.WriteAllBytes(ZipPath, Zip(v, loc));
            Restart();
            Assert.Equal(price, Price);
            Assert.Equal(v == 2 ? "Yep" : "Yes", L.GetLocaleStringWithLocale("en", "yes"));
            // The mission slots are filled in every case, whichever source was used.
            Assert.Equal(3, MissionSlots());
        }
    }

    [Fact]
    public void LocalizedStringsFollowTheChosenLanguage()
    {
        Language("en");
        try
        {
            TestGame.StartFresh();
            Assert.Equal("Yes", L.GetLocaleString("yes"));
            Assert.Equal("Oui", L.GetLocaleStringWithLocale("fr", "yes"));
            // ChangeLanguage switches lookups to French; ForceChangeLanguage then switches back to
            // English.
            L.ChangeLanguage("fr");
            Assert.Equal("Non", L.GetLocaleString("no"));
            L.ForceChangeLanguage("en");
            Assert.Equal("No", L.GetLocaleString("no"));
            // A missing key yields an empty string rather than null.
            Assert.Equal("", L.GetLocaleString("no_such_key"));
        }
        finally
        {
            Language(null);
        }
    }

    [Fact]
    public void DeviceLanguageFallsBackToItsFirstTwoLettersThenEnglish()
    {
        try
        {
            // fr_CA falls back to fr and finds "Oui"; de_DE and de find no German and end in
            // English.
            foreach (var (code, yes) in new[] { ("fr_CA", "Oui"), ("de_DE", "Yes"), ("de", "Yes") })
            {
                Language(code);
                TestGame.StartFresh();
                Assert.Equal(yes, L.GetLocaleString("yes"));
            }
        }
        finally
        {
            Language(null);
        }
    }

    [Fact]
    public void ShopCatalogueListsItemsByKindFruitAndPrice()
    {
        TestGame.FreshWorld();
        // Stores Orange under fju before the start; the new items expected below are orange
        // dresses and orange has an unlock entry.
        P.SetInt("fju", (int)FruitType.Orange);
        TestGame.Start();
        Assert.Equal(2000, L.GetDressFromId("orange_dress_2").price);
        Assert.Null(L.GetDressFromId("puppy_orange"));
        Assert.True(L.CanBuyAnyDress());
        Assert.Equal("unlock_lemon", L.GetItemFromFruitype(FruitType.Lemon, ItemType.UnlockFruit).id);
        List<Dress> dresses = null;
        L.FillDressesList(FruitType.Lemon, ref dresses);
        Assert.Equal("lemon_dress_0,lemon_dress_1,lemon_dress_2", Ids(dresses));
        Dress[] equipped = null;
        L.GetEquippedDresses(ref equipped);
        Assert.Equal("lemon_dress_0", equipped[2].id);
        // Slot 2 holds lemon's first dress while slot 4 stays empty.
        Assert.Null(equipped[4]);
        List<PuppySkin> puppies = null;
        L.FillPuppiesList(ref puppies);
        Assert.Equal("puppy_strawberry,puppy_blueberry,puppy_lemon,puppy_orange", Ids(puppies));
        List<IShopItem> news = null;
        L.FillUnlockedItemsList(ItemType.Dress, ref news);
        Assert.Equal("orange_dress_1,orange_dress_2", Ids(news));
        List<FruitBox> boxes = null;
        L.FillBoxesList(ref boxes);
        Assert.Equal("box_blueberry_small,box_lemon_small", Ids(boxes.Take(2)));
        Dictionary<FruitType, UnlockFruit> unlocks = null;
        L.FillUnlockedFruitsDict(ref unlocks);
        Assert.Equal("unlock_orange", unlocks[FruitType.Orange].id);
        Assert.Equal(4, L.GetCharactersNumber());
    }

    [Fact]
    public void RandomBuyableItemIsTheDearestAffordableOrWithinTheExtraCoins()
    {
        TestGame.StartFresh();
        // With 1000 coins the plain call picks strawberry_dress_1 and the box pick is
        // box_strawberry_big, while no dress qualifies even with 1000 extra and no puppy skin
        // qualifies at all.
        StrawberryPersistentData.Instance.SetTotalCoins(1000);
        string Pick(ItemType t, int extra) => L.GetRandomBuyableItem(t, extra)?.id;
        Assert.Equal("strawberry_dress_1", L.GetRandomBuyableItem(ItemType.Dress).id);
        Assert.Equal("box_strawberry_big", Pick(ItemType.FruitBox, 0));
        Assert.Null(Pick(ItemType.Dress, 1000));
        Assert.Null(Pick(ItemType.PuppySkin, 0));
        ((ShopItem)L.GetItemFromId("strawberry_dress_1")).Give();
        ((ShopItem)L.GetItemFromId("unlock_orange")).Give();
        // Once strawberry_dress_1 is owned, strawberry_dress_2 qualifies with 1000 extra, and
        // unlocking orange makes puppy_orange the puppy pick.
        Assert.Equal("strawberry_dress_2", Pick(ItemType.Dress, 1000));
        Assert.Equal("puppy_orange", Pick(ItemType.PuppySkin, 0));
    }

    [Fact]
    public void RecipesSortByTheirFruitAndBoostsComeFromTheConfiguration()
    {
        TestGame.StartFresh();
        var recipe = new StrawberryDataLoader.Recipe();
        int index = -1;
        // GetRecipe fills both the recipe and its index in GetSortedRecipes, and returns false for
        // an unknown id.
        Assert.True(L.GetRecipe("icecream_1", ref recipe, ref index));
        Assert.Equal("icecream_1", L.GetSortedRecipes()[index].id);
        Assert.Equal(StrawberryRecipesManager.CookbookTypes.IceCreams, recipe.type);
        Assert.Equal(new[] { FruitType.Orange, FruitType.Lemon, FruitType.Blueberry }, recipe.ingredients.Select(i => i.type));
        Assert.Equal("cupcake_3,cupcake_2,cupcake_1,cupcake_0,cake_1,cake_0,icecream_1,icecream_0,supercake_1,supercake_0", string.Join(",", L.GetSortedRecipes().Select(r => r.id)));
        Assert.False(L.GetRecipe("none", ref recipe, ref index));
        Assert.Equal(new[] { 5f, 7.5f, 10f }, L.GetBoost(StrawberryBonus.Type.Magnet).values);
        // The missing Coin boost gives null values and an error on Console.Error, which is
        // captured here and restored afterwards.
        TextWriter err = Console.Error, log = new StringWriter();
        Console.SetError(log);
        try { Assert.Null(L.GetBoost(StrawberryBonus.Type.Coin).values); }
        finally { Console.SetError(err); }
        Assert.Contains("\"Coin\" not found", log.ToString());
    }

    [Fact]
    public void OwnedPacksAreGivenAndProductIdsMapToPackNames()
    {
        TestGame.FreshWorld();
        // Marks two packs as owned before the start; GivePacks then unlocks lemon, yet the coin
        // total stays at 0.
        P.SetBool("pk_purchase_all_chars", true);
        P.SetBool("pk_coins_big", true);
        TestGame.Start();
        StrawberryPersistentData.Instance.SetTotalCoins(0);
        L.GivePacks();
        Assert.True(StrawberryShopItemsManager.Instance.IsFruitUnlocked(FruitType.Lemon));
        Assert.Equal(0, StrawberryPersistentData.Instance.GetTotalCoins());
        Assert.Equal("com.example.runner.purchase_all_chars", InAppUtils.GetProductIdFromName("purchase_all_chars"));
        // A bare name, a "__2" suffix and a special-offer suffix all map back to coins_big.
        foreach (string id in new[] { "com.example.runner.coins_big__2", "coins_big", "com.example.runner.coins_big_specialoffer1" })
            Assert.Equal("coins_big", InAppUtils.GetProductNameFromId(id));
    }

    [Fact]
    public void DayCounterCountsAcrossAYearEndAndOpensTheOffer()
    {
        // today minus its day-of-year number of days is the last day of the previous year, at
        // noon; on the 10th day of a year that is 10 days back.
        DateTime today = DateTime.Now.Date, yearEnd = today.AddDays(-today.DayOfYear).AddHours(12);
        // Last 31 December, unless that is a year ago (the counter spans less than a year).
        foreach (DateTime sold in new[] { yearEnd.DayOfYear > today.DayOfYear ? yearEnd : today.AddHours(-36), today.AddHours(-12) })
        {
            TestGame.FreshWorld();
            P.SetUtcDate("sold", sold.ToUniversalTime());
            TestGame.Start();
            // Days run from the sale date to today: 36 hours back lands two dates earlier (2), 12
            // hours back one date earlier (1), and the year-end case gives today's day-of-year
            // number; from 7 days on the special offer is active.
            int days = (today - sold.Date).Days, offer = days >= 7 ? 1 : 0;
            Assert.Equal(days, P.GetInt("sodc", 0));
            Assert.Equal(offer, L.GetPack("purchase_all_chars").activeSpecialOffer);
            Assert.True(P.GetBool(StrawberryDataLoader.kShowOfferPopup, false));
            // The product id ends in specialoffer1 while no offer is active and in specialoffer2
            // once it is.
            Assert.Equal("com.example.runner.purchase_all_chars_specialoffer" + (offer + 1), L.GetProductIdFromName("purchase_all_chars"));
        }
    }
}
