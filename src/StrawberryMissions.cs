/*
 * Daily missions. <missions> lists the missions the day's set is drawn from: class, goal n and
 * whether the goal must be met within one run. GetNewMissions draws the day's set, one mission
 * per class while the list allows; the end of each run adds its meters, fruit, coins and the
 * run itself. The set and its progress are kept in EncryptedPlayerPrefs: "dm<slot>" mission id,
 * "dmc<slot>" count, "dmr<slot>" rewarded.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using DALTETEC.Core;
using DALTETEC.XML;

public class StrawberryMissions : Manager<StrawberryMissions>
{
    public enum MissionClass
    {
        Distance,
        Fruits,
        Coins,
        Runs
    }

    public enum MissionStates
    {
        InProgress,
        Completed,
        Rewarded
    }

    public struct Mission
    {
        // False for an empty slot.
        public bool isValid;
        // Id in the configuration.
        public string id;
        // Slot in the day's set.
        public int index;
        public MissionClass clazz;
        // The goal.
        public int n;
        // The number the progress is shown against; progress stops there.
        public int total;
        public int count;
        public bool singleRun;
        public bool rewarded;
    }

    protected List<Mission> configured = new List<Mission>();
    protected Mission[] active = new Mission[0];
    protected int missionsPerDay = 3;

    public static StrawberryMissions Instance
    {
        get { return Get(); }
    }

    public void ReadMissionsXml(XMLNode missionsNode)
    {
        missionsPerDay = missionsNode.GetAttributeAsInt("count", 3);
        configured.Clear();
        foreach (XMLNode node in missionsNode.children)
        {
            int n = node.GetAttributeAsInt("n", 1);
            configured.Add(new Mission
            {
                isValid = true,
                id = node.GetAttributeAsString("id"),
                clazz = (MissionClass)Enum.Parse(typeof(MissionClass), node.GetAttributeAsString("class"), true),
                n = n,
                total = n,
                singleRun = node.GetAttributeAsBool("singleRun", false)
            });
        }
    }

    /// <summary>
    /// Reads the day's set back; a slot whose mission left the configuration stays empty.
    /// </summary>
    public void Init()
    {
        active = new Mission[missionsPerDay];
        for (int i = 0; i < active.Length; i++)
        {
            string id = EncryptedPlayerPrefs.GetString("dm" + i, string.Empty);
            Mission mission = configured.Find(m => m.id == id);
            mission.index = i;
            mission.count = EncryptedPlayerPrefs.GetInt("dmc" + i, 0);
            mission.rewarded = EncryptedPlayerPrefs.GetBool("dmr" + i, false);
            active[i] = mission;
        }
    }

    public void GetNewMissions()
    {
        List<Mission> drawn = new List<Mission>(configured);
        drawn.Shuffle<List<Mission>, Mission>();
        List<Mission> day = new List<Mission>();
        foreach (Mission mission in drawn)
        {
            if (!day.Exists(m => m.clazz == mission.clazz))
            {
                day.Add(mission);
            }
        }
        foreach (Mission mission in drawn)
        {
            if (!day.Exists(m => m.id == mission.id))
            {
                day.Add(mission);
            }
        }
        for (int i = 0; i < active.Length; i++)
        {
            active[i] = i < day.Count ? day[i] : new Mission();
            active[i].index = i;
            Store(i);
        }
    }

    /// <summary>
    /// Gives a copy of the day's set, empty slots included.
    /// </summary>
    public void GetActiveMissions(ref Mission[] missions)
    {
        missions = (Mission[])active.Clone();
    }

    public void OnMissionRewarded(int index)
    {
        active[index].rewarded = true;
        Store(index);
    }

    // Sent by StrawberryGame at the real end of a run (not a stop for the save-me offer).
    private void OnQuitGame()
    {
        StrawberryPlayer player = StrawberryGame.Instance.player;
        AddProgress(MissionClass.Distance, (int)player.GetMetersBeforeDeath());
        AddProgress(MissionClass.Fruits, player.GetFruits());
        AddProgress(MissionClass.Coins, player.GetCoins());
        AddProgress(MissionClass.Runs, 1);
    }

    // A single-run mission keeps the best run, the others add up.
    protected void AddProgress(MissionClass clazz, int value)
    {
        for (int i = 0; i < active.Length; i++)
        {
            Mission mission = active[i];
            if (mission.isValid && mission.clazz == clazz && mission.count < mission.total)
            {
                active[i].count = Mathf.Min(mission.total, mission.singleRun ? Mathf.Max(mission.count, value) : mission.count + value);
                Store(i);
            }
        }
    }

    protected void Store(int index)
    {
        Mission mission = active[index];
        EncryptedPlayerPrefs.SetString("dm" + index, mission.isValid ? mission.id : string.Empty);
        EncryptedPlayerPrefs.SetInt("dmc" + index, mission.count);
        EncryptedPlayerPrefs.SetBool("dmr" + index, mission.rewarded);
        EncryptedPlayerPrefs.Save();
    }
}
