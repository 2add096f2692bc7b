/*
 * An item of the shop (<items> in the configuration): its kind, the fruit (character) it
 * belongs to, its price and its stored state. LoadData reads the state from local storage,
 * SaveData writes it into the cloud sync data and ReloadData reads it again after a restore.
 */
using DALTETEC.Core;

namespace StrawberryShortcake.Shop
{
    public interface IShopItem
    {
        string id { get; }
        ItemType type { get; }
        FruitType fruitType { get; }
        int price { get; }
        bool owned { get; }
        bool locked { get; }
        bool equipped { get; }
        bool isNew { get; }

        void LoadData();
        void ReloadData();
        void SaveData(StreamedPersistentData data);
    }
}
