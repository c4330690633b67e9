/*
 * Base item asset that adds stacking settings, a sprite offset, optional ammo and scroll links,
 * and seven obscured flags for which tools or actions apply to the item. Each flag is exposed as a
 * read-only bool.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

[CreateAssetMenu(fileName = "Item.", menuName = "Assets/ItemAsset")]
public class ItemAsset : ObjectAsset
{
    /// <summary>
    /// stackSize is a plain int and is not checked against stackable anywhere in this class.
    /// </summary>
    public bool stackable;
    public int stackSize;
    public Vector3 spriteTransformPosition;
    [Header("If this is ammo item, then this needs to be set to the ammo asset")]
    public AmmoAsset ammoAsset;
    [Header("If scroll, must select the type")]
    public ScrollProperty scrollProperty;
    /// <summary>
    /// Each flag is a private serialized ObscuredBool, readable only through the property of the
    /// same name.
    /// </summary>
    [SerializeField]
    private ObscuredBool axeable;
    [SerializeField]
    private ObscuredBool pickable;
    [SerializeField]
    private ObscuredBool hoeable;
    [SerializeField]
    private ObscuredBool handsable;
    [SerializeField]
    private ObscuredBool shovelable;
    [SerializeField]
    private ObscuredBool weaponable;
    [SerializeField]
    private ObscuredBool fishable;


    public bool Weaponable
    {
        get
        {
            return weaponable;
        }
    }

    public bool Shovelable
    {
        get
        {
            return shovelable;
        }
    }

    public bool Axeable
    {
        get
        {
            return axeable;
        }
    }

    public bool Pickable
    {
        get
        {
            return pickable;
        }
    }

    public bool Fishable
    {
        get
        {
            return fishable;
        }
    }

    public bool Hoeable
    {
        get
        {
            return hoeable;
        }
    }

    public bool Handsable
    {
        get
        {
            return handsable;
        }
    }
}
