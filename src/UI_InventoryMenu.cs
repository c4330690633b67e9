using TMPro;
using UnityEngine;

/// <summary>
/// Frame of the in-game menu whose tabs (HudController.SwitchTo*) open the backpack, recipes,
/// skills, shop and quests. It shows the coins while open.
/// </summary>
public class UI_InventoryMenu : UI_Panel {

    [SerializeField] TextMeshProUGUI coins;

    protected override void Setup() {
        useCanvas = true;
        CanvasOn(false);
    }

    void Update() {
        if (Active) {
            coins.text = GameController.instance.inventory.GetCurrency.ToString();
        }
    }

    public void CloseMenu() {
        GameController.instance.hud.CloseInventory();
    }
}
