using System.Linq;
using UnityEngine;

namespace Host
{
    // The inventory's and crafting's own data: a repair kit, two accessories (asked before trashing) and a cursed ring made
    // at the crafting table, and crafting exp for what is crafted.
    public static partial class GameData
    {
        static void FillInventory(Scene scene)
        {
            ItemAsset wood = items.First(i => i.name == "Wood"), stone = items.First(i => i.name == "Stone");
            MachineAsset table = items.OfType<MachineAsset>().First(i => i.name == "Crafting Table");
            table.exp = 2;

            // A repair kit gives back its HP of durability to the weapon it is dropped on.
            ItemAsset kit = Stack(Item<ItemAsset>(700, "Repair Kit", 4));
            kit.repair = true;
            kit.baseHp = 20;
            kit.exp = 1;
            AccessoryAsset ring = Item<AccessoryAsset>(701, "Ring of Vigor", 15);
            ring.ring = true;
            ring.itemProperty = ItemProperty.HPRegen;
            Set(ring, "itemPropertyValue", 1);
            AccessoryAsset shield = Item<AccessoryAsset>(702, "Wooden Shield", 8);
            shield.shield = true;
            Set(shield, "isShield", true);
            Set(shield, "defense", 1);
            // Equipment that lowers defence is cursed: once worn it cannot come off.
            AccessoryAsset cursed = Item<AccessoryAsset>(703, "Cursed Ring", 1);
            cursed.ring = true;
            Set(cursed, "defense", -1);
            ring.deleteConfirmation = shield.deleteConfirmation = true;
            foreach (ItemAsset a in new ItemAsset[] { kit, ring, shield, cursed })
            {
                Prefab<LootItem>(a, Definitions.kItemLayer, true, 0.5f);
            }

            table.customCraftList.items = table.customCraftList.items.Concat(new[]
            {
                Recipe(700, kit, 1, Req(wood, 2), Req(stone, 1)),
                Recipe(701, ring, 1, Req(stone, 3)),
                Recipe(702, shield, 1, Req(wood, 4)),
                Recipe(703, cursed, 1, Req(stone, 1)),
            }).ToArray();
        }
    }
}
