/*
 * Shop helpers: the fruits the shop sells in its order (the configuration's fruitsOrder) and
 * the parsing of fruit and bonus names (any case).
 */
using System;
using StrawberryShortcake.Shop;

public static class ShopUtils
{
    public static FruitType[] fruitsOrder = new FruitType[0];

    /// <summary>
    /// Reads a comma-separated list of fruit names.
    /// </summary>
    public static void LoadFruitsOrder(string order)
    {
        string[] names = order.Split(new char[] { ',' }, StringSplitOptions.RemoveEmptyEntries);
        fruitsOrder = new FruitType[names.Length];
        for (int i = 0; i < names.Length; i++)
        {
            fruitsOrder[i] = ParseFruitType(names[i].Trim());
        }
    }

    public static int GetFruitsCount()
    {
        return fruitsOrder.Length;
    }

    public static FruitType GetFruitTypeByIndex(int index)
    {
        return fruitsOrder[index];
    }

    /// <summary>
    /// Position of the fruit in fruitsOrder, -1 when the shop does not sell it.
    /// </summary>
    public static int GetIndexFromFruitType(FruitType type)
    {
        return Array.IndexOf(fruitsOrder, type);
    }

    public static FruitType ParseFruitType(string name)
    {
        return (FruitType)Enum.Parse(typeof(FruitType), name, true);
    }

    public static StrawberryBonus.Type ParseBonusType(string name)
    {
        return (StrawberryBonus.Type)Enum.Parse(typeof(StrawberryBonus.Type), name, true);
    }
}
