/*
 * Unlocks a fruit and its character: the fruit counts as unlocked while this item is owned.
 */
using DALTETEC.XML;

namespace StrawberryShortcake.Shop
{
    public class UnlockFruit : ShopItem
    {
        public UnlockFruit(XMLNode node) : base(node)
        {
        }

        public override ItemType type
        {
            get { return ItemType.UnlockFruit; }
        }

        /// <summary>
        /// Unlocks the fruit and stores it as the fruit just unlocked, which the cookbook then
        /// suggests recipes with.
        /// </summary>
        public override void Give()
        {
            EncryptedPlayerPrefs.SetInt(StrawberryRecipesManager.kFruitJustUnlocked, (int)fruitType);
            base.Give();
        }
    }
}
