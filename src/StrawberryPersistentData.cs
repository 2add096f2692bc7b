/*
 * The player's wallet: total coins, the quantity of each fruit and the sticker packs held per
 * pack type. Every value is kept in EncryptedPlayerPrefs and, by Save, in the cloud sync data
 * under the same key, so after a cloud restore ReloadData re-reads them from local storage.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using DALTETEC.Core;
using StrawberryShortcake.Shop;

public class StrawberryPersistentData
{
    const string kCoinsKey = "coins";

    static StrawberryPersistentData instance;

    protected int coins;
    protected Dictionary<FruitType, int> fruits = new Dictionary<FruitType, int>();
    protected int[] packs = new int[(int)StrawberryStickersManager.StickerPackType.Count];

    public static StrawberryPersistentData Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new StrawberryPersistentData();
                instance.ReloadData();
            }
            return instance;
        }
    }

    static string FruitKey(FruitType type)
    {
        return "fruit_" + type.ToString().ToLowerInvariant();
    }

    static string PackKey(int type)
    {
        return "packs_" + ((StrawberryStickersManager.StickerPackType)type).ToString().ToLowerInvariant();
    }

    public int GetTotalCoins()
    {
        return coins;
    }

    public void SetTotalCoins(int value)
    {
        coins = value;
        EncryptedPlayerPrefs.SetInt(kCoinsKey, value);
    }

    public int GetFruitQuantity(FruitType type)
    {
        return fruits[type];
    }

    public void SetFruitQuantity(FruitType type, int value)
    {
        fruits[type] = value;
        EncryptedPlayerPrefs.SetInt(FruitKey(type), value);
    }

    public int GetStickerPacksCount()
    {
        int count = 0;
        foreach (int n in packs)
        {
            count += n;
        }
        return count;
    }

    /// <summary>
    /// Adds count packs of a type; save writes the stored values out to disk at once.
    /// </summary>
    public void GiveStickerPack(StrawberryStickersManager.StickerPackType type, int count, bool save)
    {
        packs[(int)type] += count;
        EncryptedPlayerPrefs.SetInt(PackKey((int)type), packs[(int)type]);
        if (save)
        {
            EncryptedPlayerPrefs.Save();
        }
    }

    public void GiveStickerPack(StrawberryStickersManager.StickerPackType type)
    {
        GiveStickerPack(type, 1, true);
    }

    public void Save(StreamedPersistentData syncData)
    {
        syncData.SetInt(kCoinsKey, coins);
        foreach (KeyValuePair<FruitType, int> pair in fruits)
        {
            syncData.SetInt(FruitKey(pair.Key), pair.Value);
        }
        for (int i = 0; i < packs.Length; i++)
        {
            syncData.SetInt(PackKey(i), packs[i]);
        }
    }

    public void ReloadData()
    {
        coins = EncryptedPlayerPrefs.GetInt(kCoinsKey, 0);
        foreach (FruitType type in Enum.GetValues(typeof(FruitType)))
        {
            fruits[type] = EncryptedPlayerPrefs.GetInt(FruitKey(type), 0);
        }
        for (int i = 0; i < packs.Length; i++)
        {
            packs[i] = EncryptedPlayerPrefs.GetInt(PackKey(i), 0);
        }
    }
}
