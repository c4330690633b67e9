/*
 * Button handler that tells the inventory controller to trash the selected item.
 */
using UnityEngine;
using UnityEngine.UI;

public class UI_TrashButton : MonoBehaviour
{
    public void Select()
    {
        GameController.instance.inventory.TrashSelectedItem();
    }
}
