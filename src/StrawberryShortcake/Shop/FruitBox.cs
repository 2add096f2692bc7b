/*
 * A box of fruit ("fruits" of its fruit type). It is used up when given: the fruit goes to the
 * player's stock and the box is never owned, so it can be bought again.
 */
using DALTETEC.XML;

namespace StrawberryShortcake.Shop
{
    public class FruitBox : ShopItem
    {
        public int fruits;

        public FruitBox(XMLNode node) : base(node)
        {
            fruits = node.GetAttributeAsInt("fruits", 0);
        }

        public override ItemType type
        {
            get { return ItemType.FruitBox; }
        }

        public override void Give()
        {
            StrawberryPersistentData wallet = StrawberryPersistentData.Instance;
            wallet.SetFruitQuantity(fruitType, wallet.GetFruitQuantity(fruitType) + fruits);
            EncryptedPlayerPrefs.Save();
        }
    }
}
