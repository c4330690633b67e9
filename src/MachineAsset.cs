/*
 * Item asset for machines: the recipes a machine runs, sprites for its on, working and ready
 * states, breakage settings and an optional custom crafting list.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

[CreateAssetMenu(fileName = "Machine.", menuName = "Assets/MachineAsset")]
public class MachineAsset : ItemAsset
{
    public MachineRecipeAsset[] recipes;
    public Sprite onSprite;
    public Sprite workingSprite;
    public Sprite readySprite;
    [SerializeField]
    private ObscuredBool willBreak;
    /// <summary>
    /// Defaults to -1 and is read back through LifeTime as a float.
    /// </summary>
    [SerializeField]
    private ObscuredFloat lifeTime = -1;
    [Header("Some machines should keep the on sprite.. ie: rainmaker")]
    public bool OffSpriteWhenDone = true;
    [Header("This is for if the machine allows custom crafting")]
    public CustomCraftingRecipeAssetList customCraftList;

    public float LifeTime
    {
        get
        {
            return lifeTime;
        }
    }

    public bool WillBreak
    {
        get
        {
            return willBreak;
        }
    }
}
