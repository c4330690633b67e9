/*
 * Creates the game's data in code and wires it into the scene's controllers: ScriptableObject
 * assets for items, tools, weapons, food, placeables, resources, ground tiles, units, recipes,
 * spawn tables, offers, quests and skills, each with a placeholder sprite, plus the GameObject
 * prefabs that spawn them. Fill works in dependency order. It makes the assets that others refer
 * to first, then builds lists and tilesets from them, points the controllers at those lists, and
 * runs the per-area fills; only at the end does it give the shared item list its contents and
 * default every asset's null fields. Two static lists tie the helpers together: made records every
 * ScriptableObject that New creates, and items every ItemAsset that Item creates. Most fields are
 * set by name through Set and Scene.Set, and Set also converts plain values to the field's type.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using CreativeSpore.SuperTilemapEditor;
using EnergyBarToolkit;
using TMPro;
using UnityEngine;

namespace Host
{
    // The game data, as the project's asset files would have held it: a small set of items, tools, seeds, recipes,
    // machines, units, ground and object tiles with their brushes, spawn tables, quests and shop lists, with blank
    // placeholder sprites; their prefabs under EngineLoop.prefabRoot; and the scene fields that point at them.
    public static partial class GameData
    {
        public const int Floors = 6;        // the surface and five cave floors, one per cave wall kind of MapGenerator
        public const int MapSize = 200;     // MapGenerator.size; the tilemaps' GridWidth

        // object-layer tile ids (MapFloorObjectTile values)
        public const int TreeTile = 1, RockTile = 2, OreTile = 3, StairsDownTile = 110, StairsUpTile = 111,
            TableTile = 112, FurnaceTile = 113, BoxTile = 114, WheatTile = 115, WoodWallTile = 120;

        /// <summary>
        /// Every ScriptableObject made through New, in creation order. Fill's last loop walks it to
        /// replace null serialized fields with empty values.
        /// </summary>
        static List<ScriptableObject> made;
        /// <summary>
        /// Every asset made through Item, in creation order, including resources and ground tiles.
        /// Lookups by name or id search it, and at the end of Fill it becomes the item list's
        /// contents.
        /// </summary>
        static List<ItemAsset> items;
        /// <summary>
        /// Tool, Weapon and the fishing rod copy this into colliderOffset, so Fill sets it before
        /// the first of those calls.
        /// </summary>
        static Vector2 toolOffset;

        // Called by SceneBuilder.Build between EngineLoop.BeginSceneLoad() and EndSceneLoad(), after every controller and
        // panel exists (and before any Awake runs).
        // An item made so far, by its name (for the areas' data).
        static ItemAsset Named(string name)
        {
            // Compares the name that New gave each asset. First throws when nothing matches, and
            // with duplicate names the asset made earliest wins.
            return items.First(i => i.name == name);
        }

        /// <summary>
        /// Each call starts new made and items lists, so assets from an earlier call are neither
        /// looked up nor defaulted again.
        /// </summary>
        public static void Fill(Scene scene)
        {
            made = new List<ScriptableObject>();
            items = new List<ItemAsset>();
            Layers();
            // Passing true lets GetComponentInChildren also find a weapon on an inactive child.
            PlayerWeapon weaponPrefab = scene.game.playerPrefab != null ? scene.game.playerPrefab.GetComponentInChildren<PlayerWeapon>(true) : null;
            Transform actionSpot = weaponPrefab != null ? (Transform)Scene.Get(weaponPrefab, "actionSpot") : null;
            // Any missing link (no player prefab, no weapon, no actionSpot) ends in Vector2.zero.
            toolOffset = actionSpot != null ? (Vector2)actionSpot.localPosition : Vector2.zero;

            // ---- materials and loot ----
            ItemAsset wood = Stack(Item<ItemAsset>(1, "Wood", 1));
            // Materials take an id, a name and a price; Stack lets each stack to 99.
            ItemAsset stone = Stack(Item<ItemAsset>(2, "Stone", 1));
            ItemAsset ore = Stack(Item<ItemAsset>(3, "Iron Ore", 3));
            ItemAsset bar = Stack(Item<ItemAsset>(4, "Iron Bar", 8));
            ItemAsset gem = Stack(Item<ItemAsset>(5, "Gem", 20));
            ItemAsset wheat = Stack(Item<ItemAsset>(51, "Wheat", 2));

            // ---- tools (power, durability as baseHp) ----
            ToolAsset axe = Tool(10, "Wooden Axe", "axe", 2, 60, 5);
            // Tool's kind names the bool field it sets (axe, pick, shovel, hoe), followed by
            // power, durability and price. The iron pickaxe's power 3 equals the highest
            // minPowerRequired given to ground tiles below.
            ToolAsset pickaxe = Tool(11, "Wooden Pickaxe", "pick", 1, 60, 5);
            ToolAsset shovel = Tool(12, "Wooden Shovel", "shovel", 1, 60, 5);
            ToolAsset hoe = Tool(13, "Wooden Hoe", "hoe", 1, 60, 5);
            ToolAsset ironPickaxe = Tool(17, "Iron Pickaxe", "pick", 3, 150, 40);
            // Both filled buckets are tools of kind waterBucket, with durability 5 and 3 held as
            // baseHp.
            ToolAsset waterBucket = Tool(15, "Water Bucket", "waterBucket", 1, 5, 3);
            ToolAsset swampBucket = Tool(16, "Swamp Bucket", "waterBucket", 1, 3, 2);
            // The empty bucket is a plain item rather than a tool; waterFilled and swampFilled
            // point at the two filled tools.
            WaterBucketAsset bucket = Item<WaterBucketAsset>(14, "Bucket", 3);
            Flags(bucket, "bucket");
            bucket.waterFilled = waterBucket;
            bucket.swampFilled = swampBucket;

            // ---- weapons, arrows ----
            WeaponAsset sword = Weapon(20, "Wooden Sword", 3, 0.4f, 60, 10);
            // useArrow marks the bow. The arrow item made below carries the shot asset that it
            // fires.
            WeaponAsset bow = Weapon(21, "Wooden Bow", 2, 0.3f, 80, 15);
            Set(bow, "useArrow", true);
            // The shot is made with Obj, not Item, so it is kept out of the item list and the
            // loot-prefab loop; AmmoPrefab gives it a prefab later.
            AmmoAsset arrowShot = Obj<AmmoAsset>(23, "Arrow Shot", 0);
            arrowShot.damage = 2;
            arrowShot.duration = 1f;
            arrowShot.speed = 8f;
            arrowShot.deathOnCollision = true;
            ItemAsset arrow = Stack(Item<ItemAsset>(22, "Arrow", 1));
            arrow.arrow = true;
            arrow.ammoAsset = arrowShot;

            // ---- consumables, equipment ----
            FoodAsset apple = Stack(Item<FoodAsset>(30, "Apple", 2));
            // Restores 5 HP and 20 hunger, with an eatingCoolDown of 1.
            apple.food = true;
            Set(apple, "hpRecover", 5);
            Set(apple, "hungerRecover", 20);
            Set(apple, "eatingCoolDown", 1);
            MedKitAsset medKit = Stack(Item<MedKitAsset>(31, "Med Kit", 10));
            // Status value 5 for duration 4, with an eatingCoolDown of 5.
            medKit.medKit = true;
            Set(medKit, "statusValue", 5);
            Set(medKit, "duration", 4);
            Set(medKit, "eatingCoolDown", 5);
            HelmetAsset helmet = Item<HelmetAsset>(40, "Iron Helmet", 25);
            helmet.helmet = true;
            // Helmet defence is 1 and armour defence 2; only the armour gets the four body-part
            // sprites.
            Set(helmet, "defense", 1);
            ArmorAsset armor = Item<ArmorAsset>(41, "Iron Armor", 40);
            armor.armor = true;
            Set(armor, "defense", 2);
            armor.bodySprite = Sprite.CreatePlaceholder("Iron Armor.Body");
            armor.armSprite = Sprite.CreatePlaceholder("Iron Armor.Arm");
            armor.leftLegSprite = Sprite.CreatePlaceholder("Iron Armor.LeftLeg");
            armor.rightLegSprite = Sprite.CreatePlaceholder("Iron Armor.RightLeg");

            // ---- farming: a seed planted on tilled soil that grows while watered ----
            PlantAsset seed = Stack(Item<PlantAsset>(50, "Wheat Seed", 1));
            // Placed on Tilled and, through canPlantOnWetTilled, on wet tilled soil too. It grows
            // on TilledWatered, and each harvest gives 2 wheat with a 0.5 seed chance and removes
            // the plant.
            seed.placeable = true;
            seed.seed = true;
            Flags(seed, "handsable");
            seed.plantedOn = BrushType.Tilled;
            seed.canPlantOnWetTilled = true;
            seed.growOn = BrushType.TilledWatered;
            seed.harvestItem = wheat;
            seed.harvestQty = 2;
            seed.seedDropChance = 0.5f;
            seed.deadOnHarvest = true;
            // The object tileset adds tile WheatTile pointing at this seed's id.
            seed.mapObjectTileId = (MapFloorObjectTile)WheatTile;
            // Three growth stages of time 1 each, with sprites Wheat.Stage0 to Wheat.Stage2.
            seed.stages = Enumerable.Range(0, 3).Select(i => new PlantAsset.PlantStage { time = 1, sprite = Sprite.CreatePlaceholder("Wheat.Stage" + i) }).ToArray();
            seed.exp = 1;
            // The planted form is a PlantObject on the attackable layer with a solid collider,
            // which Prefab also stores as its collisionCollider.
            Prefab<PlantObject>(seed, Definitions.kAttackableObjectLayer, false);

            // ---- placeables: crafting table, furnace, storage box, stairs ----
            MachineAsset table = Placed(Item<MachineAsset>(60, "Crafting Table", 5), TableTile, 3);
            // The crafting table uses marker TableTile, takes 3 hits and costs 5; Placed also
            // flags it handsable.
            Prefab<CraftTable>(table, Definitions.kAttackableObjectLayer, false);
            MachineAsset furnace = Placed(Item<MachineAsset>(61, "Furnace", 12), FurnaceTile, 4);
            // Separate placeholder sprites for the furnace's on, working and ready states.
            furnace.onSprite = Sprite.CreatePlaceholder("Furnace.On");
            furnace.workingSprite = Sprite.CreatePlaceholder("Furnace.Working");
            furnace.readySprite = Sprite.CreatePlaceholder("Furnace.Ready");
            furnace.exp = 2;
            // One recipe, held on iron ore: 2 ore and 1 wood make one iron bar after duration 1.
            MachineRecipeAsset smelt = New<MachineRecipeAsset>("Smelt Iron");
            smelt.id = 1;
            smelt.holdingItem = ore;
            smelt.required = new[] { Req(ore, 2), Req(wood, 1) };
            smelt.productAsset = bar;
            smelt.duration = 1;
            furnace.recipes = new[] { smelt };
            // The furnace prefab gets a Status child with its own SpriteRenderer, stored as
            // statusImage.
            MachineObject furnaceObject = Prefab<MachineObject>(furnace, Definitions.kAttackableObjectLayer, false);
            Scene.Set(furnaceObject, "statusImage", Child(furnaceObject.gameObject, "Status").AddComponent<SpriteRenderer>());
            StorageAsset box = Placed(Item<StorageAsset>(62, "Wooden Box", 4), BoxTile, 3);
            // Ten slots, with held items shown 0.3 higher.
            Set(box, "slots", 10);
            box.displayItemYBuffer = 0.3f;
            Prefab<StorageBox>(box, Definitions.kAttackableObjectLayer, false);
            // Stairs down cost 10 and appear in the table list below. Stairs up cost 0, are in no
            // recipe here, and are reached through map.stairsUpAsset.
            ItemAsset stairsDown = Placed(Item<ItemAsset>(309, "Stairs Down", 10), StairsDownTile, 1);
            ItemAsset stairsUp = Placed(Item<ItemAsset>(310, "Stairs Up", 0), StairsUpTile, 1);
            // Both stairs get HoleDown prefabs with trigger colliders of size 1, and the flag sets
            // the direction.
            Hole(stairsDown, true);
            Hole(stairsUp, false);

            // ---- building: a wall (object-layer brush) and a floor tile (fills a dug hole) ----
            WallTileAsset wall = Stack(Item<WallTileAsset>(63, "Wood Wall", 1));
            // The wall is placed through the object tileset's WoodWall brush, takes 3 hits, and is
            // flagged axeable and pickable.
            wall.placeable = true;
            wall.wallTile = true;
            wall.fillType = WallBrushType.WoodWall;
            wall.baseHp = 3;
            Flags(wall, "axeable", "pickable");
            TileAsset floor = Stack(Item<TileAsset>(64, "Wood Floor", 1));
            // WoodFloor is a ground brush. Its ground tile drops this item back, as set after the
            // ground list.
            floor.placeable = true;
            floor.tile = true;
            floor.fillType = BrushType.WoodFloor;

            // ---- resources on the object layer (tiles, no GameObject) ----
            ResourceAsset tree = Resource(70, "Tree", TreeTile, 3, 0, "handsable", "axeable");
            // Min and max drops are both 2, drawn from wood at chance 1 in quantities of 1 to 2,
            // apple at 0.15 and seed at 0.15.
            Loot(tree, 2, 2, Drop(wood, 1f, 1, 2), Drop(apple, 0.15f), Drop(seed, 0.15f));
            // Rock takes 3 hits, needs power 1, is pickable, and drops 1 to 2 rolls of stone.
            ResourceAsset rock = Resource(71, "Rock", RockTile, 3, 1, "pickable");
            Loot(rock, 1, 2, Drop(stone, 1f, 1, 2));
            // The ore rock takes 4 hits and always gives one roll: iron ore at 1 in 1 to 2, or
            // stone at 0.5.
            ResourceAsset oreRock = Resource(72, "Iron Ore Rock", OreTile, 4, 1, "pickable");
            Loot(oreRock, 1, 1, Drop(ore, 1f, 1, 2), Drop(stone, 0.5f));
            // The two hole resources use their enum values as tile ids, with 1 hit, no power and
            // no tool flags. The object tileset gives their tiles HoleDown prefabs.
            ResourceAsset holeDown = Resource(73, "Hole Down", (int)MapFloorObjectTile.HoleDown, 1, 0);
            ResourceAsset pitUp = Resource(74, "Pit Up", (int)MapFloorObjectTile.HoleUp, 1, 0);
            // Tile 0 with 2 to 3 drops of wood, stone, gem or med kit; the promo controller
            // receives it below.
            ResourceAsset adChest = Resource(75, "Ad Chest", 0, 1, 0);
            Loot(adChest, 2, 3, Drop(wood, 1f, 3, 5), Drop(stone, 1f, 3, 5), Drop(gem, 0.2f), Drop(medKit, 0.3f));

            // ---- ground tiles: one TileMapTileAsset per brush, found through the tile parameter "objectAsset" ----
            BrushChance[] toHole = To(BrushType.Shoveled);
            // Each ground tile gives brush, tile kind, hits, minimum power, what digging turns it
            // into (null means not diggable) and tool flags. Rubble and gravel dig to Shoveled at
            // 0.5; rock and stone break into rubble and gravel; the cave rocks, deep rock, magma
            // and crystal break to Blank.
            List<TileMapTileAsset> ground = new List<TileMapTileAsset>
            {
                Ground(BrushType.Grass, TypeTile.Grass, 2, 0, toHole, "shovelable", "hoeable"),
                Ground(BrushType.Dirt, TypeTile.Dirt, 2, 0, toHole, "shovelable", "hoeable"),
                Ground(BrushType.Meadow, TypeTile.Meadow, 2, 0, toHole, "shovelable", "hoeable"),
                Ground(BrushType.Sand, TypeTile.Sand, 2, 0, toHole, "shovelable", "hoeable"),
                Ground(BrushType.Blank, TypeTile.CaveFloor, 2, 0, toHole, "shovelable", "hoeable"),
                Ground(BrushType.Rubble, TypeTile.Rubble, 2, 0, To(BrushType.Shoveled, 0.5f), "shovelable"),
                Ground(BrushType.Gravel, TypeTile.Gravel, 2, 0, To(BrushType.Shoveled, 0.5f), "shovelable"),
                Ground(BrushType.Shoveled, TypeTile.Hole, 1, 0, To(BrushType.Tilled), "hoeable"),
                Ground(BrushType.Tilled, TypeTile.Tilled, 1, 0, To(BrushType.Dirt), "shovelable"),
                Ground(BrushType.TilledWatered, TypeTile.Watered, 1, 0, To(BrushType.Dirt), "shovelable"),
                Ground(BrushType.WoodFloor, TypeTile.Floor, 2, 0, toHole, "shovelable", "axeable"),
                Ground(BrushType.Water, TypeTile.Water, 5, 0, null),
                Ground(BrushType.Swamp, TypeTile.Swamp, 3, 0, null),
                Ground(BrushType.Cliff, TypeTile.Cliff, 1, 0, null),
                Ground(BrushType.Bedrock, TypeTile.Bedrock, 1, 0, null),
                Ground(BrushType.Rock, TypeTile.Rock, 3, 1, To(BrushType.Rubble), "pickable"),
                Ground(BrushType.Stone, TypeTile.Stone, 4, 1, To(BrushType.Gravel), "pickable"),
                Ground(BrushType.CaveRock, TypeTile.CaveRock, 3, 1, To(BrushType.Blank), "pickable"),
                Ground(BrushType.CaveStone, TypeTile.CaveStone, 4, 1, To(BrushType.Blank), "pickable"),
                Ground(BrushType.DeepRock, TypeTile.DeepRock, 5, 2, To(BrushType.Blank), "pickable"),
                Ground(BrushType.Magma, TypeTile.Magma, 6, 3, To(BrushType.Blank), "pickable"),
                Ground(BrushType.CrystalRock, TypeTile.Crystal, 6, 3, To(BrushType.Blank), "pickable"),
            };
            // Digging up a wood floor returns the floor item.
            Loot(ground.First(g => g.myBrush == BrushType.WoodFloor), 1, 1, Drop(floor, 1f));
            foreach (TileMapTileAsset g in ground.Where(g => g.Pickable))
            {
                // Every pickable ground tile drops stone at 1, ore at 0.3 for Stone or minPower
                // above 1 and 0.05 otherwise, and gem at 0.2 for crystal rock only. For example,
                // Rock (minPower 1) gets ore at 0.05, while DeepRock (minPower 2) gets 0.3. Loot's
                // filter removes the gem entry wherever its chance is 0.
                Loot(g, 1, 1, Drop(stone, 1f), Drop(ore, g.myBrush == BrushType.Stone || g.MinPowerRequired > 1 ? 0.3f : 0.05f), Drop(gem, g.myBrush == BrushType.CrystalRock ? 0.2f : 0f));
            }

            // ---- units ----
            UnitAsset slime = Unit(100, "Slime", 5, 1f, 1, 2, 2);
            // Min 0 and max 1 drops, from apple or seed at 0.5 each.
            Loot(slime, 0, 1, Drop(apple, 0.5f), Drop(seed, 0.5f));
            // The skeleton has 10 HP, speed 1.5, damage 2 to 3 and 4 exp, and drops 1 to 3 arrows,
            // ore at 0.3 or an iron bar at 0.1.
            UnitAsset skeleton = Unit(101, "Skeleton", 10, 1.5f, 2, 3, 4);
            Loot(skeleton, 1, 1, Drop(arrow, 1f, 1, 3), Drop(ore, 0.3f), Drop(bar, 0.1f));
            UnitAssetList units = New<UnitAssetList>("UnitAssetList");
            // Exactly these two, in this order; FillOnline reads them by index.
            units.items = new[] { slime, skeleton };

            // ---- recipes: hand crafting (found by trying materials) and the crafting table's list ----
            CraftingRecipeAssetList hand = New<CraftingRecipeAssetList>("HandCraftList");
            // The hand list holds the crafting table from 5 wood and a med kit from 2 wheat and 1
            // apple.
            hand.items = new[]
            {
                Recipe(1, table, 1, Req(wood, 5)),
                Recipe(2, medKit, 1, Req(wheat, 2), Req(apple, 1)),
            };
            AllCraftAssetList all = New<AllCraftAssetList>("AllCraftAssetList");
            // The all-recipes list shares the hand list's array rather than a copy.
            all.items = hand.items;
            CustomCraftingRecipeAssetList tableList = New<CustomCraftingRecipeAssetList>("CraftingTableList");
            // Each recipe gives quantity 1, except arrows (5), walls (2) and floors (2).
            tableList.items = new[]
            {
                Recipe(10, axe, 1, Req(wood, 3)),
                Recipe(11, pickaxe, 1, Req(wood, 3)),
                Recipe(12, shovel, 1, Req(wood, 3)),
                Recipe(13, hoe, 1, Req(wood, 3)),
                Recipe(14, sword, 1, Req(wood, 4)),
                Recipe(15, bow, 1, Req(wood, 5)),
                Recipe(16, arrow, 5, Req(wood, 1), Req(stone, 1)),
                Recipe(17, box, 1, Req(wood, 8)),
                Recipe(18, wall, 2, Req(wood, 2)),
                Recipe(19, floor, 2, Req(wood, 1)),
                Recipe(20, furnace, 1, Req(stone, 10)),
                Recipe(21, bucket, 1, Req(bar, 1)),
                Recipe(22, ironPickaxe, 1, Req(bar, 3), Req(wood, 2)),
                Recipe(23, helmet, 1, Req(bar, 2)),
                Recipe(24, armor, 1, Req(bar, 4)),
                Recipe(25, stairsDown, 1, Req(wood, 10), Req(stone, 5)),
            };
            table.customCraftList = tableList;

            // ---- loot forms: every other item drops as a LootItem on the item layer ----
            AmmoPrefab(arrowShot);
            // Gives a LootItem prefab, on the item layer with a trigger, to every item made so far
            // that lacks one, except resources and ground tiles. The seed, placeables and stairs
            // already have prefabs and are skipped; items made later by the area fills are not
            // reached.
            foreach (ItemAsset a in items.Where(a => a.prefab == null && !(a is ResourceAsset) && !(a is TileMapTileAsset)))
            {
                Prefab<LootItem>(a, Definitions.kItemLayer, true, 0.5f);
            }

            // ---- lists ----
            ItemAssetList itemList = New<ItemAssetList>("ItemAssetList");
            ResourceAssetList resources = New<ResourceAssetList>("ResourceAssetList");
            // Holds the six resources made so far: tree, rock, ore rock, hole down, pit up and ad
            // chest.
            resources.items = items.OfType<ResourceAsset>().ToArray();
            AmmoAssetList ammo = New<AmmoAssetList>("AmmoAssetList");
            ammo.items = new[] { arrowShot };

            // ---- spawn tables, one per floor: resources by brush (with a "nothing" weight, so that a floor holds fewer than the
            // 700 objects up to which RegenResources regrows it), a day and a night monster ----
            WorldSpawnAsset world = New<WorldSpawnAsset>("WorldSpawnAsset");
            // One spawn table per floor, indexed by floor number.
            world.spawns = new FloorSpawnAsset[Floors];
            // Floor 0 has limit 6, with slime by day and skeleton at night. On grass the weights
            // are nothing 0.9885, tree 0.008, rock 0.0015 and hole down 0.002, which sum to 1.
            world.spawns[0] = Floor("Floor0", 6, slime, skeleton,
                Res(BrushType.Grass, 0.9885f, (tree, 0.008f), (rock, 0.0015f), (holeDown, 0.002f)),
                Res(BrushType.Dirt, 0.97f, (tree, 0.02f), (rock, 0.01f)),
                Res(BrushType.Meadow, 0.97f, (tree, 0.03f)),
                Res(BrushType.Sand, 0.995f, (rock, 0.005f)),
                Res(BrushType.Rubble, 0.9f, (rock, 0.1f)),
                Res(BrushType.Gravel, 0.9f, (rock, 0.05f), (oreRock, 0.05f)));
            // Cave floors 1 to 5 have limit 8. Slime is the day unit on floors 1 and 2 and
            // skeleton from floor 3, where day and night match and Floor makes a single spawn. Ore
            // rock on bare cave floor rises with depth: 0.012 on floor 1 and 0.028 on floor 5.
            for (int f = 1; f < Floors; f++)
            {
                world.spawns[f] = Floor("Floor" + f, 8, f < 3 ? slime : skeleton, skeleton,
                    Res(BrushType.Blank, 0.975f, (rock, 0.012f), (oreRock, 0.008f + 0.004f * f)),
                    Res(BrushType.Gravel, 0.87f, (rock, 0.05f), (oreRock, 0.08f)));
            }

            // ---- the map: tilesets, per-floor tilemaps, waiting areas ----
            MapController map = scene.Get<MapController>();
            // One brush and one tile per ground asset, each tile pointing back at its asset's id.
            Tileset groundSet = GroundTileset(ground);
            // A single object tileset serves every floor, so tiles added to it later reach all
            // floors.
            Tileset objectSet = ObjectTileset(tree, rock, oreRock, holeDown, pitUp, stairsDown, stairsUp, table, furnace, box, seed, wall);
            // An existing generator is reused; otherwise one is added to the map object.
            MapGenerator generator = scene.Get<MapGenerator>() ?? map.gameObject.AddComponent<MapGenerator>();
            generator.size = MapSize;
            map.mapGen = generator;
            GameObject[] containers = new GameObject[Floors];
            map.map = new Tilemap[Floors];
            map.floorObjectLayer = new Tilemap[Floors];
            // Each floor gets a container holding a ground tilemap and an object tilemap, both 200
            // by 200 cells.
            for (int f = 0; f < Floors; f++)
            {
                containers[f] = Child(map.gameObject, "Floor" + f);
                map.map[f] = NewTilemap(containers[f], "Map" + f, groundSet, MapSize);
                map.floorObjectLayer[f] = NewTilemap(containers[f], "FloorObjects" + f, objectSet, MapSize);
            }
            Scene.Set(map, "floorContainer", containers);
            // Area reuses an existing tilemap rather than replacing it and gives it 20 by 20
            // bounds. The four areas sit 30 units apart, from x 300 to 390.
            map.arenaMap = Area(map, map.arenaMap, "ArenaMap", groundSet, new Vector2(300, 0));
            map.arenaWaitingArea = Area(map, map.arenaWaitingArea, "ArenaWaitingArea", groundSet, new Vector2(330, 0));
            map.dungeonWaitingArea = Area(map, map.dungeonWaitingArea, "DungeonWaitingArea", groundSet, new Vector2(360, 0));
            map.pvpArenaWaitingArea = Area(map, map.pvpArenaWaitingArea, "PVPArenaWaitingArea", groundSet, new Vector2(390, 0));
            // FillOnline, called later in Fill, sets these three again to (340,8), (370,8) and
            // (400,8), so those later values are the ones that remain.
            Set(map, "arenaStartPosition", new Vector2(310, 10));
            Set(map, "dungeonStartPosition", new Vector2(370, 10));
            Set(map, "pvpArenaStartPosition", new Vector2(400, 10));
            map.items = itemList;
            map.spawnList = world;
            map.stairsUpAsset = stairsUp;
            // Bit masks of one layer each: walls and the map block walking, and attackable objects
            // count as object collisions.
            map.unwalkableMask = 1 << Definitions.kMap;
            map.objectsCollisonMask = 1 << Definitions.kAttackableObjectLayer;

            WorldStateController state = scene.Get<WorldStateController>();
            // The world state holds the same list objects as the map, so later appends by the area
            // fills are seen by both.
            state.spawnAssetList = world;
            state.itemAssetList = itemList;
            state.resourceAssetList = resources;
            state.unitAssetList = units;
            state.ammoAssetList = ammo;

            // ---- the other controllers' data ----
            scene.Get<HotKeyController>().itemsList = itemList;
            UI_Discovery discovery = scene.Get<UI_Discovery>();
            // Only set when the scene has a discovery panel; the promo, bundle, arena and arena UI
            // steps below are optional in the same way.
            if (discovery != null) Scene.Set(discovery, "itemsList", itemList);
            Scene.Set(scene.Get<CraftingController>(), "handCraftList", hand);
            Scene.Set(scene.Get<CraftableController>(), "allRecipes", all);
            // A character asset with three hair styles and three faces.
            scene.Get<CharacterCreator>().playerAsset = Character();
            Levels(scene.Get<LevelController>());
            // The shop offers sword, helmet, wood, table, seed, hoe and bucket, priced in coins or
            // gems.
            Shop(scene.Get<IAPController>(), gem, wood, seed, hoe, sword, helmet, table, bucket);
            // The iron bar is passed in as the quest controller's gem replacement.
            Quests(scene.Get<QuestController>(), gem, bar, wood, stone, ore, seed, ironPickaxe);
            GiftsSpinnerAsset gifts = New<GiftsSpinnerAsset>("GiftsSpinnerAsset");
            // A single day with six gifts.
            gifts.days = new[]
            {
                new GiftsSpinnerAsset.SpinSet { gifts = new[] { Gift(wood, 10), Gift(stone, 10), Gift(apple, 3), Gift(seed, 3), Gift(gem, 1), Gift(medKit, 1) } },
            };
            scene.Get<SpinController>().gifts = gifts;
            // A stats event on slime kills: 9 required, summoning a skeleton after a 1-second
            // delay.
            StatsEventAsset summon = New<StatsEventAsset>("SlimeKills");
            summon.kill = slime;
            summon.required = 9;
            summon.summon = skeleton;
            summon.summonDelay = 1f;
            StatsEventAssetList track = New<StatsEventAssetList>("StatsEventAssetList");
            track.items = new[] { summon };
            Scene.Set(scene.Get<StatsController>(), "track", track);
            PromoController promo = scene.Get<PromoController>();
            if (promo != null) Scene.Set(promo, "adChest", adChest);
            BundleSaleController bundle = scene.Get<BundleSaleController>();
            if (bundle != null) Scene.Set(bundle, "bundle", new[] { Req(gem, 5), Req(medKit, 2), Req(sword, 1) });
            // Left empty here and shared by the arena controller and UI_Arena; FillOnline fills
            // its items.
            ArenaAssetList arenas = New<ArenaAssetList>("ArenaAssetList");
            arenas.items = new ArenaAsset[0];
            if (scene.Get<ArenaController>() != null) Scene.Set(scene.Get<ArenaController>(), "arenas", arenas);
            if (scene.Get<UI_Arena>() != null) Scene.Set(scene.Get<UI_Arena>(), "arenas", arenas);

            // the player's own asset (light radius, sounds) on the player prefab
            ObjectAsset playerAsset = Obj<ObjectAsset>(99, "Player", 0);
            // The player asset has id 99 and 100 HP, and is used only when the player prefab has
            // no asset of its own.
            playerAsset.baseHp = 100;
            PlayerController player = scene.game.playerPrefab != null ? scene.game.playerPrefab.GetComponent<PlayerController>() : null;
            if (player != null && player.asset == null) player.asset = playerAsset;

            // Each area's own data (host/GameData.<Area>.cs), then the item list holds every item made.
            FillUnits(scene);
            // The order matters: FillOnline looks items up by name, and FillPlayer looks them up
            // by id and through the map's object layer, all of which are made above.
            FillQuests(scene);
            FillShop(scene);
            FillPlaceables(scene);
            FillOnline(scene);
            FillInventory(scene);
            FillPlayer(scene);

            // Every item made by Fill and the area fills, in creation order.
            itemList.items = items.ToArray();
            // Registers the damage-text and effect pools.
            Pools();
            foreach (ScriptableObject so in made)
            {
                // Runs last so that it only fills fields that no earlier step set.
                UnityDefaults(so);
            }
        }

        // ------------------------------------------------------------------ assets

        static T New<T>(string name) where T : ScriptableObject
        {
            // Every asset created this way is recorded in made, which is what lets UnityDefaults
            // reach it.
            T so = ScriptableObject.CreateInstance<T>();
            so.name = name;
            made.Add(so);
            return so;
        }

        // Each item's description, its English text (the key it is translated by).
        static readonly Dictionary<string, string> descriptions = new Dictionary<string, string>
        {
            { "Wood", "A log for building and crafting." },
            { "Stone", "A stone for building and crafting." },
            { "Iron Ore", "Smelt it into iron bars in a furnace." },
            { "Iron Bar", "Smelted iron for tools and armor." },
            { "Gem", "A precious stone, paid for rare goods." },
            { "Wheat", "Grain for bread and for animals." },
            { "Wooden Axe", "Chops trees." },
            { "Wooden Pickaxe", "Breaks rocks." },
            { "Wooden Shovel", "Digs the ground." },
            { "Wooden Hoe", "Tills the soil for seeds." },
            { "Iron Pickaxe", "Breaks rocks and iron ore." },
            { "Water Bucket", "Waters tilled soil." },
            { "Swamp Bucket", "Holds swamp water." },
            { "Bucket", "Fill it with water." },
            { "Wooden Sword", "A simple sword." },
            { "Wooden Bow", "Shoots arrows." },
            { "Arrow", "Ammunition for bows." },
            { "Apple", "Restores health and hunger." },
            { "Med Kit", "Heals over time." },
            { "Iron Helmet", "Protects the head." },
            { "Iron Armor", "Protects the body." },
            { "Wheat Seed", "Plant it on tilled soil and water it." },
            { "Crafting Table", "Crafts tools and more." },
            { "Furnace", "Smelts ore into bars." },
            { "Wooden Box", "Stores items." },
            { "Stairs Down", "Leads to the floor below." },
            { "Stairs Up", "Leads to the floor above." },
            { "Wood Wall", "A wall to build with." },
            { "Wood Floor", "A floor to build with." },
            { "Repair Kit", "Mends the weapon it is dropped on." },
            { "Ring of Vigor", "Regenerates health." },
            { "Wooden Shield", "Adds defense." },
            { "Cursed Ring", "Once worn, it cannot come off." },
            { "Arena Medal", "Won in the arena, paid to its merchant." },
            { "Fertilizer", "Makes a plant grow a stage." },
            { "Sprinkler", "Waters the tiles around it." },
            { "Bread", "Restores health and hunger." },
            { "Campfire", "Bakes bread, then burns out." },
            { "Showcase", "Shows the item it holds." },
            { "Treasure Chest", "Opens with a chest key." },
            { "Chest Key", "Opens a treasure chest." },
            { "Resurrection Stone", "You come back here after death." },
            { "Egg", "Hatch it in an incubator." },
            { "Feeder", "Feeds the chickens." },
            { "Incubator", "Hatches eggs." },
            { "Apprentice Staff", "Casts magic bolts." },
            { "Ember Blade", "A burning blade." },
            { "Haste Potion", "Faster for a while." },
            { "Iron Skin Potion", "More defense for a while." },
            { "Regen Potion", "Regenerates health for a while." },
            { "Antidote", "Cures poison." },
            { "Heart Fruit", "Raises maximum health." },
            { "Antidote Ring", "Protects from poison." },
            { "Horse Saddle", "Rides a horse on the surface." },
            { "Pup Whistle", "Calls a pup to fight with you." },
            { "Fishing Rod", "Fishes in water." },
            { "Fish", "Restores hunger." },
            { "Recipe Page", "Teaches recipes." },
            { "Market Stall", "Merchants settle at it." },
            { "Feather", "A chicken's feather." },
            { "Pet Collar", "Makes a chicken your pet." },
            { "Pet Chicken", "Your pet chicken." },
            { "Chicken Lure", "Chickens follow you." },
        };

        static T Obj<T>(int id, string name, int price) where T : ObjectAsset
        {
            // Every asset starts with 1 HP, its name as title key and a placeholder sprite named
            // after it. The description is looked up by name, and a name missing from the table
            // leaves descKey null at this point.
            T a = New<T>(name);
            a._id = id;
            a.titleKey = name;
            descriptions.TryGetValue(name, out a.descKey);
            a.sprite = Sprite.CreatePlaceholder(name);
            a.sellValue = price;
            a.baseHp = 1;
            return a;
        }

        // An item of the item list; its loot form (what LootSpawn drops) is a LootItem unless a prefab is made for it.
        static T Item<T>(int id, string name, int price) where T : ItemAsset
        {
            // Items start unstackable at stack size 1, and Stack raises this. Each item is added
            // to items, so lookups and the final item list include it.
            T a = Obj<T>(id, name, price);
            a.stackSize = 1;
            items.Add(a);
            return a;
        }

        static T Stack<T>(T a) where T : ItemAsset
        {
            // Stack size 99 for every stackable item.
            a.stackable = true;
            a.stackSize = 99;
            return a;
        }

        static ToolAsset Tool(int id, string name, string kind, int power, int durability, int price)
        {
            // Durability is stored as baseHp, and kind is the name of the bool field set to true.
            ToolAsset t = Item<ToolAsset>(id, name, price);
            t.tool = true;
            t.baseHp = durability;
            Set(t, kind, true);
            Set(t, "power", power);
            t.colliderOffset = toolOffset;
            return t;
        }

        static WeaponAsset Weapon(int id, string name, int power, float range, int durability, int price)
        {
            // Every weapon gives 1 Combat exp and uses the actionSpot offset.
            WeaponAsset w = Item<WeaponAsset>(id, name, price);
            w.weapon = true;
            w.baseHp = durability;
            w.exp = 1;
            w.expType = LevelSkills.Combat;
            Set(w, "power", power);
            Set(w, "range", range);
            w.colliderOffset = toolOffset;
            return w;
        }

        // A placed object: its marker tile on the object layer, its hits to break.
        static T Placed<T>(T a, int markerTile, int hp) where T : ItemAsset
        {
            // The marker tile is what the object tileset maps back to this asset's id; hp is the
            // number of hits needed to break it.
            a.placeable = true;
            a.mapObjectTileId = (MapFloorObjectTile)markerTile;
            a.baseHp = hp;
            if (a is MachineAsset || a is StorageAsset)
            {
                Flags(a, "handsable");      // used (opened, emptied) with a bare hand
            }
            return a;
        }

        static ResourceAsset Resource(int id, string name, int tile, int hits, int minPower, params string[] tools)
        {
            // Resources cost 0 and cannot be sold; they live as object-layer tiles flagged
            // noObjectLoad. They start with no drops until Loot sets them.
            ResourceAsset r = Item<ResourceAsset>(id, name, 0);
            r.tileId = (MapFloorObjectTile)tile;
            r.baseHp = hits;
            r.sellable = false;
            Set(r, "noObjectLoad", true);
            Set(r, "minPowerRequired", minPower);
            Flags(r, tools);
            r.drops = new ItemDrop[0];
            return r;
        }

        static TileMapTileAsset Ground(BrushType brush, TypeTile kind, int hits, int minPower, BrushChance[] digTo, params string[] tools)
        {
            // Ids are 1000 plus the brush's enum value, and names are Tile. followed by the brush
            // name.
            TileMapTileAsset g = Item<TileMapTileAsset>(1000 + (int)brush, "Tile." + brush, 0);
            g.myBrush = brush;
            g.myTile = kind;
            g.baseHp = hits;
            g.sellable = false;
            // A null digTo marks the tile as not diggable and stores an empty array, so digToBrush
            // is never null.
            g.diggable = digTo != null;
            g.digToBrush = digTo ?? new BrushChance[0];
            g.drops = new ItemDrop[0];
            Set(g, "noObjectLoad", true);
            Set(g, "minPowerRequired", minPower);
            Flags(g, tools);
            return g;
        }

        static BrushChance[] To(BrushType brush, float chance = 1f)
        {
            return new[] { new BrushChance { type = brush, chance = chance } };
        }

        static void Loot(ObjectAsset a, int min, int max, params ItemDrop[] drops)
        {
            // Entries with chance 0 or less are removed before storing.
            drops = drops.Where(d => d.chance > 0f).ToArray();
            // Only resources, ground tiles and units take loot; any other asset type passed in is
            // left unchanged.
            if (a is ResourceAsset r) { r.minDrop = min; r.maxDrop = max; r.drops = drops; }
            else if (a is TileMapTileAsset t) { t.minDrop = min; t.maxDrop = max; t.drops = drops; }
            else if (a is UnitAsset u) { u.minDrop = min; u.maxDrop = max; u.drops = drops; }
        }

        static ItemDrop Drop(ObjectAsset item, float chance, int minQty = 1, int maxQty = 1)
        {
            // The quantity defaults to exactly 1.
            return new ItemDrop { item = item, chance = chance, minQty = minQty, maxQty = maxQty };
        }

        static ItemRequirement Req(ObjectAsset item, int quantity)
        {
            return new ItemRequirement { item = item, quantity = quantity };
        }

        static CraftingRecipeAsset Recipe(int id, ObjectAsset product, int quantity, params ItemRequirement[] required)
        {
            // The recipe is named Craft. followed by the product name; its required array is
            // stored as passed.
            CraftingRecipeAsset r = New<CraftingRecipeAsset>("Craft." + product.name);
            r.id = id;
            r.productAsset = product;
            r.quantity = quantity;
            r.required = required;
            return r;
        }

        static GiftsSpinnerAsset.GiftSlot Gift(ObjectAsset item, int qty)
        {
            return new GiftsSpinnerAsset.GiftSlot { gift = item, qty = qty };
        }

        static FloorSpawnAsset.TileSpawn Res(BrushType brush, float nothing, params (ObjectAsset asset, float chance)[] spawns)
        {
            // The listed spawns come first, then one entry with a null asset whose chance is the
            // nothing weight. For example, Res(Sand, 0.995, (rock, 0.005)) gives rock 0.005 and
            // nothing 0.995.
            return new FloorSpawnAsset.TileSpawn
            {
                brushType = brush,
                spawn = spawns.Select(s => new FloorSpawnAsset.ResourceSpawn { asset = s.asset, chance = s.chance })
                    .Append(new FloorSpawnAsset.ResourceSpawn { asset = null, chance = nothing }).ToArray(),
            };
        }

        static FloorSpawnAsset Floor(string name, int limit, UnitAsset day, UnitAsset night, params FloorSpawnAsset.TileSpawn[] tiles)
        {
            FloorSpawnAsset f = New<FloorSpawnAsset>(name);
            f.limit = limit;
            // When day and night are the same unit, there is one spawn at chance 1 by day and
            // night. Otherwise the day unit has chance 1 and nightChance 0.3, and the night unit
            // has chance 0 and nightChance 1. npcSpawns is always empty.
            f.spawns = day == night
                ? new[] { new FloorSpawnAsset.UnitSpawn { asset = day, chance = 1f, nightChance = 1f } }
                : new[] { new FloorSpawnAsset.UnitSpawn { asset = day, chance = 1f, nightChance = 0.3f }, new FloorSpawnAsset.UnitSpawn { asset = night, chance = 0f, nightChance = 1f } };
            f.npcSpawns = new FloorSpawnAsset.UnitSpawn[0];
            f.tileSpawn = tiles;
            return f;
        }

        static UnitAsset Unit(int id, string name, int hp, float speed, int minDamage, int maxDamage, int exp)
        {
            // Every unit sees 4 units away, attacks only the player layer, collides with
            // attackable objects, has attack range 0.9 and attack speed 1.2, and despawns after
            // 120.
            UnitAsset u = Obj<UnitAsset>(id, name, 0);
            u.baseHp = hp;
            u.exp = exp;
            u.expType = LevelSkills.Combat;
            u.minDamage = minDamage;
            u.maxDamage = maxDamage;
            u.sightRange = 4f;
            u.attackLayers = 1 << Definitions.kPlayerLayer;
            u.collisionLayers = 1 << Definitions.kAttackableObjectLayer;
            Set(u, "moveSpeed", speed);
            Set(u, "attackRange", 0.9f);
            Set(u, "attackSpeed", 1.2f);
            Set(u, "despawnTimer", 120f);
            u.drops = new ItemDrop[0];
            // The Attack event sits at 0.2 seconds, halfway through the 0.4-second clip.
            AnimationClip attack = new AnimationClip { name = name + ".Attack", length = 0.4f };
            attack.AddEvent(new AnimationEvent { functionName = "Attack", time = 0.2f });
            u.animController = new RuntimeAnimatorController { name = name + ".Controller" };
            u.animController.BindClip("Attack", attack);
            // UnitPrefab copies animController and sprite, so both must be set before it runs.
            UnitPrefab(u);
            return u;
        }

        static void Flags(ObjectAsset a, params string[] names)
        {
            foreach (string n in names)
            {
                // Each name is a bool field set to true; Set converts the value for any non-bool
                // field type.
                Set(a, n, true);
            }
        }

        // Sets a serialized field by name, converting a plain value to the field's type (ObscuredInt, LayerMask, ...).
        static void Set(object target, string field, object value)
        {
            // Reads the field's current value only to learn its runtime type.
            object current = Scene.Get(target, field);
            if (current != null && value != null && current.GetType() != value.GetType())
            {
                // For example, an int value going into an ObscuredInt field is converted through
                // that type's op_Implicit from int. When the current value is null, the types
                // already match, or no such operator exists, the value is passed on unchanged.
                MethodInfo op = current.GetType().GetMethod("op_Implicit", new[] { value.GetType() });
                if (op != null) value = op.Invoke(null, new[] { value });
            }
            Scene.Set(target, field, value);
        }

        // What Unity's serializer leaves in an asset: empty strings, arrays and lists rather than null.
        static void UnityDefaults(object o)
        {
            // Walks from the runtime type up to, but not including, ScriptableObject; DeclaredOnly
            // makes each level list only its own fields.
            for (Type t = o.GetType(); t != null && t != typeof(ScriptableObject); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    // Skips fields Unity does not serialize (private without SerializeField, or
                    // NonSerialized), readonly fields, and any field that already holds a value.
                    if ((!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) || f.IsInitOnly || f.IsNotSerialized || f.GetValue(o) != null)
                    {
                        continue;
                    }
                    // Strings become empty, arrays become zero-length arrays of their element
                    // type, and List<T> fields become new empty lists; other null fields stay
                    // null.
                    if (f.FieldType == typeof(string)) f.SetValue(o, "");
                    else if (f.FieldType.IsArray) f.SetValue(o, Array.CreateInstance(f.FieldType.GetElementType(), 0));
                    else if (f.FieldType.IsGenericType && f.FieldType.GetGenericTypeDefinition() == typeof(List<>)) f.SetValue(o, Activator.CreateInstance(f.FieldType));
                }
            }
        }

        // ------------------------------------------------------------------ prefabs

        static GameObject Child(GameObject parent, string name)
        {
            GameObject go = new GameObject(name);
            // Passing false keeps the child's local values, so it starts at its parent's origin
            // until it is moved.
            go.transform.SetParent(parent.transform, false);
            return go;
        }

        static GameObject PrefabObject(string name, int layer)
        {
            GameObject go = new GameObject(name);
            go.layer = layer;
            // Every prefab root lives under EngineLoop.prefabRoot.
            go.transform.SetParent(EngineLoop.prefabRoot, false);
            return go;
        }

        // The prefab of an asset: an Objects component on the root with its collider, its sprite on a child.
        static T Prefab<T>(ObjectAsset asset, int layer, bool trigger, float size = 0.8f) where T : Objects
        {
            GameObject go = PrefabObject(asset.name, layer);
            BoxCollider2D col = go.AddComponent<BoxCollider2D>();
            col.size = new Vector2(size, size);
            // Loot gets a 1.4 square trigger instead of the size argument.
            if (typeof(T) == typeof(LootItem)) col.size = new Vector2(1.4f, 1.4f);     // loot drifts up to half a cell: its trigger meets a player anywhere on its cell
            col.isTrigger = trigger;
            GameObject sprite = Child(go, "Sprite");
            // The sprite child shares the root's layer.
            sprite.layer = layer;
            T o = go.AddComponent<T>();
            o.asset = asset;
            o.myTransform = go.transform;
            o.spriteTransform = sprite.transform;
            o.sprite = sprite.AddComponent<SpriteRenderer>();
            // Unlike Still and AmmoPrefab, Prefab shows the asset's own sprite.
            o.sprite.sprite = asset.ItemSprite;
            o.myCollider = col;
            // Placed objects and plants also store the root collider as their collisionCollider.
            if (o is PlacableObject || o is PlantObject)
            {
                Scene.Set(o, "collisionCollider", col);
            }
            // Assigned last, replacing any prefab the asset had; HoleTilePrefab relies on this and
            // puts the old one back.
            asset.prefab = go;
            return o;
        }

        // Stairs and holes: a HoleDown (down or up) on the attackable-object layer that the player walks onto.
        static HoleDown Hole(ObjectAsset asset, bool down)
        {
            // A trigger of size 1 on the attackable layer, so walking onto the cell touches it.
            HoleDown hole = Prefab<HoleDown>(asset, Definitions.kAttackableObjectLayer, true, 1f);
            hole.down = down;
            return hole;
        }

        // A monster: Unit with body and attack colliders, rigidbody, hp bar and PhotonView on the root, on the enemy layer;
        // its animated sprite on a child whose AnimationTrigger turns the attack clip's event into the unit's attack.
        static void UnitPrefab(UnitAsset u)
        {
            GameObject go = PrefabObject(u.name, Definitions.kEnemyLayer);
            Rigidbody2D body = go.AddComponent<Rigidbody2D>();
            // No gravity and no rotation, so units move flat on the map.
            body.gravityScale = 0f;
            body.freezeRotation = true;
            // The 0.3 body circle is the unit's own collider; the 0.6 attack trigger sits on a
            // child.
            CircleCollider2D col = go.AddComponent<CircleCollider2D>();
            col.radius = 0.3f;
            CircleCollider2D attack = Child(go, "Attack").AddComponent<CircleCollider2D>();     // a weapon's swing hits the body only
            attack.radius = 0.6f;
            attack.isTrigger = true;
            go.AddComponent<EnergyBarSpawnerUGUI>();
            go.AddComponent<PhotonView>();
            GameObject sprite = Child(go, "Sprite");
            sprite.layer = Definitions.kEnemyLayer;
            Animator anim = sprite.AddComponent<Animator>();
            anim.runtimeAnimatorController = u.animController;
            SpriteRenderer renderer = sprite.AddComponent<SpriteRenderer>();
            renderer.sprite = u.sprite;
            // The trigger sits next to the Animator on the sprite child, and its parent field is
            // set to the unit below.
            AnimationTrigger trigger = sprite.AddComponent<AnimationTrigger>();
            Unit unit = go.AddComponent<Unit>();
            unit.asset = u;
            unit.myTransform = go.transform;
            unit.spriteTransform = sprite.transform;
            unit.sprite = renderer;
            unit.myCollider = col;
            Scene.Set(unit, "anim", anim);
            Scene.Set(unit, "attackCollider", attack);
            Scene.Set(trigger, "parent", unit);
            // The prefab is also registered under the unit's name.
            u.prefab = go;
            Resources.Register(go.name, go);
        }

        static void AmmoPrefab(AmmoAsset a)
        {
            GameObject go = PrefabObject(a.name, Definitions.kAmmoLayer);
            Rigidbody2D body = go.AddComponent<Rigidbody2D>();
            body.gravityScale = 0f;
            // A kinematic body with a 0.15 trigger circle: shots are not pushed by physics, and
            // Layers keeps them from hitting weapons, loot or each other.
            body.bodyType = RigidbodyType2D.Kinematic;
            CircleCollider2D col = go.AddComponent<CircleCollider2D>();
            col.radius = 0.15f;
            col.isTrigger = true;
            GameObject sprite = Child(go, "Sprite");
            Ammo ammo = go.AddComponent<Ammo>();
            ammo.asset = a;
            ammo.myTransform = go.transform;
            ammo.spriteTransform = sprite.transform;
            ammo.sprite = sprite.AddComponent<SpriteRenderer>();
            ammo.myCollider = col;
            // The shot's sprite child has a renderer with no sprite set.
            a.prefab = go;
        }

        // Pools the code spawns by id: the damage numbers and the global effects (the assets' effects stay Effect.None).
        static void Pools()
        {
            GameObject damage = PrefabObject("DamageText", 0);
            GameObject text = Child(damage, "Text");
            // The damage text's TextMeshPro lives on a Text child; the whole object is registered
            // under kDmgTextPoolId.
            damage.AddComponent<DamageText>().text = text.AddComponent<TextMeshPro>();
            FastPoolManager.Register(Definitions.kDmgTextPoolId, damage);
            // The fireworks and slash pool entries are empty objects under the prefab root.
            FastPoolManager.Register((int)GlobalPoolID.Fireworks, PrefabObject("Fireworks", 0));
            FastPoolManager.Register((int)GlobalPoolID.Slash, PrefabObject("Slash", 0));
        }

        // ------------------------------------------------------------------ map

        static void Layers()
        {
            // the collision matrix: shots pass the shooter's weapon, loot and other shots
            Physics2D.IgnoreLayerCollision(Definitions.kAmmoLayer, Definitions.kWeaponLayer);
            Physics2D.IgnoreLayerCollision(Definitions.kAmmoLayer, Definitions.kItemLayer);
            Physics2D.IgnoreLayerCollision(Definitions.kAmmoLayer, Definitions.kAmmoLayer);
        }

        static Tile TileFor(ObjectAsset asset, bool walkable = false)
        {
            Tile t = new Tile();
            // The tile's kTileToAsset parameter holds the asset's id, which links a map cell back
            // to its asset.
            t.paramContainer.SetParam(Definitions.kTileToAsset, asset.id);
            // The walkable parameter is only written when true; other tiles carry none.
            if (walkable) t.paramContainer.SetParam(Definitions.kTileWalkable, true);
            return t;
        }

        // The ground tileset: for every brush the generator and the game's code paint, a brush that paints its
        // TileMapTileAsset's own tile (myTile, e.g. water 4 and swamp 5 as TilesetHelpers reads them), which points at it.
        static Tileset GroundTileset(List<TileMapTileAsset> ground)
        {
            Tileset set = New<Tileset>("GroundTileset");
            foreach (TileMapTileAsset g in ground)
            {
                // One tile per ground asset under its tile id, and one brush, named after the
                // brush type, that paints that tile.
                set.AddTile(g.MyTileId, TileFor(g));
                set.AddBrush(g.MyBrushId, g.MyTileId, g.myBrush.ToString());
            }
            return set;
        }

        // The object-layer tileset: resource tiles, the hole down and pit up (with their HoleDown prefabs), the markers of
        // placed objects, and the wood-wall brush.
        static Tileset ObjectTileset(ResourceAsset tree, ResourceAsset rock, ResourceAsset ore, ResourceAsset holeDown, ResourceAsset pitUp,
            ObjectAsset stairsDown, ObjectAsset stairsUp, ObjectAsset table, ObjectAsset furnace, ObjectAsset box, ObjectAsset seed, WallTileAsset wall)
        {
            Tileset set = New<Tileset>("FloorObjectTileset");
            // The three resource tiles are solid, while the hole, pit and stairs tiles below are
            // marked walkable.
            foreach (ResourceAsset r in new[] { tree, rock, ore })
            {
                set.AddTile(r.TileId, TileFor(r));
            }
            Tile down = set.AddTile(holeDown.TileId, TileFor(holeDown, true));
            // These two tiles place a HoleDown object on their cells, built so that it leaves the
            // asset's own prefab untouched.
            down.prefabData.prefab = HoleTilePrefab(holeDown, true);
            Tile up = set.AddTile(pitUp.TileId, TileFor(pitUp, true));
            up.prefabData.prefab = HoleTilePrefab(pitUp, false);
            set.AddTile(StairsDownTile, TileFor(stairsDown, true));
            set.AddTile(StairsUpTile, TileFor(stairsUp, true));
            set.AddTile(TableTile, TileFor(table));
            set.AddTile(FurnaceTile, TileFor(furnace));
            set.AddTile(BoxTile, TileFor(box));
            set.AddTile(WheatTile, TileFor(seed));
            set.AddTile(WoodWallTile, TileFor(wall));
            // The WoodWall brush id matches the wall item's fillType and paints tile WoodWallTile.
            set.AddBrush((int)WallBrushType.WoodWall, WoodWallTile, "WoodWall");
            return set;
        }

        // The GameObject the object layer puts on a hole or pit-up cell (it is not the asset's own prefab: holes are tiles).
        static GameObject HoleTilePrefab(ResourceAsset asset, bool down)
        {
            // Hole goes through Prefab, which overwrites asset.prefab. Saving and restoring it
            // keeps the resource's prefab as it was (null for these), so the HoleDown object is
            // reached only through the tile.
            GameObject prefab = asset.prefab;
            HoleDown hole = Hole(asset, down);
            asset.prefab = prefab;
            return hole.gameObject;
        }

        static Tilemap NewTilemap(GameObject parent, string name, Tileset set, int size)
        {
            Tilemap t = Child(parent, name).AddComponent<Tilemap>();
            t.Tileset = set;
            // The bounds are inclusive, so size 200 gives cells 0 to 199.
            t.SetGridBounds(0, 0, size - 1, size - 1);
            return t;
        }

        static Tilemap Area(MapController map, Tilemap existing, string name, Tileset set, Vector2 position)
        {
            Tilemap t = existing != null ? existing : Child(map.gameObject, name).AddComponent<Tilemap>();
            t.Tileset = set;
            t.SetGridBounds(0, 0, 19, 19);
            // The world position is set after parenting, so the area sits at the given point
            // whatever the map's own position.
            t.transform.position = position;
            return t;
        }

        // ------------------------------------------------------------------ character, levels, shop, quests

        static PlayerAsset Character()
        {
            PlayerAsset p = New<PlayerAsset>("PlayerAsset");
            // Three hair styles with 32 by 32 sprites offset 8 upward, plus three faces.
            p.hair = Enumerable.Range(0, 3).Select(i => new PlayerAsset.CharacterHair
            {
                sprite = Sprite.CreatePlaceholder("Hair" + i), spriteSize = new Vector2(32, 32), spritePos = new Vector2(0, 8),
            }).ToArray();
            p.face = Enumerable.Range(0, 3).Select(i => Sprite.CreatePlaceholder("Face" + i)).ToArray();
            return p;
        }

        static void Levels(LevelController level)
        {
            // Ten cumulative thresholds shared by every skill, from 10 to 750 exp.
            int[] exp = { 10, 30, 60, 100, 150, 220, 300, 400, 550, 750 };
            foreach (LevelSkills skill in Enum.GetValues(typeof(LevelSkills)))
            {
                SkillLevelAsset s = New<SkillLevelAsset>("Skill." + skill);
                s.type = skill;
                s.levels = exp.Select(e => new SkillLevelAsset.LevelRequirement { expRequired = e }).ToArray();
                string field = skill.ToString();
                // The field name is the enum name with its first letter lower-cased; for example,
                // Combat is stored in combat.
                Scene.Set(level, char.ToLower(field[0]) + field.Substring(1), s);
            }
            // Five placeholder rank icons.
            Scene.Set(level, "rankIcon", Enumerable.Range(0, 5).Select(i => Sprite.CreatePlaceholder("Rank" + i)).ToArray());
        }

        static IAPAsset Offer(ObjectAsset item, int qty, int cost, ObjectAsset currency = null)
        {
            IAPAsset a = New<IAPAsset>("IAP." + item.name);
            a.item = item;
            a.qty = qty;
            a.cost = cost;
            // Coins is true exactly when no currency is given; otherwise the cost is counted in
            // that currency.
            a.coins = currency == null;
            a.costCurrency = currency;
            return a;
        }

        static IAPAssetList Offers(string name, params IAPAsset[] offers)
        {
            IAPAssetList l = New<IAPAssetList>(name);
            l.iapList = offers;
            return l;
        }

        static void Shop(IAPController iap, ObjectAsset gem, ObjectAsset wood, ObjectAsset seed, ObjectAsset hoe, ObjectAsset sword,
            ObjectAsset helmet, ObjectAsset table, ObjectAsset bucket)
        {
            Scene.Set(iap, "gems", gem);
            // Sword for 50 coins and helmet for 5 gems, the same gem item Fill passes in.
            Scene.Set(iap, "equipItems", Offers("EquipItems", Offer(sword, 1, 50), Offer(helmet, 1, 5, gem)));
            Scene.Set(iap, "craftingItems", Offers("CraftingItems", Offer(wood, 10, 10), Offer(table, 1, 2, gem)));
            Scene.Set(iap, "farmingItems", Offers("FarmingItems", Offer(seed, 5, 10), Offer(hoe, 1, 20), Offer(bucket, 1, 3, gem)));
        }

        static QuestAsset Quest(int id, string title, ObjectAsset need, int qty, LevelSkills skill, int exp, params QuestNeeds[] rewards)
        {
            QuestAsset q = New<QuestAsset>("Quest." + title);
            q.id = id;
            q.titleKey = title;
            q.descKey = "Desc." + title;
            // Every quest is once only, with a single item requirement, and its description key is
            // Desc. followed by the title.
            q.onceOnly = true;
            q.requirement = new QuestNeeds { item = need, quantity = qty };
            q.rewards = rewards;
            q.expType = skill;
            q.exp = exp;
            return q;
        }

        // The main quest chain; its last quest gates the way down from floor 1.
        static void Quests(QuestController quest, ObjectAsset gem, ObjectAsset replace, ObjectAsset wood, ObjectAsset stone, ObjectAsset ore,
            ObjectAsset seed, ObjectAsset ironPickaxe)
        {
            QuestAsset q1 = Quest(1, "Gather Wood", wood, 10, LevelSkills.Harvesting, 10, new QuestNeeds { item = seed, quantity = 5 });
            QuestAsset q2 = Quest(2, "Break Stones", stone, 10, LevelSkills.Harvesting, 15, new QuestNeeds { item = gem, quantity = 1 });
            QuestAsset q3 = Quest(3, "Mine Iron", ore, 5, LevelSkills.Harvesting, 25, new QuestNeeds { item = ironPickaxe, quantity = 1 });
            // The chain runs Gather Wood, then Break Stones, then Mine Iron, starting from
            // mainGameQuest.
            q1.nextQuest = q2;
            q2.nextQuest = q3;
            quest.mainGameQuest = q1;
            // The first and third quests are the two completion requirements.
            quest.floorQuestCompletionRequirement = new[] { q1, q3 };
            Scene.Set(quest, "gem", gem);
            // The iron bar passed as replace is stored next to the gem.
            Scene.Set(quest, "gemReplace", replace);
        }
    }
}
