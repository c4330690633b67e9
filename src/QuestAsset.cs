/*
 * Quest data whose completion is saved per save slot with ES2. The save key is SavePath, built
 * from the current slot's path and the quest id, so two quests sharing an id share one completion
 * record. Awake clears the in-memory flag, Completed reloads it from the save on each read, and
 * MarkComplete sets it and writes the key. QuestNeeds pairs an item with a required or rewarded
 * quantity.
 */
using UnityEngine;
using CodeStage.AntiCheat.ObscuredTypes;

[CreateAssetMenu(fileName = "QuestAsset.", menuName = "Assets/QuestAsset")]
public class QuestAsset : ScriptableObject
{
    public int id; // TAG number
    [Header("Can't get same reward over and over again")]
    public ObscuredBool onceOnly;
    public QuestAsset nextQuest;

    public string titleKey;
    public string titleTranslated;

    public string descKey;
    public string descTranslated;

    [SerializeField] ObscuredBool completed;
    [SerializeField] ObscuredBool consumesRequired = true;

    public ObscuredInt exp;
    public LevelSkills expType;

    public QuestNeeds requirement;
    public QuestNeeds[] rewards;

    bool loaded = false;

    void Awake()
    {
        loaded = false;
        // Each load of the asset starts as not completed until the save is read.
        completed = false;
    }

    void Load()
    {
        loaded = true;
        // Load Completed
        completed = ES2.Exists(SavePath);
    }

    void MySave()
    {
        ES2.Save(true, SavePath);
    }

    public void MarkComplete()
    {
        completed = true;
        MySave();
    }

    string SavePath
    {
        get
        {
            // With id 42 the key is the slot path followed by &tag=qqqq_42, so the same quest in
            // another slot is tracked separately.
            return GameController.instance.SlotSavePath + "&tag=qqqq_" + id;
        }
    }

    public string Title
    {
        get
        {
            return LanguageController.instance.Translate(titleKey);
        }
    }
    public string Desc
    {
        get
        {
            return LanguageController.instance.Translate(descKey);
        }
    }

    public bool ConsumesRequired { get { return consumesRequired; } }
    /// <summary>
    /// Read from the current slot's save on every read (another slot, or a slot made again, has its
    /// own), so GameController must be ready by then.
    /// </summary>
    public bool Completed 
    { 
        get
        { 
            Load();
            return completed;
        } 
    }
    public int Exp { get { return exp; } }

    public void TranslateName()
    {
        titleTranslated = LanguageController.instance.Translate(titleKey);
    }
    public void TranslateDesc()
    {
        descTranslated = LanguageController.instance.Translate(descKey);
    }
    public void UpdateId(int id = -1)
    {
        // Same rule as ObjectAsset.UpdateId: only a quest with id 0 takes a new id, and -1 means
        // none.
        if (this.id == 0)
        {
            if (id == -1)
            {
                return;
            }
            this.id = id;
        }
    }
    public void UpdateName()
    {
        titleKey = name;
        TranslateName();
    }

    public void UpdateDesc()
    {
        // Uses titleKey, so UpdateName should run first.
        descKey = "Desc." + titleKey;
        TranslateDesc();
    }

}


[System.Serializable]
public struct QuestNeeds
{
    public ObjectAsset item;
    public ObscuredInt quantity;

    public int Quantity
    {
        get
        {
            return quantity;
        }
    }
}
