using System.Collections.Generic;
using System.Linq;
using CreativeSpore.SuperTilemapEditor;
using UnityEngine;

namespace Host
{
    // Monsters, NPCs and farm animals: a goblin archer (RangedUnit) and a dark mage (MageUnit) besides the slime and the
    // skeleton, the slime king that N slime kills summon; the farmer (a merchant with his shop list and quest) and the scribe,
    // who walk to a market stall the player places; the chick hatched from an egg in the incubator, fed at the feeder, that
    // grows into a hen, lays eggs, gives a feather for wheat, follows a player wearing the chicken lure and becomes a pet
    // chicken for a pet collar; the spawn tables by day and night.
    public static partial class GameData
    {
        public const int StallTile = 140;

        static void FillUnits(Scene scene)
        {
            ItemAsset wood = ById<ItemAsset>(1), stone = ById<ItemAsset>(2), gem = ById<ItemAsset>(5), wheat = ById<ItemAsset>(51);
            ItemAsset apple = ById<ItemAsset>(30), seed = ById<ItemAsset>(50), arrow = ById<ItemAsset>(22), bar = ById<ItemAsset>(4);
            MachineAsset table = ById<MachineAsset>(60);
            WorldStateController state = scene.Get<WorldStateController>();
            UnitAsset slime = state.unitAssetList.Item(100), skeleton = state.unitAssetList.Item(101);
            Tileset objects = scene.Get<MapController>().floorObjectLayer[0].Tileset;

            // ---- items: a recipe page, the stall the NPCs settle at, the farm's produce, lure and pet ----
            RecipePageAsset page = Stack(Item<RecipePageAsset>(113, "Recipe Page", 10));
            page.recipes = new CraftingRecipeAsset[0];
            ItemAsset stall = Placed(Item<ItemAsset>(112, "Market Stall", 8), StallTile, 3);
            Prefab<PlacableObject>(stall, Definitions.kAttackableObjectLayer, false);
            objects.AddTile(StallTile, TileFor(stall));
            ItemAsset feather = Stack(Item<ItemAsset>(115, "Feather", 3));
            ItemAsset collar = Item<ItemAsset>(116, "Pet Collar", 10);
            ItemAsset pet = Item<ItemAsset>(117, "Pet Chicken", 40);
            AccessoryAsset lure = Item<AccessoryAsset>(114, "Chicken Lure", 20);
            lure.ring = true;
            lure.itemProperty = ItemProperty.ChickenFollow;

            // ---- monsters: the slime poisons, an archer shoots, a mage casts and teleports, the slime king is the boss ----
            slime.statusEffect = StatusEffect.Poison;
            Set(slime, "statusChance", 0.25f);
            Set(slime, "statusDuration", 3);
            Set(slime, "statusValue", 1);
            AmmoAsset goblinArrow = Shot(105, "Goblin Arrow", 1, StatusEffect.Bleeding);
            UnitAsset archer = Unit(102, "Goblin Archer", 6, 1.2f, 0, 1, 5);
            Ranged<RangedUnit>(archer, goblinArrow, 3.5f);
            Loot(archer, 1, 1, Drop(arrow, 1f, 2, 4), Drop(page, 0.15f), Drop(bar, 0.2f));
            AmmoAsset bolt = Shot(106, "Dark Bolt", 2, StatusEffect.Burning);
            UnitAsset mage = Unit(103, "Dark Mage", 8, 1f, 0, 1, 8);
            Ranged<MageUnit>(mage, bolt, 4f);
            Loot(mage, 1, 2, Drop(page, 0.4f), Drop(gem, 0.3f), Drop(apple, 0.5f));
            UnitAsset king = Unit(104, "Slime King", 30, 0.8f, 3, 5, 40);
            Set(king, "unique", true);
            Set(king, "spawnSpace", 3);
            king.sightRange = 7f;
            ItemDrop kingPage = Drop(page, 1f);
            kingPage.always = true;
            Loot(king, 2, 3, kingPage, Drop(gem, 1f, 1, 3), Drop(apple, 0.5f, 2, 4));
            StatsEventAssetList track = (StatsEventAssetList)Scene.Get(scene.Get<StatsController>(), "track");
            StatsEventAsset slimeKills = track.items.First(e => e.kill == slime);
            slimeKills.summon = king;
            slimeKills.required = 4;
            foreach (UnitAsset u in new[] { slime, skeleton, archer, mage })
            {
                u.sightRange = 6f;
                Set(u, "despawnTimer", 30f);
            }

            // ---- farm: egg, chick, feeder and incubator, the hen it grows into ----
            ItemAsset egg = Stack(Item<ItemAsset>(584, "Egg", 2));
            FeederAsset feeder = Placed(Item<FeederAsset>(586, "Feeder", 4), FeederTile, 2);
            feeder.accepts = wheat;
            feeder.maxFeed = 3;
            feeder.onSprite = Sprite.CreatePlaceholder("Feeder.On");
            Prefab<FeederObject>(feeder, Definitions.kAttackableObjectLayer, false);
            objects.AddTile(FeederTile, TileFor(feeder));
            HatchedUnitAsset chick = made.OfType<HatchedUnitAsset>().FirstOrDefault() ?? Creature<HatchedUnitAsset, HatchedUnit>(585, "Chick", 5, 0.6f);
            MachineAsset incubator = Machine(Placed(Item<MachineAsset>(583, "Incubator", 15), IncubatorTile, 3), "Hatch Egg", 4, egg, chick, 2, Req(egg, 1));
            incubator.exp = 2;
            Status(Prefab<Incubator>(incubator, Definitions.kAttackableObjectLayer, false));
            objects.AddTile(IncubatorTile, TileFor(incubator));
            table.customCraftList.items = table.customCraftList.items.Concat(new[] { Recipe(43, incubator, 1, Req(stone, 6), Req(wood, 2)), Recipe(44, feeder, 1, Req(wood, 4)) }).ToArray();
            UnitAsset hen = Obj<UnitAsset>(118, "Hen", 0);
            hen.animController = new RuntimeAnimatorController { name = "Hen.Controller" };
            chick.baseHp = 5;
            chick.sightRange = 5f;
            Set(chick, "moveSpeed", 0.6f);
            Set(chick, "attackRange", 0.8f);
            Set(chick, "despawnTimer", 0f);
            Set(chick, "spawnSpace", 0);
            Set(chick, "giveTimer", 15f);
            chick.collisionLayers = 1 << Definitions.kAttackableObjectLayer;
            chick.adultHood = hen;
            chick.hourToAdult = 6;
            chick.hourToFeed = 4;
            chick.hourToLayEgg = 4;
            chick.findFoodRange = 6f;
            chick.feeder = feeder;
            chick.feederLayerMask = 1 << Definitions.kAttackableObjectLayer;
            chick.eggObject = egg;
            chick.giveItems = new ObjectAsset[] { wheat };
            chick.poopItem = feather;
            chick.followProperty = ItemProperty.ChickenFollow;
            chick.itemToMakePet = collar;
            chick.petItem = pet;
            Loot(chick, 1, 1, Drop(feather, 1f, 1, 2));

            // ---- NPCs: the farmer sells farm goods (his quest is the quests' merchant chain), the scribe trades recipe pages ----
            NPCAsset farmer = Npc<NPCUnit>(110, "Farmer", stall);
            farmer.sellList = Offers("FarmerList", Offer(egg, 1, 2), Offer(wheat, 5, 3), Offer(lure, 1, 8), Offer(collar, 1, 5), Offer(page, 1, 6), Offer(seed, 3, 2));
            NPCAsset scribe = Npc<NPCScribe>(111, "Scribe", stall);
            scribe.sellList = Offers("ScribeList", Offer(page, 1, 25));
            Set(scribe, "despawnTimer", 240f);

            table.customCraftList.items = table.customCraftList.items.Concat(new[] { Recipe(60, stall, 1, Req(wood, 4)), Recipe(61, collar, 1, Req(feather, 2)) }).ToArray();
            foreach (ItemAsset a in new ItemAsset[] { page, feather, collar, pet, lure, egg })
            {
                Prefab<LootItem>(a, Definitions.kItemLayer, true, 0.5f);
            }

            // ---- the spawn tables: the archer by day and night, the mage below, the NPCs by day; the unit list for the world's save ----
            WorldSpawnAsset world = state.spawnAssetList;
            world.spawns[0].spawns = world.spawns[0].spawns.Append(Spawn(archer, 0.15f, 0.5f)).ToArray();
            world.spawns[0].npcSpawns = world.spawns[0].npcSpawns.Concat(new[] { Spawn(farmer, 0.15f, 0f, true), Spawn(scribe, 0.1f, 0f, true) }).ToArray();
            for (int f = 1; f < world.spawns.Length; f++)
            {
                world.spawns[f].spawns = world.spawns[f].spawns.Concat(new[] { Spawn(mage, 0.4f, 0.6f), Spawn(archer, 0.2f, 0.4f) }).ToArray();
            }
            state.unitAssetList.items = state.unitAssetList.items.Concat(new[] { archer, mage, king, farmer, scribe, chick }).Distinct().ToArray();
        }

        static T ById<T>(int id) where T : ObjectAsset
        {
            return items.FirstOrDefault(i => i.id == id) as T;
        }

        static FloorSpawnAsset.UnitSpawn Spawn(ObjectAsset unit, float day, float night, bool unique = false)
        {
            return new FloorSpawnAsset.UnitSpawn { asset = unit, chance = day, nightChance = night, unique = unique };
        }

        // An enemy shot: flies for a second, dies on any wall, may leave a status effect.
        static AmmoAsset Shot(int id, string name, int damage, StatusEffect effect)
        {
            AmmoAsset a = Obj<AmmoAsset>(id, name, 0);
            a.damage = damage;
            a.duration = 1.2f;
            a.speed = 6f;
            a.deathOnCollision = true;
            a.statusEffect = effect;
            Set(a, "statusChance", 0.3f);
            Set(a, "statusDuration", 3);
            Set(a, "statusValue", 1);
            AmmoPrefab(a);
            return a;
        }

        // A shooting monster: the unit prefab with T (RangedUnit or MageUnit) in place of Unit, its ammo and its range.
        static void Ranged<T>(UnitAsset u, AmmoAsset ammo, float range) where T : RangedUnit
        {
            Set(u, "attackRange", range);
            Set(u, "attackSpeed", 3f);
            Scene.Set(Swap<T>(u, Definitions.kEnemyLayer), "ammo", ammo);
        }

        static NPCAsset Npc<T>(int id, string name, ObjectAsset station) where T : NPCUnit
        {
            NPCAsset n = Creature<NPCAsset, T>(id, name, 20, 1.2f);
            n.station = station;
            n.wantBubble = Sprite.CreatePlaceholder(name + ".Want");
            n.attackLayers = 1 << Definitions.kAttackableObjectLayer;
            n.sightRange = 14f;
            Set(n, "attackRange", 1.2f);
            Set(n, "despawnTimer", 90f);
            Set(n, "unique", true);
            SpriteRenderer bubble = Child(n.prefab, "Bubble").AddComponent<SpriteRenderer>();
            bubble.sprite = n.wantBubble;
            Scene.Set(n.prefab.GetComponent<T>(), "thinkingBubble", bubble);
            return n;
        }

        // An NPC or a farm animal: the unit prefab with T in place of Unit, on the NPC layer (swings give it the held item).
        static TAsset Creature<TAsset, TUnit>(int id, string name, int hp, float speed) where TAsset : UnitAsset where TUnit : Unit
        {
            TAsset u = Obj<TAsset>(id, name, 0);
            u.baseHp = hp;
            u.drops = new ItemDrop[0];
            Set(u, "moveSpeed", speed);
            u.animController = new RuntimeAnimatorController { name = name + ".Controller" };
            UnitPrefab(u);
            Swap<TUnit>(u, Definitions.kNPCLayer);
            return u;
        }

        static T Swap<T>(UnitAsset u, int layer) where T : Unit
        {
            GameObject go = u.prefab;
            go.layer = layer;
            Unit plain = go.GetComponent<Unit>();
            T unit = go.AddComponent<T>();
            unit.asset = u;
            unit.myTransform = plain.myTransform;
            unit.spriteTransform = plain.spriteTransform;
            unit.sprite = plain.sprite;
            unit.myCollider = plain.myCollider;
            Scene.Set(unit, "anim", Scene.Get(plain, "anim"));
            Scene.Set(unit, "attackCollider", Scene.Get(plain, "attackCollider"));
            Scene.Set(go.GetComponentInChildren<AnimationTrigger>(true), "parent", unit);
            Object.DestroyImmediate(plain);
            return unit;
        }
    }
}
