/*
 * Completes quests from the quest UI: it checks and consumes the required items from inventory and
 * hotkeys, then grants rewards and experience. It persists the ids of once-only quests through
 * ES2. Those stored ids make any later completion of the same quest pay a replacement item instead
 * of the listed rewards. It also answers whether a floor's gating quest is done.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using MovementEffects;

public class QuestController : MonoBehaviour
{
	public QuestAsset mainGameQuest;
	public QuestAsset[] floorQuestCompletionRequirement;
	[SerializeField]
	private ObjectAsset gem;
	[SerializeField]
	private ObjectAsset gemReplace;
	/// <summary>
	/// Ids of once-only quests already completed, loaded in Awake and saved whenever one is added.
	/// </summary>
	private List<int> completed = new List<int>();

	#region Save/Load
	private void Save()
	{
		ES2.Save<int>(completed, Definitions.kSavePath_g + "&tag=gqst");
	}
	private void Load()
	{
		if(ES2.Exists(Definitions.kSavePath_g + "&tag=gqst"))
			completed = ES2.LoadList<int>(Definitions.kSavePath_g + "&tag=gqst");
	}
	#endregion

	void Awake ()
	{
		Load();
	}

	void Start ()
	{
		GameController.instance.hud.ui_IAP.UI_Quest.onCompleteQuest += GameController_instance_hud_ui_IAP_UI_Quest_onCompleteQuest;
	}

	/// <summary>
	/// A null or already completed quest does nothing and the callback is not invoked; the same
	/// happens when items are missing.
	/// </summary>
	void GameController_instance_hud_ui_IAP_UI_Quest_onCompleteQuest (QuestAsset quest, Action callback)
	{
		if(quest != null)
		{
			if(!quest.Completed)
			{
				int invQuantity = GameController.instance.inventory.GetQuantityOf(quest.requirement.item);
				if(invQuantity < quest.requirement.Quantity)
				{
					// When the inventory is short, hotkeys make up the difference: needing 5 with
					// 3 in inventory and 4 on hotkeys removes all 3 from inventory and 2 from
					// hotkeys.
					int hkQuantity = GameController.instance.hotkey.GetQuantityOf(quest.requirement.item);
					if(invQuantity + hkQuantity < quest.requirement.Quantity)
					{
						GameController.instance.hud.ui_Message.Show(Translations.kQuestItemMissing, true);
						return;
					}

					if(quest.ConsumesRequired)
					{
						GameController.instance.inventory.RemoveItemsFromInventory(quest.requirement.item, invQuantity);
						GameController.instance.hotkey.RemoveItemsFromHotKeys(quest.requirement.item, quest.requirement.Quantity - invQuantity);
					}

				} else {
					if(quest.ConsumesRequired)
						GameController.instance.inventory.RemoveItemsFromInventory(quest.requirement.item, quest.requirement.Quantity);

				}

				// Rewards are paid before the id is recorded, so the first completion still gets
				// the real rewards.
				RewardItems(quest.rewards, quest.expType, quest.Exp, quest.id);
				quest.MarkComplete();
				MyAnalytics.LogEvent(quest.titleKey, "QuestComplete");
				if(quest.onceOnly && !completed.Contains(quest.id))
				{
					completed.Add(quest.id);
					Save();
				}

				if(callback != null)
					callback();
			}
		}
	}

	public bool CanGoDownToFloor (int floor)
	{
		// Floor 0 and floors past the array have no gate and are always reachable.
		if(floor == 0 || floor >= floorQuestCompletionRequirement.Length)
			return true;
		return floorQuestCompletionRequirement[floor].Completed;
	}

	public string FloorQuestName (int floor)
	{
		if(floor == 0 || floor >= floorQuestCompletionRequirement.Length)
			return String.Empty;
		return floorQuestCompletionRequirement[floor].Title;
	}

	/// <summary>
	/// Once the quest id is recorded, every reward entry becomes one replacement item, so the
	/// number of replacements equals the number of reward entries.
	/// </summary>
	void RewardItems (QuestNeeds[] rewards, LevelSkills skill, int exp, int questId)
	{
		for(int i=0; i<rewards.Length; i++)
		{
			if(GiveReplacement(questId))
			{
				// When AddToInventory returns -1, the item is dropped as loot at the player's
				// position, in the same quantity.
				if(GameController.instance.inventory.AddToInventory(gemReplace, 1) == -1)
					GameController.instance.map.LootSpawn(GameController.instance.player.MyPosition, gemReplace, true);
			} else {
				if(GameController.instance.inventory.AddToInventory(rewards[i].item, rewards[i].Quantity) == -1)
					GameController.instance.map.LootSpawn(GameController.instance.player.MyPosition, rewards[i].item, true, -1, rewards[i].Quantity);
			}
		}
		GameController.instance.level.GainExp(skill, exp, true);
	}

	bool GiveReplacement (int questId)
	{
		return completed.Contains(questId);
	}
}
