/*
 * The daily missions reward panel: missions completed through run ends, then the prizes played
 * frame by frame on the save-me screen of a run or on the missions page.
 */
using System;
using System.IO;
using UnityEngine;

public class MissionsRewardTests
{
    GameScene s;
    UIIngameMissionsPanel p;
    UIMissionsPopup popup;
    int packMark;
    TextWriter err = new StringWriter();

    // Runs that end for real: the first ends the tutorial so the day's missions are given, the
    // next five complete any three drawn. In a run the panel shows on the save-me stop; on the
    // missions page the first mission was already rewarded that day. It shows over the popup.
    void Show(string page)
    {
        s = TestGame.StartFresh();
        for (int i = 0; i < 6; i++)
        {
            s.game.StartGame(0);
            s.game.player.transform.position += new Vector3(0f, 0f, 2000f);
            EngineHost.RunFrame();
            s.game.player.SetFruits(300);
            s.game.player.SetCoins(500);
            s.game.QuitGame(0);
            s.uiRoot.GiveDailyMissions();
        }
        if (page == "IngamePage")
        {
            s.game.StartGame(0);
            s.game.QuitGame(StrawberryGame.QuitGameFlags.ToSaveMe);
        }
        else
        {
            StrawberryMissions.Instance.OnMissionRewarded(0);
        }
        UIManager.Instance.GoToPage(page);
        UIManager.Instance.PushPopup("MissionsPopup");
        popup = UIManager.Instance.FrontPopup.GetComponent<UIMissionsPopup>();
        p = s.missionsPanel;
        p.OnShowSaveMeFirstTime();
        Console.SetError(err);
    }

    // Frames until the panel hides (or 20 s); gives the frames from the pack's mark to the end.
    // No exception may pass through the interface's code.
    int Play(bool touch)
    {
        packMark = 0;
        int f = 0;
        while (p.gameObject.activeSelf && f++ < 600)
        {
            if (touch)
            {
                EngineHost.QueueTouch(new Touch { phase = TouchPhase.Began });
            }
            EngineHost.RunFrame();
            if (packMark == 0 && popup.prizeMarks[2].activeSelf)
            {
                packMark = f;
            }
        }
        Console.SetError(new StreamWriter(Console.OpenStandardError()) { AutoFlush = true });
        Assert.DoesNotContain(" at UI", err.ToString());
        return f - packMark;
    }

    // The day's missions as read back from storage.
    static StrawberryMissions.Mission[] Missions()
    {
        StrawberryMissions.Mission[] m = null;
        StrawberryMissions.Instance.Init();
        StrawberryMissions.Instance.GetActiveMissions(ref m);
        return m;
    }

    [Fact]
    public void RunRewardPaysThreePrizesAndCloses()
    {
        Show("IngamePage");
        StrawberryPlayer player = s.game.player;
        int packs = StrawberryPersistentData.Instance.GetStickerPacksCount();
        Assert.True(p.WillPlayMissionsReward());

        // Hiding and reshowing the panel resumes its enter clip.
        EngineHost.RunFrames(9);
        p.OnHideSaveMeOrMissions();
        EngineHost.RunFrames(3);
        p.OnShowSaveMeOrMissions();
        Assert.True(p.panelAnim.IsPlaying("GameMissionPanelAnimEnter"));
        Assert.InRange(p.panelAnim["GameMissionPanelAnimEnter"].time, 0.29f, 0.31f);

        p.StartPrizeAnim();
        Assert.Equal(50, player.GetFruits());
        // Sprites fly while the fruit counts (0.8 s) and land 1 s after launch, before the coins.
        EngineHost.RunFrames(10);
        Assert.NotNull(GameObject.Find("AnimObj_1"));
        EngineHost.RunFrames(48);
        for (int i = 1; i <= 10; i++)
        {
            Assert.Null(GameObject.Find("AnimObj_" + i));
        }
        Assert.Equal(0, player.GetCoins());
        Assert.Equal(0.33f, popup.bar.localScale.x, 2);

        int close = Play(false);
        Assert.False(p.gameObject.activeSelf);
        // 1.25 s to the last StartPrizeAnim, 2.5 s wait, 1 s exit clip.
        Assert.InRange(close, 141, 145);
        Assert.Equal(50, player.GetFruits());
        Assert.Equal(100, player.GetCoins());
        Assert.Equal(packs + 1, StrawberryPersistentData.Instance.GetStickerPacksCount());
        Assert.Equal("50", UIRoot.Instance.transform.FindChild("IngamePage/ScoreHolder/Score").GetComponent<UITextField>().text);
        Assert.All(Missions(), m => Assert.True(m.rewarded));
        Assert.Equal(3, EncryptedPlayerPrefs.GetInt("feat_missions", 0));
        Assert.All(popup.prizeMarks, m => Assert.True(m.activeSelf));
        Assert.Equal(1f, popup.bar.localScale.x, 2);
        EngineHost.RunFrame();
        Assert.Null(UIManager.Instance.FrontPopup);
        Assert.Null(GameObject.Find("AnimObj_1"));

        // Once closed, showing the save-me screen again does not bring the panel back.
        p.OnShowSaveMeOrMissions();
        Assert.False(p.gameObject.activeSelf);
    }

    [Fact]
    public void OneRewardedGivesCoinsThenPackOnMissionsPage()
    {
        Show("MissionsPage");
        StrawberryPersistentData data = StrawberryPersistentData.Instance;
        int coins = data.GetTotalCoins();
        int packs = data.GetStickerPacksCount();
        int fruit = data.GetFruitQuantity(StrawberryShopItemsManager.Instance.GetSelectedCharacterFruit());
        Assert.Equal(p.CoinsSprite, p.missionsPanels[1].prizeIcon.sprite);
        Assert.Equal(p.PacketSprite, p.missionsPanels[2].prizeIcon.sprite);
        Assert.False(p.missionsPanels[0].prizeIcon.gameObject.activeSelf);
        Assert.Equal(Missions()[1].count.ToString(), p.missionsPanels[1].tfLeft.text);
        Assert.NotEqual("", p.missionsPanels[1].tfDescription.text);

        p.StartPrizeAnim();
        Assert.Equal(coins + 100, data.GetTotalCoins());
        Assert.Equal(packs, data.GetStickerPacksCount());

        Play(false);
        // On the missions page the panel stays after the last prize.
        Assert.True(p.gameObject.activeSelf);
        Assert.NotEqual(0, packMark);
        Assert.Equal(coins + 100, data.GetTotalCoins());
        Assert.Equal(packs + 1, data.GetStickerPacksCount());
        Assert.Equal(fruit, data.GetFruitQuantity(StrawberryShopItemsManager.Instance.GetSelectedCharacterFruit()));
        Assert.False(popup.prizeMarks[0].activeSelf);
        Assert.True(popup.prizeMarks[1].activeSelf);
        Assert.All(Missions(), m => Assert.True(m.rewarded));
    }

    [Fact]
    public void TouchClosesOnlyAfterTheLastPrize()
    {
        Show("IngamePage");
        p.StartPrizeAnim();
        // 1.25 s to the last StartPrizeAnim, then the touch, then the 1 s exit clip.
        Assert.InRange(Play(true), 66, 70);
        Assert.Equal(100, s.game.player.GetCoins());
        Assert.All(Missions(), m => Assert.True(m.rewarded));
    }
}
