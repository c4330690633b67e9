/*
 * Shop panel that lists a given set of inventory slots in a pool of UI_ShopSlot rows. ToggleShop
 * hides every row, reuses or creates one row per item up to size, and shows the panel. A row's
 * selection goes first to the ShopController and then to this panel. shopController is read in
 * Start, so rows must not be created before Start has run.
 */
using System.Collections.Generic;


using TMPro;
using UnityEngine;


public class UI_Shop : UI_Panel
{
    public Transform list;
    public GameObject shopSlotPrefab;
    public TextMeshProUGUI title;
    private List<UI_ShopSlot> shopSlots = new List<UI_ShopSlot>();
    private ShopController shopController;

    /// <summary>
    /// Index of the slot under the pointer, or -1 when there is none.
    /// </summary>
    private int CurrentHoverSlot = -1;

    protected override void Setup()
    {
        base.Setup();
        CanvasOn(false);
    }

    private void Start()
    {
        shopController = GameController.instance.shop;
    }

    public UI_ShopSlot CreateShopSlot(InventorySlot invSlot, int index)
    {
        GameObject go = Instantiate(shopSlotPrefab);
        go.transform.SetParent(list, false);

        UI_ShopSlot slot = go.GetComponent<UI_ShopSlot>();
        slot.Init(invSlot, false, index);
        shopSlots.Add(slot);


        // The controller handles the selection first, then this panel deselects every other slot
        // and plays the click.
        slot.onSelectSlot += shopController.OnShopItemSelected;
        slot.onSelectSlot += CSlot_onSelectSlot;

        return slot;
    }

    /// <summary>
    /// This deselects every slot but the one just chosen, which keeps its selection highlight.
    /// </summary>
    private void CSlot_onSelectSlot(int slot)
    {
        for (int i = 0; i < shopSlots.Count; i++)
        {
            if (i != slot)
                shopSlots[i].Deselect();
        }

        GameController.instance.sound.PlaySfx(Sfx.click);
    }


    public int ShopSlotCount
    {
        get
        {
            return shopSlots.Count;
        }
    }


    protected override void HidePanel()
    {
        base.HidePanel();

        CanvasOn(false);
    }

    protected override void ShowPanel()
    {
        base.ShowPanel();
        CanvasOn();
    }

    /// <summary>
    /// size must not exceed slots.Count. With size 0 the rows stay hidden, only the title changes
    /// and the panel is not shown. Example: with 5 pooled rows, size 3 reuses rows 0-2 and leaves
    /// 3-4 hidden, while size 7 reuses all 5 and creates 2.
    /// </summary>
    public void ToggleShop( List<InventorySlot> slots, int size, string title)
    {
        ClearSlots();

        this.title.text = title;

        if (size == 0)
        {
            return;
        }

        for (int i = 0; i < size; i++)
        {
            if (i < shopSlots.Count)
            {
                shopSlots[i].Init(slots[i], false, i);
            }
            else
            {
                CreateShopSlot(slots[i], i);
            }
        }

        ShowPanel();
        CanvasOn();
    }

    private void ClearSlots()
    {
        for (int i = 0; i < shopSlots.Count; i++)
        {
            shopSlots[i].Hide();
        }
    }


    /// <summary>
    /// Same deselection as the selection handler, but without the click sound.
    /// </summary>
    public void DeselectAllBut(int slot)
    {
        for (int i = 0; i < shopSlots.Count; i++)
        {
            if (i != slot)
            {
                shopSlots[i].Deselect();
            }
        }
    }

    public void OnEnterSlot(int enter)
    {
        CurrentHoverSlot = enter;
    }
    /// <summary>
    /// Clears the hover whichever slot was left.
    /// </summary>
    public void OnExitSlot(int exit)
    {
        CurrentHoverSlot = -1;
    }

}
