/*
 * Tests the sticker manager on a started game: how run length and stickers taken move the sticker
 * distance and grant packs, when sticker-pack offers appear after a reward, how stickers and
 * decorations are picked, and how decks load, save and show in the sticker book. Stored values are
 * set before Start through Go, frames are run to let deck loading finish, and runs are started and
 * ended through the game, with the player moved forward to give them a length.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;
using DALTETEC.Core;
using DALTETEC.XML;
using StrawberryShortcake.Stickers;
using S = StrawberryGame.StartGameFlags;
using Q = StrawberryGame.QuitGameFlags;

public class StickersTests
{
    /// <summary>
    /// Read on each use, so they follow the singletons of the game started last.
    /// </summary>
    static StrawberryStickersManager M { get { return StrawberryStickersManager.Instance; } }
    static StrawberryGame G { get { return StrawberryGame.Instance; } }
    static int Packs { get { return StrawberryPersistentData.Instance.GetStickerPacksCount(); } }

    // Fresh game with these stored values, decks loaded.
    static void Go(Action prefs = null)
    {
        TestGame.FreshWorld();
        prefs?.Invoke();
        TestGame.Start();
        StrawberryPersistentData.Instance.ReloadData();
        EngineHost.RunFrames(9);
    }

    static List<Deck> Decks()
    {
        List<Deck> d = new List<Deck>();
        M.GetAllDecks(d);
        return d;
    }

    /// <summary>
    /// Moves the player forward by the given meters and runs one frame so the run has that length
    /// before it is quit.
    /// </summary>
    static void Run(float meters, Q quit = Q.None)
    {
        G.player.transform.position += new Vector3(0, 0, meters);
        EngineHost.RunFrame();
        G.QuitGame(quit);
    }

    /// <summary>
    /// Starts runs without ending them, to count run starts for the pack-offer rules.
    /// </summary>
    static void Starts(int n)
    {
        for (int i = 0; i < n; i++) G.StartGame(S.None);
    }

    [Fact]
    public void RunDistanceFollowsStickersAndLongRuns()
    {
        Go();
        // A fresh game starts at a distance of 800; taking a sticker and ending the run stores
        // 1300 under "sd" and grants one pack.
        Assert.Equal(800f, M.GetStickerDistance());
        G.StartGame(S.None);
        M.OnStickerTaken();
        Run(0);
        Assert.Equal(1300f, EncryptedPlayerPrefs.GetFloat("sd", 0));
        Assert.Equal(1, Packs);
        G.StartGame(S.None);
        // A 700 m run with no sticker brings the distance from 1300 to 1200 and grants no pack.
        Run(700);
        Assert.Equal(1200f, M.GetStickerDistance());
        Assert.Equal(1, Packs);
    }

    [Fact]
    public void DistanceIsClampedAndSaveMeKeepsTheRun()
    {
        // From a stored distance of 650 with the first-time tutorial marked off, a 500 m run keeps
        // 650 and a 700 m run leaves 600.
        Go(() => { EncryptedPlayerPrefs.SetFloat("sd", 650); EncryptedPlayerPrefs.SetBool("tut_ft", false); });
        G.StartGame(S.None);
        Run(500);
        Assert.Equal(650f, M.GetStickerDistance());
        G.StartGame(S.None);
        Run(700);
        Assert.Equal(600f, M.GetStickerDistance());
        G.StartGame(S.None);
        M.OnStickerTaken();
        // Quitting to save-me and restarting from it continues the same run: the second sticker
        // grants no pack yet, and the one pack comes when the run ends, leaving the distance at
        // 1100.
        Run(0, Q.ToSaveMe);
        G.StartGame(S.FromSaveMe);
        M.OnStickerTaken();
        Assert.Equal(0, Packs);
        Run(5000);
        Assert.Equal(1100f, M.GetStickerDistance());
        Assert.Equal(1, Packs);
        G.StartGame(S.None);
        // Six stickers taken in one run raise the distance from 1100 to 3600 before the run ends.
        for (int i = 0; i < 6; i++) M.OnStickerTaken();
        Assert.Equal(3600f, M.GetStickerDistance());
    }

    [Fact]
    public void PackOffersFollowRunStartsWithoutNewPacks()
    {
        Go();
        // With no pack ever given, six starts show no offer, and the count of starts without packs
        // is stored as 0 rather than missing, which would read 9.
        Starts(6);
        Assert.False(M.ShouldShowPacksAfterReward());
        Assert.Equal(0, EncryptedPlayerPrefs.GetInt(StrawberryStickersManager.kSessionsWithoutPacksKey, 9));
        // After a pack is given, the offer waits for six run starts: false after five, true after
        // the sixth, and false again once shown.
        StrawberryPersistentData.Instance.GiveStickerPack(StrawberryStickersManager.StickerPackType.Small);
        Starts(5);
        Assert.False(M.ShouldShowPacksAfterReward());
        Starts(1);
        Assert.True(M.ShouldShowPacksAfterReward());
        M.OnShowPacksAfterReward();
        Assert.False(M.ShouldShowPacksAfterReward());
    }

    [Fact]
    public void OffersKeepSpacingAndCapAndStopInTutorial()
    {
        Go();
        StrawberryPersistentData.Instance.GiveStickerPack(StrawberryStickersManager.StickerPackType.Small);
        // After the pack and six starts, the offer is checked before each start from 6 to 20 and
        // marked shown whenever it is due.
        Starts(6);
        List<int> shown = new List<int>();
        for (int i = 6; i <= 20; i++)
        {
            if (M.ShouldShowPacksAfterReward())
            {
                shown.Add(i);
                M.OnShowPacksAfterReward();
            }
            Starts(1);
        }
        // Offers came at starts 6, 9 and 12: three starts apart and no more than three in total.
        Assert.Equal(new[] { 6, 9, 12 }, shown);
        // A new pack, here Big, brings an offer again one start later, while an active sticker
        // tutorial blocks it.
        StrawberryPersistentData.Instance.GiveStickerPack(StrawberryStickersManager.StickerPackType.Big);
        Starts(1);
        Assert.True(M.ShouldShowPacksAfterReward());
        StrawberryTutorialManager.Get().stickerTutorialActive = true;
        Starts(1);
        Assert.False(M.ShouldShowPacksAfterReward());
    }

    [Fact]
    public void PicksStickersAndDecorationsFromLoadedDecks()
    {
        // Two frames in, the friends deck is not done, and picking with the second argument true
        // gives berries_3 every time.
        TestGame.StartFresh();
        EngineHost.RunFrames(2);
        Assert.False(M.GetDeckById("friends").isDone);
        List<Sticker> s = new List<Sticker>();
        M.PickStickers(3, true, false, s);
        Assert.All(s, x => Assert.Equal("berries_3", x.id));
        EngineHost.RunFrames(9);
        s.Clear();
        // Once both decks load, four picks give four non-special stickers, and three decoration
        // picks are all distinct.
        M.PickStickers(4, false, false, s);
        Assert.Equal(4, s.Count(x => !x.special));
        List<StickerDecoration> d = new List<StickerDecoration>();
        M.PickDecorations(3, d);
        Assert.Equal(3, d.Distinct().Count());
    }

    [Fact]
    public void InAppPicksPreferUnownedStickersThenFallBackToAny()
    {
        Go();
        List<Sticker> all = new List<Sticker>(), s = new List<Sticker>();
        foreach (Deck d in Decks()) d.GetAllStickers(all, Deck.GetStickersFlags.NonSpecial);
        // Every non-special sticker is held once except the fifth, so the in-app pick returns that
        // unowned one three times; with all owned it falls back to any three non-special stickers.
        foreach (Sticker x in all) x.count = 1;
        all[4].count = 0;
        M.PickStickers(3, false, true, s);
        Assert.Equal(new[] { all[4], all[4], all[4] }, s);
        all[4].count = 1;
        s.Clear();
        M.PickStickers(3, false, true, s);
        Assert.Equal(3, s.Count(x => !x.special));
    }

    [Fact]
    public void DecorationPicksStayAmongTheLeastOwned()
    {
        Go();
        // An extra deck built from XML with six decorations is added and its resources loaded,
        // enlarging the pool the picks draw from.
        Deck extra = Deck.Create(new XMLReader().read("<deck id='x'><decoration id='a'/><decoration id='b'/><decoration id='c'/><decoration id='d'/><decoration id='e'/><decoration id='f'/></deck>").children[0]);
        M.AddDeck(extra);
        M.StartCoroutine(extra.LoadResources());
        List<StickerDecoration> all = new List<StickerDecoration>(), d = new List<StickerDecoration>();
        foreach (Deck k in Decks()) k.GetAllDecorations(all);
        // Ownership drops by one per decoration in list order: 8 for the first, 7 for the second,
        // and so on.
        for (int i = 0; i < all.Count; i++) all[i].numOwn = 8 - i;
        // Picks are repeated 40 times so any varying choice is checked often: a single pick lands
        // below 4 owned, and two picks are distinct and both below 8.
        for (int i = 0; i < 40; i++)
        {
            d.Clear();
            M.PickDecorations(1, d);
            Assert.True(d[0].numOwn < 4);
            d.Clear();
            M.PickDecorations(2, d);
            Assert.NotSame(d[0], d[1]);
            Assert.True(d[0].numOwn < 8 && d[1].numOwn < 8);
        }
    }

    [Fact]
    public void DecksLoadDecorationsForTheBookAndSave()
    {
        Go();
        List<Deck> decks = Decks();
        // The two decks load in order, berries then friends, linked both ways, with nothing after
        // friends.
        Assert.Equal(new[] { "berries", "friends" }, decks.Select(k => k.id));
        Assert.Same(decks[1], decks[0].next);
        Assert.Same(decks[0], decks[1].prev);
        Assert.Null(decks[1].next);
        Assert.Equal(3, decks[0].GetPagesRoot().pages[0].stickers.Length);
        List<StickerDecoration> decos = new List<StickerDecoration>();
        decks.ForEach(k => k.GetAllDecorations(decos));
        bool done = false;
        // Leaving the book before its loading finishes drops the callback and leaves every
        // decoration sprite null; entering again runs the callback within five frames and loads
        // every sprite, and leaving through the sticker pack page frees them again.
        M.OnEnterStickersBook(() => done = true);
        M.OnExitFromStickersBook();
        EngineHost.RunFrames(5);
        Assert.False(done);
        Assert.All(decos, x => Assert.Null(x.sprite));
        M.OnEnterStickersBook(() => done = true);
        EngineHost.RunFrames(5);
        Assert.True(done);
        Assert.All(decos, x => Assert.NotNull(x.sprite));
        M.OnExitFromStickerPackPage();
        Assert.All(decos, x => Assert.Null(x.sprite));

        StickerDecoration.Placement low = new StickerDecoration.Placement { deckId = "friends", page = 1, order = 1 };
        decos[0].placements.Add(low);
        decos[2].placements.Add(new StickerDecoration.Placement { deckId = "friends", page = 1, order = 4 });
        // A page's next sorting offset is one above its highest placement order: 0 on an empty
        // page and 5 with orders 1 and 4.
        Assert.Equal(0, M.GetNextSortingOrderOffset("friends", 0));
        Assert.Equal(5, M.GetNextSortingOrderOffset("friends", 1));
        // Removing order 2 shifts higher orders down by one: the order 4 placement becomes 3, the
        // next offset becomes 4, and order 1 is untouched.
        M.OnDecorationRemoved("friends", 1, 2);
        Assert.Equal(4, M.GetNextSortingOrderOffset("friends", 1));
        Assert.Equal(1, low.order);

        Sticker st = decks[1].GetPagesRoot().pages[1].stickers[0].sticker;
        st.count = 2;
        // ReloadData brings back what Save recorded, overwriting the changed count and the cleared
        // placements: count 2 and the shifted order 3.
        M.Save(new StreamedPersistentData());
        st.count = 0;
        decos[2].placements.Clear();
        M.ReloadData();
        Assert.Equal(2, st.count);
        Assert.Equal(3, decos[2].placements[0].order);
    }

    [Fact]
    public void StickerBookAttachesStickersAndPlacesPooledDecorations()
    {
        TestGame.FreshWorld();
        // Stored values mark six sticker keys as held; bow and star each get a count of 2 and a
        // stored placement, flower a count of 1 and none.
        foreach (string k in new[] { "berries_berries_1", "berries_berries_2", "berries_berries_3", "berries_berries_2_a", "friends_friends_1", "friends_friends_1_a" })
            EncryptedPlayerPrefs.SetInt("st_" + k, 1);
        EncryptedPlayerPrefs.SetInt("dn_berries_bow", 2);
        EncryptedPlayerPrefs.SetString("dp_berries_bow", "berries,0,0,1,1");
        EncryptedPlayerPrefs.SetInt("dn_berries_flower", 1);
        EncryptedPlayerPrefs.SetInt("dn_friends_star", 2);
        EncryptedPlayerPrefs.SetString("dp_friends_star", "friends,0,0,1,1");
        TestGame.Start();
        // Entered in the first frame, before the friends deck begins loading.
        Assert.Single(Decks());
        UIManager.Instance.GoToPage("StickerBookPage");
        UIStickerBookPage book = (UIStickerBookPage)UIManager.Instance.ActivePage;
        // Eight frames in, the berries pages hang under the book and the second sticker of page 0
        // is still being attached behind its question mark; twenty more frames finish it with a
        // white color and a material other than the missing one.
        EngineHost.RunFrames(8);
        UIDeckPagesRoot root = M.GetDeckById("berries").GetPagesRoot();
        Assert.Same(book.transform, root.transform.parent);
        UIDeckSticker[] st = root.pages[0].stickers;
        Assert.True(book.IsAttachingSticker());
        Assert.True(st[1].questionMark.activeSelf);
        EngineHost.RunFrames(20);
        Assert.False(book.IsAttachingSticker());
        Assert.False(st[1].questionMark.activeSelf || st[1].sticker.toBeAttached);
        Assert.Equal(Color.white, st[1].GetComponent<SpriteRenderer>().color);
        Material attached = st[1].GetComponent<SpriteRenderer>().sharedMaterial;
        Assert.True(null != attached && attached != M.stickerMissingMaterial);
        // A sticker not held keeps its question mark, the missing color and the missing material.
        UIDeckSticker missing = root.pages[1].stickers[0];
        Assert.True(missing.questionMark.activeSelf);
        Assert.Equal(missing.missingColor, missing.GetComponent<SpriteRenderer>().color);
        Assert.Same(M.stickerMissingMaterial, missing.GetComponent<SpriteRenderer>().sharedMaterial);
        // The stored bow placement shows as the only decoration on page 0.
        Assert.Single(root.pages[0].GetComponentsInChildren<UIStickerDecoration>());

        UIStickerDecoration[] offered = book.scroller.GetComponentsInChildren<UIStickerDecoration>();
        Assert.Equal(new[] { "bow", "flower", "star" }, offered.Select(o => o.decoration.id));
        UIStickerDecoration flower = offered[1];
        UIButton button = flower.GetComponent<UIButton>();
        // Pressing takes the flower from the scroller onto page 0, while the other offers stay in
        // the scroller.
        button.Press();
        Assert.Same(root.pages[0].transform, flower.transform.parent);
        Assert.Same(book.scroller.transform, offered[0].transform.parent);
        flower.transform.position = new Vector3(0, 3, 0);
        TextWriter stdout = Console.Out;
        StringWriter log = new StringWriter();
        Console.SetOut(log);
        // Releasing it on the page places it, logs the decoration analytics event, sets sorting
        // order 21 and input layer 1, and records one placement.
        button.Release();
        Console.SetOut(stdout);
        Assert.Contains("mc_sticker {sticker_page_completed=1, sticker_id=flower, sticker_type=decoration}", log.ToString());
        Assert.Equal(21, flower.spriteRenderer.sortingOrder);
        Assert.Equal(1, button.inputLayer);
        Assert.Single(flower.decoration.placements);

        // Picking it up again removes the placement; dropped over the scroller, the dragged object
        // is hidden ten frames later while the scroller again holds three offers.
        button.Press();
        Assert.Empty(flower.decoration.placements);
        flower.transform.position = book.scroller.transform.position;
        button.Release();
        EngineHost.RunFrames(10);
        Assert.False(flower.gameObject.activeSelf);
        Assert.Equal(3, book.scroller.GetComponentsInChildren<UIStickerDecoration>().Length);

        // Page turns arrive as signal messages to the book; forty frames let the turn to page 1
        // finish.
        book.SendMessage("Signal_OnNextPageRelease", button);
        EngineHost.RunFrames(40);
        Assert.Equal(1, root.CurrentPageIndex());

        // Past the last berries page comes the first friends page, its waiting sticker attached
        // and its placed decoration shown; turning back returns to the last berries page.
        Deck friends = M.GetDeckById("friends");
        // Turning past the last berries page moves to the friends deck, and sixty frames let that
        // switch finish.
        book.SendMessage("Signal_OnNextPageRelease", button);
        EngineHost.RunFrames(60);
        Assert.Same(friends, book.GetCurrentDeck());
        Assert.Equal(0, friends.GetPagesRoot().CurrentPageIndex());
        Assert.False(root.gameObject.activeSelf);
        Assert.False(friends.GetPagesRoot().pages[0].stickers[0].questionMark.activeSelf || friends.GetPagesRoot().pages[0].stickers[0].sticker.toBeAttached);
        Assert.Single(friends.GetPagesRoot().pages[0].GetComponentsInChildren<UIStickerDecoration>());
        // Turning back from the first friends page returns to berries page 1.
        book.SendMessage("Signal_OnPrevPageRelease", button);
        EngineHost.RunFrames(40);
        Assert.Same(root, book.GetCurrentDeck().GetPagesRoot());
        Assert.Equal(1, root.CurrentPageIndex());
    }

    [Fact]
    public void PagesStayInBounds()
    {
        Go();
        UIDeckPagesRoot root = M.GetDeckById("berries").GetPagesRoot();
        root.InitializePages();
        // Page 7 followed by a step forward ends on index 1, the last berries page, with page 0
        // hidden; page -2 followed by a step back ends on 0.
        root.GoToPage(7);
        root.GoToNextPage(1);
        Assert.Equal(1, root.CurrentPageIndex());
        Assert.False(root.pages[0].gameObject.activeSelf);
        root.GoToPage(-2);
        root.GoToNextPage(-1);
        Assert.Equal(0, root.CurrentPageIndex());
        root.GoToNextPage(1);
        Assert.True(root.pages[1].gameObject.activeSelf && !root.pages[0].gameObject.activeSelf);
        // With base order 10, the third sticker of page 0 gets order 12 and its question mark 35.
        root.SetPagesElementsOrder(10);
        Assert.Equal(12, root.pages[0].stickers[2].GetComponent<SpriteRenderer>().sortingOrder);
        Assert.Equal(35, root.pages[0].stickers[2].questionMark.GetComponent<SpriteRenderer>().sortingOrder);
    }
}
