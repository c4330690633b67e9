/*
 * Drives the multiplayer flow through scripted UI commands on a Session: account creation, region
 * choice, lobby, hosting rooms of each mode, friends, kicks and chat. Lobby builds the shared
 * starting point, and Hosting extends it by creating a room, so every test runs one ordered chain
 * of clicks with short waits between server round trips. Asserts read both the game's state and
 * the networking library's static PhotonNetwork state.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class OnlineTests
{
    // Main menu → account name → region → lobby → a new hero in slot 1 (online nothing starts until a room is chosen).
    public static Session Lobby()
    {
        return new Session().Do("click MainMenu.Multiplayer", "type AccountCreate.Name Wanderer", "click AccountCreate.CreateAccount", "wait 0.1",
            "click Multiplayer.US", "wait 0.1", "click CharacterSelect.Slot1", "type CharacterCreate.Name Ayla", "click CharacterCreate.Create", "wait 0.1");
    }

    /// <summary>
    /// Reads a field by name through the host's scene helper, which lets tests reach private fields
    /// such as the chat log and the room player list.
    /// </summary>
    public static object Get(object o, string field)
    {
        return Host.Scene.Get(o, field);
    }

    /// <summary>
    /// The tab argument picks the mode button and create picks a public or private room; the
    /// one-second wait gives the room time to be created before the asserts read it.
    /// </summary>
    public static Session Hosting(string tab, string create)
    {
        return Lobby().Do("click Multiplayer." + tab, "click Multiplayer." + create, "wait 1");
    }

    [Fact]
    public void AccountLobbyRoomAndBackToMenu()
    {
        // An empty name is sent first, so the refusal path is checked before any account exists;
        // AccountID must stay empty.
        Session s = new Session().Do("click MainMenu.Multiplayer", "type AccountCreate.Name ", "click AccountCreate.CreateAccount", "wait 0.1");
        Assert.True(s.Output.Contains("That username is too short") && s.Game.multiplayer.AccountID == "");

        s.Do("type AccountCreate.Name Wanderer", "click AccountCreate.CreateAccount", "wait 0.1", "click Multiplayer.EU", "wait 0.1");
        // The account name is stored lower-cased, and the chosen region is written to PlayerPrefs
        // under the best-region key.
        Assert.Equal(new[] { "wanderer", "eu" }, new[] { s.Game.multiplayer.AccountID, PlayerPrefs.GetString("PUNCloudBestRegion") });
        Assert.True(PhotonNetwork.insideLobby && s.Game.multiplayer.online && s.Game.hud.ui_CharacterSelect.Active);

        // With no open rooms FindGame fails and nothing starts, so the test goes on to create a
        // room itself.
        s.Do("click CharacterSelect.Slot1", "type CharacterCreate.Name Ayla", "click CharacterCreate.Create", "wait 0.1", "click Multiplayer.FindGame", "wait 0.1");
        Assert.True(s.Output.Contains("Unable to join room") && !s.Game.IsPlaying());

        s.Do("click Multiplayer.CreatePublicGame", "wait 1");
        Assert.True(s.Game.IsPlaying() && s.Game.multiplayer.inRoom && s.Game.multiplayer.MyWorld);
        Assert.Equal(new object[] { "wanderer", "Ayla" }, new[] { PhotonNetwork.player.name, PhotonNetwork.player.customProperties["nickname"] });
        // The host's edit goes to the others: not applied here a second time.
        ObjectAsset box = s.Game.world.itemAssetList.items.First(i => i.name == "Wooden Box");
        // Counting before the placement makes the check relative, so boxes already on the map do
        // not matter.
        int boxes = Object.FindObjectsOfType<Objects>().Count(o => o.asset == box);
        s.Game.map.PlaceObject(s.Game.map.FindSpawnLocation(0), box, false, 0);
        s.Do("wait 0.2");
        Assert.Equal(boxes + 1, Object.FindObjectsOfType<Objects>().Count(o => o.asset == box));

        // Returning to the menu must drop the room and switch back to offline mode, with this
        // client as master.
        s.Do("click Hud.Menu", "click Menu.ReturnToMenu", "click Confirm.Yes", "wait 0.2");
        Assert.True(s.Game.hud.ui_MainMenu.Active && PhotonNetwork.offlineMode && PhotonNetwork.isMasterClient);
        Assert.False(PhotonNetwork.inRoom || s.Game.multiplayer.online || s.Game.multiplayer.inRoom);
    }

    [Fact]
    public void RoomPropertiesFollowTheMode()
    {
        Session s = Hosting("PVP", "CreatePrivateGame");
        Room room = PhotonNetwork.room;
        // Order matters: SequenceEqual compares the lobby-listed properties with this array in
        // order, and the Select reads the values in the same order.
        string[] keys = { "pvp", "arena", "dungeon", "pvpArena" };
        Assert.Equal(new object[] { true, false, false, false }, keys.Select(k => room.customProperties[k]));
        Assert.True(room.propertiesListedInLobby.SequenceEqual(keys) && !room.visible && room.publishUserId && s.Game.IsPlaying());
        Assert.True(s.Game.multiplayer.PVP && !s.Game.multiplayer.Arena && !s.Game.multiplayer.Dungeon && !s.Game.multiplayer.PVPArena);
    }

    [Fact]
    public void TakenOrResetAccountIsRefused()
    {
        Session s = new Session();
        WWWForm other = new WWWForm();
        other.AddField("aid", "wanderer");
        new WWW("https://game-service.example/app/PSG3/createaid.php", other);   // another device takes the name

        s.Do("click MainMenu.Multiplayer", "type AccountCreate.Name Wanderer", "click AccountCreate.CreateAccount", "wait 0.1");
        Assert.Contains("That username already exist", s.Output);
        Assert.True(s.Game.multiplayer.AccountID == "" && s.Game.hud.ui_AccountCreate.Active);

        s.Do("type AccountCreate.Name Rambler", "click AccountCreate.CreateAccount", "wait 0.1");
        Assert.Equal("rambler", s.Game.multiplayer.AccountID);
        // A failed custom authentication with this reason clears the account id, the UID and the
        // saved account tag, as the assert then checks.
        s.Game.networkController.OnCustomAuthenticationFailed("reset.accountid");
        Assert.True(s.Game.multiplayer.AccountID == "" && s.Game.UID == "" && !ES2.Exists(Definitions.kSavePath_g + "&tag=accid"));
    }

    [Fact]
    public void JoinedPlayersAcceptAFriendRequestAndAskForOne()
    {
        // Two simulated players join, and the friend request sent from the room player panel is
        // accepted.
        Session s = Hosting("ShowAdventure", "CreatePublicGame").Do("join Bjorn", "join Cora", "wait 0.1", "click Hud.Players", "click RoomPlayer.AddFriend", "wait 0.1");
        Assert.Contains("Friend request accepted", s.Output);
        // The other direction: a request arrives and is accepted through the dialog, so both ids
        // end up in the friends list in this order.
        s.Do("befriend Cora", "wait 0.1", "click FriendRequest.Accept", "wait 0.1");
        Assert.Equal(new[] { "bjorn", "cora" }, FriendsController.instance.AccountIds);
    }

    [Fact]
    public void KickedPlayerLeavesTheRoom()
    {
        Session s = Hosting("ShowAdventure", "CreatePublicGame").Do("join Bjorn", "wait 0.1");
        Assert.Single(Object.FindObjectsOfType<PlayerController>(), p => !p.Mine);
        // Kicking goes through the confirm dialog; afterwards no other players remain, only the
        // local PlayerController is left, and no Kick button is visible.
        s.Do("click Hud.Players", "click RoomPlayer.Kick", "click Confirm.Yes", "wait 0.1");
        Assert.True(PhotonNetwork.otherPlayers.Length == 0 && Object.FindObjectsOfType<PlayerController>().Length == 1 && s.Game.IsPlaying());
        Assert.DoesNotContain(s.scene.Named("RoomPlayer.Kick"), g => g.activeInHierarchy);
        // The departed player's row has left the panel's list.
        Assert.Empty((List<UI_RoomPlayer>)Get(s.Game.hud.ui_MultiplayerOptions, "roomPlayers"));
    }

    [Fact]
    public void LobbyChatRoomChatEmoteAndClanTitle()
    {
        // The clan title is set while still in the lobby, and it later shows as a player custom
        // property once inside a room.
        Session s = Lobby().Do("click Multiplayer.Clans", "type Clans.Title Wolves", "click Clans.SetTitle", "click Confirm.Yes", "click Clans.Close",
            "click Multiplayer.Chat", "type Chat.Text Hello lobby", "click Chat.Send", "wait 0.1");
        TMPro.TextMeshProUGUI log = (TMPro.TextMeshProUGUI)Get(s.Game.hud.ui_Chat, "log");
        // Entering the lobby chat posts a returning line before the typed message.
        Assert.Equal("wanderer: I have returned!\nwanderer: Hello lobby", log.text);

        s.Do("click Multiplayer.CreatePublicGame", "wait 1");
        // Leaving the lobby for a room posts a leaving line into the same log.
        Assert.EndsWith("wanderer: I will be back!", log.text);
        Assert.Equal("Wolves", PhotonNetwork.player.customProperties["title"]);
        s.Do("type Chat.Text Hi room", "click Chat.Send", "click Hud.Emotes", "click Emotes.Send2", "wait 0.1");
        // Inside a room, chat lines carry the hero's name instead of the account name.
        Assert.EndsWith("Ayla: Hi room", log.text);
        SpriteRenderer emote = (SpriteRenderer)Get(s.Game.player, "emote");
        // The second emote button must show its matching sprite on the player's emote renderer.
        Assert.True(emote.enabled && emote.sprite.name == "Emote2");
    }
}
