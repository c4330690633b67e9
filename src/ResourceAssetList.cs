/*
 * Lookup list of resource assets, searched by reference, by id or picked at random.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "ResourceAssetList", menuName = "Items/ResourceList")]
public class ResourceAssetList : ScriptableObject
{
    public ResourceAsset[] items;

    // Searches if the object in the list by reference
    public ResourceAsset Item(ResourceAsset asset)
    {
        for (int i = 0; i < items.Length; i++)
        {
            // Returns the stored reference itself, so a non-null result only confirms that the
            // asset is listed.
            if (items[i] == asset)
            {
                return items[i];
            }
        }
        return null;
    }

    public ResourceAsset RandomAsset
    {
        get
        {
            return items[Random.Range(0, items.Length)];
        }
    }

    public ResourceAsset Item(int id)
    {
        // -1 stands for no resource and returns null without searching; otherwise the first asset
        // with a matching id wins.
        if (id == -1)
        {
            return null;
        }

        for (int i = 0; i < items.Length; i++)
        {
            if (items[i].id == id)
            {
                return items[i];
            }
        }
        return null;
    }
}
