/*
 * Loads the game's configuration and localization XML and serves the parsed shop items, packs,
 * recipes, boosts and strings through lookup methods. The data comes from a password-protected zip
 * that Awake downloads into persistent storage, or from the bundled TextAssets when no usable zip
 * exists. The first access to Instance, when nothing is loaded or being parsed, calls
 * TryLoadingXMLsFromZip, which parses both XMLs and then initialises notifications, stickers and
 * missions. SaveData and ReloadData pass player state through one shared StreamedPersistentData
 * that carries a version counter; for the cloud slot that data is compressed and base64-encoded.
 */
using UnityEngine;
using System;
using System.IO;
using System.Text;
using System.Globalization;
using System.Collections;
using System.Collections.Generic;
using DALTETEC.XML;
using DALTETEC.Core;
using Ionic.Zip;
using StrawberryShortcake;
using StrawberryShortcake.Stickers;
using StrawberryShortcake.Gemstones;
using StrawberryShortcake.Shop;
using StrawberryShortcake.Achievements;

public class StrawberryDataLoader : Manager<StrawberryDataLoader>
{
    /// <summary>
    /// Key of the save version counter, which is kept both in syncData and in EncryptedPlayerPrefs;
    /// ReloadData compares the two values to decide whether restored data replaces local data.
    /// </summary>
    const string kVersionKey = "v";

    /// <summary>
    /// Used both as the last segment of the download URL and as the file name under
    /// Application.persistentDataPath, where TryLoadingXMLsFromZip looks for it.
    /// </summary>
    const string configurationZipFile = "config_v6.zip";
    /// <summary>
    /// Entry names read inside the zip; if either entry is absent, the bundled TextAssets are
    /// parsed instead.
    /// </summary>
    const string configurationFile = "config.xml";
    const string localizationFile = "localization.xml";

    /// <summary>
    /// EncryptedPlayerPrefs keys that SetupSpecialOffers sets when the special-offer day counter
    /// crosses a threshold: the popup flag is set to true and the shop-entered flag is reset to
    /// false.
    /// </summary>
    public const string kShowOfferPopup = "sop";
    public const string kEnteredInShop = "eis";

    const string kAllCharsOwnedKey = "all_chars_owned";

    #region Structs

    /// <summary>
    /// One fruit requirement of a recipe; ParseRecipe builds these from alternating fruit and count
    /// fields.
    /// </summary>
    public struct RecipeIngredient
    {
        public FruitType type;
        public int count;
    }

    /// <summary>
    /// hashCode comes from CreateRecipeHashCode over the ingredients sorted by type, and it is the
    /// primary sort key of sortedRecipes.
    /// </summary>
    public struct Recipe
    {
        public string id;
        public StrawberryRecipesManager.CookbookTypes type;
        public RecipeIngredient[] ingredients;
        public int prize;
        public int hashCode;
    }

    /// <summary>
    /// upgradePrices and values are parsed from separate comma lists in ParseBoost, so their
    /// lengths do not depend on each other.
    /// </summary>
    public struct Boost
    {
        public string name;
        public string desc;
        public int[] upgradePrices;
        public float[] values;
    }

    /// <summary>
    /// Filled from attributes of the "items" element, with defaults 5, 50, 3 and 2 when an
    /// attribute is absent.
    /// </summary>
    public struct ShopEnforcingData
    {
        public int sessionsForInactivity;
        public int meetingQuotaDelta;
        public int maxCount;
        public int sessionsInBetween;
    }

    /// <summary>
    /// Filled from the "cookbook" element, with the same defaults as the shop data.
    /// </summary>
    public struct CookbookEnforcingData
    {
        public int sessionsForInactivity;
        public int meetingQuotaDelta;
        public int maxCount;
        public int sessionsInBetween;
    }

    /// <summary>
    /// Filled from the "boosts" element, with defaults 5, 3 and 4.
    /// </summary>
    public struct BoostEnforcingData
    {
        public int sessionsForInactivity;
        public int maxCount;
        public int sessionsInBetween;
    }

    /// <summary>
    /// After parsing, prices holds exactly maxCount entries; any entries not listed repeat the last
    /// listed price.
    /// </summary>
    public struct SaveMeData
    {
        public int maxCount;
        public int[] prices;
        public float waitTime;
    }
    
    /// <summary>
    /// Filled from the "puppy" element, with defaults 20, 80 and 20.
    /// </summary>
    public struct PuppyData
    {
        public float activationDistance;
        public float doublingLength;
        public float minDeltaTime;
    }

    /// <summary>
    /// Read from an "abtest" node inside "packs"; Internal_GetProductNameFromId strips product
    /// names at the suffix text that comes before its '@'.
    /// </summary>
    public struct ABTestData
    {
        public bool active;
        public int groups;
        public string suffix;
    }

    /// <summary>
    /// Internal_GetProductName replaces the '@' in suffix with the digit '1' plus the pack's
    /// activeSpecialOffer.
    /// </summary>
    public struct SpecialOffersData
    {
        public bool active;
        public string suffix;
    }

    #endregion

    #region Configuration

    /// <summary>
    /// Set on the ZipFile before any entry is extracted; the literal is passed through OBFS when
    /// the field is initialised, so the stored text is not the text that is used.
    /// </summary>
    private string configurationZipPwd = OBFS("ZZ^1bO^dN^3Q#3R#3JPWMMYa");
    /// <summary>
    /// DownloadZip appends the zip file name and a nocache query to this base URL.
    /// </summary>
    public string configurationZipURL = "http://config.example/test/";

    /// <summary>
    /// Bundled XMLs, parsed when no valid zip exists and used as the version baseline when one
    /// does.
    /// </summary>
    public TextAsset configuration;
    public TextAsset localization;

    public TextAsset configurationWeb;
    public TextAsset localizationWeb;

    /// <summary>
    /// Keyed by item id; ParseConfigXML inserts with Add, so a duplicate id in the XML throws.
    /// </summary>
    protected Dictionary<string, IShopItem> items = new Dictionary<string, IShopItem>();
    protected Dictionary<string, Pack> packs = new Dictionary<string, Pack>();
    /// <summary>
    /// Maps a language id to that language's key-to-text table; localeHash points at one of the
    /// inner tables.
    /// </summary>
    protected Dictionary<string, Dictionary<string, string>> stringsHash = new Dictionary<string, Dictionary<string, string>>();
    /// <summary>
    /// Maps a recipe id to its position in sortedRecipes after EndParseRecipes has sorted it.
    /// </summary>
    protected Dictionary<string, int> recipesIndices = new Dictionary<string, int>();
    protected Dictionary<StrawberryBonus.Type, Boost> boosts = new Dictionary<StrawberryBonus.Type, Boost>();
    protected int timesToShowStorePanel = 3;

    /// <summary>
    /// Unity does not serialise these fields, so they hold only the values ParseConfigXML sets at
    /// runtime.
    /// </summary>
    [NonSerialized]
    public ShopEnforcingData shopEnforcing;
    [NonSerialized]
    public CookbookEnforcingData cookbookEnforcing;
    [NonSerialized]
    public BoostEnforcingData boostEnforcingData;
    [NonSerialized]
    public SaveMeData saveMeData;
    [NonSerialized]
    public PuppyData puppyData;
    [NonSerialized]
    public ABTestData abtestData;
    [NonSerialized]
    public SpecialOffersData specialOffersData;

    /// <summary>
    /// Changed by ChangeLanguage and ForceChangeLanguage; a non-null ForcedLang overrides the
    /// language that ChangeLanguage is given.
    /// </summary>
    public static string CurrentLanguage = "en";
    public static string ForcedLang = null;

    /// <summary>
    /// dataParsing is true only while ParseConfigXML runs and dataLoaded becomes true when it ends;
    /// downloadingZip and stopDownloading coordinate the DownloadZip coroutine with a synchronous
    /// load started from Instance.
    /// </summary>
    protected bool dataLoaded = false;
    protected bool downloadingZip = false;
    protected bool stopDownloading = false;
    protected bool dataParsing = false;
    protected string localeCode;

    /// <summary>
    /// Parses synchronously, from the zip already on disk or from the bundled assets, on the first
    /// access that finds no data loaded and no parse running. If a download is in progress, it sets
    /// stopDownloading so the coroutine does not parse again once it finishes. It returns null only
    /// when Get finds no instance.
    /// </summary>
    public static StrawberryDataLoader Instance
    {
        get
        {
            StrawberryDataLoader dataLoader = Get();
            if (null == dataLoader)
            {
                return null;
            }

            if (!dataLoader.dataLoaded && !dataLoader.dataParsing)
            {
                if (dataLoader.downloadingZip)
                    dataLoader.stopDownloading = true;
                dataLoader.TryLoadingXMLsFromZip();
            }

            return dataLoader;
        }
    }

    /// <summary>
    /// Installs EncryptedPersistentData as the PersistentData backend before any instance of this
    /// class is used.
    /// </summary>
    static StrawberryDataLoader()
    {
        PersistentData.Implementation = new EncryptedPersistentData();
    }

    /// <summary>
    /// For each character, XORs the low byte with (length - i) and the high byte with i; for a
    /// 3-character string, character 0 gets its low byte XORed with 3 and its high byte with 0.
    /// Because the key depends only on length and position, applying OBFS twice returns the input.
    /// </summary>
    static string OBFS(string str)
    {
        int length = str.Length;
        char[] tmp = new char[length];
        for (int i = 0; i < tmp.Length; i++)
        {
            char a = str[i];
            byte low = (byte)(a ^ (length - i));
            byte high = (byte)((a >> 8) ^ i);
            tmp[i] = (char)((high << 8) | low);
        }
        return new string(tmp);
    }

    /// <summary>
    /// Started from Awake; polls the request once per end of frame, and the nocache tick-count
    /// query keeps caches from serving an older zip. When stopDownloading is seen mid-download, it
    /// clears both flags but keeps waiting, so the finished zip is still written to disk without
    /// being parsed. On a download error it logs, resets the flags and leaves any earlier zip in
    /// place.
    /// </summary>
    IEnumerator DownloadZip()
    {
        downloadingZip = true;

        WWW zipLoader = new WWW(configurationZipURL + configurationZipFile + "?nocache=" + System.Environment.TickCount);
        while (!zipLoader.isDone)
        {
            if (stopDownloading)
            {
                downloadingZip = false;
                stopDownloading = false;
                Debug.Log("Download configuration will continue, previous configurations will be used!");
            }
            yield return new WaitForEndOfFrame();
        }

        if (zipLoader.isDone && string.IsNullOrEmpty(zipLoader.error))
        {
            // FileMode.Create truncates an earlier zip, so the next call to TryLoadingXMLsFromZip
            // reads this download.
            using (FileStream fs = new FileStream(System.IO.Path.Combine(Application.persistentDataPath, configurationZipFile), FileMode.Create))
            {
                fs.Seek(0, SeekOrigin.Begin);
                fs.Write(zipLoader.bytes, 0, zipLoader.bytes.Length);
                fs.Flush();
            }

            zipLoader.Dispose();

            // downloadingZip is false here when Instance has already loaded from the previous
            // data; the new zip then waits for the next launch.
            if (false == downloadingZip)
            {
                Debug.Log("Download configuration OK!");
                yield break;
            }

            Debug.Log("Download configuration OK, configurations will be loaded from new zip!");
        }
        else
        {
            Debug.Log("Download configuration error: " + zipLoader.error);
            zipLoader.Dispose();

            downloadingZip = false;
            stopDownloading = false;

            yield break;
        }

        // Parses only when no load has happened while the download was running.
        if (false == dataLoaded && false == stopDownloading)
        {
            TryLoadingXMLsFromZip();
        }

        downloadingZip = false;
        stopDownloading = false;
    }

    /// <summary>
    /// Falls back to the bundled TextAssets when the zip is missing or lacks either entry;
    /// otherwise it extracts both entries and parses them with checkVersion true, which still
    /// prefers the bundled XML when that has an equal or higher version. The three Init calls at
    /// the end run on every path.
    /// </summary>
    protected void TryLoadingXMLsFromZip()
    {
        string zipPath = Path.Combine(Application.persistentDataPath, configurationZipFile);
        if (false == File.Exists(zipPath))
        {
            Debug.Log("Configuration not found!");
            ParseConfigXML(configuration.text, false);
            ParseLocalizationXML(localization.text, false);
        }
        else
        {
            using (ZipFile zip = new ZipFile(zipPath, System.Text.Encoding.UTF8))
            {
                zip.Password = configurationZipPwd;

                ZipEntry configZipEntry = zip[configurationFile];
                ZipEntry localizationZipEntry = zip[localizationFile];
                if (null == configZipEntry || null == localizationZipEntry)
                {
                    Debug.Log("Downloaded configuration INVALID!");
                    ParseConfigXML(configuration.text, false);
                    ParseLocalizationXML(localization.text, false);
                }
                else
                using (MemoryStream ms = new MemoryStream())
                {
                    configZipEntry.Extract(ms);
                    // GetBuffer returns the whole internal buffer, which can be longer than the
                    // extracted data, so decoding stops at Position.
                    byte[] buff = ms.GetBuffer();
                    string strData = Encoding.UTF8.GetString(buff, 0, (int)ms.Position);
                    ParseConfigXML(strData, true);

                    // The stream is reused: after rewinding, Position marks the end of the
                    // localization bytes, and any longer leftover config bytes beyond it are
                    // ignored.
                    ms.Seek(0, SeekOrigin.Begin);
                    localizationZipEntry.Extract(ms);
                    buff = ms.GetBuffer();
                    strData = Encoding.UTF8.GetString(buff, 0, (int)ms.Position);
                    ParseLocalizationXML(strData, true);
                }
            }
        }

        // Runs after both XMLs are parsed, whichever source was used.
        PushNotificationsManager.Instance.Init();
        StrawberryStickersManager.Instance.Init();
        StrawberryMissions.Instance.Init();
    }

    /// <summary>
    /// Lower-cased enum names, built once on first use and then reused.
    /// </summary>
    protected string[] recipeTypeNames;
    /// <summary>
    /// Matches case-insensitively against the lower-cased enum names and casts the matched position
    /// to the enum, which relies on the enum values matching their declaration order. If no name
    /// matches, the -1 from IndexOf is cast as it is.
    /// </summary>
    protected StrawberryRecipesManager.CookbookTypes ParseRecipeType(string strRecipeType)
    {
        if (null == recipeTypeNames)
        {
            recipeTypeNames = Enum.GetNames(typeof(StrawberryRecipesManager.CookbookTypes));
            for (int i = 0, count = recipeTypeNames.Length; i < count; i++)
            {
                recipeTypeNames[i] = recipeTypeNames[i].ToLower();
            }
        }

        int index = Array.IndexOf(recipeTypeNames, strRecipeType.ToLower());

        return (StrawberryRecipesManager.CookbookTypes)index;
    }

    /// <summary>
    /// Packs each ingredient's reversed fruit index ((fruit count - 1) - index) into one byte, with
    /// the first ingredient in the highest byte used. For example, with 5 fruits and ingredients at
    /// indices 0 and 2: (4 &lt;&lt; 8) | 2 = 1026. The shift is masked to 0..31, so a fifth
    /// ingredient wraps back onto byte 0 and is ORed with it.
    /// </summary>
    protected int CreateRecipeHashCode(RecipeIngredient[] ingredients)
    {
        int hashCode = 0;
        for (int i = 0, shift = ingredients.Length - 1, count = ingredients.Length; i < count; i++, shift--)
        {
            hashCode |= (((ShopUtils.GetFruitsCount() - 1) - ShopUtils.GetIndexFromFruitType(ingredients[i].type)) & 0xff) << ((shift << 3) & 0x1f);
        }
        return hashCode;
    }

    protected Recipe[] sortedRecipes;
    protected int nextRecipeIndex = 0;

    /// <summary>
    /// Must run before the ParseRecipe calls, sized to the number of recipe nodes, because
    /// ParseRecipe writes to consecutive slots.
    /// </summary>
    protected void BeginParseRecipes(int recipesCount)
    {
        sortedRecipes = new Recipe[recipesCount];
        nextRecipeIndex = 0;
    }

    /// <summary>
    /// The "ingredients" attribute alternates fruit and count, so "fruit,2,fruit,1" yields two
    /// ingredients; an odd trailing field is dropped by the integer division.
    /// </summary>
    protected void ParseRecipe(XMLNode node)
    {
        string id = node.GetAttributeAsString("id");
        string ingredientsIDs = node.GetAttributeAsString("ingredients");

        int prize = node.GetAttributeAsInt("prize");

        string[] fields = ingredientsIDs.Split(',');
        int ingredientsCount = fields.Length / 2;
        RecipeIngredient[] ingredients = new RecipeIngredient[ingredientsCount];

        for (int i = 0; i < ingredientsCount; ++i)
        {
            ingredients[i] = new RecipeIngredient
            {
                type = ShopUtils.ParseFruitType(fields[i * 2].Trim()),
                count = int.Parse(fields[i * 2 + 1].Trim(), CultureInfo.InvariantCulture)
            };
        }

        // Sorting by FruitType value makes the same fruits give the same hash no matter what order
        // the XML lists them in.
        Array.Sort(ingredients, (RecipeIngredient i0, RecipeIngredient i1) =>
        {
            return i0.type.CompareTo(i1.type);
        });

        sortedRecipes[nextRecipeIndex++] = new Recipe
        {
            id = id,
            type = ParseRecipeType(node.GetAttributeAsString("type")),
            ingredients = ingredients,
            prize = prize,
            hashCode = CreateRecipeHashCode(ingredients)
        };
    }

    /// <summary>
    /// Sorts by hash ascending and, for equal hashes, compares counts position by position with
    /// higher counts first, then records each id's final index. For example, two recipes of one
    /// fruit with counts 3 and 2 share a hash, and the count-3 recipe sorts first. For a duplicate
    /// id, the later index overwrites the earlier one.
    /// </summary>
    protected void EndParseRecipes()
    {
        Comparison<Recipe> comparison = (Recipe r0, Recipe r1) =>
        {
            if (r0.hashCode > r1.hashCode) return 1;
            if (r0.hashCode < r1.hashCode) return -1;

            RecipeIngredient[] ingredients0 = r0.ingredients;
            RecipeIngredient[] ingredients1 = r1.ingredients;

            for (int j = 0; j < ingredients0.Length; j++)
            {
                int result = ingredients0[j].count - ingredients1[j].count;
                if (result > 0) return -1;
                if (result < 0) return 1;
            }

            return 0;
        };

        Array.Sort(sortedRecipes, comparison);

        int index = 0;
        foreach (Recipe r in sortedRecipes)
        {
            recipesIndices[r.id] = index++;
        }
    }

    /// <summary>
    /// Invariant culture makes "0.5" parse the same on every device locale; a repeated boost type
    /// overwrites the earlier entry.
    /// </summary>
    protected void ParseBoost(XMLNode node)
    {
        StrawberryBonus.Type type = ShopUtils.ParseBonusType(node.GetAttributeAsString("type"));
        string name = node.GetAttributeAsString("name");
        string desc = node.GetAttributeAsString("desc");
        string upgradePrices = node.GetAttributeAsString("upgradePrices");
        string values = node.GetAttributeAsString("values");

        string[] strUpgradePrices = upgradePrices.Split(',');
        int upgradesCount = strUpgradePrices.Length;
        int[] itntUpgradePrices = new int[upgradesCount];
        for (int i = 0; i < upgradesCount; ++i)
        {
            itntUpgradePrices[i] = int.Parse(strUpgradePrices[i].Trim(), CultureInfo.InvariantCulture);
        }
        string[] strValues = values.Split(',');
        int valuesCount = strValues.Length;
        float[] floatValues = new float[valuesCount];
        for (int i = 0; i < valuesCount; ++i)
        {
            floatValues[i] = float.Parse(strValues[i].Trim(), CultureInfo.InvariantCulture);
        }

        boosts[type] = new Boost
        {
            name = name,
            desc = desc,
            upgradePrices = itntUpgradePrices,
            values = floatValues
        };
    }

    /// <summary>
    /// With checkVersion true, the bundled config wins whenever its version is at least the zip's:
    /// bundled 5 with zip 6 uses the zip, while 6 with 6 uses the bundled file. The children are
    /// scanned three times: first settings, items, recipes, boosts, stickers and missions; then
    /// packs, so SetupSpecialOffers has them; then the ad settings, before the in-app products are
    /// registered.
    /// </summary>
    protected void ParseConfigXML(string dataText, bool checkVersion)
    {
        dataParsing = true;

        XMLReader xmlReader = new XMLReader();
        XMLNode data = (xmlReader.read(dataText).children[0] as XMLNode);

        if (checkVersion)
        {
            int zipVersion = data.GetAttributeAsInt("version", 0);

            XMLNode mainData = (xmlReader.read(configuration.text).children[0] as XMLNode);
            int mainVersion = mainData.GetAttributeAsInt("version", 0);

            if (mainVersion >= zipVersion)
            {
                if (mainVersion > zipVersion)
                {
                    Debug.LogWarning("Configuration out of date!");
                }
                data = mainData;
            }
        }

        // Must run before the recipes are hashed, because CreateRecipeHashCode reads the ShopUtils
        // fruit indices and count.
        ShopUtils.LoadFruitsOrder(data.GetAttributeAsString("fruitsOrder", string.Empty));

        foreach (XMLNode child in data.children)
        {
            if (child.tagName.Equals("saveme"))
            {
                // For example, maxCount 4 with prices "10,20" gives [10,20,20,20]; listed prices
                // beyond maxCount are ignored.
                saveMeData.maxCount = child.GetAttributeAsInt("maxCount", 2);
                saveMeData.prices = new int[saveMeData.maxCount];
                string strPrices = child.GetAttributeAsString("prices");
                string[] fields = strPrices.Split(',');
                int i = 0;
                int count = fields.Length;
                for (; i < count && i < saveMeData.maxCount; i++)
                {
                    saveMeData.prices[i] = int.Parse(fields[i].Trim(), CultureInfo.InvariantCulture);
                }
                for (; i < saveMeData.maxCount; i++)
                {
                    saveMeData.prices[i] = saveMeData.prices[count - 1];
                }
                saveMeData.waitTime = child.GetAttributeAsFloat("waitTime", 2.5f);
            }

            if (child.tagName.Equals("puppy"))
            {
                puppyData.activationDistance = child.GetAttributeAsFloat("activationDistance", 20);
                puppyData.doublingLength = child.GetAttributeAsFloat("doublingLength", 80);
                puppyData.minDeltaTime = child.GetAttributeAsFloat("minDeltaTime", 20);
            }

            if (child.tagName.Equals("items"))
            {
                shopEnforcing.sessionsForInactivity = child.GetAttributeAsInt("sessionsForInactivity", 5);
                shopEnforcing.meetingQuotaDelta = child.GetAttributeAsInt("meetingQuotaDelta", 50);
                shopEnforcing.maxCount = child.GetAttributeAsInt("shopenforcingCount", 3);
                shopEnforcing.sessionsInBetween = child.GetAttributeAsInt("sessionsInBetween", 2);

                //for each shop item
                foreach (XMLNode itemNode in child.children)
                {
                    // LoadData runs before the item is stored; a duplicate id makes Add throw.
                    IShopItem item = ShopItemsFactory.Create(itemNode);
                    item.LoadData();
                    items.Add(item.id, item);
                }
            }

            if (child.tagName.Equals("cookbook"))
            {
                cookbookEnforcing.sessionsForInactivity = child.GetAttributeAsInt("sessionsForInactivity", 5);
                cookbookEnforcing.meetingQuotaDelta = child.GetAttributeAsInt("meetingQuotaDelta", 50);
                cookbookEnforcing.maxCount = child.GetAttributeAsInt("cookenforcingCount", 3);
                cookbookEnforcing.sessionsInBetween = child.GetAttributeAsInt("sessionsInBetween", 2);

                // Sized to every child of "cookbook", so each child has to be a recipe node that
                // fills one slot.
                BeginParseRecipes(child.children.Count);

                foreach (XMLNode recipeNode in child.children)
                {
                    ParseRecipe(recipeNode);
                }

                EndParseRecipes();
            }

            if (child.tagName.Equals("boosts"))
            {
                boostEnforcingData.sessionsForInactivity = child.GetAttributeAsInt("sessionsForInactivity", 5);
                boostEnforcingData.maxCount = child.GetAttributeAsInt("boostsenforcingCount", 3);
                boostEnforcingData.sessionsInBetween = child.GetAttributeAsInt("sessionsInBetween", 4);

                foreach (XMLNode boostNode in child.children)
                {
                    ParseBoost(boostNode);
                }
            }

            if (child.tagName.Equals("stickers"))
            {
                foreach (XMLNode deckNode in child.children)
                {
                    if (deckNode.tagName.Equals("deck"))
                    {
                        StrawberryStickersManager.Instance.AddDeck(Deck.Create(deckNode));
                    }
                }
            }
            if (child.tagName.Equals("stickerpacks"))
            {
                StrawberryStickersManager.Instance.ReadStickerpacksXml(child);
            }

            if (child.tagName.Equals("missions"))
            {
                StrawberryMissions.Instance.ReadMissionsXml(child);
            }
        }

        // Reset before the packs are scanned, so both stay inactive when the XML has no "abtest"
        // or "specialOffers" node.
        abtestData.active = false;
        specialOffersData.active = false;
        int packCount = 0;
        foreach (XMLNode child in data.children)
        {
            if (child.tagName.Equals("packs"))
            {
                //for each Pack
                foreach (XMLNode node in child.children)
                {
                    if (node.tagName.Equals("abtest"))
                    {
                        abtestData.active = node.GetAttributeAsBool("active", false);
                        abtestData.groups = node.GetAttributeAsInt("groups", 2);
                        abtestData.suffix = node.GetAttributeAsString("suffix", "__@");
                        continue;
                    }
                    if (node.tagName.Equals("specialOffers"))
                    {
                        specialOffersData.active = node.GetAttributeAsBool("active", false);
                        specialOffersData.suffix = node.GetAttributeAsString("suffix", "_specialoffer@");
                        continue;
                    }

                    // Any other child of "packs" is treated as a pack; a duplicate pack id makes
                    // Add throw.
                    Pack pack = Pack.Create(node);
                    packs.Add(pack.id, pack);
                    packCount++;
                }
            }
        }

        // Runs after the pack loop because it needs the filled packs and the specialOffersData
        // just read.
        SetupSpecialOffers();

        foreach (XMLNode child in data.children)
        {
            // Passes the global ad limits first, then each trigger_point node, and calls
            // OnConfigParametersParsed only after all trigger points are set.
            if (child.tagName.Equals("chartboost"))
            {
                bool enable_chartboost = child.GetAttributeAsBool("enable_chartboost", false);
                int disable_days = child.GetAttributeAsInt("disable_days", 7);
                int limit_per_session = child.GetAttributeAsInt("limit_per_session", 1);
                int limit_per_day = child.GetAttributeAsInt("limit_per_day", 2);
                int video_limit_per_day = child.GetAttributeAsInt("video_limit_per_day", 1);
                bool video_first = child.GetAttributeAsBool("video_first", true);
                int time_min_after_last_interstitial = child.GetAttributeAsInt("time_min_after_last_interstitial", 2 * 60);
                int time_after_game_launch = child.GetAttributeAsInt("time_after_game_launch", 1 * 60);
                StrawberryChartboostManager.Instance.SetConfigParameters(enable_chartboost, disable_days, limit_per_session, limit_per_day, video_limit_per_day, video_first, time_min_after_last_interstitial, time_after_game_launch);

                foreach (XMLNode node in child.children)
                {
                    if (node.tagName.Equals("trigger_point"))
                    {
                        string id = node.GetAttributeAsString("id", string.Empty);
                        bool enabled = node.GetAttributeAsBool("enabled", false);
                        int probability = node.GetAttributeAsInt("probability", 100);
                        int conunter_min = node.GetAttributeAsInt("conunter_min", 1);
                        int counter_max = node.GetAttributeAsInt("counter_max", 1);

                        StrawberryChartboostManager.Instance.SetTriggerPoint(id, enabled, probability, conunter_min, counter_max);
                    }
                }

                StrawberryChartboostManager.Instance.OnConfigParametersParsed();
            }
            else
                if (child.tagName.Equals("video_ads"))
            {
                // Video-ad limits and rewards go to the coins service, with defaults 2, 100 and 3.
                int video_limit_per_day = child.GetAttributeAsInt("video_limit_per_day", 2);
                int coins_for_video = child.GetAttributeAsInt("coins_for_video", 100);
                int save_me_with_video_limit = child.GetAttributeAsInt("save_me_with_video_limit", 3);
                StrawberryCoinsServiceManager.Instance.SetConfigParameters(video_limit_per_day, coins_for_video, save_me_with_video_limit);
            }
        }

        //permettre à Utils.InAppUtils de convertir les noms en ids
        InAppUtils.GetProductIdFromName = new InAppUtils.ProductConversion(GetProductIdFromName);
        InAppUtils.GetProductNameFromId = new InAppUtils.ProductConversion(GetProductNameFromId);

        //Init AndroidInApp with all the products
        Dictionary<string, bool> productIds = new Dictionary<string, bool>();
        // Skips packs given at start and packs whose id begins with "__demo". Product ids are
        // built with the special-offer suffix that is active now, and two packs mapping to one id
        // make Add throw.
        foreach (Pack pack in packs.Values)
        {
            if (pack.giveAtStart || pack.id.IndexOf("__demo") == 0)
            {
                continue;
            }

            productIds.Add(Internal_GetProductIdFromName(pack.id), pack.consumable);
        }

        // Runs after SetupSpecialOffers so the registered product ids carry the active offer
        // suffix.
        AndroidInAppPurchase.Init(productIds);

        StrawberryAchievements.Instance.AuthenticatePlayServices();

        // These flags are cleared only here, so an exception earlier in the parse leaves
        // dataParsing true and Instance does not try again.
        dataParsing = false;
        dataLoaded = true;
    }

    /// <summary>
    /// Uses the same version rule as the config. Each language node becomes a table keyed by child
    /// tag name with the CDATA as text, stored under the node's "id"; a duplicate key throws. It
    /// then picks the device locale's table.
    /// </summary>
    protected void ParseLocalizationXML(string localeText, bool checkVersion)
    {
        XMLReader xmlReader = new XMLReader();
        XMLNode localeData = (xmlReader.read(localeText).children[0] as XMLNode);

        if (checkVersion)
        {
            int zipVersion = localeData.GetAttributeAsInt("version", 0);

            XMLNode mainData = (xmlReader.read(localization.text).children[0] as XMLNode);
            int mainVersion = mainData.GetAttributeAsInt("version", 0);

            if (mainVersion >= zipVersion)
            {
                if (mainVersion > zipVersion)
                {
                    Debug.LogWarning("Localization out of date!");
                }
                localeData = mainData;
            }
        }

        foreach (XMLNode languageNode in localeData.children)
        {
            Dictionary<string, string> langHash = new Dictionary<string, string>();
            foreach (XMLNode stringNode in languageNode.children)
            {
                langHash.Add(stringNode.tagName, stringNode.cdata);
            }
            stringsHash.Add(languageNode.attributes["id"], langHash);
        }

        // Gets the device language from a static Java method on the game's Android activity class,
        // which is available only in the Android player.
        using (AndroidJavaClass ajc = new AndroidJavaClass("com.norronor.berryrush.BerryRushActivity"))
        {
            localeCode = ajc.CallStatic<string>("getLocaleLanguage");
        }
        Debug.Log("localeCode: " + localeCode);
        // Tries the full code, then its first two letters, then "en": "pt_BR" falls back to "pt",
        // and a two-letter code with no table goes straight to English.
        if (!stringsHash.TryGetValue(localeCode, out localeHash))
        {
            if (localeCode.Length <= 2 || !stringsHash.TryGetValue(localeCode.Substring(0, 2), out localeHash))
            {
                localeHash = stringsHash["en"];
            }
        }

        // Tells the coins service that translations are ready, but only if an instance of it
        // exists.
        if (null != StrawberryCoinsServiceManager.Instance)
        {
            StrawberryCoinsServiceManager.Instance.OnTranslationsReady();
        }
    }

    /// <summary>
    /// Counts local calendar days since the stored "sold" date and adds them to the counter under
    /// "sodc"; on the first run it stores the current time. The day difference uses DayOfYear plus
    /// the length of the stored year when the year has changed: day 364 of a 365-day year to day 2
    /// of the next year gives 2 - 364 + 365 = 3.
    /// </summary>
    private void SetupSpecialOffers()
    {
        DateTime datePackSold = EncryptedPlayerPrefs.GetUtcDate("sold");
        if (datePackSold.Ticks == 0)
        {
            datePackSold = DateTime.UtcNow;
            EncryptedPlayerPrefs.SetUtcDate("sold", datePackSold);
            EncryptedPlayerPrefs.Save();
        }

        DateTime newLocalDate = DateTime.UtcNow;
        DateTime currentLocalDate = newLocalDate.ToLocalTime();
        DateTime soldLocalDate = datePackSold.ToLocalTime();
        int previousCounter = EncryptedPlayerPrefs.GetInt("sodc", 0);
        int localDateDiff = currentLocalDate.DayOfYear - soldLocalDate.DayOfYear;
        if (localDateDiff < 0 && currentLocalDate.Year > soldLocalDate.Year)
        {
            localDateDiff += (new DateTime(soldLocalDate.Year,12,31)).DayOfYear;
        }
        int specialOffersDayCounter;
        // The stored date moves forward only when at least one day has passed, so several launches
        // on the same day add nothing.
        if (localDateDiff > 0)
        {
            specialOffersDayCounter = localDateDiff + previousCounter;
            EncryptedPlayerPrefs.SetUtcDate("sold", newLocalDate);
            EncryptedPlayerPrefs.SetInt("sodc", specialOffersDayCounter);
            EncryptedPlayerPrefs.Save();
        }
        else
        {
            specialOffersDayCounter = previousCounter;
        }

        // With offers active, only "purchase_all_chars" gets a new level: offer 1 from day 7,
        // offer 0 from day 1, otherwise -1. Other offer packs keep their current value. With
        // offers inactive, every offer pack is set to -1.
        foreach (Pack pack in packs.Values)
        {
            if (false == pack.hasSpecialOffers)
            {
                continue;
            }

            if (true == specialOffersData.active)
            {
                if (pack.id == "purchase_all_chars")
                {
                    if (pack.hasSpecialOffers)
                    {
                        pack.activeSpecialOffer = specialOffersDayCounter >= 7 ? 1 : specialOffersDayCounter >= 1 ? 0 : -1;
                    }
                    else
                    {
                        pack.activeSpecialOffer = -1;
                    }
                }
            }
            else
            {
                pack.activeSpecialOffer = -1;
            }
        }

        // Asks for the offer popup when the counter first rises above 0, or when it crosses from 6
        // or less to 7 or more, which matches the two offer levels above.
        if ((specialOffersDayCounter > previousCounter && previousCounter < 1)
            || (previousCounter <= 6 && specialOffersDayCounter >= 7))
        {
            EncryptedPlayerPrefs.SetBool(kShowOfferPopup, true);
            EncryptedPlayerPrefs.SetBool(kEnteredInShop, false);
        }
    }

    /// <summary>
    /// With suffix "_specialoffer@" and activeSpecialOffer 1, '@' becomes '2' and the result is
    /// name + "_specialoffer2"; without active offers it returns name unchanged.
    /// </summary>
    private string Internal_GetProductName(string name)
    {
        if (false == specialOffersData.active)
        {
            return name;
        }

        Pack thePack = GetPack(name);
        if (false == thePack.hasSpecialOffers || thePack.activeSpecialOffer < 0)
        {
            return name;
        }

        return name + specialOffersData.suffix.Replace('@', (char)('1' + thePack.activeSpecialOffer));
    }

    /// <summary>
    /// Strips everything up to the last dot (unless the dot is the final character), then cuts at
    /// the last occurrence of either suffix's text before '@', checking the abtest suffix first.
    /// For example, "bundle.purchase_all_chars_specialoffer2" becomes "purchase_all_chars".
    /// </summary>
    private string Internal_GetProductNameFromId(string id)
    {
        //remove the package prefix
        int lastDot = id.LastIndexOf('.');
        string name = id;
        if (lastDot > -1 && lastDot < id.Length - 1)
        {
            name = name.Substring(lastDot + 1);
        }

        //remove sufixes if any
        string[] offerSuffixes = { abtestData.suffix, specialOffersData.suffix };
        foreach (string suffix in offerSuffixes)
        {
            if (string.IsNullOrEmpty(suffix))
            {
                continue;
            }
            string suffixEnd = suffix.Substring(0, suffix.IndexOf('@'));
            int indexO = name.LastIndexOf(suffixEnd);
            if (indexO >= 0)
            {
                return name.Substring(0, indexO);
            }
        }

        return name;
    }

    /// <summary>
    /// Builds the bundle identifier, a dot and the offer-adjusted name; it gives the same result as
    /// GetProductIdFromName.
    /// </summary>
    public string Internal_GetProductIdFromName(string name)
    {
        return iOSUtils.GetBundleIdentifier() + "." + Internal_GetProductName(name);
    }


    public string GetProductIdFromName(string name)
    {
        return iOSUtils.GetBundleIdentifier() + "." + Internal_GetProductName(name);
    }

    public string GetProductNameFromId(string id)
    {
        return Internal_GetProductNameFromId(id);
    }

    /// <summary>
    /// For each fruit, unequips every equipped dress and then equips one with EquipOnReload. For
    /// the selected character's fruit, that is the dress whose id matches the first
    /// StrawberryShopItem under the player. For other fruits, it is the first dress already
    /// equipped, in ascending price order from FillDressesList.
    /// </summary>
    protected void ShopConsistencyCheck()
    {
        //unequip all dresses
        FruitType characterSelectedFruit = StrawberryShopItemsManager.Instance.GetSelectedCharacterFruit();
        StrawberryShopItem[] items = StrawberryGame.Instance.player.gameObject.GetComponentsInChildren<StrawberryShopItem>(true);
        string streeperItemId = items.Length > 0 ? items[0].id : string.Empty;

        List<Dress> freeDresses = null;
        int fruitCount = ShopUtils.GetFruitsCount();
        for (int i = 0; i < fruitCount; i++)
        {
            FruitType fruitype = ShopUtils.GetFruitTypeByIndex(i);
            FillDressesList(fruitype, ref freeDresses);
            Dress equipping = null;
            foreach (Dress dress in freeDresses)
            {
                if (null == equipping)
                {
                    if (characterSelectedFruit == fruitype)
                    {
                        if (dress.id == streeperItemId)
                        {
                            equipping = dress;
                        }
                    }
                    else
                    {
                        if (dress.equipped)
                        {
                            equipping = dress;
                        }
                    }
                }
                if (dress.equipped)
                {
                    dress.Unequip();
                }
            }
            if (null != equipping)
            {
                equipping.EquipOnReload();
            }
        }
    }
    #endregion

    #region Syncronization

    /// <summary>
    /// syncData writes to syncDataStream once Awake has run, and ReloadData feeds it a temporary
    /// input stream.
    /// </summary>
    protected StreamedPersistentData syncData = new StreamedPersistentData();
    protected MemoryStream syncDataStream = new MemoryStream(0);
    /// <summary>
    /// hasRestoredData stays true from ReloadData until the next SaveData; androidSaveIsInProgress
    /// blocks overlapping cloud saves until the save callback runs.
    /// </summary>
    protected DateTime sessionStart;
    protected bool hasRestoredData = false;
    private bool androidSaveIsInProgress = false;

    public StreamedPersistentData GetSyncData()
    {
        return syncData;
    }

    #endregion

    public string GetLocaleCode()
    {
        return localeCode;
    }

    public int GetTimesToShowStorePanel()
    {
        return timesToShowStorePanel;
    }

    /// <summary>
    /// The Dictionary indexer throws for a language id that has no table.
    /// </summary>
    public void ForceChangeLanguage(string strLang)
    {
        CurrentLanguage = strLang;
        localeHash = stringsHash[CurrentLanguage];
    }

    /// <summary>
    /// Applies strLang first, then replaces it with ForcedLang when that is set; both lookups throw
    /// for an unknown id.
    /// </summary>
    public void ChangeLanguage(string strLang)
    {
        CurrentLanguage = strLang;
        localeHash = stringsHash[CurrentLanguage];

        if (null != ForcedLang)
        {
            CurrentLanguage = ForcedLang;
            localeHash = stringsHash[CurrentLanguage];
            return;
        }
    }

    /// <summary>
    /// Returns an empty string when either the locale or the key is missing.
    /// </summary>
    public string GetLocaleStringWithLocale(string locale, string str)
    {
        Dictionary<string, string> langHash = null;
        string retVal;
        if (stringsHash.TryGetValue(locale, out langHash) && langHash.TryGetValue(str, out retVal))
        {
            return retVal;
        }

        return string.Empty;
    }

    protected Dictionary<string, string> localeHash;
    /// <summary>
    /// localeHash stays null until ParseLocalizationXML runs, so calling this earlier throws; a
    /// missing key returns an empty string.
    /// </summary>
    public string GetLocaleString(string str)
    {
        string retVal;
        if (localeHash.TryGetValue(str, out retVal))
        {
            return retVal;
        }

        return string.Empty;
    }

    /// <summary>
    /// A missing type logs an error and returns a default Boost whose arrays are null.
    /// </summary>
    public Boost GetBoost(StrawberryBonus.Type type)
    {
        Boost boost;

        if (boosts.TryGetValue(type, out boost))
        {
            return boost;
        }

        Debug.LogError("Boost \"" + type + "\" not found in configuration!");
        return default(Boost);
    }

    /// <summary>
    /// Writes recipe and recipeIndex only on success; the index is the position in sortedRecipes.
    /// </summary>
    public bool GetRecipe(string id, ref Recipe recipe, ref int recipeIndex)
    {
        int index;
        if (recipesIndices.TryGetValue(id, out index))
        {
            recipe = sortedRecipes[index];
            recipeIndex = index;
            return true;
        }

        Debug.LogError("Recipe \"" + id + "\" not found in configuration!");
        return false;
    }

    public Recipe[] GetSortedRecipes()
    {
        return sortedRecipes;
    }

    public IShopItem GetItemFromId(string id)
    {
        IShopItem item;
        if (items.TryGetValue(id, out item))
        {
            return item;
        }
        return null;
    }

    public Dress GetDressFromId(string id)
    {
        IShopItem item;
        if (items.TryGetValue(id, out item) && ItemType.Dress == item.type)
        {
            return (Dress)item;
        }
        return null;
    }

    public bool CanBuyAnyDress()
    {
        Dictionary<string, IShopItem>.ValueCollection values = items.Values;
        foreach (IShopItem item in values)
        {
            if (ItemType.Dress == item.type && !item.owned)
            {
                return true;
            }
        }
        return false;
    }

    /// <summary>
    /// When several items match, the last one in dictionary enumeration is returned.
    /// </summary>
    public IShopItem GetItemFromFruitype(FruitType type, ItemType itemType)
    {
        IShopItem exactItem = null;
        Dictionary<string, IShopItem>.ValueCollection values = items.Values;
        foreach (IShopItem item in values)
        {
            if (itemType == item.type && type == item.fruitType)
            {
                exactItem = item;
            }
        }
        return exactItem;
    }

    /// <summary>
    /// Considers only items of the type with an unlocked fruit that are neither locked nor owned.
    /// With coinsExtra 0 it keeps affordable items; with coinsExtra above 0 it keeps only items
    /// unaffordable now but within coins + coinsExtra. It then returns the highest price, and ties
    /// keep the first. With 100 coins and prices 80, 120 and 160: extra 50 gives 120, extra 0 gives
    /// 80.
    /// </summary>
    public IShopItem GetRandomBuyableItem(ItemType itemType, int coinsExtra)
    {
        int coins = StrawberryPersistentData.Instance.GetTotalCoins();
        StrawberryShopItemsManager itemsManager = StrawberryShopItemsManager.Instance;

        IShopItem bestItem = null;
        Dictionary<string, IShopItem>.ValueCollection values = items.Values;
        foreach (IShopItem item in values)
        {
            if (itemType != item.type)
            {
                continue;
            }
            if (!itemsManager.IsFruitUnlocked(item.fruitType))
            {
                continue;
            }
            if (item.locked)
            {
                continue;
            }
            if (item.owned)
            {
                continue;
            }
            if (!((0 == coinsExtra && item.price <= coins) || (item.price > coins && item.price <= (coins + coinsExtra))))
            {
                continue;
            }

            if (null == bestItem || bestItem.price < item.price)
            {
                bestItem = item;
            }
        }

        return bestItem;
    }

    public IShopItem GetRandomBuyableItem(ItemType itemType)
    {
        return GetRandomBuyableItem(itemType, 0);
    }

    /// <summary>
    /// Reuses the given list or creates one, and sorts dresses by price ascending, which is the
    /// order ShopConsistencyCheck relies on.
    /// </summary>
    public void FillDressesList(FruitType fruitType, ref List<Dress> list)
    {
        if (null == list)
        {
            list = new List<Dress>();
        }
        list.Clear();
        Dictionary<string, IShopItem>.ValueCollection values = items.Values;
        foreach (IShopItem item in values)
        {
            if (ItemType.Dress == item.type && fruitType == item.fruitType)
            {
                list.Add((Dress)item);
            }
        }
        //ascending order by price
        list.Sort((Dress d0, Dress d1) =>
        {
            return d0.price.CompareTo(d1.price);
        });
    }

    /// <summary>
    /// A new array is sized to the number of FruitType names and indexed by the ShopUtils fruit
    /// index. If several equipped dresses share a fruit, the last one enumerated wins.
    /// </summary>
    public void GetEquippedDresses(ref Dress[] selectedDresses)
    {
        int fruitCount = System.Enum.GetNames(typeof(FruitType)).Length;
        if (null == selectedDresses)
        {
            selectedDresses = new Dress[fruitCount];
        }
        for (int i = 0; i < fruitCount; i++)
        {
            selectedDresses[i] = null;
        }
        Dictionary<string, IShopItem>.ValueCollection values = items.Values;
        foreach (IShopItem item in values)
        {
            if (ItemType.Dress == item.type && item.equipped)
            {
                int indexFruitType = ShopUtils.GetIndexFromFruitType(item.fruitType);
                selectedDresses[indexFruitType] = (Dress)item;
            }
        }
    }

    /// <summary>
    /// list.Sort uses the default comparison of the elements themselves.
    /// </summary>
    public void FillPuppiesList(ref List<PuppySkin> list)
    {
        if (null == list)
        {
            list = new List<PuppySkin>();
        }
        list.Clear();
        Dictionary<string, IShopItem>.ValueCollection values = items.Values;
        foreach (IShopItem item in values)
        {
            if (ItemType.PuppySkin == item.type)
            {
                list.Add((PuppySkin)item);
            }
        }
        list.Sort();
    }

    /// <summary>
    /// Collects the items of the type whose isNew flag is set, then sorts them with their default
    /// comparison.
    /// </summary>
    public void FillUnlockedItemsList(ItemType type, ref List<IShopItem> list)
    {
        if (null == list)
        {
            list = new List<IShopItem>();
        }
        list.Clear();
        Dictionary<string, IShopItem>.ValueCollection values = items.Values;
        foreach (IShopItem item in values)
        {
            if (type == item.type && item.isNew)
            {
                list.Add(item);
            }
        }
        list.Sort();
    }

    public void FillBoxesList(ref List<FruitBox> list)
    {
        if (null == list)
        {
            list = new List<FruitBox>();
        }
        list.Clear();
        Dictionary<string, IShopItem>.ValueCollection values = items.Values;
        foreach (IShopItem item in values)
        {
            if (ItemType.FruitBox == item.type)
            {
                list.Add((FruitBox)item);
            }
        }
        list.Sort();
    }

    /// <summary>
    /// Add throws if two UnlockFruit items share a fruit type.
    /// </summary>
    public void FillUnlockedFruitsDict(ref Dictionary<FruitType, UnlockFruit> dict)
    {
        if (null == dict)
        {
            dict = new Dictionary<FruitType, UnlockFruit>();
        }
        dict.Clear();
        Dictionary<string, IShopItem>.ValueCollection values = items.Values;
        foreach (IShopItem item in values)
        {
            if (ItemType.UnlockFruit == item.type)
            {
                dict.Add(item.fruitType, (UnlockFruit)item);
            }
        }
    }

    /// <summary>
    /// Counts the distinct fruit types that have at least one dress.
    /// </summary>
    public int GetCharactersNumber()
    {
        Dictionary<FruitType, int> fruits = new Dictionary<FruitType, int>();
        Dictionary<string, IShopItem>.ValueCollection values = items.Values;
        foreach (IShopItem item in values)
        {
            if (ItemType.Dress == item.type)
            {
                if (!fruits.ContainsKey(item.fruitType))
                {
                    fruits.Add(item.fruitType, 0);
                }
            }
        }
        return fruits.Count;
    }

    public Pack GetPack(string id)
    {
        Pack pack;
        if (packs.TryGetValue(id, out pack))
        {
            return pack;
        }

        return null;
    }

    /// <summary>
    /// Gives the player again every non-consumable pack the player owns.
    /// </summary>
    public void GivePacks()
    {
        Dictionary<string, Pack>.ValueCollection values = packs.Values;
        foreach (Pack pack in values)
        {
            if (pack.consumable)
            {
                continue;
            }
            if (!pack.owned)
            {
                continue;
            }
            pack.GiveToPlayer();
        }
    }

    public bool HasRestoredData()
    {
        return hasRestoredData;
    }

    /// <summary>
    /// Sets the restored flag and tracks the restore before decoding, so both happen even when the
    /// data turns out unused. If the restored version equals the stored local version, it stops;
    /// otherwise it overrides persistent data and reloads items, dresses and stickers (only once
    /// config is loaded), then ads, boosts, player data and tutorial.
    /// </summary>
    public void ReloadData(string base64)
    {
        hasRestoredData = true;
        StrawberryOmniataManager.Instance.TrackCloudDataRestore(true);

        byte[] data = Convert.FromBase64String(base64);
        data = CLZF2.Decompress(data);
        using (MemoryStream ms = new MemoryStream(data, false))
        {
            syncData.SetInputStream(ms);
            syncData.Load();
        }

        int dataVersion = syncData.GetInt(kVersionKey, 0);
        int currentVersion = EncryptedPlayerPrefs.GetInt(kVersionKey, -1);
        if (currentVersion == dataVersion)
        {
            return;
        }

        syncData.OverridePersistentData();

        if (dataLoaded)
        {
            Dictionary<string, IShopItem>.ValueCollection values = items.Values;
            foreach (IShopItem item in values)
            {
                item.ReloadData();
            }

            ShopConsistencyCheck();
            StrawberryStickersManager.Instance.ReloadData();
        }

        StrawberryChartboostManager.Instance.ReloadData();

        StrawberryBoostsManager boostsManager = StrawberryBoostsManager.Instance;
        if (null != boostsManager)
        {
            boostsManager.ReloadData();
        }

        StrawberryPersistentData.Instance.ReloadData();

        StrawberryTutorialManager tutorialManager = StrawberryTutorialManager.Get();
        if (null != tutorialManager)
        {
            tutorialManager.OnReloadData();
        }
    }

    /// <summary>
    /// The output stream must be attached before any save; the download starts only when some
    /// network is reachable, and the object survives scene loads.
    /// </summary>
    private void Awake()
    {
        syncData.SetOutputStream(syncDataStream);
        dataLoaded = false;
        downloadingZip = false;
        stopDownloading = false;

        base.Awake();

        if (Application.internetReachability != NetworkReachability.NotReachable)
        {
            StartCoroutine(DownloadZip());
        }

        DontDestroyOnLoad(gameObject);
    }

    private void OnSessionBegin()
    {
        sessionStart = DateTime.UtcNow;
    }

    /// <summary>
    /// Ending a session runs a full SaveData.
    /// </summary>
    private void OnSessionEnd()
    {
        Debug.Log("### OnSessionEnd");

        SaveData();

        Debug.Log("### OnSessionEnd - end");
    }

    /// <summary>
    /// Writes each subsystem's state into syncData only once config is loaded, then stores the
    /// stored version + 1; with no stored version that is -1 + 1 = 0. The cloud save needs a
    /// tutorial manager, no pending tutorial, a reachable network, a signed-in Play Games session
    /// and no save in flight.
    /// </summary>
    public void SaveData()
    {
        Debug.Log("### SaveData - data loaded: " + dataLoaded);

        if (dataLoaded)
        {
            Dictionary<string, IShopItem>.ValueCollection values = items.Values;
            foreach (IShopItem item in values)
            {
                item.SaveData(syncData);
            }

            StrawberryStickersManager.Instance.Save(syncData);

            StrawberryChartboostManager.Instance.Save(syncData);

            StrawberryBoostsManager boostsManager = StrawberryBoostsManager.Instance;
            if (null != boostsManager)
            {
                boostsManager.Save(syncData);
            }

            StrawberryPersistentData.Instance.Save(syncData);
        }

        int versionGot = EncryptedPlayerPrefs.GetInt(kVersionKey, -1);
        int newVersion = versionGot + 1;
        if (-1 == newVersion)
        {
            newVersion = 0;
        }
        syncData.SetInt(kVersionKey, newVersion);

        //data restored flag reset
        hasRestoredData = false;

        StrawberryAchievements.Instance.SaveProgress();

        //saving on cloud
        StrawberryTutorialManager tutorialManager = StrawberryTutorialManager.Get();
        if (null == tutorialManager)
        {
            return;
        }

        Debug.Log("### SaveData - tutorial manager != null");

        // While a tutorial runs or the daily reward cannot yet be shown, the cloud save is
        // skipped.
        bool gameNeedSave = tutorialManager.firstTimeTutorial || tutorialManager.stickerTutorialActive || !tutorialManager.canShowDailyAfterTutorial;
        if (false == gameNeedSave && Application.internetReachability != NetworkReachability.NotReachable
            && GooglePlayServicesManager.Instance.IsLoggedIn && false == androidSaveIsInProgress)
        {
            Debug.Log("### SaveData - strting to save...");

            // Empties the stream so the serialised bytes hold only this save.
            syncDataStream.Seek(0, SeekOrigin.Begin);
            syncDataStream.SetLength(0);
            syncData.Save();
            byte[] data = syncDataStream.ToArray();
            data = CLZF2.Compress(data);
            string base64 = Convert.ToBase64String(data);

            androidSaveIsInProgress = true;
            // The base64 text is sent as ASCII bytes, and the callback clears the in-progress flag
            // whatever the result.
            GooglePlayServicesManager.Instance.SaveOnSavedGames_UseUnmerged("save", System.Text.Encoding.ASCII.GetBytes(base64), (bool success) =>
            {
                androidSaveIsInProgress = false;
                // Stores the new version only on success, so after a failure the next SaveData
                // computes the same number again.
                if (success) EncryptedPlayerPrefs.SetInt(kVersionKey, newVersion);
            });
        }
    }
}
