/*
 * Read-only catalogue panel that fills its rows from ItemAssetList.DiscoveryItems the first time
 * it is shown. Selecting a row shows that item's title and stats text.
 */
using System.Collections.Generic;
using TMPro;
using UnityEngine;

/// <summary>
/// Catalogue of the items that can be found or made (ItemAssetList.DiscoveryItems); picking one
/// shows its title and stats.
/// </summary>
public class UI_Discovery : UI_Panel {

    [SerializeField] ItemAssetList itemsList;
    [SerializeField] Transform list;
    [SerializeField] GameObject slotPrefab;
    [SerializeField] TextMeshProUGUI title;
    [SerializeField] TextMeshProUGUI itemTitle;
    [SerializeField] TextMeshProUGUI itemDesc;

    UI_SlotList rows;
    ItemAsset[] items = new ItemAsset[0];

    protected override void Setup() {
        useCanvas = true;
        CanvasOn(false);
        rows = new UI_SlotList(list, slotPrefab);
        rows.onSelect += OnSelect;
    }

    protected override void ShowPanel() {
        base.ShowPanel();
        // The rows are filled only once. Later shows reuse them, though an empty DiscoveryItems is
        // fetched again on every show.
        if (items.Length == 0) {
            items = itemsList.DiscoveryItems;
            rows.Fill(items, new int[items.Length]);
        }
        title.text = LanguageController.instance.Translate(Translations.kItemsDiscovered) + " " + items.Length;
        itemTitle.text = string.Empty;
        itemDesc.text = string.Empty;
    }

    void OnSelect(int index) {
        itemTitle.text = Helpers.ItemTitleString(items[index]);
        // Stats are built with 0 and ItemProperty.None as the extra arguments.
        itemDesc.text = Helpers.UpdateStatsText(items[index], 0, ItemProperty.None);
    }
}
