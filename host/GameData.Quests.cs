using System.Linq;
using TMPro;
using UnityEngine;

namespace Host
{
    // Quests, skills, clock, sound and options: the main chain's descriptions, an NPC merchant's quest chain (Farming and
    // Treasure Hunting exp), the options' language label.
    public static partial class GameData
    {
        static void FillQuests(Scene scene)
        {
            QuestController quest = scene.Get<QuestController>();
            string[] descs = { "Bring 10 wood.", "Bring 10 stone.", "Bring 5 iron ore: the way below the first cave floor opens." };
            int i = 0;
            for (QuestAsset q = quest.mainGameQuest; q != null && i < descs.Length; q = q.nextQuest)
            {
                q.descKey = descs[i++];
            }

            ItemAsset wheat = items.First(a => a.name == "Wheat"), apple = items.First(a => a.name == "Apple"),
                gem = items.First(a => a.name == "Gem"), medKit = items.First(a => a.name == "Med Kit");
            QuestAsset harvest = Quest(11, "Farmer's Harvest", wheat, 5, LevelSkills.Farming, 12, new QuestNeeds { item = apple, quantity = 3 });
            QuestAsset treasure = Quest(12, "Shiny Stones", gem, 2, LevelSkills.TreasureHunting, 20, new QuestNeeds { item = medKit, quantity = 1 });
            harvest.descKey = "Bring 5 wheat to the merchant.";
            treasure.descKey = "Bring 2 gems to the merchant.";
            harvest.onceOnly = false;
            treasure.onceOnly = false;
            harvest.nextQuest = treasure;
            foreach (NPCAsset npc in made.OfType<NPCAsset>().Where(n => n.questStart == null))
            {
                npc.questStart = harvest;
            }

            ((TextMeshProUGUI)Scene.Get(scene.hud.ui_Options, "languageText")).gameObject.AddComponent<LocalizedText>().key = "English";
        }
    }

    // A label that shows its key translated and follows the language (the key "English" reads as the language's own name).
    public class LocalizedText : MonoBehaviour
    {
        public string key;

        void Update()
        {
            GetComponent<TextMeshProUGUI>().text = LanguageController.instance.Translate(key);
        }
    }
}
