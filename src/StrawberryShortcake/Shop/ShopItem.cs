/*
 * What every shop item shares: id, fruit, price, the item that must be owned first and the
 * starting state, read from the item's element; owned and equipped are kept in
 * EncryptedPlayerPrefs under "so_<id>" and "se_<id>", the keys SaveData writes to the sync data.
 * Items sort by price, then id.
 */
using System;
using DALTETEC.Core;
using DALTETEC.XML;

namespace StrawberryShortcake.Shop
{
    public abstract class ShopItem : IShopItem, IComparable
    {
        public string id { get; private set; }
        public abstract ItemType type { get; }
        public FruitType fruitType { get; private set; }
        public int price { get; private set; }
        public bool owned { get; protected set; }
        public bool equipped { get; protected set; }

        // Id of the item to own before this one can be bought; empty for none.
        protected string requires;
        // Owned and equipped while nothing is stored: the starting items.
        protected bool byDefault;

        protected ShopItem(XMLNode node)
        {
            id = node.GetAttributeAsString("id");
            fruitType = ShopUtils.ParseFruitType(node.GetAttributeAsString("fruit"));
            price = node.GetAttributeAsInt("price", 0);
            requires = node.GetAttributeAsString("requires", string.Empty);
            byDefault = node.GetAttributeAsBool("default", false);
        }

        protected string OwnedKey
        {
            get { return "so_" + id; }
        }

        protected string EquippedKey
        {
            get { return "se_" + id; }
        }

        public bool locked
        {
            get { return requires.Length > 0 && !StrawberryDataLoader.Instance.GetItemFromId(requires).owned; }
        }

        // Not owned yet and of the fruit unlocked last (cooking a recipe with it clears that).
        public bool isNew
        {
            get { return !owned && (int)fruitType == EncryptedPlayerPrefs.GetInt(StrawberryRecipesManager.kFruitJustUnlocked, -1); }
        }

        public void LoadData()
        {
            owned = EncryptedPlayerPrefs.GetBool(OwnedKey, byDefault);
            equipped = EncryptedPlayerPrefs.GetBool(EquippedKey, byDefault);
        }

        public void ReloadData()
        {
            LoadData();
        }

        public void SaveData(StreamedPersistentData data)
        {
            data.SetBool(OwnedKey, owned);
            data.SetBool(EquippedKey, equipped);
        }

        /// <summary>
        /// Gives the item (in a pack): it becomes owned.
        /// </summary>
        public virtual void Give()
        {
            owned = true;
            EncryptedPlayerPrefs.SetBool(OwnedKey, true);
            EncryptedPlayerPrefs.Save();
        }

        protected void SetEquipped(bool value)
        {
            equipped = value;
            EncryptedPlayerPrefs.SetBool(EquippedKey, value);
            EncryptedPlayerPrefs.Save();
        }

        public int CompareTo(object other)
        {
            ShopItem item = (ShopItem)other;
            int result = price.CompareTo(item.price);
            return 0 != result ? result : string.CompareOrdinal(id, item.id);
        }
    }
}
