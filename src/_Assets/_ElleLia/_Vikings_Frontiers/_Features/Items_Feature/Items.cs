/*
 * Defines an item as a scheme asset with a category, a tool item that adds a tier and durability,
 * loot ranges, an inventory that sums counts per scheme and a one-slot hand. An Item reaches its
 * category through its reference's scheme, so every link in that chain must be set. LootHelper
 * ties them together: for each loot line it rolls an amount and may add one bonus item by percent
 * chance. It then adds the result to an inventory.
 */
using System;
using System.Collections.Generic;
using ElleLia.Core.Architecture.Data;
using ElleLia.Core.Architecture.Logic;
using ElleLia.VF.Construction.Data;
using ElleLia.VF.Items.Data;
using ElleLia.VF.Items.Inventory.Data;
using ElleLia.VF.Items.Inventory.Equipment.Data;
using ElleLia.VF.Items.Inventory.Logic;
using UnityEngine;
using UnityEngine.Localization;

namespace ElleLia.VF.Items.Data
{
    public class ItemCategorySO : ScriptableObject
    {
        [SerializeField] private LocalizedString _localizedName;
        [SerializeField] private Sprite _icon;

        /// <summary>
        /// Resolved again on every read, not cached.
        /// </summary>
        public string LocalizedName => _localizedName.GetLocalizedString();
        public Sprite Icon => _icon;
    }

    [Serializable]
    public class ItemSchemeData
    {
        [SerializeField] private Sprite _icon;

        public Sprite Icon => _icon;
    }

    public class ItemSchemeSO : ScriptableObject
    {
        [SerializeField] private ItemSchemeData _data;
        [SerializeField] private ItemCategorySO _category;

        public ItemSchemeData Data => _data;
        public ItemCategorySO Category => _category;
    }

    [Serializable]
    public class ItemReference
    {
        [SerializeField] private ItemSchemeSO _itemScheme;

        public ItemSchemeSO ItemScheme => _itemScheme;

        public ItemReference(ItemSchemeSO p_itemScheme)
        {
            _itemScheme = p_itemScheme;
        }
    }

    [Serializable]
    public class Item
    {
        [SerializeField] private ItemReference _itemReference;

        public ItemReference ItemReference => _itemReference;
        /// <summary>
        /// A null scheme makes this throw NullReferenceException.
        /// </summary>
        public ItemCategorySO ItemCategory => ItemReference.ItemScheme.Category;

        public Item(ItemSchemeSO p_itemScheme)
        {
            _itemReference = new ItemReference(p_itemScheme);
        }
    }

    public class ToolItem : Item
    {
        public ToolData.Tier Tier { get; }
        public int Durability { get; private set; }

        public ToolItem(ItemSchemeSO p_itemScheme, ToolData.Tier p_tier, int p_durability) : base(p_itemScheme)
        {
            Tier = p_tier;
            Durability = p_durability;
        }

        /// <summary>
        /// Lowers durability by exactly p_amount with no bound checked; a negative amount raises
        /// it.
        /// </summary>
        public void TakeDurability(int p_amount)
        {
            Durability -= p_amount;
        }
    }
}

namespace ElleLia.VF.Items.Inventory.Data
{
    [Serializable]
    public class LootData
    {
        [SerializeField] private Item _item;
        [SerializeField] private int _minAmount;
        [SerializeField] private int _maxAmount;

        public Item Item => _item;

        public int GetMinLootAmount() => _minAmount;
        public int GetMaxLootAmount() => _maxAmount;
    }
}

namespace ElleLia.VF.Items.Inventory.Logic
{
    public interface IInventoryObjectManager
    {
        IObjectContainer Container { get; }
        void AddItem(ItemSchemeSO p_item, int p_amount);
    }

    public class InventoryObjectManager : LogicManager<IObjectContainer>, IInventoryObjectManager
    {
        public Dictionary<ItemSchemeSO, int> Items { get; } = new Dictionary<ItemSchemeSO, int>();

        public InventoryObjectManager(IObjectContainer p_container) : base(p_container)
        {
        }

        public void AddItem(ItemSchemeSO p_item, int p_amount)
        {
            // Adds to the existing count, starting from 0 for a new scheme, so repeated adds of
            // one scheme accumulate in a single entry.
            Items[p_item] = Items.GetValueOrDefault(p_item) + p_amount;
        }
    }
}

namespace ElleLia.VF.Items.Inventory.Equipment.Data
{
    public enum EquipmentSlot
    {
        Hand
    }
}

namespace ElleLia.VF.Items.Inventory.Equipment.Logic
{
    public interface IEquipmentObjectManager
    {
    }

    public interface IEquipmentPlayerManager : IEquipmentObjectManager
    {
        event Action<EquipmentSlot> OnEquipped;
        event Action<EquipmentSlot> OnBeforeUnequipped;
        Item GetItemInHand();
        T GetItemInHand<T>() where T : Item;
    }

    public class EquipmentPlayerManager : LogicManager<IObjectContainer>, IEquipmentPlayerManager
    {
        public event Action<EquipmentSlot> OnEquipped;
        public event Action<EquipmentSlot> OnBeforeUnequipped;

        private Item _itemInHand;

        public EquipmentPlayerManager(IObjectContainer p_container) : base(p_container)
        {
        }

        public Item GetItemInHand() => _itemInHand;
        /// <summary>
        /// Null when the hand is empty or when the held item is not a T.
        /// </summary>
        public T GetItemInHand<T>() where T : Item => _itemInHand as T;

        /// <summary>
        /// Replaces any held item without raising OnBeforeUnequipped for it; only OnEquipped fires.
        /// </summary>
        public void Equip(Item p_item)
        {
            _itemInHand = p_item;
            OnEquipped?.Invoke(EquipmentSlot.Hand);
        }

        public void Unequip()
        {
            // The event fires before the hand is cleared, so handlers can still read the outgoing
            // item with GetItemInHand.
            OnBeforeUnequipped?.Invoke(EquipmentSlot.Hand);
            _itemInHand = null;
        }
    }
}

namespace ElleLia.Helpers
{
    public static class LootHelper
    {
        public static void SetLoot(this LootData[] p_loot, IInventoryObjectManager p_inventory, bool p_randomAmount, float p_additionalChance)
        {
            foreach (var loot in p_loot)
            {
                // Integer Random.Range excludes its upper bound, hence the + 1: a 1 to 3 range
                // rolls 1, 2 or 3. Without random amounts, the maximum is used.
                var amount = p_randomAmount ? UnityEngine.Random.Range(loot.GetMinLootAmount(), loot.GetMaxLootAmount() + 1) : loot.GetMaxLootAmount();
                // p_additionalChance is a percent: Range(0, 100) gives 0 to 99, so 100 always adds
                // one (Meat 2 to 2 becomes 3) and 0 never does.
                if (UnityEngine.Random.Range(0, 100) < p_additionalChance)
                {
                    amount++;
                }
                p_inventory.AddItem(loot.Item.ItemReference.ItemScheme, amount);
            }
        }
    }
}
