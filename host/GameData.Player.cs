/*
 * Adds the player-side items to the data Fill made: a staff with its own magic bolt, a
 * fire-enchanted blade, four potions, a max-HP fruit, a poison ring, a mount, a summoned pet with
 * a charm sharing its follow property, and a fishing rod with a fish resource that spawns on
 * water. It finds wood, stone, apple and the crafting table by the ids Fill gave them. It appends
 * to the world state's ammo and resource lists, the shared object tileset, every floor's spawn
 * table and the table's craft list. Fill calls it last, and Fill's loot-prefab pass ran before
 * these items existed, so it makes their loot prefabs itself.
 */
using System.Linq;
using UnityEngine;

namespace Host
{
    // The player's data: a fire blade, a staff and its magic bolt, potions and a max-HP fruit, a mount, a summoner
    // and its pet with the charm whose wearer it follows, a fishing rod and the fish in the water and an immunity ring;
    // the items are made at the crafting table.
    public static partial class GameData
    {
        /// <summary>
        /// Object-layer tile id of the fish school. It serves both as the school's tileId and as
        /// the tile added to the object tileset, apart from Fill's ids 1 to 3 and 110 to 120.
        /// </summary>
        public const int FishTile = 500;

        static void FillPlayer(Scene scene)
        {
            // First throws if any of these ids is missing from the items made so far.
            ItemAsset wood = items.First(i => i.id == 1), stone = items.First(i => i.id == 2), apple = items.First(i => i.id == 30);
            // Id 60 is the crafting table Fill made as a MachineAsset.
            MachineAsset table = items.OfType<MachineAsset>().First(m => m.id == 60);

            // ---- a staff: magic bolts that magic defence (not defence) reduces ----
            AmmoAsset bolt = Obj<AmmoAsset>(501, "Magic Bolt", 0);
            bolt.damage = 3;
            bolt.duration = 1f;
            bolt.speed = 8f;
            bolt.deathOnCollision = true;
            // AmmoPrefab builds the prefab with a plain Ammo component. The lines below add
            // MagicAmmo, copy over the plain component's transform, sprite and collider
            // references, and then remove the plain component.
            AmmoPrefab(bolt);
            MagicAmmo magic = bolt.prefab.AddComponent<MagicAmmo>();
            Ammo plain = bolt.prefab.GetComponent<Ammo>();
            magic.asset = bolt;
            magic.myTransform = plain.myTransform;
            magic.spriteTransform = plain.spriteTransform;
            magic.sprite = plain.sprite;
            magic.myCollider = plain.myCollider;
            // Removed at once, rather than at the end of the frame as Destroy would do, so the
            // prefab never holds both components.
            Object.DestroyImmediate(plain);
            // Power 2, range 0.3, durability 40 and price 20. useMagicAmmo and staffAmmo send its
            // shots as the bolt.
            WeaponAsset staff = Weapon(500, "Apprentice Staff", 2, 0.3f, 40, 20);
            Set(staff, "useMagicAmmo", true);
            staff.staffAmmo = bolt;
            // Power 4, range 0.4, durability 80 and price 25, with knock-back and a fire enchant
            // by default.
            WeaponAsset blade = Weapon(516, "Ember Blade", 4, 0.4f, 80, 25);
            Set(blade, "knockBack", true);
            blade.defaultEnchant = ItemProperty.FireEnchanted;
            AmmoAssetList ammo = scene.Get<WorldStateController>().ammoAssetList;
            // Appended to the list Fill built holding the arrow shot, giving a new two-entry
            // array.
            ammo.items = ammo.items.Append(bolt).ToArray();

            // ---- potions and a max-HP fruit (cooldown and duration in seconds), a ring against poison ----
            FoodAsset haste = Potion(502, "Haste Potion", "hasteValue", 50);
            FoodAsset ironSkin = Potion(503, "Iron Skin Potion", "defenseValue", 3);
            FoodAsset regen = Potion(504, "Regen Potion", "hpRecover", 2);
            Set(regen, "regen", true);
            FoodAsset antidote = Potion(505, "Antidote", "removePoison", true);
            // Not a potion, so it has no duration: it adds 10 to permaHp and recovers 10 HP, and
            // it is priced 30.
            StatsFoodAsset heart = Stack(Item<StatsFoodAsset>(507, "Heart Fruit", 30));
            heart.food = true;
            heart.permaHp = 10;
            Set(heart, "hpRecover", 10);
            AccessoryAsset ring = Item<AccessoryAsset>(508, "Antidote Ring", 20);
            ring.ring = true;
            // The ring uses ImmunePoison, the same ring flag pattern as the pet charm below.
            ring.itemProperty = ItemProperty.ImmunePoison;

            // ---- a mount (surface only) and a summoner with its pet ----
            MountAsset horse = Item<MountAsset>(509, "Horse Saddle", 30);
            horse.mount = true;
            // Speed 1.5; the arm slot takes the leg sprite.
            Set(horse, "speed", 1.5f);
            horse.body = Sprite.CreatePlaceholder("Horse.Body");
            horse.head = Sprite.CreatePlaceholder("Horse.Head");
            horse.tail = Sprite.CreatePlaceholder("Horse.Tail");
            horse.arm = Sprite.CreatePlaceholder("Horse.Leg");
            // The pup is made with Obj rather than Item, so it never enters the item list and gets
            // no loot prefab.
            PetUnitAsset pup = Obj<PetUnitAsset>(510, "Pup", 0);
            pup.baseHp = 20;
            pup.minDamage = pup.maxDamage = 1;
            // It targets the enemy layer, the reverse of monsters, whose attackLayers hold the
            // player layer.
            pup.attackLayers = 1 << Definitions.kEnemyLayer;
            pup.collisionLayers = 1 << Definitions.kAttackableObjectLayer;
            pup.sightRange = 8f;
            Set(pup, "moveSpeed", 2f);
            pup.followProperty = ItemProperty.PetFollow;
            pup.drops = new ItemDrop[0];
            // The controller and clip match what Unit builds: an Attack event at 0.2 seconds,
            // halfway through the 0.4-second clip.
            pup.animController = new RuntimeAnimatorController { name = "Pup.Controller" };
            AnimationClip bite = new AnimationClip { name = "Pup.Attack", length = 0.4f };
            bite.AddEvent(new AnimationEvent { functionName = "Attack", time = 0.2f });
            pup.animController.BindClip("Attack", bite);
            // UnitPrefab needs the controller and sprite set above. Swap is then given PetUnit and
            // the pet layer, and the first child of what it returns is set to the pet layer too;
            // in the prefab UnitPrefab builds, that first child is the Attack collider.
            UnitPrefab(pup);
            Swap<PetUnit>(pup, Definitions.kPetLayer).transform.GetChild(0).gameObject.layer = Definitions.kPetLayer;
            SummonerAsset whistle = Item<SummonerAsset>(511, "Pup Whistle", 15);
            whistle.toSummon = pup;
            AccessoryAsset charm = Item<AccessoryAsset>(517, "Pet Charm", 15);
            charm.ring = true;
            // PetFollow here is the same value as the pup's followProperty, which links the charm
            // to the pet.
            charm.itemProperty = ItemProperty.PetFollow;

            // ---- a fishing rod and the fish that the object layer puts on water ----
            FishingRodAsset rod = Item<FishingRodAsset>(512, "Fishing Rod", 5);
            rod.tool = true;
            rod.baseHp = 30;
            Set(rod, "fishingRod", true);
            Set(rod, "power", 1);
            // The rod uses the weapon actionSpot offset, like the tools made in Fill.
            rod.colliderOffset = toolOffset;
            FoodAsset fish = Stack(Item<FoodAsset>(513, "Fish", 3));
            fish.food = true;
            Set(fish, "hungerRecover", 30);
            // The fish school uses tile FishTile, takes one hit, has no minimum power and no tool
            // flags; it gives 2 exp and always drops one fish.
            ResourceAsset school = Resource(514, "Fish School", FishTile, 1, 0);
            school.exp = 2;
            Loot(school, 1, 1, Drop(fish, 1f));

            ResourceAssetList resources = scene.Get<WorldStateController>().resourceAssetList;
            resources.items = resources.items.Append(school).ToArray();
            MapController map = scene.Get<MapController>();
            // Fill gave every floor's object layer the same Tileset instance, so adding the tile
            // through floor 0 adds it for all six floors.
            map.floorObjectLayer[0].Tileset.AddTile(FishTile, TileFor(school));
            foreach (FloorSpawnAsset f in map.spawnList.spawns)
            {
                // Each floor's table gains a Water entry with nothing at 0.92 and fish school at
                // 0.08, which sum to 1.
                f.tileSpawn = f.tileSpawn.Append(Res(BrushType.Water, 0.92f, (school, 0.08f))).ToArray();
            }

            // Recipe ids 500 to 512 (509 unused) stay clear of Fill's 1 and 2 and 10 to 25. Concat
            // keeps the table's earlier recipes ahead of these.
            table.customCraftList.items = table.customCraftList.items.Concat(new[]
            {
                Recipe(500, staff, 1, Req(wood, 4), Req(stone, 2)),
                Recipe(501, haste, 1, Req(apple, 2)),
                Recipe(502, ironSkin, 1, Req(stone, 3), Req(apple, 1)),
                Recipe(503, regen, 1, Req(apple, 3)),
                Recipe(504, antidote, 1, Req(stone, 1), Req(apple, 1)),
                Recipe(505, ring, 1, Req(stone, 4), Req(wood, 1)),
                Recipe(506, horse, 1, Req(wood, 10)),
                Recipe(507, whistle, 1, Req(wood, 3), Req(stone, 1)),
                Recipe(508, rod, 1, Req(wood, 3)),
                Recipe(510, heart, 1, Req(apple, 3), Req(stone, 2)),
                Recipe(511, blade, 1, Req(wood, 3), Req(stone, 3)),
                Recipe(512, charm, 1, Req(wood, 1), Req(stone, 1)),
            }).ToArray();
            // The null check skips any item that already has a prefab. The bolt and the pup are
            // not items, so they are not listed here.
            foreach (ItemAsset a in new ItemAsset[] { staff, blade, haste, ironSkin, regen, antidote, heart, ring, horse, whistle, charm, rod, fish })
            {
                if (a.prefab == null) Prefab<LootItem>(a, Definitions.kItemLayer, true, 0.5f);
            }
        }

        static FoodAsset Potion(int id, string name, string field, object value)
        {
            // Every potion is stackable, priced 10, and marked both food and potion.
            FoodAsset p = Stack(Item<FoodAsset>(id, name, 10));
            p.food = true;
            p.potion = true;
            // The field is given by name and Set converts the value to that field's type, so one
            // helper takes an int or a bool.
            Set(p, field, value);
            Set(p, "duration", 10);
            Set(p, "eatingCoolDown", 5);
            return p;
        }
    }
}
