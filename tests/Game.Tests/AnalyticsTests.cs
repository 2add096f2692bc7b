/*
 * Runs the game in-process and checks the analytics events it sends by reading the text the
 * console receives. The constructor redirects Console.Out into a StringWriter, Events parses the
 * captured lines into field maps, and each test drives the game through TestGame, StrawberryGame
 * and StrawberryOmniataManager before asserting on event names, field values and order. Dispose
 * puts the console back and clears the jailbreak flag, so neither carries over into later tests.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using StrawberryShortcake.Shop;
using UnityEngine;

// Events are read from what the attached VoidOmniataImplementation logs.
public class AnalyticsTests : IDisposable
{
    /// <summary>
    /// Collects all console output for the life of one test instance; console keeps the previous
    /// writer so Dispose can restore it.
    /// </summary>
    readonly StringWriter log = new StringWriter();
    readonly TextWriter console = Console.Out;

    public AnalyticsTests() { Console.SetOut(log); }

    public void Dispose()
    {
        Console.SetOut(console);
        // The static jailbreak flag is set by one test and would otherwise stay set for every test
        // after it.
        PluginsUtils.IsJailbroken = false;
    }

    // The fields of every logged event of that name, in order.
    List<Dictionary<string, string>> Events(string name)
    {
        // The head ends in " {", so an event whose name merely starts with the requested name
        // never matches.
        string head = "Analytics event " + name + " {";
        // Each matching line loses its head and closing brace, and the rest is split on ", " and
        // then at the first '=' of each field, so "Analytics event mc_ui_menu {menu=shop}" gives
        // menu mapped to shop; the '\r' is trimmed first, or the cut of the last character would
        // remove it and leave '}' in the last value.
        return log.ToString().Split('\n').Select(l => l.TrimEnd('\r')).Where(l => l.StartsWith(head))
            .Select(l => l.Substring(head.Length, l.Length - head.Length - 1).Split(", ", StringSplitOptions.RemoveEmptyEntries)
                .ToDictionary(f => f.Substring(0, f.IndexOf('=')), f => f.Substring(f.IndexOf('=') + 1)))
            .ToList();
    }

    static IEnumerable<string> FruitKeys(Dictionary<string, string> e)
    {
        // Only the per-fruit fields, sorted by name, so the assertions compare sets without
        // depending on logging order.
        return e.Keys.Where(k => k.StartsWith("fruits_")).OrderBy(k => k);
    }

    [Fact]
    public void AwakeInitializesWithTheJailbreakFlagAndOneUserIdPerInstall()
    {
        // StartFresh, a plain restart and another StartFresh give three inits: the first two share
        // a user id because the restart keeps saved data, while the second StartFresh begins a new
        // install with a new id.
        PluginsUtils.IsJailbroken = true;
        TestGame.StartFresh();
        EngineHost.Reset();
        TestGame.Start();
        TestGame.StartFresh();

        string[] ids = Regex.Matches(log.ToString(), @"Analytics init: user (\S+)").Select(m => m.Groups[1].Value).ToArray();
        Assert.Equal(3, ids.Length);
        Assert.Equal(ids[0], ids[1]);
        Assert.NotEqual(ids[0], ids[2]);
        // With the jailbreak flag set before the first start, that start's mc_info reports
        // user_state 1.
        Assert.Equal("1", Events("mc_info")[0]["user_state"]);
    }

    [Fact]
    public void SessionPairReportsLengthRunsAndSoundSettings()
    {
        TestGame.StartFresh();
        string text = log.ToString();
        int begin = text.IndexOf("Analytics session begin");
        Assert.True(begin >= 0);
        // The session begins before mc_info, which comes before om_user.
        Assert.True(text.IndexOf("Analytics event mc_info") > begin);
        Assert.True(text.IndexOf("Analytics event om_user") > text.IndexOf("Analytics event mc_info"));

        // Music is turned off while sound stays on, so the finish event must report the two
        // separately.
        SoundsManager.Instance.MusicActive = false;
        StrawberryGame game = StrawberryGame.Instance;
        // A save-me quit followed by its resume forms one run, so these three starts count as two
        // runs.
        game.StartGame(StrawberryGame.StartGameFlags.None);
        game.QuitGame(StrawberryGame.QuitGameFlags.ToSaveMe);
        game.StartGame(StrawberryGame.StartGameFlags.FromSaveMe);
        game.QuitGame(StrawberryGame.QuitGameFlags.None);
        game.StartGame(StrawberryGame.StartGameFlags.None);
        game.QuitGame(StrawberryGame.QuitGameFlags.None);
        // Pausing and then quitting must still give a single session-finished event.
        EngineHost.Pause(true);
        game.SendMessage("OnApplicationQuit");

        Dictionary<string, string> end = Assert.Single(Events("mc_session_finished"));
        Assert.Matches(@"^\d+$", end["session_time"]);
        Assert.Equal("2", end["n_of_runs"]);
        Assert.Equal("True", end["sound_on"]);
        Assert.Equal("False", end["music_on"]);

        // Resuming opens a new session, which sends a second mc_info, and pausing again closes it
        // with zero runs.
        EngineHost.Pause(false);
        EngineHost.Pause(true);
        Assert.Equal(2, Events("mc_info").Count);
        Assert.Equal("0", Events("mc_session_finished")[1]["n_of_runs"]);
    }

    [Fact]
    public void UiPopupIsSentWithTheLastMenu()
    {
        TestGame.StartFresh();
        StrawberryOmniataManager.Instance.TrackUiMenu("shop");
        StrawberryOmniataManager.Instance.TrackUiPopup("pause");

        Assert.Equal("shop", Events("mc_ui_menu").Last()["menu"]);
        Dictionary<string, string> popup = Events("mc_ui_popup").Last();
        // The popup event carries the menu that was last tracked.
        Assert.Equal("shop", popup["menu"]);
        Assert.Equal("pause", popup["popup"]);
    }

    [Fact]
    public void EventsWaitDuringARunAndAreSentInOrderWhenItEnds()
    {
        TestGame.StartFresh();
        StrawberryGame game = StrawberryGame.Instance;
        StrawberryOmniataManager om = StrawberryOmniataManager.Instance;
        int before = Events("mc_ui_menu").Count;

        // Events tracked during a run, including between a save-me quit and its resume, are held
        // back and the event count stays at its earlier value.
        game.StartGame(StrawberryGame.StartGameFlags.None);
        om.TrackUiMenu("a");
        game.QuitGame(StrawberryGame.QuitGameFlags.ToSaveMe);
        om.TrackUiMenu("b");
        Assert.Equal(before, Events("mc_ui_menu").Count);

        // Only the final quit releases them, in the order they were tracked.
        game.StartGame(StrawberryGame.StartGameFlags.FromSaveMe);
        game.QuitGame(StrawberryGame.QuitGameFlags.None);
        Assert.Equal(new[] { "a", "b" }, Events("mc_ui_menu").Skip(before).Select(e => e["menu"]));
    }

    [Fact]
    public void TutorialRunStepIsSentOnceAndOnlyInTheFirstTimeTutorial()
    {
        TestGame.StartFresh();
        StrawberryOmniataManager om = StrawberryOmniataManager.Instance;
        int before = Events("mc_tutorial").Count;
        // The repeated run step is dropped, controls is sent once, and after a finished run a
        // further controls step is not sent.
        om.TrackTutorial("run");
        om.TrackTutorial("run");
        om.TrackTutorial("controls");
        StrawberryGame.Instance.StartGame(StrawberryGame.StartGameFlags.None);
        StrawberryGame.Instance.QuitGame(StrawberryGame.QuitGameFlags.None);
        om.TrackTutorial("controls");

        Assert.Equal(new[] { "run", "controls" }, Events("mc_tutorial").Skip(before).Select(e => e["tutorial_step"]));
    }

    [Fact]
    public void McInfoHasAllFruitsButBlackberryAndPurchasesTheShopFruits()
    {
        TestGame.StartFresh();
        foreach (FruitType type in Enum.GetValues(typeof(FruitType)))
        {
            // Each fruit gets 10 plus its enum value, so the 13 and 14 asserted below single out
            // blueberry and blackberry.
            StrawberryPersistentData.Instance.SetFruitQuantity(type, 10 + (int)type);
        }
        // The shop order names two fruits, which the purchase events are expected to list.
        ShopUtils.LoadFruitsOrder("Lemon,Blackberry");
        StrawberryOmniataManager om = StrawberryOmniataManager.Instance;
        om.TrackMcInfo();
        StrawberryGame.Instance.InAppPurchaseValidationSuccess("coins_small");
        om.TrackVirtualPurchase("dress", CurrencyType.Fruits, 3);

        Dictionary<string, string> info = Events("mc_info").Last();
        // mc_info lists every fruit except blackberry, while the revenue and virtual purchase
        // events list only the two shop-order fruits.
        Assert.Equal(new[] { "fruits_blueberry", "fruits_lemon", "fruits_orange", "fruits_strawberry" }, FruitKeys(info));
        Assert.Equal("13", info["fruits_blueberry"]);
        foreach (Dictionary<string, string> e in new[] { Assert.Single(Events("om_revenue")), Assert.Single(Events("mc_virtual_purchase")) })
        {
            Assert.Equal(new[] { "fruits_blackberry", "fruits_lemon" }, FruitKeys(e));
            Assert.Equal("14", e["fruits_blackberry"]);
        }
    }

    [Fact]
    public void HackedPurchaseIsAWrongPurchaseAndMarksThePlayer()
    {
        TestGame.StartFresh();
        Assert.Equal("0", Events("mc_info").Last()["user_var"]);
        // A failed validation sends no revenue, logs one wrong purchase whose product id has the
        // bundle identifier in front, and changes user_var from 0 to 1 in the next mc_info.
        StrawberryGame.Instance.InAppPurchaseValidationFailed("coins_small");
        StrawberryOmniataManager.Instance.TrackMcInfo();

        Assert.Empty(Events("om_revenue"));
        Assert.Equal(iOSUtils.GetBundleIdentifier() + ".coins_small", Assert.Single(Events("mc_wrong_purchase"))["product_id"]);
        Assert.Equal("1", Events("mc_info").Last()["user_var"]);
    }
}
