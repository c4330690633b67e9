using System.Linq;
using CreativeSpore.SuperTilemapEditor;
using UnityEngine;

namespace Host
{
    // Placed objects, farming, machines, storage and treasure: fertiliser, sprinkler, a campfire that burns out, a
    // showcase, a locked chest with its key, the resurrection stone and the placeable ad chest (the incubator and the
    // feeder are the animals' data); their marker tiles on the object layer and their recipes at the crafting table.
    public static partial class GameData
    {
        public const int SprinklerTile = 130, IncubatorTile = 131, FeederTile = 132, ShowcaseTile = 133, ChestTile = 134,
            ResStoneTile = 135, AdChestTile = 136, CampfireTile = 137;

        static void FillPlaceables(Scene scene)
        {
            ItemAsset wood = ById<ItemAsset>(1), stone = ById<ItemAsset>(2), wheat = ById<ItemAsset>(51);
            MachineAsset table = ById<MachineAsset>(60);
            ResourceAsset adChest = ById<ResourceAsset>(75);
            Tileset objects = scene.Get<MapController>().floorObjectLayer[0].Tileset;

            FertilizerAsset fertilizer = Stack(Item<FertilizerAsset>(580, "Fertilizer", 3));
            fertilizer.increaseStage = true;

            SprinklerAsset sprinkler = Placed(Item<SprinklerAsset>(582, "Sprinkler", 10), SprinklerTile, 2);
            sprinkler.interval = 1;
            sprinkler.xSize = 1;
            sprinkler.ySize = 1;
            sprinkler.diagonal = true;
            Prefab<Sprinkler>(sprinkler, Definitions.kAttackableObjectLayer, false);

            // a campfire bakes bread and burns out after its lifetime (seconds)
            FoodAsset bread = Stack(Item<FoodAsset>(591, "Bread", 4));
            bread.food = true;
            Set(bread, "hpRecover", 10);
            Set(bread, "hungerRecover", 40);
            Set(bread, "eatingCoolDown", 1);
            MachineAsset campfire = Machine(Placed(Item<MachineAsset>(590, "Campfire", 2), CampfireTile, 1), "Bake Bread", 3, wheat, bread, 1, Req(wheat, 2));
            Set(campfire, "lifeTime", 40f);
            campfire.recipes[0].quantity = 2;
            Status(Prefab<MachineObject>(campfire, Definitions.kAttackableObjectLayer, false));

            ItemAsset egg = ById<ItemAsset>(584);

            // a showcase: a one-slot storage box that draws what it holds
            StorageAsset showcase = Placed(Item<StorageAsset>(587, "Showcase", 6), ShowcaseTile, 2);
            Set(showcase, "slots", 1);
            showcase.displayItemYBuffer = 0.3f;
            Showcase display = Prefab<Showcase>(showcase, Definitions.kAttackableObjectLayer, false);
            Scene.Set(display, "showItem", Child(display.gameObject, "ShowItem").AddComponent<SpriteRenderer>());

            // a locked chest: shows its loot, opens with its key
            LockedTreasureAsset chest = Placed(Item<LockedTreasureAsset>(588, "Treasure Chest", 20), ChestTile, 3);
            Flags(chest, "handsable");
            chest.drops = new[] { Drop(egg, 1f, 1, 2), Drop(adChest, 1f) };
            Prefab<TreasureChest>(chest, Definitions.kAttackableObjectLayer, false);
            TreasureKeyAsset key = Item<TreasureKeyAsset>(589, "Chest Key", 5);
            Set(key, "opens", new ObjectAsset[] { chest });

            // the resurrection stone (its id is the one MapController limits to one, on the surface), the ad chest placed
            ItemAsset resStone = Placed(Item<ItemAsset>(581, "Resurrection Stone", 30), ResStoneTile, 3);
            Prefab<ResurrectionStone>(resStone, Definitions.kAttackableObjectLayer, false);
            Placed(adChest, AdChestTile, 1);
            Flags(adChest, "handsable");
            Prefab<AdChest>(adChest, Definitions.kAttackableObjectLayer, false);

            foreach (ItemAsset a in new ItemAsset[] { fertilizer, bread, key })
            {
                Prefab<LootItem>(a, Definitions.kItemLayer, true, 0.5f);
            }
            foreach ((int tile, ItemAsset a) in new (int, ItemAsset)[] { (SprinklerTile, sprinkler), (ShowcaseTile, showcase), (ChestTile, chest), (ResStoneTile, resStone), (AdChestTile, adChest), (CampfireTile, campfire) })
            {
                objects.AddTile(tile, TileFor(a));
            }
            table.customCraftList.items = table.customCraftList.items.Concat(new[]
            {
                Recipe(40, fertilizer, 2, Req(wheat, 1), Req(stone, 1)),
                Recipe(41, sprinkler, 1, Req(stone, 3), Req(wood, 1)),
                Recipe(42, campfire, 1, Req(wood, 3), Req(stone, 1)),
                Recipe(45, showcase, 1, Req(wood, 4), Req(stone, 2)),
                Recipe(46, chest, 1, Req(wood, 6), Req(stone, 2)),
                Recipe(47, key, 1, Req(stone, 1), Req(wood, 1)),
                Recipe(48, resStone, 1, Req(stone, 5), Req(wood, 2)),
            }).ToArray();
        }

        static MachineAsset Machine(MachineAsset m, string recipe, int id, ObjectAsset holding, ObjectAsset product, int hours, params ItemRequirement[] required)
        {
            m.onSprite = Sprite.CreatePlaceholder(m.name + ".On");
            m.workingSprite = Sprite.CreatePlaceholder(m.name + ".Working");
            m.readySprite = Sprite.CreatePlaceholder(m.name + ".Ready");
            MachineRecipeAsset r = New<MachineRecipeAsset>(recipe);
            r.id = id;
            r.holdingItem = holding;
            r.required = required;
            r.productAsset = product;
            r.duration = hours;
            m.recipes = new[] { r };
            return m;
        }

        static void Status(MachineObject machine)
        {
            Scene.Set(machine, "statusImage", Child(machine.gameObject, "Status").AddComponent<SpriteRenderer>());
        }
    }
}
