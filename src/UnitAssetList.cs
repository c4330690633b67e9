/*
 * Looks up a unit asset by id with a linear scan of items. Null entries are skipped, and with
 * duplicate ids the first match wins.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "UnitAssetList", menuName = "Items/UnitList")]
public class UnitAssetList : ScriptableObject
{
    public UnitAsset[] items;

    /// <summary>
    /// -1 or an unknown id gives null.
    /// </summary>
    public UnitAsset Item(int id)
    {
        if (id == -1 || items == null)
        {
            return null;
        }
        for (int i = 0; i < items.Length; i++)
        {
            if (items[i] != null && items[i].id == id)
            {
                return items[i];
            }
        }
        return null;
    }
}
