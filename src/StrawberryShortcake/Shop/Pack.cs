/*
 * A store product (an element of <packs>): the coins, shop items and sticker packs it gives,
 * whether it is consumable, given at start or sold with special offers. A non-consumable pack
 * once given is owned, kept in EncryptedPlayerPrefs under "pk_<id>".
 */
using DALTETEC.XML;

namespace StrawberryShortcake.Shop
{
    public class Pack
    {
        public string id;
        public bool consumable;
        public bool giveAtStart;
        public bool hasSpecialOffers;
        // Special-offer variant on sale: -1 none, else 0 or 1 (set by the data loader).
        public int activeSpecialOffer = -1;
        public int coins;
        // Ids of the shop items it gives.
        public string[] items;
        // Medium sticker packs it gives.
        public int stickerPacks;

        public bool owned
        {
            get { return EncryptedPlayerPrefs.GetBool("pk_" + id, false); }
        }

        public static Pack Create(XMLNode node)
        {
            string items = node.GetAttributeAsString("items", string.Empty);
            return new Pack
            {
                id = node.GetAttributeAsString("id"),
                consumable = node.GetAttributeAsBool("consumable", true),
                giveAtStart = node.GetAttributeAsBool("giveAtStart", false),
                hasSpecialOffers = node.GetAttributeAsBool("specialOffers", false),
                coins = node.GetAttributeAsInt("coins", 0),
                items = items.Length > 0 ? items.Split(',') : new string[0],
                stickerPacks = node.GetAttributeAsInt("stickerPacks", 0)
            };
        }

        /// <summary>
        /// Gives the contents; items already owned are skipped, so giving an owned pack again
        /// changes nothing.
        /// </summary>
        public void GiveToPlayer()
        {
            StrawberryPersistentData wallet = StrawberryPersistentData.Instance;
            wallet.SetTotalCoins(wallet.GetTotalCoins() + coins);
            foreach (string itemId in items)
            {
                ShopItem item = (ShopItem)StrawberryDataLoader.Instance.GetItemFromId(itemId.Trim());
                if (!item.owned)
                {
                    item.Give();
                }
            }
            wallet.GiveStickerPack(StrawberryStickersManager.StickerPackType.Medium, stickerPacks, false);
            if (!consumable)
            {
                EncryptedPlayerPrefs.SetBool("pk_" + id, true);
            }
            EncryptedPlayerPrefs.Save();
        }
    }
}
