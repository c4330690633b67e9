/*
 * Registry of item assets with lookups by reference or by id that return the item, its sprite or
 * its name. Each lookup scans items linearly and returns the first match; the sprite and title
 * helpers fall back to null and string.Empty when nothing matches. DiscoveryItems builds an array
 * of every item except resource and tile-map-tile assets.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "ItemAssetList", menuName = "Items/List", order = 1)]
public class ItemAssetList : ScriptableObject
{
    public ItemAsset[] items;

    /// <summary>
    /// Returns asset itself when it is in items and null when it is not, so in effect this is a
    /// membership check.
    /// </summary>
    public ItemAsset Item(ItemAsset asset)
    {
        for (int i = 0; i < items.Length; i++)
        {
            if (items[i] == asset)
            {
                return items[i];
            }
        }
        return null;
    }

    /// <summary>
    /// Counts first and fills second, so the array is sized exactly; a new array is allocated on
    /// every access. The is checks also exclude subclasses of both types.
    /// </summary>
    public ItemAsset[] DiscoveryItems
    {
        get
        {
            int size = 0;
            for (int i = 0; i < items.Length; i++)
            {
                if (items[i] is ResourceAsset)
                {
                    continue;
                }
                if (items[i] is TileMapTileAsset)
                {
                    continue;
                }
                size += 1;
            }
            ItemAsset[] list = new ItemAsset[size];
            int count = 0;
            for (int i = 0; i < items.Length; i++)
            {
                if (items[i] is ResourceAsset)
                {
                    continue;
                }
                if (items[i] is TileMapTileAsset)
                {
                    continue;
                }
                list[count] = items[i];
                count += 1;
            }

            return list;
        }
    }

    public Sprite Sprite(ItemAsset asset)
    {
        ItemAsset itm = Item(asset);
        if (itm != null)
        {
            return itm.sprite;
        }
        return null;
    }

    public string Title(ItemAsset asset)
    {
        ItemAsset itm = Item(asset);
        if (itm != null)
        {
            // name is the Unity object name of the asset.
            return itm.name;
        }
        return string.Empty;
    }

    /// <summary>
    /// -1 returns null before any scan; otherwise the first item with a matching id wins.
    /// </summary>
    public ItemAsset Item(int id)
    {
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

    public Sprite Sprite(int poolId)
    {
        ItemAsset itm = Item(poolId);
        if (itm != null)
        {
            return itm.sprite;
        }
        return null;
    }

    public string Title(int poolId)
    {
        ItemAsset itm = Item(poolId);
        if (itm != null)
        {
            return itm.name;
        }
        return string.Empty;
    }
}
