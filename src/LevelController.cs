/*
 * Tracks experience and derived levels for five skills, saves raw experience per save slot and
 * announces level changes through a static event. Init must run after Awake: it zeroes everything,
 * then Load copies saved experience into obscured storage and rebuilds each level by walking that
 * skill's threshold table. GainExp adds experience and CheckLevel compares it with the next
 * threshold, raising at most one level per call. The overall Level is the sum of skill levels plus
 * one and selects the rank icon.
 */
using CodeStage.AntiCheat.ObscuredTypes;
using UnityEngine;

public class LevelController : MonoBehaviour
{
    public delegate void OnLevelGain(LevelSkills skill, int level);

    /// <summary>
    /// Static, so subscribers attach to the type rather than a scene object and get the skill and
    /// its new level.
    /// </summary>
    public static event OnLevelGain onLevelGain;

    [SerializeField]
    private SkillLevelAsset farming;
    [SerializeField]
    private SkillLevelAsset harvesting;
    [SerializeField]
    private SkillLevelAsset crafting;
    [SerializeField]
    private SkillLevelAsset combat;
    [SerializeField]
    private SkillLevelAsset treasureHunting;

    /// <summary>
    /// Both arrays are indexed by (int)LevelSkills; a skill's currentLevel counts thresholds passed
    /// and doubles as the index of its next threshold.
    /// </summary>
    private ObscuredInt[] currentLevel;
    private ObscuredInt[] exp;

    private int[] saveData;

    [SerializeField]
    private Sprite[] rankIcon;

    private void Awake()
    {
        exp = new ObscuredInt[5];     //add 1 everytime new skill added
        currentLevel = new ObscuredInt[5];
        saveData = new int[5];
    }

    private void Load()
    {
        if (ES2.Exists(SavePath))
        {
            // The copy loop runs to exp.Length, so the loaded array must hold at least five
            // entries.
            saveData = ES2.LoadArray<int>(SavePath);
            for (int i = 0; i < exp.Length; i++)
            {
                exp[i] = saveData[i];
                // After loading, saveData holds zeros until Save fills it again.
                saveData[i] = 0;
            }
            LoadLevels();
        }
    }

    private void LoadLevels()     //run once only
    {
        // Thresholds are passed in order and only when strictly exceeded: with 100, 250, 500 and
        // 300 exp, the level becomes 2; exactly 100 exp stays at 0.
        for (int i = 0; i < farming.levels.Length; i++)
        {
            if (exp[(int)(LevelSkills.Farming)] > farming.levels[i].ExpRequired)
                currentLevel[(int)(LevelSkills.Farming)]++;
            else
                break;
        }

        for (int i = 0; i < harvesting.levels.Length; i++)
        {
            if (exp[(int)(LevelSkills.Harvesting)] > harvesting.levels[i].ExpRequired)
                currentLevel[(int)(LevelSkills.Harvesting)]++;
            else
                break;
        }

        for (int i = 0; i < combat.levels.Length; i++)
        {
            if (exp[(int)(LevelSkills.Combat)] > combat.levels[i].ExpRequired)
                currentLevel[(int)(LevelSkills.Combat)]++;
            else
                break;
        }

        for (int i = 0; i < treasureHunting.levels.Length; i++)
        {
            if (exp[(int)(LevelSkills.TreasureHunting)] > treasureHunting.levels[i].ExpRequired)
                currentLevel[(int)(LevelSkills.TreasureHunting)]++;
            else
                break;
        }

        for (int i = 0; i < crafting.levels.Length; i++)
        {
            if (exp[(int)(LevelSkills.Crafting)] > crafting.levels[i].ExpRequired)
                currentLevel[(int)(LevelSkills.Crafting)]++;
            else
                break;
        }

        // Fires once per skill with the rebuilt level, zero included, and shows no level-up
        // message.
        if (LevelController.onLevelGain != null)
        {
            LevelController.onLevelGain(LevelSkills.Farming, currentLevel[(int)(LevelSkills.Farming)]);
            LevelController.onLevelGain(LevelSkills.Harvesting, currentLevel[(int)(LevelSkills.Harvesting)]);
            LevelController.onLevelGain(LevelSkills.Crafting, currentLevel[(int)(LevelSkills.Crafting)]);
            LevelController.onLevelGain(LevelSkills.Combat, currentLevel[(int)(LevelSkills.Combat)]);
            LevelController.onLevelGain(LevelSkills.TreasureHunting, currentLevel[(int)(LevelSkills.TreasureHunting)]);
        }
    }

    public void Save()
    {
        for (int i = 0; i < exp.Length; i++)
        {
            saveData[i] = exp[i];
        }
        ES2.Save(saveData, SavePath);
        // Writes a second copy under the raw slot path with the same tag.
        ES2.Save(saveData, GameController.instance.SlotSavePathRaw + Tag);
    }

    public Sprite RankIcon
    {
        get
        {
            // Level is at least 1 with non-negative skill levels, and anything past the last icon
            // reuses it: with 4 icons, Level 6 gives rankIcon[3].
            return Level >= rankIcon.Length ? rankIcon[rankIcon.Length - 1] : rankIcon[Level];
        }
    }

    public Sprite RankIconForLevel(int level)
    {
        return level >= rankIcon.Length ? rankIcon[rankIcon.Length - 1] : rankIcon[level];
    }

    public bool MinPlaceLevel
    {
        get
        {
            // Level starts at 1, so this needs three levels gained across all skills combined.
            return Level >= 4;
        }
    }

    public int CraftLevel
    {
        get
        {
            return currentLevel[(int)(LevelSkills.Crafting)];
        }
    }

    public int Level
    {
        get
        {
            // Skill levels 2, 0, 1, 0, 0 give 4.
            int level = 1;
            for (int i = 0; i < currentLevel.Length; i++)
            {
                level += currentLevel[i];
            }
            return level;    //buffer to start at 1
        }
    }

    public void Init()
    {
        // Reset must come first: LoadLevels only increments, so a second Init without it would
        // stack levels, and without a save file everything stays zero.
        Reset();
        Load();
    }

    private void Reset()
    {
        for (int i = 0; i < currentLevel.Length; i++)
        {
            currentLevel[i] = 0;
            exp[i] = 0;
        }
    }

    private string SavePath
    {
        get
        {
            return GameController.instance.SlotSavePath + Tag;
        }
    }

    public string Tag
    {
        get
        {
            return "&tag=lvcont";
        }
    }

    public void GainExp(LevelSkills skill, int exp, bool showExp = false)
    {
        if (showExp)
            GameController.instance.hud.ui_Message.Show(Helpers.Exp(exp), true);
        // Experience is added before CheckLevel, so it keeps accumulating even after a skill
        // reaches its table's end.
        this.exp[(int)(skill)] += exp;
        CheckLevel(skill);
    }

    /// <summary>
    /// Combat experience with no on-screen message.
    /// </summary>
    public void ADDEXP(int i)
    {
        GainExp(LevelSkills.Combat, i);
    }

    private void CheckLevel(LevelSkills skill)
    {
        // 100 is used only if the skill matches none of the cases below.
        int expRequired = 100;
        switch (skill)
        {
            case LevelSkills.Farming:
                // A level equal to the table length means every threshold is passed, so there is
                // no next one to read.
                if (currentLevel[(int)(skill)] >= farming.levels.Length)    //reached maximum;
                    return;
                expRequired = farming.levels[currentLevel[(int)(skill)]].ExpRequired;
                break;
            case LevelSkills.Harvesting:
                if (currentLevel[(int)(skill)] >= harvesting.levels.Length)    //reached maximum;
                    return;
                expRequired = harvesting.levels[currentLevel[(int)(skill)]].ExpRequired;
                break;
            case LevelSkills.Crafting:
                if (currentLevel[(int)(skill)] >= crafting.levels.Length)    //reached maximum;
                    return;
                expRequired = crafting.levels[currentLevel[(int)(skill)]].ExpRequired;
                break;
            case LevelSkills.Combat:
                if (currentLevel[(int)(skill)] >= combat.levels.Length)    //reached maximum;
                    return;
                expRequired = combat.levels[currentLevel[(int)(skill)]].ExpRequired;
                break;
            case LevelSkills.TreasureHunting:
                if (currentLevel[(int)(skill)] >= treasureHunting.levels.Length)    //reached maximum;
                    return;
                expRequired = treasureHunting.levels[currentLevel[(int)(skill)]].ExpRequired;
                break;
        }

        // Strictly greater, as in LoadLevels; one call raises one level, so a gain crossing two
        // thresholds raises the second only on a later gain.
        if (this.exp[(int)(skill)] > expRequired)
        {
            currentLevel[(int)(skill)]++;
            GameController.instance.hud.ui_Message.Show(skill.ToString() + " leveled up!", true);
            if (onLevelGain != null)
                onLevelGain(skill, currentLevel[(int)(skill)]);
        }
    }
}
