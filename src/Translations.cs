/*
 * The game's English interface text, held in public static string fields and grouped loosely by
 * screen: inventory, crafting, menus, fishing, shops, enchanting, multiplayer, arena, dungeons and
 * skills. Templates use two token styles: %s and %d in a few entries, and the composite-format
 * items {0}, {1} and {2} elsewhere, which string.Format fills by position. The fields are neither
 * const nor readonly, so assigning one at runtime replaces that text for every later reader.
 */
using UnityEngine;
using SmartLocalization;
using CodeStage.AntiCheat.ObscuredTypes;

public class Translations
{
    public static string kInventoryFullText = "Inventory is full";
    /// <summary>
    /// %s is not a composite-format item, so string.Format leaves it as it is; whatever fills the
    /// text must replace the token itself.
    /// </summary>
    public static string kLootedText = "Looted %s";
    public static string kEquippedText = "Equipped %s";
    public static string kUnequippedText = "Unequipped %s";
    public static string kUnableToRemoveCursedText = "Unable to remove cursed item";
    public static string kMustBeUsedOnItem = "Must select an item.";
    public static string kNothingHappened = "Nothing happened";

    public static string kGameSaved = "Game Saved";
    /// <summary>
    /// Uses %d, so it needs the same token replacement as kLootedText rather than string.Format.
    /// </summary>
    public static string kDayText = "Day %d";

    // crafting
    public static string kHandCrafting = "Hand Crafting";
    public static string kCantPlace = "Can't place it here";
    public static string kMissingRequired = "Missing required materials";
    public static string kFeederIsFull = "Feeder is full";

    // MAIN MENU
    public static string kDeleteCharacter = "Are you sure you want to delete the selected character?";
    public static string kResetWorld = "Are you sure you want to reset the world? A new world will be created.";
    public static string kYes = "Yes";
    public static string kCancel = "Cancel";

    /// <summary>
    /// Fixed text equal to string.Format(kWater, 4, 24), which yields Waters the 4 adjacent tiles
    /// every 24 hours.
    /// </summary>
    public static string kWaterX4 = "Waters the 4 adjacent tiles every 24 hours.";
    public static string kWater = "Waters the {0} adjacent tiles every {1} hours.";

    // fishing
    public static string kFishedNothing = "Nothing hooked on..";
    public static string kFishGotAway = "The treasure unhooked..";

    // Game over page
    public static string kGameOver = "Game Over..";
    public static string kYouDied = "You Died..";
    public static string kRespawn = "Respawn";
    public static string kMenu = "Menu";

    // Shops
    public static string kBuy = "Buy";
    public static string kNotEnoughCoins = "Not enough coins";
    public static string kDragToSell = "Drag item inside to sell";
    public static string kCantSell = "Can't sell that item";
    /// <summary>
    /// string.Format(kNotEnoughItem, "Wood") gives Not enough Wood; calling it with no arguments
    /// throws FormatException.
    /// </summary>
    public static string kNotEnoughItem = "Not enough {0}";
    public static string kComplete = "Complete";
    public static string kCompleted = "Completed";
    public static string kQuestItemMissing = "Missing required items";

    /// <summary>
    /// Items fill by position: string.Format(kUseXonY, "Key", "Chest") gives Use Key on Chest?
    /// </summary>
    public static string kUseXonY = "Use {0} on {1}?";
    public static string kMaxEnchantReached = "Maximum enchantment value reached";
    public static string kAlreadyEnchanted = "Item is already enchanted";
    public static string kPoisonEnchanted = "Poison Enchanted";
    public static string kFireEnchanted = "Fire Enchanted";
    public static string kBleedEnchanted = "Bleed Enchanted";
    public static string kIceEnchanted = "Ice Enchanted";
    public static string kPVPEnchanted = "PVP Enchanted";
    public static string kSealEnchanted = "Seal Enchanted";
    public static string kStopRecord = "Stop Recording";
    public static string kRecord = "Record Play";
    public static string kRecording = "Recording..";

    public static string kConfirmQuit = "Quit the game?";
    public static string kConfirmMenu = "Return to menu?";
    public static string kAutoSave = "Autosaving game..";
    public static string kSave = "Saved game..";

	/// <summary>
	/// string.Format with a quest name places that name after the colon.
	/// </summary>
	public static string kQuestNeedsCompleted = "You need to complete the following quest first: {0}";
    public static string kCantEnchant = "The item can not be enchanted";

    public static string kCantDoThat = "Can't do that here";
    public static string kMoveSpeed = "Move Speed";
    /// <summary>
    /// {0} names the item inside the question, as in Are you sure you want to trash Wood?
    /// </summary>
    public static string kConfirmDelete = "Are you sure you want to trash {0}?";
    public static string kAlreadyUsed = "You already used it here";
    public static string kMultiHarvest = "This plant has chance of multiple harvests";
    /// <summary>
    /// The 1 is literal text, not a format item.
    /// </summary>
    public static string kResStoneCap = "Only 1 can be placed at a time";
    public static string kImmunePoison = "Immune to Poison";
    public static string kImmuneFire = "Immune to Burning";

    public static string kMagicDefense = "Magic Defense";
    public static string kDefense = "Defense";
    public static string kHunger = "Hunger";
    public static string kPower = "Power";
    public static string kHPRegen = "HP Regen";
    public static string kImmuneBleed = "Immune to Bleeding";
    public static string kPermentHP = "Permenantly increase HP by";
    public static string kDuration = "Duration";

    public static string kWrongKey = "This key can not be used on that";

	public static string kMasterChangeFloor = "Only the HOST can change floor";

    /// <summary>
    /// {0} takes the player's name: with "Player2" it reads Player2 has left the game.
    /// </summary>
    public static string kLeftTheGame = "{0} has left the game";
    public static string kEnteredTheGame = "{0} has entered the game";

    public static string kKickPlayer = "Kick player {0}?";
    public static string kKicked = "You have been removed by the host";

    public static string kChatOff = "Chat off";
    public static string kChatOn = "Chat on";
	
	public static string kPVPChangeFloor = "You can not do that in PVP mode";
	
	public static string kServerNotAvailable = "Server unavailable, please try again later";

    public static string kInvalidGoogle = "Invalid Google Play account";

    public static string kHostOnly = "I only talk to the room boss";
    public static string kMatchStarts = "Match starts in {0}";
    /// <summary>
    /// Two items: string.Format(kWaveIn, 3, 10) gives Wave 3 in 10 seconds. Supplying only one
    /// argument throws FormatException, because {1} has nothing to bind to.
    /// </summary>
    public static string kWaveIn = "Wave {0} in {1} seconds";

    public static string kBossIn = "Boss in {0} seconds";
    public static string kExitArena = "Exiting arena in {0} seconds";

    public static string kLevelRequirement = "Level Requirement";
    public static string kNumberOfWaves = "Number of waves";
    public static string kTooLowLevel = "Your level is not high enough";
    public static string kLevel = "Level";

    public static string kEnteredLobby = "I have returned!";
    public static string kExitLobby = "I will be back!";

    public static string kUIDMissing = "Please enter your friend's UID";
    public static string kAlreadyTaken = "That username already exist";
    public static string kTooShort = "That username is too short";
    public static string kFriendAccepted = "Friend request accepted";

    public static string kUnableToJoinRoom = "Unable to join room";

    public static string kAccountSupport = "PSG3 Account Support";
    /// <summary>
    /// The \n escapes put two line breaks before the marker line and one after it, so the string
    /// ends on a new line.
    /// </summary>
    public static string kAccountSupport2 = "Please enter your inquiry. \n\n --- DO NOT REMOVE --- \n";

    public static string kAlreadySignedIn = "You are already signed in";
    public static string kUfoAuth = "Server undergoing maintenance";

    public static string kUpdateRequired = "Update is required";
    public static string kUpdateNow = "Update";

    public static string kTimeLeft = "Time remaining";

    public static string kExtraCatch = "Extra Catch";
    public static string kExtraXP = "Extra EXP";

    public static string kEveryoneMustBeNearBy = "Everyone must be nearby";
    public static string kLocked = "Door is locked by Host";

    public static string kDiscovered = "Recipes Discovered";
    public static string kItemsDiscovered = "Items Found";

    /// <summary>
    /// The level 4 is written into the text and is not a format item, so it does not follow any
    /// numeric level setting.
    /// </summary>
    public static string kMinPlaceLevel = "You need to be at least level 4 to do that in another player's world.";

    public static string kConfirmDeleteFriend = "Are you sure you want to remove this friend?";

    public static string kNoAds = "There are no ads to show at the moment..";
    public static string kConnectInternet = "Please connect to the internet";
    public static string kDiscoveredRecipe = "Discovered";

    public static string kNegativeGems = "You can not access multiplayer with negative gems";

    public static string kTitleMissing = "Clan title is missing";
    /// <summary>
    /// Three items in order: string.Format(kClanConfirm, "A", "B", "C") gives Are you sure you want
    /// to set title to A for B C?
    /// </summary>
    public static string kClanConfirm = "Are you sure you want to set title to {0} for {1} {2}?";

    public static string kNeedBetterTool = "You need a better tool";
    public static string kCraftLevelTooLow = "Your crafting needs to be level {0}";

    public static string kArenaInProgress="Arena in Progress";
    /// <summary>
    /// string.Format(kMaxLevel, 10, 20) gives Level must be between 10 and 20.
    /// </summary>
    public static string kMaxLevel="Level must be between {0} and {1}";
	
	public static string kDungeonInProgress="Dungeon in Progress";
    /// <summary>
    /// {0} and {1} bound the level range the same way as in kMaxLevel.
    /// </summary>
    public static string kEnterDungeon = "This portal are for player levels between {0} and {1}, enter now?";
    public static string kAreYouReady = "Are you ready?";
    public static string kCreateHero = "Create Hero";

    public static string kFishingText = "Keep bar behind Gem";



    public static string kFarmingSkill = "Farming";
    /// <summary>
    /// The field name and the shown text differ: kHarvestingSkill displays Mining.
    /// </summary>
    public static string kHarvestingSkill = "Mining";
    public static string kCraftingSkill = "Crafting";
    public static string kCombatSkill = "Combat";
    public static string kTreasureHuntingSkill = "Treasure Hunting";

}
