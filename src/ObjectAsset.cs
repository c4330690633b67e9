/*
 * Base data for every object and item. Editor fields, many stored as anti-cheat obscured values,
 * are read back through plain-typed properties. Category flags are independent booleans, so one
 * asset can set several, and a few properties combine them, such as Consumerable for food or
 * medkit and Projectile for arrow or bullet. Title and Desc go through LanguageController on every
 * read, while UpdateName and UpdateDesc set the keys from the asset name and cache the
 * translation. Subclasses override Damage and are reached through Asset<T> casts.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

public class ObjectAsset : ScriptableObject
{
    /// <summary>
    /// Backing value for id; zero means no id has been given yet, which is the case UpdateId checks
    /// for.
    /// </summary>
    public ObscuredInt _id;

    [Header("Icon")]
    public Sprite sprite;
    [Header("ItemSprite - leave empty if same as icon")]
    public Sprite itemSprite;

    public string titleKey;
    public string titleTranslated;
    public string titleOverride;

    public string descKey;
    public string descTranslated;
    public string descOverride;

    [Header("Should the Pool be destoryed on restart ie: storage objects")]
    [SerializeField] ObscuredBool destroyPool;
    [Header("If floor object layer item without gameobject loading")]
    [SerializeField] ObscuredBool noObjectLoad;

    public GameObject prefab;

    [Header("HP of object")]
    public ObscuredInt baseHp;
    

    public Effect damagedEffect;
    public Effect deadEffect;

    [Header("0 if emits no light")]
    public ObscuredInt lightRadius;
    public ObscuredBool isTrigger;

    [Header("Swing cooldown")]
    public ObscuredFloat useCoolDown = 0.45f;

    [Header("Action Exp")]
    public ObscuredInt exp;
    public LevelSkills expType;

    public Sfx damagedSound;
    public Sfx useSound;
    public Sfx deadSound;

    public bool shakeOnTouch;
    public LayerMask shakeOnTouchLayers;

    [Header("This has to be set if it is a placed object. Can maybe omit if is a trigger and not collision")]
    public MapFloorObjectTile mapObjectTileId;

    

    public Rarity rarity = Rarity.Junk;
    [Header("Some items should not drop.. ie: mount")]
    [SerializeField] ObscuredBool dropOnDeath = true;
    public ObscuredInt sellValue = 1;
    public ObscuredBool sellable = true;

    [Header("Rare items should have this enabled")]
    public bool deleteConfirmation;

    public ObscuredBool placeable;
    public ObscuredBool tool;
    public ObscuredBool weapon;
    public ObscuredBool helmet;
    public ObscuredBool armor;
    public ObscuredBool ring;
    public ObscuredBool shield;

    public ObscuredBool food;
    public ObscuredBool medKit;
    public ObscuredBool potion;
    public ObscuredBool scroll;
    public ObscuredBool tile;
    public ObscuredBool wallTile;
    public ObscuredBool seed;
    public ObscuredBool arrow;
    public ObscuredBool bullet;
    public ObscuredBool bucket;
    public ObscuredBool mount;
    public ObscuredBool repair;

    bool translated;

    public int id { get { return _id; } }
    public bool DropOnDeath { get { return dropOnDeath; } }
    public bool NoObjectLoad { get { return noObjectLoad; } }
    public bool DestroyPool { get { return destroyPool; } }
    public bool Repair { get { return repair; } }
    public int SellValue { get { return sellValue; } }
    public bool CanSell { get { return sellable; } }
    public bool IsTrigger { get { return isTrigger; } }
    public float UseCoolDown { get { return useCoolDown; } }
    public bool Placeable { get { return placeable; } }
    public bool Bucket { get { return bucket; } }
    public int Exp { get { return exp; } }
    public int LightRadius { get { return lightRadius; } }
    public int HP { get { return baseHp; } }

    // Generic Attribute getters
    public bool Mount { get { return mount; } }
    public bool Seed { get { return seed; } }
    public bool Tile { get { return tile; } }
    public bool WallTile { get { return wallTile; } }
    public bool Tool { get { return tool; } }
    public bool Weapon { get { return weapon; } }
    public bool Helmet { get { return helmet; } }
    public bool Armor { get { return armor; } }
    public bool Ring { get { return ring; } }
    public bool Shield { get { return shield; } }
    public bool Potion { get { return potion; } }
    public bool Food { get { return food; } }
    public bool Consumerable { get { return food || medKit; } }
    public bool MedKit { get { return medKit; } }
    public bool Scroll { get { return scroll; } }
    /// <summary>
    /// Decided by type rather than by a flag: true for any TreasureKeyAsset, including its
    /// subclasses.
    /// </summary>
    public bool Key { get { return this is TreasureKeyAsset; } }
    public bool Arrow { get { return arrow; } }
    public bool Bullet { get { return bullet; } }
    public bool Projectile { get { return Arrow || Bullet; } }

    void OnEnable()
    {
    }

    public string Title
    {
        get
        {
            // A title override that is not the empty string is translated instead of titleKey; the
            // lookup runs on each read, so the result follows the current language without
            // caching.
            return (titleOverride != string.Empty ? LanguageController.instance.Translate(titleOverride) : LanguageController.instance.Translate(titleKey));
        }
    }
    public string Desc
    {
        get
        {
            // Same override rule as Title, applied to descOverride and descKey.
            return (descOverride != string.Empty ? LanguageController.instance.Translate(descOverride) : LanguageController.instance.Translate(descKey));
        }
    }

    public void TranslateName()
    {
        // Stores the text Title would return at this moment into titleTranslated.
        titleTranslated = (titleOverride != string.Empty ? LanguageController.instance.Translate(titleOverride) : LanguageController.instance.Translate(titleKey));
    }
    public void TranslateDesc()
    {
        descTranslated = (descOverride != string.Empty ? LanguageController.instance.Translate(descOverride) : LanguageController.instance.Translate(descKey));
    }



    public void UpdateId(int id = -1)
    {
        // Assigns only while no id is set and a real id is given: from 0, UpdateId(5) sets 5, a
        // later UpdateId(7) leaves 5, and the default -1 changes nothing.
        if (this.id == 0)
        {
            if (id == -1)
            {
                return;
            }
            _id = id;
        }
    }

    public string TitleColor
    {
        get
        {
            // Picks a hex RGBA color string by the rarity's integer value 0 to 4; any other value
            // falls through to the default string below.
            switch ((int)rarity)
            {
                case 0:
                    return "#FF7900FF";
                case 1:
                    return "#D200A9FF";
                case 2:
                    return "#028BFDFF";
                case 3:
                    return "#03FD4DFF";
                case 4:
                    return "#FFFFFFFF";
            }

            return "#858585FF";
        }
    }

    public Sprite ItemSprite
    {
        get
        {
            // Falls back to the icon sprite when no separate item sprite is assigned.
            return itemSprite == null ? sprite : itemSprite;
        }
    }

    public void UpdateName()
    {
        // The key comes from the asset's Unity name, so renaming the asset changes the title key
        // on the next call.
        titleKey = name;
        TranslateName();
    }

    public void UpdateDesc()
    {
        // Built from titleKey, so UpdateName should run first; a titleKey of Axe gives the key
        // Desc.Axe.
        descKey = "Desc." + titleKey;
        TranslateDesc();
    }

    /// <summary>
    /// Base objects deal no damage; subclasses such as ToolAsset override this.
    /// </summary>
    public virtual int Damage { get { return 0; } }


    public virtual T Asset<T>()
    {
        // Casting through object lets any T be written, but it only succeeds when this asset
        // really is a T; otherwise an InvalidCastException is thrown.
        return (T)(object)this;
    }

}
