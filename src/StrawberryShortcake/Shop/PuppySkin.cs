/*
 * A look of the puppy that runs with the character.
 */
using DALTETEC.XML;

namespace StrawberryShortcake.Shop
{
    public class PuppySkin : ShopItem
    {
        public PuppySkin(XMLNode node) : base(node)
        {
        }

        public override ItemType type
        {
            get { return ItemType.PuppySkin; }
        }
    }
}
