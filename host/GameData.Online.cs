/*
 * Builds the arena, dungeon and PVP content out of the map, units and items that Fill made before
 * calling FillOnline. It depends on Fill having made the wood, gem, iron bar, med kit and wooden
 * sword items, the slime and skeleton units, and the arena, waiting-area and ground tilemaps.
 * Every mode is placed at fixed world coordinates east of the main map: the arena and waiting
 * areas from x 300 to 409, the dungeon instance from 420, and the PVP arena from 480. Paint and
 * Walls give each fighting map a grass floor and a solid border. Still and Points place standing
 * objects and named marker transforms, and Wave and Arena package the arena data.
 */
using System.Linq;
using CreativeSpore.SuperTilemapEditor;
using UnityEngine;

namespace Host
{
    // Online modes: one arena list (two arenas with their waves, medal and merchant), one dungeon with its instance layout
    // and portal, the PVP arena with its spawn points, fog and map; the waiting areas painted and their masters placed;
    // the emote sprites.
    public static partial class GameData
    {
        static void FillOnline(Scene scene)
        {
            MapController map = scene.Get<MapController>();
            WorldStateController state = scene.Get<WorldStateController>();
            Tileset ground = map.arenaMap.Tileset;
            // Fill builds the unit list as slime then skeleton, so indexes 0 and 1 pick those two.
            UnitAsset slime = state.unitAssetList.items[0], skeleton = state.unitAssetList.items[1];
            // Named matches the ScriptableObject name given by New and throws through First when a
            // name is missing, so each of these items must already exist.
            ItemAsset wood = Named("Wood"), gem = Named("Gem"), bar = Named("Iron Bar"), medKit = Named("Med Kit"), sword = Named("Wooden Sword");

            // ---- arena: the arena map and its waiting area with the arena master and the merchant ----
            foreach (Tilemap t in new[] { map.arenaMap, map.arenaWaitingArea, map.dungeonWaitingArea, map.pvpArenaWaitingArea })
            {
                // Paint reads GridWidth and GridHeight, so each of these tilemaps needs its bounds
                // first; Fill's Area call gave each one a 20 by 20 grid.
                Paint(t);
            }
            // Only the arena map gets a border; the three waiting areas are painted but left open.
            Walls(map.arenaMap);
            // These replace the start positions Fill set shortly before ((310,10), (370,10) and
            // (400,10)), and because FillOnline runs after that block, these are the values that
            // remain. Each point lies inside its waiting area: x 340 falls in the arena waiting
            // area placed at x 330 to 349.
            Set(map, "arenaStartPosition", new Vector2(340, 8));
            Set(map, "dungeonStartPosition", new Vector2(370, 8));
            Set(map, "pvpArenaStartPosition", new Vector2(400, 8));
            // A stackable item (id 200, price 5) that both arenas use as their medal and that the
            // merchant below takes as currency.
            ItemAsset medal = Stack(Item<ItemAsset>(200, "Arena Medal", 5));
            // Arena index 0 needs level 1 and gives one medal. Its first wave has count 2 of
            // slimes with one wood, and the second has count 2 drawn from slimes and skeletons
            // with one gem.
            ArenaAsset pit = Arena("Slime Pit", 0, 1, medal, 1,
                Wave(2, new[] { wood }, 1, slime), Wave(2, new[] { gem }, 1, slime, skeleton));
            // Arena index 1 needs level 4 and gives two medals. Its one wave has count 3 of
            // skeletons, with iron bars at rewardCount 2.
            ArenaAsset crypt = Arena("Skeleton Crypt", 1, 4, medal, 2, Wave(3, new[] { bar }, 2, skeleton));
            ArenaController arenaController = scene.Get<ArenaController>();
            ((ArenaAssetList)Scene.Get(arenaController, "arenas")).items = new[] { pit, crypt };
            Scene.Set(arenaController, "mapTransform", map.arenaMap.transform);
            // The arena master and merchant are parented under the controller's arenaContent
            // object, which is hidden at the end of this block.
            GameObject content = (GameObject)Scene.Get(arenaController, "arenaContent");
            // Still gets an id above 0, so the master receives its own ObjectAsset (id 201). It
            // stands at (342,10), two cells right of the arena start.
            Still<ArenaMaster>(content, "Arena Master", 201, new Vector2(342, 10), Definitions.kAttackableObjectLayer);
            // The merchant's own NPCAsset has price 0 and 100 HP. It sells one wooden sword for
            // one medal, and one med kit for 20 with no currency, which makes Offer set coins.
            NPCAsset merchantAsset = Obj<NPCAsset>(202, "Medal Merchant", 0);
            merchantAsset.baseHp = 100;
            merchantAsset.sellList = Offers("ArenaMerchantList", Offer(sword, 1, 1, medal), Offer(medKit, 1, 20));
            // Id 0 makes Still leave the asset null, and the NPCAsset is assigned in its place.
            // The NPC layer also gives the merchant a kinematic Rigidbody2D.
            Still<ArenaMerchant>(content, "Medal Merchant", 0, new Vector2(337, 10), Definitions.kNPCLayer).asset = merchantAsset;
            // Deactivated after its children are made, so the master and merchant are inactive
            // together with the rest of arenaContent.
            content.SetActive(false);

            // ---- dungeon: its asset's rolls, the instance layout, the portal in the waiting area ----
            UnitAsset king = Unit(107, "Slime Queen", 12, 1f, 2, 3, 12);
            // The boss gets exactly one drop (min and max 1): a gem at chance 1, in a quantity of
            // 1 to 2.
            Loot(king, 1, 1, Drop(gem, 1f, 1, 2));
            // Appended so that the boss sits in the world state's unit list next to slime and
            // skeleton. Append builds a new array, which is stored back.
            state.unitAssetList.items = state.unitAssetList.items.Append(king).ToArray();
            DungeonAsset dungeon = New<DungeonAsset>("Slime Cave");
            // Id 1 is the value instance.dungeonId repeats below, pairing the asset with its
            // layout.
            Set(dungeon, "id", 1);
            Set(dungeon, "minLevel", 1);
            Set(dungeon, "maxLevel", 10);
            dungeon.music = Music.DungeonMusic;
            // Each entry pairs a unit or an item with a rarity value, here slime 3 and skeleton 1.
            Set(dungeon, "monsters", new[] { new DungeonMonsters { unit = slime, rarity = 3 }, new DungeonMonsters { unit = skeleton, rarity = 1 } });
            Set(dungeon, "miniBosses", new[] { new DungeonMiniBosses { unit = skeleton, rarity = 1 } });
            Set(dungeon, "bosses", new[] { new DungeonBosses { unit = king, rarity = 1 } });
            Set(dungeon, "treasures", new[] { new DungeonTreasures { treasure = gem, rarity = 1 }, new DungeonTreasures { treasure = medKit, rarity = 2 }, new DungeonTreasures { treasure = bar, rarity = 2 } });
            // The instance layout is a child of the map object, moved to x 420, past the PVP
            // waiting area at 390 to 409.
            GameObject layout = Child(map.gameObject, "SlimeCaveInstance");
            layout.transform.position = new Vector3(420, 0, 0);
            DungeonInstanceController instance = layout.AddComponent<DungeonInstanceController>();
            instance.dungeonId = 1;
            // The instance's own tilemap hangs under the layout. SetGridBounds(0,0,29,19) gives it
            // 30 by 20 cells, spanning x 420 to 449 with the layout at 420.
            instance.map = Child(layout, "SlimeCaveMap").AddComponent<Tilemap>();
            instance.map.Tileset = ground;
            instance.map.SetGridBounds(0, 0, 29, 19);
            // Paint and Walls read the grid size, so they must come after SetGridBounds.
            Paint(instance.map);
            Walls(instance.map);
            // Points returns one transform per position, here a single one named Entrance0, which
            // [0] takes.
            instance.entrance = Points(layout, "Entrance", new Vector2(422, 10))[0];
            // The markers use world positions inside the instance's 420 to 449 by 0 to 19 area:
            // three monster points, one mini-boss point, one boss point and two treasure points.
            instance.monsterSpawns = Points(layout, "Monster", new Vector2(430, 6), new Vector2(430, 14), new Vector2(435, 10));
            instance.miniBossSpawns = Points(layout, "MiniBoss", new Vector2(440, 10));
            instance.bossSpawns = Points(layout, "Boss", new Vector2(446, 10));
            instance.treasureSpawns = Points(layout, "Treasure", new Vector2(445, 4), new Vector2(445, 16));
            // Built while active and then hidden, so the layout is inactive in the built scene.
            layout.SetActive(false);
            DungeonController dungeons = scene.Get<DungeonController>();
            // The controller gets one dungeon and one instance, which share id 1.
            Scene.Set(dungeons, "dungeons", new[] { dungeon });
            Scene.Set(dungeons, "instances", new[] { instance });
            // The portal (id 203) stands in the dungeon waiting area at (372,10), two cells right
            // of the dungeon start. It carries the dungeon asset in its dungeonAsset field.
            Scene.Set(Still<DungeonPortal>(map.dungeonWaitingArea.gameObject, "Dungeon Portal", 203, new Vector2(372, 10), Definitions.kAttackableObjectLayer), "dungeonAsset", dungeon);

            // ---- PVP arena: its map, spawn points, lights for the fog, and the master in the waiting area ----
            PVPArenaController pvp = scene.Get<PVPArenaController>();
            // The PVP controller moves to x 480, further east than the dungeon instance's 420 to
            // 449.
            pvp.transform.position = new Vector3(480, 0, 0);
            GameObject pvpContent = (GameObject)Scene.Get(pvp, "arenaContent");
            Tilemap pvpMap = Child(pvpContent, "PVPArenaMap").AddComponent<Tilemap>();
            pvpMap.Tileset = ground;
            // The PVP map has 20 by 20 cells (bounds 0 to 19), bordered below like the other
            // fighting maps.
            pvpMap.SetGridBounds(0, 0, 19, 19);
            Paint(pvpMap);
            Walls(pvpMap);
            Scene.Set(pvp, "map", pvpMap);
            GameObject holder = (GameObject)Scene.Get(pvp, "spawnPointHolder");
            // Points sets its children's world positions, so the spawns keep the coordinates given
            // whatever position the holder has.
            holder.transform.position = new Vector3(490, 10, 0);
            // Four spawns named Spawn0 to Spawn3 sit at (483,3), (496,3), (483,16) and (496,16),
            // three cells in from the corners of a 20-cell area starting at 480.
            Points(holder, "Spawn", new Vector2(483, 3), new Vector2(496, 3), new Vector2(483, 16), new Vector2(496, 16));
            // Three light points, named Light0 to Light2, go under the controller's lightSource
            // object: one in the middle at (490,10) and two at opposite corners.
            Points((GameObject)Scene.Get(pvp, "lightSource"), "Light", new Vector2(490, 10), new Vector2(484, 4), new Vector2(496, 16));
            Scene.Set(pvp, "music", Music.ArenaMusic);
            // The battle master (id 204) stands at (402,10) in the PVP waiting area, two cells
            // right of its start position.
            Still<PVPArenaMaster>(map.pvpArenaWaitingArea.gameObject, "Battle Master", 204, new Vector2(402, 10), Definitions.kAttackableObjectLayer);

            // Three placeholder emote sprites, named Emote0 to Emote2, go to the HUD's emote
            // panel.
            Scene.Set(scene.hud.ui_Emotes, "emotes", Enumerable.Range(0, 3).Select(i => Sprite.CreatePlaceholder("Emote" + i)).ToArray());
        }

        /// <summary>
        /// Passes the Grass brush value as both the tile id and the brush id for every cell from 0
        /// to GridWidth-1 and GridHeight-1, so a 20 by 20 map gets 400 calls.
        /// </summary>
        static void Paint(Tilemap t)
        {
            for (int x = 0; x < t.GridWidth; x++)
            {
                for (int y = 0; y < t.GridHeight; y++)
                {
                    t.SetTile(x, y, (int)BrushType.Grass, (int)BrushType.Grass);
                }
            }
        }

        // The solid border around a fighting map, so that monsters stay on it.
        static void Walls(Tilemap t)
        {
            // Each Vector4 packs one wall: x and y are its centre in the tilemap's local space, z
            // and w its width and height. On a 20 by 20 map, the left wall is centred at (-0.5,10)
            // with size 1 by 22, so it covers x from -1 to 0 and y from -1 to 21. The two extra
            // units of length close the corners.
            float w = t.GridWidth, h = t.GridHeight;
            foreach (Vector4 b in new[] { new Vector4(-0.5f, h / 2, 1, h + 2), new Vector4(w + 0.5f, h / 2, 1, h + 2), new Vector4(w / 2, -0.5f, w + 2, 1), new Vector4(w / 2, h + 0.5f, w + 2, 1) })
            {
                // Each wall is a child of the tilemap, so its localPosition is measured from the
                // map and moves with it.
                GameObject wall = Child(t.gameObject, "Wall");
                // kMap is the layer Fill puts into map.unwalkableMask.
                wall.layer = Definitions.kMap;
                wall.transform.localPosition = new Vector3(b.x, b.y, 0);
                // The collider is solid, not a trigger, so units collide with it.
                wall.AddComponent<BoxCollider2D>().size = new Vector2(b.z, b.w);
            }
        }

        /// <summary>
        /// Units lists the kinds a wave draws from; count and rewardCount are stored as given.
        /// </summary>
        static ArenaWave Wave(int count, ObjectAsset[] rewards, int rewardCount, params UnitAsset[] units)
        {
            return new ArenaWave { units = units, count = count, rewards = rewards, rewardCount = rewardCount };
        }

        static ArenaAsset Arena(string title, int index, int levelReq, ObjectAsset medal, int medals, params ArenaWave[] waves)
        {
            // The title names the ScriptableObject and also fills the title field. Index goes into
            // arenaMap and medals into medalCount.
            ArenaAsset a = New<ArenaAsset>(title);
            a.waves = waves;
            a.medal = medal;
            Set(a, "medalCount", medals);
            Set(a, "arenaMap", index);
            Set(a, "title", title);
            Set(a, "levelReq", levelReq);
            return a;
        }

        // An object standing in a scene area: its component with its asset, sprite and collider.
        static T Still<T>(GameObject parent, string name, int id, Vector2 at, int layer) where T : Objects
        {
            // Child parents the object without keeping its world position; the next lines set the
            // layer and then the world position directly, whatever the parent's own position is.
            GameObject go = Child(parent, name);
            go.layer = layer;
            go.transform.position = at;
            BoxCollider2D col = go.AddComponent<BoxCollider2D>();
            // A 0.8 square solid collider, the same default size that Prefab uses.
            col.size = new Vector2(0.8f, 0.8f);
            // Only objects on the NPC layer get a body, which is kinematic, so physics does not
            // move them.
            if (layer == Definitions.kNPCLayer)
            {
                go.AddComponent<Rigidbody2D>().bodyType = RigidbodyType2D.Kinematic;
            }
            GameObject sprite = Child(go, "Sprite");
            T o = go.AddComponent<T>();
            // Id 0 means no asset, leaving the caller to assign one. Otherwise Obj makes a fresh
            // ObjectAsset carrying the object's name, price 0 and 1 HP.
            o.asset = id > 0 ? Obj<ObjectAsset>(id, name, 0) : null;
            o.myTransform = go.transform;
            o.spriteTransform = sprite.transform;
            // The SpriteRenderer sits on the Sprite child with no sprite set, whereas Prefab
            // copies the asset's sprite.
            o.sprite = sprite.AddComponent<SpriteRenderer>();
            o.myCollider = col;
            return o;
        }

        static Transform[] Points(GameObject parent, string name, params Vector2[] at)
        {
            // Each child is named after the given name plus its index (Spawn0, Spawn1, ...) and
            // placed at its world position; the returned array keeps the order of the arguments.
            return at.Select((p, i) =>
            {
                GameObject go = Child(parent, name + i);
                go.transform.position = p;
                return go.transform;
            }).ToArray();
        }
    }
}
