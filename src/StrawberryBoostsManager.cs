/*
 * Keeps the level bought for each boost (0 = not upgraded), in EncryptedPlayerPrefs and, by Save,
 * in the cloud sync data under the same key; ReloadData re-reads them after a cloud restore.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using DALTETEC.Core;
using StrawberryShortcake.Shop;

public class StrawberryBoostsManager : Manager<StrawberryBoostsManager>
{
    protected Dictionary<StrawberryBonus.Type, int> levels = new Dictionary<StrawberryBonus.Type, int>();

    public static StrawberryBoostsManager Instance { get { return Get(); } }

    static string LevelKey(StrawberryBonus.Type type)
    {
        return "boost_" + type.ToString().ToLowerInvariant();
    }

    protected override void Awake()
    {
        base.Awake();
        ReloadData();
    }

    public void Save(StreamedPersistentData syncData)
    {
        foreach (KeyValuePair<StrawberryBonus.Type, int> pair in levels)
        {
            syncData.SetInt(LevelKey(pair.Key), pair.Value);
        }
    }

    public void ReloadData()
    {
        foreach (StrawberryBonus.Type type in Enum.GetValues(typeof(StrawberryBonus.Type)))
        {
            levels[type] = EncryptedPlayerPrefs.GetInt(LevelKey(type), 0);
        }
    }
}
