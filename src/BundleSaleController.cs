using UnityEngine;

/// <summary>
/// The bundle offer: its items (serialized as item and quantity) are shown by UI_BundleSale and
/// handed out when the bundle purchase is delivered.
/// </summary>
public class BundleSaleController : MonoBehaviour {

    private static BundleSaleController _instance;

    public static BundleSaleController instance {
        get {
            if (_instance == null) {
                _instance = FindObjectOfType<BundleSaleController>();
            }
            return _instance;
        }
    }

    [SerializeField]
    private ItemRequirement[] bundle = new ItemRequirement[0];
    private InventorySlot[] slots;

    void Awake() {
        if (_instance == null) {
            _instance = this;
        }
        BuildSlots();
    }

    void Start() {
        GameController.instance.hud.ui_BundleSale.Setup(slots, this);
    }

    void BuildSlots() {
        slots = new InventorySlot[bundle.Length];
        for (int i = 0; i < bundle.Length; i++) {
            slots[i] = new InventorySlot();
            if (bundle[i].item != null) {
                slots[i].UpdateItem(bundle[i].item, Mathf.Max(1, bundle[i].Quantity), new ItemProperties());
            }
        }
    }

    public InventorySlot[] BundleItems {
        get { return slots; }
    }

    public void Show() {
        GameController.instance.hud.ui_BundleSale.Show();
    }

    /// <summary>
    /// Gives every bundle item to the player; what does not fit drops at the player's feet.
    /// </summary>
    public void BundlePurchased(int id) {
        GameController gc = GameController.instance;
        for (int i = 0; i < slots.Length; i++) {
            ObjectAsset item = slots[i].item;
            if (item == null) {
                continue;
            }
            int qty = slots[i].Quantity;
            if (gc.inventory.AddToInventory(item, qty) == -1 && gc.player != null) {
                gc.map.LootSpawn(gc.player.MyPosition, item, true, -1, qty);
            }
        }
        gc.Save(true);
    }
}
