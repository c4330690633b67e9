/*
 * Drives a new game through the scripted Session by clicking HUD buttons by name and waiting game
 * time. It then checks quests, skill experience, the day clock, audio and options by reading game
 * state, the output log and private fields through Host.Scene.Get. Most tests start with NewGame
 * and seed items with Give. They turn a quest in through the same click path as TurnInFirstQuest,
 * then use BackToMenu to check that state survived a save and reload, or was reset for another
 * character. Click order matters, because each click needs the panel opened by the one before it
 * to be on screen.
 */
using System;
using System.IO;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

// Quests, skills, the clock, sound and options, played through the host's scene.
public class QuestsTests
{
    /// <summary>
    /// The chain starts at the quest controller's mainGameQuest, and later tests follow its
    /// nextQuest links from there.
    /// </summary>
    static QuestAsset First(Session s) { return s.Game.quest.mainGameQuest; }

    // A new game, its first quest, the item that quest asks for and the one it gives.
    static Session NewGame(out QuestAsset q, out ObjectAsset wood, out ObjectAsset seed)
    {
        Session s = new Session().NewGame();
        q = First(s);
        // The wanted item comes from the quest's requirement and the reward from its first reward
        // entry, so the tests follow whatever the quest asset holds instead of fixed item names.
        wood = q.requirement.item;
        seed = q.rewards[0].item;
        return s;
    }

    /// <summary>
    /// Counts only the backpack, so tests read the hotbar separately through s.Game.hotkey.
    /// </summary>
    static int Backpack(Session s, ObjectAsset item) { return s.Game.inventory.GetQuantityOf(item); }

    /// <summary>
    /// Only active objects with that name count, and n picks among them in scene order; ElementAt
    /// throws when fewer than n + 1 are active, which fails the test instead of returning false.
    /// </summary>
    static bool Interactable(Session s, string name, int n = 0) { return s.scene.Named(name).Where(g => g.activeInHierarchy).ElementAt(n).GetComponent<Button>().interactable; }

    // count of an item in the backpack and on the hotbar, through the game's own inventory code
    static void Give(Session s, ObjectAsset item, int backpack, int hotbar)
    {
        // The hotbar amount goes in through AddToInventory and is then moved from inventory slot 0
        // to hotkey slot 0, before slot 1 is written, so the two amounts stay in separate places.
        if (hotbar > 0)
        {
            s.Game.inventory.AddToInventory(item, hotbar);
            s.Game.hotkey.MoveInventoryToHotKey(0, 0);
        }
        // Writes the backpack count into slot 1 with fresh ItemProperties instead of going through
        // AddToInventory.
        if (backpack > 0) s.Game.inventory.GetInventorySlot(1).UpdateItem(item, backpack, new ItemProperties());
    }

    static Session TurnInFirstQuest(Session s)
    {
        // The 0.1 s wait runs game time after the click, so the turn-in's effects can show before
        // the caller checks them.
        return s.Do("click Hud.Inventory", "click InventoryMenu.MainQuestList", "click QuestSlot(Clone)", "click Quest.CompleteQuest", "wait 0.1");
    }

    static Session BackToMenu(Session s)
    {
        // Returns the same session so callers can chain Play and Slot1 to load the save, or
        // NewGame for another character.
        return s.Do("click InventoryMenu.Close", "click Hud.Menu", "click Menu.ReturnToMenu", "click Confirm.Yes", "wait 1");
    }

    [Fact]
    public void MainQuestIsTurnedInFromBackpackThenHotbar()
    {
        QuestAsset q;
        ObjectAsset wood, seed;
        Session s = NewGame(out q, out wood, out seed);
        // 7 in the backpack and 5 on the hotbar make 12; the asserts below expect 0 and 2 left, so
        // 10 are taken, with the backpack emptied first and the other 3 taken from the hotbar.
        Give(s, wood, 7, 5);
        s.Do("click Hud.Inventory", "click InventoryMenu.MainQuestList");
        Assert.True(s.Game.hud.ui_IAP.Active);
        // The second quest slot stays locked until the first quest is done, and it opens at the
        // check further down.
        Assert.False(Interactable(s, "QuestSlot(Clone)", 1));
        s.Do("click QuestSlot(Clone)", "click Quest.CompleteQuest", "wait 0.1");
        Assert.Equal(0, Backpack(s, wood));
        Assert.Equal(2, s.Game.hotkey.GetQuantityOf(wood));
        Assert.Equal(5, Backpack(s, seed));
        Assert.Contains("[message] +10 EXP", s.Output);
        Assert.Contains("questComplete", AudioController.PlayedSounds);
        Assert.True(q.Completed);
        Assert.True(Interactable(s, "QuestSlot(Clone)", 1));
        // Once a quest is completed its Complete button is disabled, so it can't be turned in
        // twice.
        Assert.False(Interactable(s, "Quest.CompleteQuest"));
    }

    [Fact]
    public void QuestWithoutEnoughItemsTakesNothing()
    {
        Session s = new Session().NewGame();
        ObjectAsset wood = First(s).requirement.item;
        // 6 plus 3 makes 9, one short of the 10 taken in the test above, and neither place loses
        // anything.
        Give(s, wood, 6, 3);
        TurnInFirstQuest(s);
        Assert.Contains("[message] Missing required items", s.Output);
        Assert.Equal(6, Backpack(s, wood));
        Assert.Equal(3, s.Game.hotkey.GetQuantityOf(wood));
        Assert.False(First(s).Completed);
        Assert.True(Interactable(s, "Quest.CompleteQuest"));
    }

    [Fact]
    public void RewardsDropAtThePlayerWhenTheBackpackIsFull()
    {
        QuestAsset q;
        ObjectAsset wood, seed;
        Session s = NewGame(out q, out wood, out seed);
        ObjectAsset stone = q.nextQuest.requirement.item;
        // All the wood sits on the hotbar, so turning it in frees no backpack slot for the reward.
        Give(s, wood, 0, 10);
        // Adding 99 stone MAXSLOTS times fills the backpack, which leaves the reward to drop into
        // the world as an Objects.
        for (int i = 0; i < Definitions.MAXSLOTS; i++) s.Game.inventory.AddToInventory(stone, 99);
        TurnInFirstQuest(s);
        Objects dropped = UnityEngine.Object.FindObjectsOfType<Objects>().Single(l => l.asset == seed);
        // The drop's quantity lives in the private _quantity field as an ObscuredInt and is cast
        // to int here to compare with the reward.
        Assert.Equal(q.rewards[0].Quantity, (int)(CodeStage.AntiCheat.ObscuredTypes.ObscuredInt)Host.Scene.Get(dropped, "_quantity"));
        Assert.True(q.Completed);
    }

    [Fact]
    public void OnceOnlyQuestDoneBeforeGivesItsReplacement()
    {
        QuestAsset q;
        ObjectAsset wood, seed;
        Session s = NewGame(out q, out wood, out seed);
        Give(s, wood, 10, 0);
        TurnInFirstQuest(s);
        Assert.Equal(5, Backpack(s, seed));

        // another character, same quest: open again, and the replacement comes instead of the seeds
        BackToMenu(s).NewGame("Bo", 2);
        Assert.False(q.Completed);
        Give(s, wood, 10, 0);
        TurnInFirstQuest(s);
        // The replacement item is read from the quest controller's private gemReplace field;
        // exactly one of it arrives and no seeds do.
        ObjectAsset replacement = (ObjectAsset)Host.Scene.Get(s.Game.quest, "gemReplace");
        Assert.Equal(1, Backpack(s, replacement));
        Assert.Equal(0, Backpack(s, seed));
        Assert.True(q.Completed);
    }

    [Fact]
    public void FloorQuestGatesTheWayDeeper()
    {
        Session s = new Session().NewGame();
        MapController map = s.Game.map;
        // The first descent to floor 1 has no gate, so only the second GoDown is blocked by
        // floorQuestCompletionRequirement[1].
        map.GoDown(s.Game.player.MyPosition);
        s.Do("wait 3");
        Assert.Equal(1, map.CurrentFloor);
        QuestAsset gate = s.Game.quest.floorQuestCompletionRequirement[1];
        map.GoDown(s.Game.player.MyPosition);
        s.Do("wait 3");
        Assert.Equal(1, map.CurrentFloor);
        Assert.Contains("[message] You need to complete the following quest first: " + gate.Title, s.Output);
        // The two earlier quests in the chain are marked complete directly, so only the gate
        // quest's 5 items need giving.
        First(s).MarkComplete();
        First(s).nextQuest.MarkComplete();
        Give(s, gate.requirement.item, 5, 0);
        s.Do("click Hud.Inventory", "click InventoryMenu.MainQuestList", "click QuestSlot(Clone)#3", "click Quest.CompleteQuest", "screen", "click InventoryMenu.Close");
        Assert.Contains("icon: <completedSprite> <completedSprite> <completedSprite>", s.Output); // the chain's last quest shows done at once
        map.GoDown(s.Game.player.MyPosition);
        s.Do("wait 3");
        Assert.Equal(2, map.CurrentFloor);
        // Reaching floor 2 switches the music to CaveMusic.
        Assert.Equal("CaveMusic", AudioController.CurrentMusic);
    }

    [Fact]
    public void SkillsLevelUpShowAndAreKeptPerSlot()
    {
        Session s = new Session().NewGame();
        // Clears earlier sounds so the check below sees only what the level-up played.
        AudioController.PlayedSounds.Clear();
        // With the threshold traced in the next test, 11 exp is just enough to raise Combat one
        // level.
        s.Game.level.GainExp(LevelSkills.Combat, 11, true);
        s.Do("wait 0.1");
        Assert.Contains("[message] Combat leveled up!", s.Output);
        Assert.Contains("openTreasure", AudioController.PlayedSounds);
        s.Do("click Hud.Inventory", "click InventoryMenu.Level", "screen");
        // The Combat skill shows 1 while the overall level text shows Level 2.
        Assert.Contains("Level.Combat: \"1\"", s.Output);
        Assert.Contains("levelText: \"Level 2\"", s.Output);

        BackToMenu(s).Do("click MainMenu.Play", "click CharacterSelect.Slot1", "wait 2", "click Hud.Inventory", "click InventoryMenu.Level", "screen");
        Assert.Equal(2, s.Game.level.Level);
        // Output keeps every earlier line, so only the last Level.Combat line, printed after the
        // reload, proves the skill was saved.
        Assert.EndsWith("Level.Combat: \"1\"", s.Output.Split('\n').Last(l => l.Contains("Level.Combat")).Trim());
    }

    [Fact]
    public void LevelNeedsMoreExpThanTheThresholdAndRisesOneAGain()
    {
        Session s = new Session().NewGame();
        LevelController level = s.Game.level;
        // 10 exp stays at level 1 and one more reaches 2, so the exp has to pass 10, not just
        // reach it; a further 100 lifts the level only once, to 3.
        level.GainExp(LevelSkills.Farming, 10);
        Assert.Equal(1, level.Level);
        level.GainExp(LevelSkills.Farming, 1);
        Assert.Equal(2, level.Level);
        level.GainExp(LevelSkills.Farming, 100);
        Assert.Equal(3, level.Level);

        // a new character starts from no exp: 1 levels nothing
        BackToMenu(s).NewGame("Bo", 2);
        s.Game.level.GainExp(LevelSkills.Farming, 1);
        Assert.Equal(1, s.Game.level.Level);
    }

    [Fact]
    public void ClockChangesLightMusicAndDayAndIsSaved()
    {
        Session s = new Session().NewGame();
        TimeController time = s.Game.time;
        // One game hour per second of wait: from hour 10, 1.05 s gives darkness 0.25 and no music,
        // and about 4.25 hours later NightMusic plays at darkness 0.5.
        time.hourInSeconds = 1;
        time.SetTime(10, 1);
        s.Do("wait 1.05");
        Assert.Equal(0.25f, FovController.Instance.Darkness);
        Assert.Null(AudioController.CurrentMusic);
        s.Do("wait 3.2");
        Assert.Equal("NightMusic", AudioController.CurrentMusic);
        Assert.Equal(0.5f, FovController.Instance.Darkness);
        // One hour past 23 rolls the day over, and the clock shows 07:00 on Day 2 with DayMusic
        // and no darkness.
        time.SetTime(23, 1);
        s.Do("wait 1.05", "screen");
        Assert.Contains("UI_Clock: \"07:00\" \"Day 2\"", s.Output);
        Assert.Equal("DayMusic", AudioController.CurrentMusic);
        Assert.Equal(0f, FovController.Instance.Darkness);
        BackToMenu(s).Do("click MainMenu.Play", "click CharacterSelect.Slot1", "wait 2");
        Assert.Equal(2, time.Day);
        // After hour 15 of day 2 is saved and loaded back, the music is NightMusic, picked from
        // the loaded hour.
        time.SetTime(15, 2);
        BackToMenu(s).Do("click MainMenu.Play", "click CharacterSelect.Slot1", "wait 2");
        Assert.Equal("NightMusic", AudioController.CurrentMusic);
    }

    [Fact]
    public void OptionsSwitchSoundMusicAndLanguageKeepThemAndOfferSupport()
    {
        // A unique temp folder keeps saved options apart from other tests and lets a second
        // Session read them back.
        string folder = Path.Combine(Path.GetTempPath(), "game-test-" + Guid.NewGuid().ToString("N"));
        Session s = new Session(folder).NewGame();
        s.Do("key Escape");
        Assert.True(s.Game.hud.ui_Options.Active);
        s.Do("click Options.Music", "click Options.Sound");
        Assert.Null(AudioController.CurrentMusic);
        Assert.True(AudioController.SoundMuted);
        s.Game.time.hourInSeconds = 1;
        // Hour 13 plus 1.05 s crosses into the night music hour, but muted music stays null until
        // it is switched on again.
        s.Game.time.SetTime(13, 1);
        s.Do("wait 1.05");
        Assert.Null(AudioController.CurrentMusic);
        s.Do("click Options.Music");
        Assert.Equal("NightMusic", AudioController.CurrentMusic);
        // Music is switched off again before the language change, so it is saved off.
        s.Do("click Options.Music", "click Options.Language", "screen");
        Assert.Contains("languageText: \"Deutsch\"", s.Output);
        TextWriter console = Console.Out;
        StringWriter mail = new StringWriter();
        Console.SetOut(mail);
        // The support button writes its OpenURL line to the console, and finally restores the
        // console even if the click throws.
        try { s.Do("click Options.Support"); } finally { Console.SetOut(console); }
        Assert.StartsWith("OpenURL: mailto:", mail.ToString());
        s.Do("key Escape");
        Assert.False(s.Game.hud.ui_Options.Active);

        // started again: both stay off, the messages are in German
        Assert.Contains("[message] Spiel gespeichert..", new Session(folder).Do("click MainMenu.Play", "click CharacterSelect.Slot1", "wait 2", "click Hud.Menu", "click Menu.Save", "wait 1").Output);
        Assert.True(AudioController.SoundMuted);
        Assert.Null(AudioController.CurrentMusic);
    }
}
