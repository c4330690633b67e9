/*
 * Holds the scene's HUD panel references and switches between them. Panels in the inventory area
 * are grouped under ui_InventoryMenu: CloseInventory closes all of them, each SwitchTo method
 * closes them and then opens the menu plus one panel, and the Toggle methods close everything when
 * the menu is open or otherwise open one specific panel. A full-screen Image handles fades and
 * blackouts, and a CanvasGroup shows or hides the multiplayer game options.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class HudController : MonoBehaviour {
    public UI_Inventory ui_Inventory;
    public UI_HotKeys ui_HotKeys;
    public UI_Message ui_Message;
    public UI_ItemInfo ui_ItemInfo;
    public UI_Clock ui_Clock;
    public UI_Crafting ui_Crafting;
    public UI_Storage ui_Storage;
    public UI_Menu ui_Menu;
    public UI_Equipment ui_Equipment;
    public UI_Gameover ui_Gameover;
    public UI_Status ui_Status;
    public UI_Loading ui_Loading;
    public UI_MainMenu ui_MainMenu;
    public UI_CharacterCreate ui_CharacterCreate;
    public UI_CharacterSelect ui_CharacterSelect;
    public UI_Confirm ui_Confirm;
    public UI_Fishing ui_Fishing;
    public UI_Level ui_Level;
    public UI_InventoryMenu ui_InventoryMenu;
    public UI_Shop ui_Shop;
    public UI_IAP ui_IAP;
    public UI_Purchase ui_Purchase;
    public UI_DeleteSlot ui_DeleteSlot;
    public TMPro.TextMeshProUGUI ui_Diamonds;
    public UI_Promotion ui_Promotion;
    public UI_GiftSpin ui_GiftSpin;
    public UI_TreasureChest ui_Treasure;
    public UI_Multiplayer ui_Multiplayer;
    public UI_MultiplayerOptions ui_MultiplayerOptions;
    public CanvasGroup ui_multiplayerGameOptions;
    public UI_Chat ui_Chat;
    public UI_Arena ui_Arena;
    public UI_FriendsList ui_Friends;
    public UI_AccountCreate ui_AccountCreate;
    public UI_FriendRequest ui_FriendRequest;
    public UI_Options ui_Options;
    public UI_Craftable ui_Craftable;
    public UI_Discovery ui_Discovery;
    public UI_BundleSale ui_BundleSale;
    public UI_Emotes ui_Emotes;
    public UI_PlayerIndicatorContainer ui_PlayerIndicator;
    public UI_Clans ui_Clans;
    public CanvasGroup ui_Flash;
    public Canvas canvas;
    public RectTransform canvasRect;
    public Image ui_Fade;
    /// <summary>
    /// The fade overlay and the multiplayer options start hidden.
    /// </summary>
    void Awake() {
        HideFade();
        ShowMultiplayerGameOptions(false);
    }

    void Start() {
        // In paid mode, the object two levels above the diamond counter is deactivated, hiding the
        // whole counter.
        if (GameController.instance.PaidMode) {
            ui_Diamonds.transform.parent.parent.gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// Closes every panel, clears chat and friend requests, and ends fishing; multiplayer options
    /// are both closed and reset.
    /// </summary>
    public void Reset() {
        CloseInventory();
        ui_Options.Close();
        ui_Gameover.Close();
        ui_GiftSpin.Close();
        ui_Menu.Close();
        ui_MultiplayerOptions.Close();
        ui_MultiplayerOptions.Reset();
        ui_Chat.ClearChat();
        ui_Arena.Close();
        ui_Friends.Close();
        ui_AccountCreate.Close();
        ui_FriendRequest.Clear();
        ui_Craftable.Close();
        ui_Discovery.Close();
        ShowMultiplayerGameOptions(false);
        ui_Fishing.EndFishing();
    }

    /// <summary>
    /// Uses alpha and blocksRaycasts instead of deactivating the object, so the panel stays active
    /// but neither shows nor catches clicks while hidden.
    /// </summary>
    public void ShowMultiplayerGameOptions(bool show) {
        if (show) {
            ui_multiplayerGameOptions.alpha = 1;
            ui_multiplayerGameOptions.blocksRaycasts = true;
        } else {
            ui_multiplayerGameOptions.alpha = 0;
            ui_multiplayerGameOptions.blocksRaycasts = false;
        }
    }

    public void MultiplayerOptionsToggle() {
        ui_MultiplayerOptions.TogglePanel();
    }

    /// <summary>
    /// Closes the inventory menu and every panel that opens inside it, and clears the item info
    /// panel.
    /// </summary>
    public void CloseInventory() {
        ui_InventoryMenu.Close();
        ui_Inventory.Close();
        ui_Crafting.Close();
        ui_Storage.Close();
        ui_ItemInfo.Clear();
        ui_Level.Close();
        ui_Shop.Close();
        ui_IAP.Close();
        ui_Purchase.Close();
        ui_Craftable.Close();
        ui_Discovery.Close();
    }

    /// <summary>
    /// Unlike the other SwitchTo methods, this leaves ui_InventoryMenu as it is and opens the
    /// inventory with hand crafting beside it.
    /// </summary>
    public void SwitchToInventory() {
        ui_Inventory.Show();
        ui_Crafting.ShowCrafting(GameController.instance.lang.Translate(Translations.kHandCrafting));
        ui_Storage.Close();
        ui_Level.Close();
        ui_Shop.Close();
        ui_IAP.Close();
        ui_Purchase.Close();
        ui_Craftable.Close();
        ui_Discovery.Close();
    }

    /// <summary>
    /// Everything is closed before opening, so only one panel inside the menu shows at a time.
    /// </summary>
    public void SwitchToCraftableList() {
        CloseInventory();
        ui_InventoryMenu.Show();
        ui_Craftable.Show();
    }

    public void SwitchToDiscoveryList() {
        CloseInventory();
        ui_InventoryMenu.Show();
        ui_Discovery.Show();
    }

    public void SwitchToLevel() {
        CloseInventory();
        ui_InventoryMenu.Show();
        ui_Level.Show();
    }

    public void SwitchToIAP() {
        CloseInventory();
        ui_InventoryMenu.Show();
        ui_IAP.ShowIAP(GameController.instance.iap.DefaultList);
    }

    public void SwitchToPurchase() {
        CloseInventory();
        ui_InventoryMenu.Show();
        ui_Purchase.Show();
    }

    public void SwitchToMainQuestList() {
        CloseInventory();
        ui_InventoryMenu.Show();
        ui_IAP.ShowGameQuest();
    }

    public void SellMode(bool show) {
        if (show) {
            ui_Inventory.Show();
        } else {
            ui_Inventory.Close();
        }
    }

    /// <summary>
    /// Snaps the overlay to black, tweens its colour to Definitions.FadeColor over 0.75 seconds
    /// with DOTween, then hides it.
    /// </summary>
    public void Fade() {
        ui_Fade.color = Color.black;
        ui_Fade.gameObject.SetActive(true);
        ui_Fade.DOColor(Definitions.FadeColor, 0.75f).OnComplete(HideFade);
    }

    /// <summary>
    /// Leaves the overlay black and active with no tween; it stays until HideFade runs, for example
    /// at the end of a later Fade.
    /// </summary>
    public void BlackOut() {
        ui_Fade.color = Color.black;
        ui_Fade.gameObject.SetActive(true);
    }

    void HideFade() {
        ui_Fade.gameObject.SetActive(false);
    }

    public bool MenuActive { get { return ui_InventoryMenu.Active; } }

    /// <summary>
    /// Does nothing unless IsPlaying(true) holds. An open menu is closed with all its panels; a
    /// closed one opens with the inventory and hand crafting.
    /// </summary>
    public void ToggleInventory() {
        if (!GameController.instance.IsPlaying(true)) {
            return;
        }
        if (ui_InventoryMenu.Active) {
            ui_InventoryMenu.Close();
            CloseInventory();
        } else {
            ui_InventoryMenu.Show();
            ui_Inventory.Show();
            ui_Crafting.ShowCrafting(GameController.instance.lang.Translate(Translations.kHandCrafting));
        }
    }

    /// <summary>
    /// Opens the inventory with a crafting panel titled by name, using TogglePanel on the inventory
    /// instead of Show.
    /// </summary>
    public void ToggleInventoryCustomCrafting(string name) {
        if (ui_InventoryMenu.Active) {
            CloseInventory();
        } else {
            ui_Inventory.TogglePanel();
            ui_InventoryMenu.Show();
            ui_Crafting.ShowCrafting(name);
        }
    }

    /// <summary>
    /// Follows the same toggle pattern, opening the given storage slots, size and title beside the
    /// inventory.
    /// </summary>
    public void ToggleStorage(InventorySlot[] storageSlots, int size, string title) {
        if (ui_InventoryMenu.Active) {
            CloseInventory();
        } else {
            ui_InventoryMenu.Show();
            ui_Inventory.TogglePanel();
            ui_Storage.ShowStorage(storageSlots, size, title);
        }
    }

    public void ToggleShop(System.Collections.Generic.List<InventorySlot> slots, int size, string title) {
        if (ui_InventoryMenu.Active) {
            CloseInventory();
        } else {
            ui_InventoryMenu.Show();
            ui_Inventory.TogglePanel();
            ui_Shop.ToggleShop(slots, size, title);
        }
    }

    /// <summary>
    /// Opens the NPC's sell list in the IAP panel with its sprite, title and questStart.
    /// </summary>
    public void ShowNPC(NPCAsset npc) {
        if (ui_InventoryMenu.Active) {
            CloseInventory();
        } else {
            ui_InventoryMenu.Show();
            ui_IAP.ShowNPC(npc.sellList.IapList, npc.ItemSprite, npc.Title, npc.questStart);
        }
    }
}
