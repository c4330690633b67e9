/*
 * Chest panel with a fixed grid of SLOTS rows built once in Setup, each backed by its own
 * InventorySlot. ShowTreasureChest loads the given items into the first slots, disables the rest
 * and shows the panel. Selecting a slot deselects the others and raises onItemSelected with that
 * slot's InventorySlot.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class UI_TreasureChest : UI_Panel
{
    public delegate void OnItemSelected(InventorySlot inventorySlot);
    public event OnItemSelected onItemSelected;

    private const int SLOTS = 12;

    public GameObject slotPrefab;
    private UI_TreasureSlot[] treasureSlots;
    [SerializeField] private Transform list;
    private InventorySlot[] invSlots;

    protected override void Setup()
    {
        base.Setup();

        CanvasOn(false);

        // The two arrays share indexes: treasureSlots[i] displays invSlots[i] for the panel's
        // whole life.
        treasureSlots = new UI_TreasureSlot[SLOTS];
        invSlots = new InventorySlot[SLOTS];

        for (int i = 0; i < treasureSlots.Length; i++)
        {
            invSlots[i] = new InventorySlot();

            AddUISlot(invSlots[i], i);
        }
    }



    private UI_TreasureSlot AddUISlot(InventorySlot invSlot, int slotIndex)
    {
        GameObject go = Instantiate(slotPrefab);
        go.transform.SetParent(list, false);

        UI_TreasureSlot slot = go.GetComponent<UI_TreasureSlot>();
        treasureSlots[slotIndex] = slot;

        slot.Init(invSlot, false, slotIndex);

        slot.onSlotUpdated += DSlot_onSlotUpdated;
        slot.onSelectSlot += OnSlotSelected;

        
        return slot;
    }

    protected override void ShowPanel()
    {
        base.ShowPanel();
        CanvasOn();
    }

    protected override void HidePanel()
    {
        base.HidePanel();
        CanvasOn(false);
    }

    /// <summary>
    /// treasures may hold at most SLOTS items. Example: 3 treasures fill slots 0-2 with default
    /// ItemProperties and disable slots 3-11. An empty array disables all 12 but still shows the
    /// panel.
    /// </summary>
    public void ShowTreasureChest(ObjectAsset[] treasures)
    {
        int amount = 0;

        for (int i = 0; i < treasures.Length; i++)
        {
            invSlots[i].LoadSlot(treasures[i], new ItemProperties());
            amount++;
            treasureSlots[i].Enable();
        }

        for (int i = amount; i < invSlots.Length; i++)
        {
            treasureSlots[i].Disable();
        }

        ShowPanel();
    }

    private void DSlot_onSlotUpdated()
    {
            
    }

    /// <summary>
    /// slot must be between 0 and SLOTS - 1, because it indexes invSlots.
    /// </summary>
    public void OnSlotSelected(int slot)
    {
        for (int i = 0; i < treasureSlots.Length; i++)
        {
            if (i == slot)
            {
                continue;
            }

            treasureSlots[i].Deselect();
        }

        if (onItemSelected != null)
            onItemSelected(invSlots[slot]);
    }
}
