using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Host
{
    // Builds the one scene in code, as the Unity editor would have stored it: GameController and every controller,
    // HudController with its panels and their buttons, the camera, the player prefab, then the game data (GameData).
    public static class SceneBuilder
    {
        static readonly Assembly game = typeof(GameController).Assembly;

        // Controllers that the game reaches through a static instance rather than a GameController field.
        static readonly Type[] extraControllers =
        {
            typeof(AdMediation), typeof(BundleSaleController), typeof(FController), typeof(FovController), typeof(FriendsController),
            typeof(LobbyChatController), typeof(OptionsController), typeof(PPPP), typeof(SaveController), typeof(SocialController),
            typeof(TakeScreenShot), typeof(ServerController), typeof(MyAnalytics), typeof(MapGenerator),
        };

        // The prefab behind each prefab field of a panel.
        static readonly Dictionary<string, Type> prefabs = new Dictionary<string, Type>
        {
            { "inventorySlotPrefab", typeof(UI_InventorySlot) }, { "hotKeySlotPrefab", typeof(UI_HotKeySlot) },
            { "messagePrefab", typeof(UI_MessageItem) }, { "lootPrefab", typeof(Image) }, { "shopSlotPrefab", typeof(UI_ShopSlot) },
            { "slotPrefab", typeof(UI_ShopSlot) }, { "roomPlayerPrefab", typeof(UI_RoomPlayer) }, { "indicatorPrefab", typeof(UI_PlayerIndicator) },
            { "UI_TreasureChest.slotPrefab", typeof(UI_TreasureSlot) }, { "questPrefab", typeof(UI_QuestItem) }, { "storageSlotPrefab", typeof(UI_StorageSlot) }, { "prefab", typeof(UI_ArenaMap) },
        };

        public static Scene Build(bool hardcore = false)
        {
            EngineLoop.Reset();
            EngineLoop.BeginSceneLoad();
            Scene scene = new Scene();

            GameObject camera = new GameObject("Main Camera", typeof(Camera));
            camera.tag = "MainCamera";
            camera.GetComponent<Camera>().orthographicSize = 5;

            GameObject controllers = new GameObject("GameController");
            scene.game = controllers.AddComponent<GameController>();
            scene.game.HARDCORE = hardcore;
            scene.Add(scene.game);
            foreach (FieldInfo f in typeof(GameController).GetFields().Where(f => typeof(MonoBehaviour).IsAssignableFrom(f.FieldType) && f.FieldType != typeof(PlayerController)))
            {
                Controller(scene, f.FieldType, controllers.transform);
            }
            foreach (Type t in extraControllers)
            {
                Controller(scene, t, controllers.transform);
            }

            scene.hud = scene.Get<HudController>();
            GameObject canvas = new GameObject("Canvas", typeof(RectTransform), typeof(Canvas));
            foreach (FieldInfo f in typeof(HudController).GetFields().Where(f => typeof(UI_Panel).IsAssignableFrom(f.FieldType) || f.FieldType.Name.StartsWith("UI_")))
            {
                Panel(scene, f.FieldType, canvas.transform);
            }
            Panel(scene, typeof(UI_Bar), canvas.transform);
            UI_Bar hunger = new GameObject("UI_Bar.Hunger", typeof(RectTransform)).AddComponent<UI_Bar>();
            hunger.transform.SetParent(canvas.transform);
            hunger.sliderType = UI_Bar.SliderType.Hunger;
            Fill(scene, hunger, 0);
            Panel(scene, typeof(UI_TrashButton), canvas.transform).name = "Hud.Trash";
            Button(canvas.transform, "Hud.Trash", scene.Get<UI_TrashButton>().Select);
            Fill(scene, scene.hud, 0);
            UI_Button attack = Panel(scene, typeof(UI_Button), canvas.transform).GetComponent<UI_Button>();
            attack.gameObject.name = "Hud.Attack";
            EventTrigger trigger = attack.gameObject.AddComponent<EventTrigger>();
            trigger.triggers.Add(Trigger(EventTriggerType.PointerDown, attack.KeyDown));
            trigger.triggers.Add(Trigger(EventTriggerType.PointerUp, attack.KeyUp));
            Button(canvas.transform, "Hud.Inventory", scene.hud.ToggleInventory);
            Button(canvas.transform, "Hud.Menu", scene.hud.ui_Menu.Show);
            foreach (string tab in new[] { "Inventory", "CraftableList", "DiscoveryList", "Level", "IAP", "Purchase", "MainQuestList" })
            {
                MethodInfo m = typeof(HudController).GetMethod("SwitchTo" + tab, Type.EmptyTypes);
                Button(scene.hud.ui_InventoryMenu.transform, "InventoryMenu." + tab, (UnityAction)Delegate.CreateDelegate(typeof(UnityAction), scene.hud, m));
            }
            foreach (Component c in scene.game.GetComponentsInChildren<MonoBehaviour>(true).ToArray())
            {
                Fill(scene, c, 0);
            }
            Wire(scene);
            scene.game.playerPrefab = Player(scene);
            Resources.Register("PlayerController", scene.game.playerPrefab);

            GameData.Fill(scene);
            EngineLoop.EndSceneLoad();
            return scene;
        }

        static EventTrigger.Entry Trigger(EventTriggerType type, UnityAction action)
        {
            EventTrigger.Entry entry = new EventTrigger.Entry { eventID = type };
            entry.callback.AddListener(data => action());
            return entry;
        }

        static Component Controller(Scene scene, Type type, Transform parent)
        {
            Component c = scene.Find(type);
            if (c != null && c.GetType() == type)
            {
                return c;
            }
            GameObject go = new GameObject(type.Name);
            go.transform.SetParent(parent);
            c = go.AddComponent(type);
            scene.Add(c);
            return c;
        }

        // A panel is its own CanvasGroup, so a closed panel's buttons take no taps; its public methods are its buttons.
        static GameObject Panel(Scene scene, Type type, Transform canvas)
        {
            Component existing = scene.Find(type);
            if (existing != null && existing.GetType() == type)
            {
                return existing.gameObject;
            }
            GameObject go = new GameObject(type.Name, typeof(RectTransform));
            go.transform.SetParent(canvas);
            Component c = go.AddComponent(type);
            scene.Add(c);
            if (c is UI_Panel)
            {
                Scene.Set(c, "containerRectTrans", go.GetComponent<RectTransform>());
                Scene.Set(c, "canvasGroup", go.AddComponent<CanvasGroup>());
                Scene.Set(c, "useCanvas", true);
            }
            string prefix = type.Name.Replace("UI_", "") + ".";
            // (the attack and trash controls are themselves the buttons: no child button per method)
            foreach (MethodInfo m in type.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly).Where(m => !(c is UI_Button || c is UI_TrashButton)))
            {
                if (m.ReturnType == typeof(void) && m.GetParameters().Length == 0 && !m.IsSpecialName && !notButtons.Contains(m.Name))
                {
                    Button(go.transform, prefix + m.Name, (UnityAction)Delegate.CreateDelegate(typeof(UnityAction), c, m));
                }
            }
            if (c is UI_Panel)
            {
                Button(go.transform, prefix + "Close", ((UI_Panel)c).Close);
            }
            if (c is UI_Options)
            {
                Button(go.transform, "Options.ReturnToMenu", () => scene.hud.ui_Menu.ReturnToMenu());
            }
            // A serialized button field named after its method is that button (freeGemButton, yesButton, googleSignin).
            foreach (FieldInfo f in type.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic).Where(f => f.FieldType == typeof(Button) || f.FieldType == typeof(GameObject)))
            {
                string method;
                Transform button = go.transform.Find(prefix + (buttonFields.TryGetValue(f.Name, out method) ? method : char.ToUpper(f.Name[0]) + f.Name.Substring(1).Replace("Button", "")));
                if (button != null)
                {
                    f.SetValue(c, f.FieldType == typeof(Button) ? (object)button.GetComponent<Button>() : button.gameObject);
                }
            }
            Fill(scene, c, 0);
            return go;
        }

        static readonly Dictionary<string, string> buttonFields = new Dictionary<string, string> { { "returnToMenu", "ReturnToMenu" }, { "googleClear", "ClearCloud" }, { "adButton", "WatchAd" } };

        static readonly HashSet<string> notButtons = new HashSet<string> { "Show", "Hide", "Reset", "Clear", "Init", "Refresh", "Setup", "ClearChat", "EndFishing", "ReselectCurrentHotkey", "InitArenaList", "TogglePVP" };

        public static Button Button(Transform parent, string name, UnityAction onClick)
        {
            Transform t = parent.Find(name);
            GameObject go = t != null ? t.gameObject : new GameObject(name, typeof(RectTransform));
            go.transform.SetParent(parent);
            Button b = go.GetComponent<Button>() ?? go.AddComponent<Button>();
            if (go.GetComponent<Image>() == null)
            {
                go.AddComponent<Image>();
            }
            b.onClick.AddListener(onClick);
            return b;
        }

        // Every serialized reference the editor would have set: controllers and panels point at the scene's one of their
        // type, UI parts and other parts are children named after the field, prefab fields hold prefabs; empty arrays, lists,
        // strings and serializable classes as Unity's serializer leaves them.
        public static void Fill(Scene scene, Component c, int depth)
        {
            for (Type t = c.GetType(); t != null && t.Assembly != typeof(MonoBehaviour).Assembly || t == c.GetType(); t = t.BaseType)
            {
                foreach (FieldInfo f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                {
                    if ((!f.IsPublic && f.GetCustomAttribute<SerializeField>() == null) || f.IsInitOnly || f.IsNotSerialized || typeof(Delegate).IsAssignableFrom(f.FieldType))
                    {
                        continue;
                    }
                    object value = f.GetValue(c);
                    if (value is UnityEngine.Object o ? o != null : value != null)
                    {
                        continue;
                    }
                    object made = Make(scene, c, f, depth);
                    if (made != null)
                    {
                        f.SetValue(c, made);
                    }
                }
                if (t == c.GetType() && t.Assembly == typeof(MonoBehaviour).Assembly)
                {
                    break;
                }
            }
        }

        static object Make(Scene scene, Component owner, FieldInfo f, int depth)
        {
            Type type = f.FieldType;
            if (type == typeof(string))
            {
                return "";
            }
            if (type.IsArray)
            {
                return Array.CreateInstance(type.GetElementType(), 0);
            }
            if (type.IsGenericType && type.GetGenericTypeDefinition() == typeof(List<>))
            {
                return Activator.CreateInstance(type);
            }
            if (type == typeof(Sprite))
            {
                return Sprite.CreatePlaceholder(f.Name, 16, 16);
            }
            if (type == typeof(GameObject))
            {
                Type prefab;
                if (f.Name.EndsWith("refab") && (prefabs.TryGetValue(owner.GetType().Name + "." + f.Name, out prefab) || prefabs.TryGetValue(f.Name, out prefab)))
                {
                    return Prefab(scene, f.Name, prefab);
                }
                return depth < 4 ? Child(owner, f.Name, typeof(RectTransform)) : null;
            }
            if (type == typeof(CanvasGroup) && owner.transform.parent == EngineLoop.prefabRoot)
            {
                return owner.gameObject.AddComponent<CanvasGroup>();  // a row fades at its root, its image with it
            }
            if (typeof(Component).IsAssignableFrom(type))
            {
                Component single = scene.Find(type);
                if (single != null)
                {
                    return single;
                }
                if (type.IsAbstract || type == typeof(PlayerController) || depth >= 4 || (type.Assembly == game && !type.Name.StartsWith("UI_") && depth > 0))
                {
                    return null;
                }
                GameObject child = Child(owner, f.Name, typeof(RectTransform));
                if (type == typeof(StaticFogController))
                {
                    child.AddComponent<SpriteRenderer>();
                }
                Component made = type == typeof(Transform) || type == typeof(RectTransform) ? child.transform : child.AddComponent(type);
                if (type.Assembly == game)
                {
                    Fill(scene, made, depth + 1);
                }
                return made;
            }
            if (!type.IsValueType && !typeof(UnityEngine.Object).IsAssignableFrom(type) && type.GetCustomAttribute<SerializableAttribute>() != null && type.GetConstructor(Type.EmptyTypes) != null)
            {
                return Activator.CreateInstance(type);
            }
            return null;
        }

        static GameObject Child(Component owner, string name, params Type[] components)
        {
            GameObject go = new GameObject(name, components);
            go.transform.SetParent(owner.transform);
            return go;
        }

        public static GameObject Prefab(Scene scene, string name, params Type[] components)
        {
            GameObject go = new GameObject(name, new[] { typeof(RectTransform) }.Concat(components).ToArray());
            go.transform.SetParent(EngineLoop.prefabRoot);
            foreach (Component c in go.GetComponents<Component>().Where(c => c.GetType().Assembly == game))
            {
                Fill(scene, c, 1);
            }
            return go;
        }

        // The references that are not one of a type: the character select's three slots, the level panel's five skills,
        // the message item's one text. (The options' return-to-menu button is the in-game menu's, with its confirmation and save.)
        static void Wire(Scene scene)
        {
            HudController hud = scene.hud;
            UI_CharacterSelect select = hud.ui_CharacterSelect;
            TextMeshProUGUI[] texts = new TextMeshProUGUI[3];
            GameObject[] deletes = new GameObject[3], resets = new GameObject[3];
            for (int i = 0; i < 3; i++)
            {
                int slot = i;
                texts[i] = Button(select.transform, "CharacterSelect.Slot" + (i + 1), () => select.SelectSlot(slot)).gameObject.AddComponent<TextMeshProUGUI>();
                deletes[i] = Button(select.transform, "CharacterSelect.Delete" + (i + 1), () => select.DeleteSlot(slot)).gameObject;
                resets[i] = Button(select.transform, "CharacterSelect.ResetWorld" + (i + 1), () => select.ResetWorld(slot)).gameObject;
            }
            Scene.Set(select, "slotTexts", texts);
            Scene.Set(select, "deleteButtons", deletes);
            Scene.Set(select, "resetButtons", resets);
            Scene.Set(hud.ui_MainMenu, "shown", true);
            // the status row, one slot per StatusEffect value in the enum's order
            hud.ui_Status.statuses = Enum.GetNames(typeof(StatusEffect)).Select(n =>
            {
                UI_StatusEffect slot = new GameObject("Status." + n, typeof(RectTransform), typeof(Image)).AddComponent<UI_StatusEffect>();
                slot.transform.SetParent(hud.ui_Status.transform);
                slot.image = slot.GetComponent<Image>();
                slot.image.sprite = Sprite.CreatePlaceholder(n);
                slot.counter = new GameObject("Counter", typeof(RectTransform), typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>();
                slot.counter.transform.SetParent(slot.transform);
                return slot;
            }).ToArray();
            // A quest row is one button (its root, with the row's canvas group) calling Select; the turn-in button calls CompleteQuest.
            GameObject questRow = (GameObject)Scene.Get(hud.ui_IAP.UI_Quest, "questPrefab");
            questRow.name = "QuestSlot";
            UI_QuestItem questItem = questRow.GetComponent<UI_QuestItem>();
            UnityEngine.Object.DestroyImmediate(((Button)Scene.Get(questItem, "button")).gameObject);
            Button questButton = questRow.AddComponent<Button>();
            questButton.onClick.AddListener(questItem.Select);
            Scene.Set(questItem, "button", questButton);
            Button complete = (Button)Scene.Get(hud.ui_IAP.UI_Quest, "completedButton");
            complete.gameObject.name = "Quest.CompleteQuest";
            complete.onClick.AddListener(hud.ui_IAP.UI_Quest.CompleteQuest);
            Scene.Set(hud.ui_Level, "skillLevels", Enumerable.Range(0, 5).Select(i => new GameObject("Level." + (LevelSkills)i, typeof(TextMeshProUGUI))).Select(g =>
            {
                g.transform.SetParent(hud.ui_Level.transform);
                return g.GetComponent<TextMeshProUGUI>();
            }).ToArray());
            ((Component)Scene.Get(hud.ui_CharacterCreate, "heroName")).gameObject.name = "CharacterCreate.Name";
            GameObject message = (GameObject)Scene.Get(hud.ui_Message, "messagePrefab");
            message.GetComponent<UI_MessageItem>().text = null;
            // The crafting panel's discovery slots, the worn slots, the item info inside the menu, the trash and sell drop zones.
            Scene.Set(hud.ui_Crafting, "slots", Slots(scene, hud.ui_Crafting, Enumerable.Range(1, Definitions.kDiscoverySlots).Select(i => "Crafting.Slot" + i).ToArray()));
            Scene.Set(hud.ui_Equipment, "slots", Slots(scene, hud.ui_Equipment, "Equipment.Helmet", "Equipment.Armor", "Equipment.Accessory1", "Equipment.Accessory2", "Equipment.Quiver"));
            hud.ui_ItemInfo.transform.SetParent(hud.ui_InventoryMenu.transform);
            hud.ui_DeleteSlot.gameObject.name = "Hud.Delete";
            WireShop(scene);
            WireOnline(scene);
        }

        // The gem store's price rows (its buy buttons), the offers on the HUD (each button its own group), the bundle's three
        // slots, the gift wheel's six gifts, the shop's sell zone, the read-only item shop on the HUD, the Facebook share on
        // the death screen and the leaderboards in the options.
        static void WireShop(Scene scene)
        {
            HudController hud = scene.hud;
            Func<Transform, string, TextMeshProUGUI> text = (parent, name) => Child(parent, name, typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>();
            Transform[] rows = Enumerable.Range(1, 6).Select(i => hud.ui_Purchase.transform.Find("Purchase.BuyPackage" + i)).ToArray();
            Scene.Set(hud.ui_Purchase, "prices", rows.Select(r => text(r, "price")).ToArray());
            Scene.Set(hud.ui_Purchase, "titles", rows.Select((r, i) => { TextMeshProUGUI t = text(r, "title"); t.text = (int)PPPP.coinsValue[i] + " Gems"; return t; }).ToArray());
            Transform promo = hud.ui_Promotion.transform;
            Scene.Set(hud.ui_Promotion, "adChestButton", promo.Find("Promotion.AdChestClick").gameObject.AddComponent<CanvasGroup>());
            Scene.Set(hud.ui_Promotion, "gemsButton", promo.Find("Promotion.FreeGemClick").gameObject.AddComponent<CanvasGroup>());
            GameObject upsell = promo.Find("Promotion.PurchaseUpsell").gameObject;
            Scene.Set(hud.ui_Promotion, "upsellGO", upsell);
            foreach (string f in new[] { "upsellGems", "upsellPrice", "upsellTime" }) ((Component)Scene.Get(hud.ui_Promotion, f)).transform.SetParent(upsell.transform);
            Scene.Set(hud.ui_Promotion, "bundleGO", Button(promo, "Promotion.Bundle", () => BundleSaleController.instance.Show()).gameObject);
            Scene.Set(hud.ui_BundleSale, "bundleSlots", Enumerable.Range(0, 3).Select(i =>
            {
                UI_InventorySlot slot = Child(hud.ui_BundleSale, "BundleSale.Slot" + i, typeof(RectTransform), typeof(UI_InventorySlot)).GetComponent<UI_InventorySlot>();
                Fill(scene, slot, 1);
                return slot;
            }).ToArray());
            Image[] gifts = Enumerable.Range(0, 6).Select(i => Child(hud.ui_GiftSpin, "GiftSpin.Gift" + i, typeof(RectTransform), typeof(Image)).GetComponent<Image>()).ToArray();
            Scene.Set(hud.ui_GiftSpin, "giftIcons", gifts);
            Scene.Set(hud.ui_GiftSpin, "giftQty", gifts.Select(g => text(g.transform, "qty")).ToArray());
            UI_SellSlot sell = (UI_SellSlot)Scene.Get(hud.ui_IAP, "sellSlot");
            sell.gameObject.name = "IAP.Sell";
            EventTrigger zone = sell.gameObject.AddComponent<EventTrigger>();
            zone.triggers.Add(Trigger(EventTriggerType.PointerEnter, sell.Enter));
            zone.triggers.Add(Trigger(EventTriggerType.PointerExit, sell.Exit));
            Button(promo.parent, "Hud.Shop", () => scene.game.shop.ShowShop(scene.game.iap.DefaultList.Select(a => a.item).ToArray(), "Shop"));
            scene.Get<SocialController>().fbShareButton = Button(hud.ui_Gameover.transform, "Gameover.PostFacebook", () => SocialController.instance.PostFacebook());
            Button(hud.ui_Options.transform, "Options.LevelScores", () => SocialController.instance.GetLevelScores());
            Button(hud.ui_Options.transform, "Options.NightsScores", () => SocialController.instance.GetDaysScores());
        }

        // Online: the lobby panel's container with a tab per mode holding its find/create buttons, the region picker,
        // the PVP toggle and open-game counts; the in-game buttons (players, chat, emotes); the room rows' buttons; the
        // input fields; the scene PhotonViews on the controllers that send RPCs.
        static void WireOnline(Scene scene)
        {
            HudController hud = scene.hud;
            UI_Multiplayer mp = hud.ui_Multiplayer;
            Transform container = Child(mp, "Multiplayer.Container", typeof(RectTransform)).transform;
            Scene.Set(mp, "containerRectTrans", container.GetComponent<RectTransform>());
            mp.useCanvas = false;
            string[][] tabs = { new[] { "adventurePanel", "Game" }, new[] { "arenaPanel", "ArenaGame" }, new[] { "dungeonPanel", "DungeonGame" }, new[] { "pvpArenaPanel", "PVPArenaGame" } };
            foreach (Button b in mp.GetComponentsInChildren<Button>(true).Where(b => b.transform.parent == mp.transform))
            {
                string[] tab = tabs.FirstOrDefault(t => new[] { "Find", "CreatePrivate", "CreatePublic" }.Any(v => b.name == "Multiplayer." + v + t[1]));
                b.transform.SetParent(tab != null ? ((Component)Scene.Get(mp, tab[0])).transform : container);
            }
            foreach (string[] tab in tabs)
            {
                ((Component)Scene.Get(mp, tab[0])).transform.SetParent(container);
            }
            Toggle pvp = (Toggle)Scene.Get(mp, "pvpToggle");
            pvp.name = "Multiplayer.PVP";
            pvp.transform.SetParent(((Component)Scene.Get(mp, "adventurePanel")).transform);
            pvp.onValueChanged.AddListener(on => mp.TogglePVP());
            ((Component)Scene.Get(mp, "uid")).transform.SetParent(container);
            Scene.Set(mp, "openedGames", new[] { "Survival", "Arena", "Dungeon", "PVPArena" }.Select(m => Child(container.GetComponent<RectTransform>(), "Multiplayer.Open" + m, typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>()).ToArray());
            Transform pick = ((GameObject)Scene.Get(mp, "serverPick")).transform;
            foreach (string region in new[] { "us", "eu", "asia" })
            {
                Button(pick, "Multiplayer." + region.ToUpper(), () => mp.CustomMultiplayer(region));
            }
            Button(container, "Multiplayer.Chat", hud.ui_Chat.ToggleChat);
            Button(container, "Multiplayer.Clans", hud.ui_Clans.Show);
            Transform options = hud.ui_multiplayerGameOptions.transform;
            Button(options, "Hud.Players", hud.MultiplayerOptionsToggle);
            Button(options, "Hud.Chat", hud.ui_Chat.ToggleChat);
            Button(options, "Hud.Emotes", hud.ui_Emotes.TogglePanel);
            for (int i = 0; i < 3; i++)
            {
                int emote = i;
                Button(hud.ui_Emotes.transform, "Emotes.Send" + i, () => hud.ui_Emotes.SendEmote(emote));
            }
            ((GameObject)Scene.Get(hud.ui_MultiplayerOptions, "pvp")).AddComponent<TextMeshProUGUI>().text = "PVP";
            UI_RoomPlayer row = ((GameObject)Scene.Get(hud.ui_MultiplayerOptions, "roomPlayerPrefab")).GetComponent<UI_RoomPlayer>();
            row.kickButton.name = "RoomPlayer.Kick";
            row.kickButton.onClick.AddListener(row.Kick);
            row.friendButton.name = "RoomPlayer.AddFriend";
            row.friendButton.onClick.AddListener(row.AddFriend);
            UI_ArenaMap arena = ((GameObject)Scene.Get(hud.ui_Arena, "prefab")).GetComponent<UI_ArenaMap>();
            arena.gameObject.AddComponent<Button>().onClick.AddListener(arena.Select);
            arena.gameObject.AddComponent<ArenaRow>();
            ((Component)Scene.Get(hud.ui_AccountCreate, "input")).gameObject.name = "AccountCreate.Name";
            ((Component)Scene.Get(hud.ui_Chat, "input")).gameObject.name = "Chat.Text";
            ((Component)Scene.Get(hud.ui_Clans, "input")).gameObject.name = "Clans.Title";
            foreach (Component c in new Component[] { scene.game.multiplayer, scene.game.arenaController, scene.game.dungeonController })
            {
                Scene.Set(c, "photonView", c.gameObject.AddComponent<PhotonView>());
            }
        }

        // A row of the arena list (the game makes them from one prefab) is its map's button, named by its place: ArenaMap.Select1, ArenaMap.Select2.
        class ArenaRow : MonoBehaviour
        {
            void Start()
            {
                name = "ArenaMap.Select" + (transform.GetSiblingIndex() + 1);
            }
        }

        static UI_InventorySlot[] Slots(Scene scene, Component panel, params string[] names)
        {
            return names.Select(n => Child(panel, n, typeof(RectTransform), typeof(UI_InventorySlot)).GetComponent<UI_InventorySlot>()).Select(s =>
            {
                Fill(scene, s, 1);
                return s;
            }).ToArray();
        }

        // The player prefab: PlayerController with its weapon, movement, body and collider, on the player layer.
        static GameObject Player(Scene scene)
        {
            GameObject go = new GameObject("PlayerController", typeof(Rigidbody2D), typeof(BoxCollider2D), typeof(PlayerController), typeof(PlayerMovement), typeof(PhotonView));
            go.layer = Definitions.kPlayerLayer;
            go.transform.SetParent(EngineLoop.prefabRoot);
            go.GetComponent<BoxCollider2D>().size = new Vector2(0.6f, 0.6f);
            GameObject weapon = new GameObject("Weapon", typeof(BoxCollider2D), typeof(PlayerWeapon));
            weapon.transform.SetParent(go.transform);
            weapon.layer = Definitions.kWeaponLayer;
            weapon.GetComponent<BoxCollider2D>().isTrigger = true;
            Scene.Set(weapon.GetComponent<PlayerWeapon>(), "myCollider", weapon.GetComponent<BoxCollider2D>());
            Scene.Set(go.GetComponent<PlayerController>(), "myWeapon", weapon.GetComponent<PlayerWeapon>());
            weapon.GetComponent<PlayerWeapon>().enemyMask = (1 << 8) | (1 << 9) | (1 << 10) | (1 << 14) | (1 << 16);
            foreach (Component c in go.GetComponentsInChildren<MonoBehaviour>(true).Where(c => c.GetType().Assembly == game))
            {
                Fill(scene, c, 1);
            }
            ((Transform)Scene.Get(weapon.GetComponent<PlayerWeapon>(), "actionSpot")).localPosition = new Vector3(0.53f, 0.53f, 0);
            GameObject mount = (GameObject)Scene.Get(go.GetComponent<PlayerController>(), "mount");
            Scene.Set(go.GetComponent<PlayerController>(), "mountLeg", Enumerable.Range(0, 4).Select(i => Child(mount.GetComponent<Transform>(), "Leg" + i, typeof(SpriteRenderer)).GetComponent<SpriteRenderer>()).ToArray());
            foreach (string part in new[] { "mountHead", "mountTail", "mountBody" })
            {
                ((Component)Scene.Get(go.GetComponent<PlayerController>(), part)).transform.SetParent(mount.transform);
            }
            return go;
        }
    }
}
