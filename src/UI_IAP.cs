using System.Collections.Generic;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

/// <summary>
/// The in-game shop (coins, gems or another item as currency) and the quest tab; an NPC opens both
/// with its own list, icon and quest chain. Picking a row tells IAPController what Buy would buy.
/// A backpack or hotbar slot dropped on the sell zone raises onSell.
/// </summary>
public class UI_IAP : UI_Panel {

    public delegate void OnBuy();
    public event OnBuy onBuy;
    public delegate void OnSell(int slot, bool hotkey);
    public event OnSell onSell;

    [SerializeField] UI_Quest quest;
    [SerializeField] Transform list;
    [SerializeField] GameObject shopSlotPrefab;
    [SerializeField] CanvasGroup shopTab;
    [SerializeField] CanvasGroup questTab;
    [SerializeField] TextMeshProUGUI title;
    [SerializeField] Image icon;
    [SerializeField] TextMeshProUGUI itemTitle;
    [SerializeField] TextMeshProUGUI itemDesc;
    [SerializeField] TextMeshProUGUI price;
    [SerializeField] Image priceIcon;
    [SerializeField] Sprite coinSprite;
    [SerializeField] Button buyButton;
    [SerializeField] UI_SellSlot sellSlot;
    [SerializeField] string shopTitle = "Shop";

    UI_SlotList rows;
    IAPAsset[] current = new IAPAsset[0];
    bool overSell;

    public UI_Quest UI_Quest { get { return quest; } }

    protected override void Setup() {
        useCanvas = true;
        CanvasOn(false);
        rows = new UI_SlotList(list, shopSlotPrefab);
        rows.onSelect += OnRowSelected;
        sellSlot.onEnterSlot += () => overSell = true;
        sellSlot.onExitSlot += () => overSell = false;
    }

    public void ShowIAP(IAPAsset[] list) {
        ShowShop(list, null, shopTitle, null);
        ShopTab();
    }

    public void ShowNPC(IAPAsset[] list, Sprite npcIcon, string npcTitle, QuestAsset questStart) {
        ShowShop(list, npcIcon, npcTitle, questStart);
        if (list.Length == 0 && questStart != null) QuestTab(); else ShopTab();
    }

    public void ShowGameQuest() {
        QuestAsset main = GameController.instance.quest.mainGameQuest;
        ShowShop(new IAPAsset[0], null, main != null ? main.Title : string.Empty, main);
        QuestTab();
    }

    void ShowShop(IAPAsset[] assets, Sprite npcIcon, string text, QuestAsset questStart) {
        current = assets;
        title.text = text;
        icon.sprite = npcIcon;
        icon.enabled = npcIcon != null;
        List<ObjectAsset> items = new List<ObjectAsset>();
        List<int> quantities = new List<int>();
        foreach (IAPAsset a in assets) {
            items.Add(a.item);
            quantities.Add(a.Qty);
        }
        rows.Fill(items, quantities);
        ClearSelection();
        quest.ShowQuest(questStart);
        Show();
    }

    void ClearSelection() {
        itemTitle.text = string.Empty;
        itemDesc.text = string.Empty;
        price.text = string.Empty;
        priceIcon.enabled = false;
        buyButton.interactable = false;
    }

    void OnRowSelected(int index) {
        IAPAsset asset = current[index];
        GameController.instance.iap.OnShopItemSelected(asset);
        itemTitle.text = Helpers.ItemTitleString(asset.item);
        itemDesc.text = Helpers.UpdateStatsText(asset.item, 0, ItemProperty.None);
        price.text = asset.Cost.ToString();
        priceIcon.sprite = asset.Coins ? coinSprite : asset.costCurrency.ItemSprite;
        priceIcon.enabled = true;
        buyButton.interactable = true;
    }

    public void Buy() {
        if (onBuy != null) onBuy();
    }

    /// <summary>
    /// The backpack opens beside the shop, so its slots can be dropped on the sell zone.
    /// </summary>
    public void ShopTab() {
        GameController.instance.hud.SellMode(true);
        SetTab(shopTab, true);
        SetTab(questTab, false);
    }

    public void QuestTab() {
        SetTab(shopTab, false);
        SetTab(questTab, true);
    }

    static void SetTab(CanvasGroup tab, bool on) {
        tab.alpha = on ? 1 : 0;
        tab.blocksRaycasts = on;
    }

    /// <summary>
    /// Called by the backpack and the hotbar when one of their slots is released.
    /// </summary>
    public bool OnSlotUp(int slot, bool hotkey) {
        bool sold = overSell && Active;
        overSell = false;
        if (sold && onSell != null) onSell(slot, hotkey);
        return sold;
    }
}
