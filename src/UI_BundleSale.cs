/*
 * Bundle sale panel. It shows the localized store price when the bundle product is reported ready,
 * fills its slot widgets from the slots passed to Setup, and shows the selected item's title and
 * stats. Purchase logs a click, requests the bundle purchase and closes the panel. Setup must run
 * before any slot is selected, because OnSlotSelect reads the stored controller.
 */
using UnityEngine;


using TMPro;
using UnityEngine.Purchasing;
public class UI_BundleSale : UI_Panel
{
    [SerializeField]
    private UI_InventorySlot[] bundleSlots;

    [SerializeField]
    private TextMeshProUGUI title;

    [SerializeField]
    private TextMeshProUGUI itemTitle;

    [SerializeField]
    private TextMeshProUGUI desc;

    [SerializeField]
    private TextMeshProUGUI buyPrice;

    private BundleSaleController controller;

    private void Start()
    {
        CanvasOn(false);

        // The price text only changes when the ready product id matches the bundle id; other
        // products are ignored.
        PPPP.Instance.onPackageReady += PPPP_Instance_onPackageReady;
    }

    void PPPP_Instance_onPackageReady(Product product, string productId, int value)
    {
        if(productId == PPPP.kBundle)
        {
            buyPrice.text = product.metadata.localizedPriceString;
        }
    }

    public void Setup(InventorySlot[] slots, BundleSaleController controller)
    {
        this.controller = controller;
        // slots must have at least as many entries as bundleSlots, and each Setup call adds
        // another onSelectSlot handler.
        for (int i = 0; i < bundleSlots.Length; i++)
        {
            bundleSlots[i].Init(slots[i], false, i);
            bundleSlots[i].onSelectSlot += OnSlotSelect;  
        }
    }

    void OnSlotSelect(int slot)
    {
        // Deselects every slot except the chosen one, leaving a single slot marked as selected.
        for (int i = 0; i < bundleSlots.Length; i++)
        {
            if (slot != i)
            {
                bundleSlots[i].Deselect();
            } 
        }
        GameController.instance.sound.PlayClick();
        itemTitle.text = Helpers.ItemTitleString(controller.BundleItems[slot].item);
        // Stats are built with a zero value and ItemProperty.None.
        desc.text = Helpers.UpdateStatsText(controller.BundleItems[slot].item,0, ItemProperty.None);
    }

    public void Purchase()
    {
        MyAnalytics.LogClick("BundleSale", "Click");
        PPPP.Instance.BuyProductID(PPPP.kBundle);
        Close();
    }
}
