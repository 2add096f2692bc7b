/*
 * Which fruits (characters) are unlocked, from the shop's UnlockFruit items, and which character
 * is selected: its fruit is read from EncryptedPlayerPrefs ("scf"), the first fruit of fruitsOrder
 * while none is stored.
 */
using System.Collections.Generic;
using StrawberryShortcake.Shop;

public class StrawberryShopItemsManager : Manager<StrawberryShopItemsManager>
{
    const string kSelectedCharacterKey = "scf";

    private Dictionary<FruitType, UnlockFruit> unlockFruits;

    public static StrawberryShopItemsManager Instance
    {
        get { return Get(); }
    }

    // The UnlockFruit item of each fruit, read from the configuration once.
    protected Dictionary<FruitType, UnlockFruit> UnlockFruits
    {
        get
        {
            if (null == unlockFruits)
            {
                StrawberryDataLoader.Instance.FillUnlockedFruitsDict(ref unlockFruits);
            }
            return unlockFruits;
        }
    }

    public bool IsFruitUnlocked(FruitType fruit)
    {
        UnlockFruit unlock;
        return UnlockFruits.TryGetValue(fruit, out unlock) && unlock.owned;
    }

    public int GetUnlockedFruitsNumber()
    {
        int count = 0;
        foreach (UnlockFruit unlock in UnlockFruits.Values)
        {
            if (unlock.owned)
            {
                count++;
            }
        }
        return count;
    }

    public FruitType GetSelectedCharacterFruit()
    {
        return (FruitType)EncryptedPlayerPrefs.GetInt(kSelectedCharacterKey, (int)ShopUtils.GetFruitTypeByIndex(0));
    }

    /// <summary>
    /// The UnlockFruit item of the selected character's fruit.
    /// </summary>
    public UnlockFruit GetSelectedUnlockFruit()
    {
        return UnlockFruits[GetSelectedCharacterFruit()];
    }
}
