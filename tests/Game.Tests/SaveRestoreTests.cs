/*
 * Saving progress into the cloud copy (SaveData) and restoring it into another game (ReloadData,
 * when the saved game is opened after sign-in).
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Text;
using DALTETEC.Core;
using StrawberryShortcake.Shop;
using StrawberryShortcake.Stickers;
using UnityEngine;

public class SaveRestoreTests
{
    /// <summary>
    /// Read on each use, so after a reset they follow the instance of the game started last.
    /// </summary>
    static StrawberryDataLoader L { get { return StrawberryDataLoader.Instance; } }
    static StrawberryPersistentData P { get { return StrawberryPersistentData.Instance; } }

    static Dress D(string id)
    {
        return L.GetDressFromId(id);
    }

    /// <summary>
    /// The first non-special sticker of the berries deck; the tests set its count before saving and
    /// check that it is owned after a restore.
    /// </summary>
    static Sticker FirstSticker()
    {
        List<Sticker> list = new List<Sticker>();
        StrawberryStickersManager.Instance.GetDeckById("berries").GetAllStickers(list, Deck.GetStickersFlags.NonSpecial);
        return list[0];
    }

    /// <summary>
    /// The saved game is the file savedgame_save in the persistent data folder; null means nothing
    /// was written.
    /// </summary>
    static byte[] SavedGame()
    {
        string file = Path.Combine(Application.persistentDataPath, "savedgame_save");
        return File.Exists(file) ? File.ReadAllBytes(file) : null;
    }

    // A game started again after its first run (the first-time tutorial ends there), with
    // progress made offline.
    static void Play(Action progress)
    {
        // The first run of a fresh game ends the first-time tutorial, then the engine is reset and
        // started again on the same stored data.
        GameScene scene = TestGame.StartFresh();
        scene.game.StartGame(StrawberryGame.StartGameFlags.None);
        scene.game.QuitGame(StrawberryGame.QuitGameFlags.None);
        EngineHost.Reset();
        TestGame.Start();
        // Offline progress: 1234 coins, 7 oranges, the second orange dress owned and worn in place
        // of the first, one sticker taken and the first sticker held twice; the caller's changes
        // come last.
        P.SetTotalCoins(1234);
        P.SetFruitQuantity(FruitType.Orange, 7);
        D("orange_dress_1").Give();
        D("orange_dress_0").Unequip();
        D("orange_dress_1").EquipOnReload();
        StrawberryStickersManager.Instance.OnStickerTaken();
        FirstSticker().count = 2;
        progress();
    }

    static string Online()
    {
        // Saving only writes with the network reachable, so every online save sets reachability
        // first.
        Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        L.SaveData();
        byte[] file = SavedGame();
        // The file holds base64 text, so ASCII decoding gives it back as a string.
        return null == file ? null : Encoding.ASCII.GetString(file);
    }

    static string SaveGame(Action progress)
    {
        Play(progress);
        return Online();
    }

    // A new device: a fresh data folder holding only the saved game, started as the host starts
    // the game; sign-in opens the saved game on the first frame.
    static void Restore(string copy)
    {
        // FreshWorld clears stored data before only the saved file is put back, so any value found
        // after Start came from the restore.
        TestGame.FreshWorld();
        File.WriteAllText(Path.Combine(Application.persistentDataPath, "savedgame_save"), copy);
        TestGame.Start();
    }

    [Fact]
    public void SaveDataWritesTheCompressedCopyAsTheSavedGameOnlyOnlineWithNoTutorial()
    {
        // SaveData without reachability set writes no file, and neither does an online save while
        // the sticker tutorial is active.
        Play(() => { });
        L.SaveData();
        Assert.Null(SavedGame());
        StrawberryTutorialManager.Get().stickerTutorialActive = true;
        Online();
        Assert.Null(SavedGame());

        StrawberryTutorialManager.Get().stickerTutorialActive = false;
        string base64 = Online();
        // The saved text is base64 of a CLZF2-compressed stream, smaller than the raw stream,
        // which loads as key/value data holding the coins, oranges and the first berries sticker
        // count; the key "v" holds 0.
        byte[] packed = Convert.FromBase64String(base64);
        byte[] raw = CLZF2.Decompress(packed);
        Assert.True(packed.Length < raw.Length);
        StreamedPersistentData copy = new StreamedPersistentData();
        copy.SetInputStream(new MemoryStream(raw));
        copy.Load();
        Assert.Equal(1234, copy.GetInt("coins", 0));
        Assert.Equal(7, copy.GetInt("fruit_orange", 0));
        Assert.Equal(2, copy.GetInt("st_berries_berries_1", 0));
        Assert.Equal(0, copy.GetInt("v", -1));

        // A shorter save after a longer one uploads its own bytes alone.
        List<StickerDecoration> decos = new List<StickerDecoration>();
        StrawberryStickersManager.Instance.GetDeckById("berries").GetAllDecorations(decos);
        decos[0].placements.Add(new StickerDecoration.Placement { deckId = "berries", page = 1 });
        // The placement makes this save longer than the next; loading and saving the shorter one
        // again gives identical bytes, so nothing of the longer save is left in it.
        Online();
        decos[0].placements.Clear();
        raw = CLZF2.Decompress(Convert.FromBase64String(Online()));
        MemoryStream again = new MemoryStream();
        copy.SetInputStream(new MemoryStream(raw));
        copy.Load();
        copy.SetOutputStream(again);
        copy.Save();
        Assert.Equal(again.ToArray(), raw);
    }

    [Fact]
    public void TheSavedGameIsRestoredWhenAnotherDeviceStarts()
    {
        string copy = SaveGame(() => { });
        TextWriter console = Console.Out;
        StringWriter log = new StringWriter();
        Console.SetOut(log);
        try
        {
            // Console output is captured around the restore to check the analytics line it logs,
            // and put back in finally even if the start throws.
            Restore(copy);
        }
        finally
        {
            Console.SetOut(console);
        }

        Assert.Contains("Analytics event mc_icloud_restore {restored_successfully=True}", log.ToString());
        Assert.Equal(1234, P.GetTotalCoins());
        Assert.Equal(7, P.GetFruitQuantity(FruitType.Orange));
        Assert.True(D("orange_dress_1").owned && D("orange_dress_1").equipped);
        Assert.False(D("orange_dress_0").equipped);
        // The restored sticker distance is 1300, the first sticker is owned and the first-time
        // tutorial stays finished.
        Assert.Equal(1300f, StrawberryStickersManager.Instance.GetStickerDistance());
        Assert.True(FirstSticker().owned);
        Assert.False(StrawberryTutorialManager.Get().firstTimeTutorial);
        // HasRestoredData stays true after a restore until the next SaveData.
        Assert.True(L.HasRestoredData());
        L.SaveData();
        Assert.False(L.HasRestoredData());
    }

    [Fact]
    public void ARestartOnTheSavingDeviceRestoresNothing()
    {
        SaveGame(() => { });
        // Changes made after saving survive a restart on the same device, because starting on this
        // data restores nothing.
        P.SetTotalCoins(5);
        D("orange_dress_1").Unequip();

        EngineHost.Reset();
        TestGame.Start();

        Assert.Equal(5, P.GetTotalCoins());
        Assert.False(D("orange_dress_1").equipped);
    }

    [Fact]
    public void ReloadDataEquipsTheWornDressOfTheSelectedCharacterAndOneDressOfEachOther()
    {
        // The save also records strawberry dress 1 and orange dress 2 as equipped on reload.
        string copy = SaveGame(() =>
        {
            D("strawberry_dress_1").Give();
            D("strawberry_dress_0").Unequip();
            D("strawberry_dress_1").EquipOnReload();
            D("orange_dress_2").Give();
            D("orange_dress_2").EquipOnReload();
        });

        Restore(copy);

        // After the restore strawberry dress 0 is worn rather than dress 1, and orange dress 1
        // rather than dress 2.
        Assert.True(D("strawberry_dress_0").equipped);
        Assert.False(D("strawberry_dress_1").equipped);
        Assert.True(D("orange_dress_1").equipped);
        Assert.False(D("orange_dress_2").equipped);
    }
}
