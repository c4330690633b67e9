/*
 * Experience needed for each level of one skill type, with each threshold kept obscured and read
 * back as an int.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

[CreateAssetMenu(fileName = "Skill.", menuName = "Assets/SkillLevelAsset")]
public class SkillLevelAsset : ScriptableObject
{
    [System.Serializable]
    public struct LevelRequirement
    {
        public ObscuredInt expRequired;
        public int ExpRequired { get { return expRequired; } }
    }

    public LevelRequirement[] levels;
    public LevelSkills type;
}
