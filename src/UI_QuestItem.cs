/*
 * One row of the quest list. Init binds the row to a quest, sets whether its button is clickable
 * and shows either the completed or the normal icon. Select reports the row's quest to its
 * listener. The normal icon is whatever sprite the Image holds at Awake, so Awake must run before
 * the first Init.
 */
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class UI_QuestItem : MonoBehaviour
{
    public delegate void OnSelectSlot(QuestAsset asset);
    public event OnSelectSlot onSelectSlot;

    [SerializeField] private CanvasGroup canvasGroup;
    [SerializeField] private Image icon;
    [SerializeField] private TextMeshProUGUI title;
    [SerializeField] private Button button;
    private QuestAsset current;

    private Sprite questSprite;
    private Sprite completedSprite;

    private void Awake()
    {
        questSprite = icon.sprite;
    }

    public void Init(QuestAsset asset, bool canComplete, Sprite completedSprite)
    {
        this.completedSprite = completedSprite;
        title.text = asset.Title;
        current = asset;
        button.interactable = canComplete;
        CheckQuestStatus();
        CanvasOn();
    }

    protected void CanvasOn(bool on = true)
    {
        if (on)
        {
            canvasGroup.alpha = 1;
            canvasGroup.blocksRaycasts = true;
        }
        else
        {
            canvasGroup.alpha = 0;
            canvasGroup.blocksRaycasts = false;
        }
    }
    private void CheckQuestStatus()
    {
        if (current.Completed)
        {
            icon.sprite = completedSprite;
        }
        else
        {
            icon.sprite = questSprite;
        }
    }

    /// <summary>
    /// Returns true only for the row holding the successor of quest, after enabling its button. The
    /// row holding quest itself refreshes its icon and returns false, so the caller's search
    /// continues. quest must not be null, because its nextQuest is read whenever current differs.
    /// </summary>
    public bool Activate(QuestAsset quest)
    {
        if (current == quest)
        {
            CheckQuestStatus();
            return false;
        }
        else if (current == quest.nextQuest)
        {
            button.interactable = true;
            return true;
        }
        return false;
    }

    public void Select()
    {
        if (onSelectSlot != null)
            onSelectSlot(current);
    }

    /// <summary>
    /// Hides the row only. Its quest and button state stay until the next Init.
    /// </summary>
    public void Disable()
    {
        CanvasOn(false);
    }
}
