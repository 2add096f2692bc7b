/*
 * The kinds of shop item; each one is the class of the same name.
 */
namespace StrawberryShortcake.Shop
{
    public enum ItemType
    {
        Dress,
        PuppySkin,
        FruitBox,
        UnlockFruit
    }
}
