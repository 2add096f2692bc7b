/*
 * Makes the shop item of an element of <items>, by tag name: dress, puppyskin, fruitbox or
 * unlockfruit.
 */
using System;
using DALTETEC.XML;

namespace StrawberryShortcake.Shop
{
    public static class ShopItemsFactory
    {
        public static IShopItem Create(XMLNode node)
        {
            switch (node.tagName)
            {
                case "dress":
                    return new Dress(node);
                case "puppyskin":
                    return new PuppySkin(node);
                case "fruitbox":
                    return new FruitBox(node);
                case "unlockfruit":
                    return new UnlockFruit(node);
            }
            throw new ArgumentException("Unknown shop item <" + node.tagName + ">");
        }
    }
}
