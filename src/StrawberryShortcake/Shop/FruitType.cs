/*
 * The fruits, one per playable character. The configuration's fruitsOrder says which the shop
 * sells and in what order; the stored "fruit just unlocked" is the int value.
 */
namespace StrawberryShortcake.Shop
{
    public enum FruitType
    {
        Strawberry,
        Orange,
        Lemon,
        Blueberry,
        Blackberry
    }
}
