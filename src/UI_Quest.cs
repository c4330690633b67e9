/*
 * Shows a quest chain as a list of pooled slot rows plus a detail pane for the selected quest.
 * ShowQuest follows the chain through nextQuest, reusing existing rows, creating new ones as
 * needed and hiding leftovers. Selecting a row fills the pane and enables Complete only for
 * unfinished quests. CompleteQuest hands the selected quest and a callback to the onCompleteQuest
 * listener; when invoked, the callback locks the button and updates the rows.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

public class UI_Quest : MonoBehaviour
{
    public delegate void OnCompleteQuest(QuestAsset quest, Action callback);
    public event OnCompleteQuest onCompleteQuest;

    [SerializeField] private GameObject questPrefab;
    [SerializeField] private Transform questList;
    [SerializeField] private TextMeshProUGUI selectedTitle;
    [SerializeField] private TextMeshProUGUI selectedDesc;
    [SerializeField] private ScrollRect contentScrollRect;

    [SerializeField] private Image requiredIcon;
    [SerializeField] private TextMeshProUGUI requiredTitle;
    [SerializeField] private TextMeshProUGUI requiredQty;
    [SerializeField] private CanvasGroup requiredItemsCanvas;
    [SerializeField] private Button completedButton;
    [SerializeField] private TextMeshProUGUI completedButtonText;
    
    /// <summary>
    /// The row pool persists across ShowQuest calls. Unused entries at the end are hidden, not
    /// destroyed.
    /// </summary>
    private List<UI_QuestItem> questSlots = new List<UI_QuestItem>();

    private QuestAsset selectedQuest;

    [SerializeField] private Sprite completedSprite;

    /// <summary>
    /// Resets the scroll and the detail pane first. A null first quest hides every row. Otherwise
    /// AddQuest returns how many rows it filled, and every row from that index on is hidden.
    /// </summary>
    public void ShowQuest(QuestAsset firstQuest)
    {
        contentScrollRect.ScrollToTop();

        ClearInfo();

        if (firstQuest == null)
        {
            ClearSlots(0);
            return;
        }

        int count = AddQuest(firstQuest, 0, true);

        ClearSlots(count);
    }

    private void ClearSlots(int start)
    {
        for (int i = start; i < questSlots.Count; i++)
        {
            questSlots[i].Disable();
        }
    }

    /// <summary>
    /// Recursive. It fills row currentIndex, reusing or creating it, and returns the number of rows
    /// used. A row is clickable when its predecessor is Completed, and the first row is always
    /// clickable. Example: A (done) -&gt; B (open) -&gt; C makes A and B clickable and C not, and
    /// returns 3.
    /// </summary>
    private int AddQuest(QuestAsset quest, int currentIndex =0, bool canComplete = false)
    {
        if (currentIndex < questSlots.Count)
        {
            questSlots[currentIndex].Init(quest, canComplete, completedSprite);
        }
        else
        {
            CreateQuestSlot(quest, canComplete);
        }

        if (quest.nextQuest == null)
        {
            return ++currentIndex;
        }

        return AddQuest(quest.nextQuest, ++currentIndex, quest.Completed);
    }

    /// <summary>
    /// Parents the new row without keeping its world position and subscribes it once, here. Reused
    /// rows keep that subscription.
    /// </summary>
    private void CreateQuestSlot(QuestAsset asset, bool canComplete)
    {
        GameObject go = Instantiate(questPrefab);
        go.transform.SetParent(questList, false);

        UI_QuestItem slot = go.GetComponent<UI_QuestItem>();
        slot.Init(asset, canComplete, completedSprite);

        questSlots.Add(slot);

        slot.onSelectSlot += CSlot_onSelectSlot;

    }

    /// <summary>
    /// The click sound plays whether or not a listener is attached; with no listener nothing else
    /// happens.
    /// </summary>
    public void CompleteQuest()
    {
        if (onCompleteQuest != null)
            onCompleteQuest(selectedQuest, CompleteCurrentQuestSlot);


        GameController.instance.sound.PlaySfx(Sfx.click);
    }

    /// <summary>
    /// This is the callback given to the listener. It locks the Complete button, relabels it as
    /// completed and updates the rows for the selected quest.
    /// </summary>
    private void CompleteCurrentQuestSlot()
    {
        
        completedButton.interactable = false;
        completedButtonText.text = GameController.instance.lang.Translate(Translations.kCompleted);

        ActivateNextQuest();
        GameController.instance.sound.PlaySfx(Sfx.questComplete);

    }

    /// <summary>
    /// Refreshes the slots up to the first that activates: the successor's becomes clickable, and the
    /// selected quest's own slot refreshes its icon, also when it ends a chain.
    /// </summary>
    private void ActivateNextQuest()
    {
        if (selectedQuest != null)
        {
            for (int i = 0; i < questSlots.Count; i++)
            {
                if (questSlots[i].Activate(selectedQuest))
                {
                    break;
                }
            }
        }
    }

    /// <summary>
    /// A null asset clears the pane instead of filling it.
    /// </summary>
    private void CSlot_onSelectSlot(QuestAsset asset)
    {
        selectedQuest = asset;

        if (asset != null)
        {
            selectedTitle.text = asset.Title;
            selectedDesc.text = asset.Desc;
            requiredIcon.sprite = asset.requirement.item.ItemSprite;
            requiredTitle.text = asset.requirement.item.Title;
            requiredQty.text = Helpers.QuantityString(asset.requirement.Quantity);
            requiredItemsCanvas.alpha = 1;

            if (asset.Completed)
            {
                completedButton.interactable = false;
                completedButtonText.text = GameController.instance.lang.Translate(Translations.kCompleted);
            }
            else
            {
                completedButton.interactable = true;
                completedButtonText.text = GameController.instance.lang.Translate(Translations.kComplete);
            }
            
        }
        else
        {
            ClearInfo();
        }

        GameController.instance.sound.PlaySfx(Sfx.click);
    }

    /// <summary>
    /// Also drops the selection, so a CompleteQuest before the next selection passes null to the
    /// listener.
    /// </summary>
    private void ClearInfo()
    {
        selectedQuest = null;
        completedButton.interactable = false;
        selectedTitle.text = string.Empty;
        selectedDesc.text = string.Empty;
        requiredItemsCanvas.alpha = 0;
        completedButtonText.text = GameController.instance.lang.Translate(Translations.kComplete);
    }
}
