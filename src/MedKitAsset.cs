/*
 * Medkit item data kept in anti-cheat obscured fields and read back as plain ints and a bool
 * through properties.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

[CreateAssetMenu(fileName = "MedKit.", menuName = "Assets/MedKitAsset")]
public class MedKitAsset : ItemAsset
{
    [SerializeField] ObscuredBool regen;
    [SerializeField] ObscuredInt statusValue;
    [SerializeField] ObscuredInt eatingCoolDown;
    [SerializeField] ObscuredInt duration;

    public int StatusValue { get { return statusValue; } }
    public bool Regen { get { return regen; } }
    /// <summary>
    /// Total healing over the whole effect: StatusValue 5 with Duration 4 gives 20.
    /// </summary>
    public int HealValue { get { return StatusValue * Duration; } }
    public int EatingCoolDown { get { return eatingCoolDown; } }
    public int Duration { get { return duration; } }

}
