/*
 * Runs shop purchases from the ui_IAP panel. OnShopItemSelected stores the chosen IAPAsset; the
 * panel's buy event then spends coins, diamonds or another inventory item depending on the cost
 * currency, and closing the panel clears the choice. Spending on diamonds, other items and coins
 * is counted in ObscuredInt fields kept under the global save path. Load runs in Awake, so the
 * counts are ready when Start checks the diamond total together with account age and purchase
 * state.
 */
using UnityEngine;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;


public class IAPController : MonoBehaviour {
    public delegate void OnItemSelected(InventorySlot inventorySlot);
    public event OnItemSelected onItemSelected;

    HudController hud;
    
    [SerializeField] ObjectAsset gems;
    [SerializeField] IAPAssetList farmingItems;
    [SerializeField] IAPAssetList craftingItems;
    [SerializeField] IAPAssetList equipItems;

    IAPAsset selected;

    List<ObjectAsset> iapSlots = new List<ObjectAsset>();

    /// <summary>
    /// The diamond, other-item and coin spending totals, cast to int for ES2 and converted back on
    /// load.
    /// </summary>
    ObscuredInt used, cSpent, mSpent;

    void Awake() {
        Load();
    }

    void Start () {
        hud = GameController.instance.hud;
        hud.ui_IAP.onBuy += Hud_ui_IAP_onBuy;
        hud.ui_IAP.onClosed += Hud_ui_IAP_onClosed;
        // Runs only when HowOldAreYou() is below 3, no diamond purchase is recorded, and the
        // diamonds spent through GemsBuy exceed 125.
        if (GameController.instance.HowOldAreYou() < 3 && !GameController.instance.diamond.Purchased && used > 125) {
            FController.Instance.GemHack();
            MyAnalytics.LogEvent("125 3D", "ConfirmedHack");
        }
    }

    /// <summary>
    /// Each counter loads only if its tag exists; otherwise it keeps its default of zero.
    /// </summary>
    void Load() {
        if (ES2.Exists(Definitions.kSavePath_g + "&tag=idus")) {
            used = ES2.Load<int>(Definitions.kSavePath_g + "&tag=idus");
        }
        if (ES2.Exists(Definitions.kSavePath_g + "&tag=mdspt")) {
            mSpent = ES2.Load<int>(Definitions.kSavePath_g + "&tag=mdspt");
        }
        if (ES2.Exists(Definitions.kSavePath_g + "&tag=cospt")) {
            cSpent = ES2.Load<int>(Definitions.kSavePath_g + "&tag=cospt");
        }
    }

    void MySave() {
        ES2.Save((int)used, Definitions.kSavePath_g + "&tag=idus");
    }

    void MedalSpentSave() {
        ES2.Save((int)mSpent, Definitions.kSavePath_g + "&tag=mdspt");
    }

    void CoinSpentSave() {
        ES2.Save((int)cSpent, Definitions.kSavePath_g + "&tag=cospt");
    }

    private void Hud_ui_IAP_onClosed() {
        selected = null;
    }

    /// <summary>
    /// Coins is checked first, so a Coins asset goes to CoinsBuy whatever its costCurrency; GemsBuy
    /// is reached only when costCurrency is the gems asset.
    /// </summary>
    private void Hud_ui_IAP_onBuy() {
        if (selected != null) {
            if (selected.Coins) {
                CoinsBuy();
            } else if (selected.costCurrency == gems) {
                GemsBuy();
            } else {
                OthersBuy();
            }
        }
    }

    /// <summary>
    /// Both checks come before anything is taken: too few coins, or no slot for Qty, shows a
    /// message and changes nothing. Example: Cost 50 with 40 coins shows the not-enough-coins
    /// message.
    /// </summary>
    void CoinsBuy() {
        int coins = GameController.instance.inventory.GetCurrency;
        if (coins >= selected.Cost) {
            if (GameController.instance.inventory.GetSameOrEmptySlot(selected.item, selected.Qty) != -1) {
                MyAnalytics.LogCoinBuy(selected.item.titleKey);
                GameController.instance.inventory.ConsumeCoins(selected.Cost);
                GameController.instance.inventory.AddToInventory(selected.item, selected.Qty, default(ItemProperties), false);
                cSpent += selected.Cost;
                CoinSpentSave();
            } else {
                GameController.instance.hud.ui_Message.Show(Translations.kInventoryFullText, true);
            }
        } else {
            GameController.instance.hud.ui_Message.Show(Translations.kNotEnoughCoins, true);
        }
    }

    void OthersBuy() {
        // Here the price is paid in items: this local counts costCurrency in the inventory, hiding
        // the gems field, and those items are removed on purchase.
        int gems = GameController.instance.inventory.GetQuantityOf(selected.costCurrency);
        if (gems >= selected.Cost) {
            if (GameController.instance.inventory.GetSameOrEmptySlot(selected.item, selected.Qty) != -1) {
                MyAnalytics.LogOthersBuy(selected.item.titleKey);
                GameController.instance.inventory.RemoveItemsFromInventory(selected.costCurrency, selected.Cost);
                GameController.instance.inventory.AddToInventory(selected.item, selected.Qty, default(ItemProperties), false);
                GameController.instance.QuickSave(false, true, true);
                mSpent += selected.Cost;
                MedalSpentSave();
            } else {
                GameController.instance.hud.ui_Message.Show(Translations.kInventoryFullText, true);
            }
        } else {
            GameController.instance.hud.ui_Message.Show(string.Format(GameController.instance.lang.Translate(Translations.kNotEnoughItem), selected.costCurrency.Title), false);
        }
    }

    /// <summary>
    /// Diamonds are counted by the diamond controller, not the inventory. A shortfall also opens
    /// the purchase panel when the cost currency is gems.
    /// </summary>
    void GemsBuy() {
        int dSlot = GameController.instance.diamond.Count;
        if (dSlot >= selected.Cost) {
            if (GameController.instance.inventory.GetSameOrEmptySlot(selected.item, selected.Qty) != -1) {
                MyAnalytics.LogGemBuy(selected.item.titleKey);
                GameController.instance.diamond.RemoveDiamond(selected.Cost);
                GameController.instance.inventory.AddToInventory(selected.item, selected.Qty, default(ItemProperties), false);
                GameController.instance.QuickSave(false, true, true);
                used += selected.Cost;
                MySave();
            } else {
                GameController.instance.hud.ui_Message.Show(Translations.kInventoryFullText, true);
            }
        } else {
            GameController.instance.hud.ui_Message.Show(string.Format(GameController.instance.lang.Translate(Translations.kNotEnoughItem), selected.costCurrency.Title), false);
            if (selected.costCurrency == gems) {
                GameController.instance.hud.SwitchToPurchase();
            }
        }
    }

    public void OnShopItemSelected(IAPAsset asset) {
        selected = asset;
    }

    /// <summary>
    /// The equipment list doubles as the default that SwitchToIAP shows.
    /// </summary>
    public IAPAsset[] DefaultList { get { return EquipList; } }
    public IAPAsset[] CraftingList { get { return craftingItems.iapList; } }
    public IAPAsset[] FarmingList { get { return farmingItems.iapList; } }
    public IAPAsset[] EquipList { get { return equipItems.iapList; } }
}
