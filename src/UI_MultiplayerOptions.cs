/*
 * Keeps the in-room player list: one UI_RoomPlayer row per player, drawn from the FastPoolManager
 * pool for roomPlayerPrefab and parented under list. Rows are added on the network controller's
 * player-joined event. A non-host client also gets a row for each other player already in the room
 * when the game starts. Rows leave on player-left or Reset. The panel shows the pvp marker from
 * the room's custom properties and hides the add-friend button on a befriended player's row.
 */
using UnityEngine;
using System.Collections.Generic;
using Photon;

public class UI_MultiplayerOptions : UI_Panel {

	[SerializeField] Transform list;
    [SerializeField] GameObject pvp;
    public GameObject roomPlayerPrefab;
	List<UI_RoomPlayer> roomPlayers = new List<UI_RoomPlayer> ();

	protected override void Setup ()
	{
		base.Setup ();
		CanvasOn (false);
	}

	void Start(){
		GameController.instance.networkController.onPlayerJoinedRoom += PlayerJoin;
		GameController.instance.networkController.onPlayerLeftRoom += PlayerLeft;

		GameController.instance.onGameStarted += HandleOnGameStarted;
        GameController.instance.multiplayer.onFriendAdded += GameController_instance_multiplayer_onFriendAdded;
    }

    /// <summary>
    /// Matches by PhotonPlayer reference and checks every row, not just the first match.
    /// </summary>
    public void GameController_instance_multiplayer_onFriendAdded(PhotonPlayer player)
    {
        for (int a = 0; a < roomPlayers.Count; a++)
        {
            if(roomPlayers[a].player == player)
            {
                roomPlayers[a].HideAddFriend();
            }
        }
    }

    /// <summary>
    /// The rows are returned to the pool and leave the list.
    /// </summary>
    public void Reset()
    {
		for (int a = 0; a < roomPlayers.Count; a++) {
			// Uses the same prefab-keyed pool that PlayerJoin draws from.
			FastPoolManager.GetPool (roomPlayerPrefab).FastDestroy (roomPlayers[a].gameObject);
		}
		roomPlayers.Clear ();
	}

	protected override void HidePanel ()
	{
		base.HidePanel ();
		CanvasOn (false);

        GameController.instance.hud.ui_Emotes.Close();
	}

	protected override void ShowPanel ()
	{
		base.ShowPanel ();
		CanvasOn (true);
	}

	void HandleOnGameStarted (bool host)
	{
        // Only a non-host adds the players already present here. The nickname comes from the
        // "nickname" custom property, and the player's name is passed as the account id.
        if (!host) {
            PhotonPlayer[] players = PhotonNetwork.otherPlayers;
            for (int a = 0; a < players.Length; a++) {
                PlayerJoin(players[a], (string)players[a].customProperties["nickname"], players[a].name);
            }
        }
        if (GameController.instance.multiplayer.inRoom){
            // The room's "pvp" property is cast straight to bool, so it must be present and
            // boolean whenever inRoom is true.
            pvp.SetActive((bool)PhotonNetwork.room.customProperties["pvp"]);
        }
	}

    public void PlayerJoin(PhotonPlayer player, string nickname, string accountId){
		GameObject itemGO = FastPoolManager.GetPool(roomPlayerPrefab).FastInstantiate(null);
		UI_RoomPlayer  roomPlayer = itemGO.GetComponent<UI_RoomPlayer>();
        roomPlayer.Init(player, nickname, accountId, GameController.instance.multiplayer.MyWorld);
        // Init above has already run, so a row found in the list is re-initialised but keeps its
        // place and parent.
        if (!roomPlayers.Contains(roomPlayer)) {			
			roomPlayers.Add (roomPlayer);
			itemGO.transform.SetParent (list, false);
		}
	}

	void PlayerLeft (PhotonPlayer player)
	{
		// Only the first row matching the player is returned to the pool and leaves the list.
		for (int a = 0; a < roomPlayers.Count; a++) {
			if(roomPlayers[a].player == player){
				FastPoolManager.GetPool (roomPlayerPrefab).FastDestroy (roomPlayers [a].gameObject);
				roomPlayers.RemoveAt (a);
				break;
			}
		}
	}
}
