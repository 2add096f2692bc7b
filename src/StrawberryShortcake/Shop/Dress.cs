/*
 * An outfit of a fruit's character. One dress per character is equipped; the player wears the
 * selected character's.
 */
using DALTETEC.XML;

namespace StrawberryShortcake.Shop
{
    public class Dress : ShopItem
    {
        public Dress(XMLNode node) : base(node)
        {
        }

        public override ItemType type
        {
            get { return ItemType.Dress; }
        }

        public void Unequip()
        {
            SetEquipped(false);
        }

        /// <summary>
        /// Equips the dress again after a cloud restore: only its stored state changes, the
        /// selected character and the player's model stay as they are.
        /// </summary>
        public void EquipOnReload()
        {
            SetEquipped(true);
        }
    }
}
