/*
 * The soft currencies a virtual purchase is paid in.
 */
namespace StrawberryShortcake.Shop
{
    public enum CurrencyType
    {
        Coins,
        Fruits
    }
}
