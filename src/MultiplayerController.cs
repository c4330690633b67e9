/*
 * Links local game events to Photon RPCs in both directions. Start subscribes to map, world, time,
 * HUD and network events, and each handler forwards its change to other peers while inRoom is set;
 * some changes from non-master clients go through the master client first. The [PunRPC] methods
 * apply incoming changes to the local map, world, time and HUD. On joining a room, a non-master
 * client copies the mode flags from the room properties and asks the master for the world, and a
 * timed check disconnects if play never starts. The account id is kept in an ES2 save and checked
 * through a web request.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using CodeStage.AntiCheat.ObscuredTypes;
using MovementEffects;

public class MultiplayerController : MonoBehaviour
{
	/// <summary>
	/// Cached in Start, so the RPC handlers that read gc expect Start to have run.
	/// </summary>
	private GameController gc;
	[SerializeField]
	private PhotonView photonView;
	public bool online = false;
	public bool inRoom = false;

	/// <summary>
	/// True when this client plays in its own world. It is set false only when joining another
	/// player's room, and it is read through MyWorld.
	/// </summary>
	private ObscuredBool myWorld;
	/// <summary>
	/// Mode flags. A joining client copies them from the room's custom properties, and Reset clears
	/// them all.
	/// </summary>
	public ObscuredBool pvp;
	public ObscuredBool arena;
	public ObscuredBool pvpArena;

	public List<PlayerController> players = new List<PlayerController>();

	/// <summary>
	/// Persisted under the accid tag. Load sets it to the saved value or to an empty string.
	/// </summary>
	private string accountId;

	private ObscuredString url;

	public delegate void OnAccountValidated(bool success);

	public event OnAccountValidated onAccountValidated;

	public delegate void OnFriendAdded(PhotonPlayer player);
	public event OnFriendAdded onFriendAdded;

	public ObscuredBool dungeon;
	public DungeonInstanceController CurrentDungeon;

	/// <summary>
	/// Loading in Awake makes AccountID available before this object's Start runs.
	/// </summary>
	void Awake()	{
		Load();
	}

	void Start()	{
		url = "https://game-service.example/app/PSG3/createaid.php";
		gc = GameController.instance;

		// Events raised before these subscriptions are made are not forwarded to other peers.
		GameController.instance.map.onUnitSpawned += GameController_instance_map_onUnitSpawned;
		GameController.instance.map.onObjectPlaced += GameController_instance_map_onObjectPlaced;
		GameController.instance.map.onFloorChanged += GameController_instance_map_onFloorChanged;
		GameController.instance.map.onObjectSpawned += GameController_instance_map_onObjectSpawned;
		GameController.instance.map.onFloorObjectErased += GameController_instance_map_onFloorObjectErased;
		GameController.instance.map.onTileChanged += GameController_instance_map_onTileChanged;
		GameController.instance.map.onFloorObjectTileChanged += GameController_instance_map_onFloorObjectTileChanged;
		GameController.instance.time.onTimeTick += GameController_instance_time_onTimeTick;
		GameController.instance.hud.ui_Multiplayer.onPVPToggle += GameController_instance_hud_ui_Multiplayer_onPVPToggle;
		GameController.instance.world.onObjectRemoved += GameController_instance_world_onObjectRemoved;
		GameController.instance.world.onUnitDestroyedByPlayer += GameController_instance_world_onUnitDestroyedByPlayer;
		GameController.instance.networkController.onConnected += HandleOnConnected;
		GameController.instance.networkController.onConnectedToLobby += GameController_instance_networkController_onConnectedToLobby;
		GameController.instance.networkController.onDisconnected += GameController_instance_networkController_onDisconnected;
		GameController.instance.networkController.onDisconnectedFromRoom += GameController_instance_networkController_onDisconnectedFromRoom;
        GameController.instance.networkController.onFailToAuthenticate += GameController_instance_networkController_onFailToAuthenticate;
    }

    public void ResetAccount()
    {
        accountId = string.Empty;
    }

    /// <summary>
    /// Only the reset.accountid error clears the account: it deletes the saved id, empties
    /// accountId and sets the game UID to empty. Any other error leaves everything unchanged.
    /// </summary>
    private void GameController_instance_networkController_onFailToAuthenticate(string error)
    {
        if(error == "reset.accountid")
        {
            ES2.Delete(Definitions.kSavePath_g + "&tag=accid");
            accountId = string.Empty;
            GameController.instance.SetUID(string.Empty);
        }
    }

    public void Load()
	{
		if(ES2.Exists(Definitions.kSavePath_g+"&tag=accid"))	{
			accountId = ES2.Load<string>(Definitions.kSavePath_g+"&tag=accid");
		} else	{
			accountId = string.Empty;
		}
	}

	void MySave()	{
		ES2.Save<string>(accountId, Definitions.kSavePath_g+"&tag=accid");
	}

	/// <summary>
	/// Writes to storage at once, so a successful validation survives a restart.
	/// </summary>
	void SetAccountId(string aid)	{
		accountId = aid;
		MySave();
	}

	/// <summary>
	/// The id is lowercased first, so "ABC" and "abc" are checked as the same account. The result
	/// arrives through onAccountValidated, not as a return value.
	/// </summary>
	public void ValidateAccountId (string aid)	{
		StartCoroutine(_CheckAid (aid.ToLower ()));
	}
	
	IEnumerator _CheckAid(string account)
	{
		WWWForm form = new WWWForm();
		form.AddField ("aid", account);
		form.AddField ("uid", GameController.instance.UID);
		form.AddField ("ip", ServerController.IP);
		// Sent as "1" or "0" from FController.Instance.AnyHacker.
		form.AddField("hack", FController.Instance.AnyHacker?"1":"0");
		form.AddField ("guid", GameController.instance.GUID);

		WWW hs_get = new WWW(url, form);
		
		yield return hs_get;
		// A transport error always reports failure and leaves accountId and the UID untouched.
		if (hs_get.error != null) {
			if(onAccountValidated != null)	{
				onAccountValidated.Invoke(false);
			}
			yield return null;
		} else	{
			if(hs_get.text.Length > 0 && hs_get.text != string.Empty)	{
				string data = hs_get.text;
				bool success = false;
				// Any reply other than "0" that is shorter than 15 characters counts as success
				// and is stored as the new UID. For example, "12345" succeeds, while "0" or a
				// 20-character reply fails.
				if(data != "0" && data.Length < 15)	{
					success = true;
                }
                if (success) {
                    SetAccountId(account);
                    GameController.instance.SetUID(data);
                }
				if(onAccountValidated != null)	{
					onAccountValidated.Invoke(success);
				}
			} else	{
				if(onAccountValidated != null)	{
					onAccountValidated.Invoke(false);
				}
				yield return null;
			}
		}
		// Reached on every path, because the earlier yield return null only pauses the coroutine
		// for one frame.
		hs_get.Dispose();
		yield return null;
	}

	/// <summary>
	/// Returns to single-player defaults: every mode flag false, online and inRoom false, and
	/// myWorld true.
	/// </summary>
	public void Reset()
	{
		arena = false;
		dungeon = false;
		pvp = false;
		pvpArena = false;
		myWorld = true;
		online = false;
		inRoom = false;
	}

	public string AccountID	{
		get	{
			return accountId;
		}
	}

	void GameController_instance_map_onResourceTileHarvested (int id, int floor, Vector2 pos)
	{
		if(inRoom)
		{
			photonView.RPC("RpcTileHarvested", PhotonTargets.Others, id, floor, pos);
		}
	}

	/// <summary>
	/// The parameter has the same name as the field, hence the this qualifier.
	/// </summary>
	void GameController_instance_hud_ui_Multiplayer_onPVPToggle (bool pvp)
	{
		this.pvp = pvp;
	}

	/// <summary>
	/// Only the master in a room announces destroyed units, so each destruction is sent once.
	/// </summary>
	void GameController_instance_world_onUnitDestroyedByPlayer (int assetId, Vector2 pos, int floor)
	{
		if(MasterRpc)	{
			photonView.RPC("RpcUnitDestroyed", PhotonTargets.Others, assetId, pos, floor);
		}
	}

	/// <summary>
	/// Tile edits go directly to every other peer from whichever client made them, unlike object
	/// placement, which non-masters route through the master.
	/// </summary>
	void GameController_instance_map_onTileChanged (int x, int y, int floor, int brushId)
	{
		if (inRoom) {
			if(IsMaster)	{
				photonView.RPC("RpcTileChanged", PhotonTargets.Others, x, y, floor, brushId);
			} else	{
				photonView.RPC("RpcTileChanged", PhotonTargets.Others, x, y, floor, brushId);
			}

		}
	}

	void GameController_instance_map_onFloorObjectTileChanged (int x, int y, int floor, int brushId)
	{
		if (inRoom) {
			if(IsMaster)	{
				photonView.RPC("RpcObjectTileChanged", PhotonTargets.Others, x, y, floor, brushId);
			} else	{
				photonView.RPC("RpcObjectTileChanged", PhotonTargets.Others, x, y, floor, brushId);
			}
			
		}
	}

	/// <summary>
	/// online tracks the lobby connection, and the multiplayer options in the HUD are shown or
	/// hidden with it.
	/// </summary>
	void GameController_instance_networkController_onDisconnected ()
	{
		online = false;
		GameController.instance.hud.ShowMultiplayerGameOptions(false);
	}

	void GameController_instance_networkController_onConnectedToLobby ()
	{
		online = true;
		GameController.instance.hud.ShowMultiplayerGameOptions(true);
	}

	

	/// <summary>
	/// master tells whether this client created the room.
	/// </summary>
	void HandleOnConnected (bool master)
	{
		inRoom = true;
		if(!master)	{
			// The room must hold bool values under these four keys, or the casts throw.
			pvp = (bool)PhotonNetwork.room.customProperties["pvp"];
			arena = (bool)PhotonNetwork.room.customProperties["arena"];
			dungeon = (bool)PhotonNetwork.room.customProperties["dungeon"];
			pvpArena = (bool)PhotonNetwork.room.customProperties["pvpArena"];
			myWorld = false;
			FetchWorldFromMaster();
		} else	{
			myWorld = true;
			GameController.instance.Play();
		}

		// The first matching flag wins. For example, arena and pvp both true logs Arena, and no
		// flag set logs Survival.
		if(arena)	{
			MyAnalytics.LogEvent("Arena", "GameType");
		} else if(dungeon)	{
			MyAnalytics.LogEvent("Dungeon", "GameType");
		} else if(pvpArena)	{
			MyAnalytics.LogEvent("PvpArena", "GameType");
		} else if(pvp)	{
			MyAnalytics.LogEvent("Survival_PVP", "GameType");
		} else {
			MyAnalytics.LogEvent("Survival", "GameType");
		}

        // Both roles start the timeout that disconnects if play never begins.
        Timing.RunCoroutine(_Connecting());
	}

    /// <summary>
    /// Checks every 0.25 seconds for up to 20 seconds, which is 80 checks. The loop ends as soon as
    /// IsPlaying(true) is true; otherwise the client disconnects.
    /// </summary>
    IEnumerator<float> _Connecting()
    {
        float timeOut = 20;
        bool connected = false;
        while (timeOut > 0)
        {
            yield return Timing.WaitForSeconds(0.25f);
            timeOut -= 0.25f;
            if(GameController.instance.IsPlaying(true))
            {
                connected = true;
                yield break;
            }
        }
        if(!connected)
            GameController.instance.networkController.Disconnect();
    }

	void GameController_instance_map_onFloorObjectErased (int x, int y, int floor, int resourceDropId)
	{
		if (inRoom) {
			if(IsMaster)	{
				photonView.RPC("RpcEraseFloorObject", PhotonTargets.Others, x, y, floor, resourceDropId);
			} else	{
				photonView.RPC("RpcEraseFloorObject", PhotonTargets.Others, x, y, floor, resourceDropId);
			}
			
		}
	}

	void GameController_instance_map_onObjectSpawned (Vector2 pos, Objects item)
	{
		if (inRoom) {
		}
	}

	/// <summary>
	/// Only the master announces floor changes; clients receive them through RpcFloorChanged.
	/// </summary>
	void GameController_instance_map_onFloorChanged (Vector2 holePosition, int floor)
	{
		if (!inRoom || (inRoom && !IsMaster))
			return;
		
		photonView.RPC ("RpcFloorChanged", PhotonTargets.Others, floor, holePosition);
	}

	/// <summary>
	/// Objects placed while loading are not sent. A non-master asks the master, which places the
	/// object and rebroadcasts it only if placement worked.
	/// </summary>
	void GameController_instance_map_onObjectPlaced (Vector2 pos, Objects item, bool load)
	{
		if (inRoom && !load) {
			if(IsMaster)	{
				photonView.RPC ("RpcPlaceObject", PhotonTargets.Others, pos, item.asset.id, item.CurrentFloor);
			} else	{
				photonView.RPC("RpcTellMasterPlaceObject", PhotonTargets.MasterClient, pos, item.asset.id, item.CurrentFloor);
			}
		}
	}

	/// <summary>
	/// As with placement, a non-master's removal goes to the master, which applies it and relays
	/// it.
	/// </summary>
	void GameController_instance_world_onObjectRemoved (Vector2 pos, int floor, int assetId)
	{
		if (inRoom) {
			if(IsMaster)	{
				photonView.RPC("RpcRemovePlacedObject", PhotonTargets.Others, pos, floor, assetId);
			} else {
				photonView.RPC("RpcTellMasterRemovePlacedObject", PhotonTargets.MasterClient, pos, floor, assetId);
			}
		}
	}

	void GameController_instance_map_onUnitSpawned (Vector2 pos, Objects item)
	{
		if (inRoom) {
		}
	}

	void GameController_instance_networkController_onDisconnectedFromRoom ()
	{
		inRoom = false;
	}

	/// <summary>
	/// Every time tick sends the current time and day to all other peers while in a room.
	/// </summary>
	void GameController_instance_time_onTimeTick (int currentTime, int day)
	{
		if (inRoom) {
			photonView.RPC ("RpcRpcSyncTime", PhotonTargets.Others, currentTime, day);
		}
	}

	public bool CanOnline	{
		get	{
			return true;
		}
	}

	public bool Dungeon	{
		get	{
			return dungeon;
		}
	}

	public bool PVPArena	{
		get	{
			return pvpArena;
		}
	}

	/// <summary>
	/// NoDropItemMode below is the same check with PVP added.
	/// </summary>
	public bool OtherMode	{
		get	{
			return (Arena || Dungeon || PVPArena);
		}
	}

	public bool NoDropItemMode	{
		get	{
			return (Arena || Dungeon || PVP || PVPArena);
		}
	}

	public bool Arena	{
		get	{
			return arena;
		}
	}

	public bool SurvivalPVP	{
		get	{
			return pvp;
		}
	}

	/// <summary>
	/// True only for survival PvP. For example, pvp true together with arena true gives false.
	/// </summary>
	public bool PVP	{
		get	{
			return (!Arena && !Dungeon && SurvivalPVP);
		}
	}

	public bool MasterRpc	{
		get	{
			return (inRoom && IsMaster);
		}
	}

	/// <summary>
	/// Always true offline. In a room it is true only for the master with myWorld set, so a joining
	/// client is never treated as world owner.
	/// </summary>
	public bool MyWorld	{
		get	{
			return (myWorld && MasterRpc) || (!inRoom);
		}
	}

	public bool IsMaster	{
		get	{
			return PhotonNetwork.isMasterClient;
		}
	}

	public void RequestFriend(PhotonPlayer player)	{
		// Sent only to the target player, carrying this player and its account id, and handled by
		// RpcRequestFriend.
		photonView.RPC("RpcRequestFriend", player, PhotonNetwork.player, AccountID);
	}

	public void AcceptFriendRequest(PhotonPlayer player)
	{
		photonView.RPC("AcceptRequestFriend", player, PhotonNetwork.player, AccountID);
	}

	public void FetchTimeFromMaster()
	{
		photonView.RPC("RpcFetchTimeFromMaster", PhotonTargets.MasterClient, PhotonNetwork.player);
	}

	public void KickUserOut(PhotonPlayer player)
	{
		photonView.RPC("RpcKickPlayer", player);
	}

	public void SendChat(string text)
	{
		photonView.RPC("RpcReceiveChat", PhotonTargets.Others, text);
	}

	public void SendEmote(int emote)
	{
		// Goes to All, including the sender, so the sender sees its own emote through the same
		// RPC.
		photonView.RPC("RpcReceiveEmote", PhotonTargets.All, emote, PhotonNetwork.player.ID);
	}

	[PunRPC]
	void RpcRequestFriend(PhotonPlayer requester, string accountId)	{
		GameController.instance.hud.ui_FriendRequest.IncomingRequest(requester, accountId);
	}

	[PunRPC]
	void AcceptRequestFriend(PhotonPlayer accepted, string accountId)
	{
		FriendsController.instance.AddFriend(accepted.userId, accountId);
		if(onFriendAdded != null)	{
			onFriendAdded.Invoke(accepted);
		}
	}

	/// <summary>
	/// Runs on the master, which replies only to the requester with its current time and day.
	/// </summary>
	[PunRPC]
	void RpcFetchTimeFromMaster(PhotonPlayer player)
	{
		photonView.RPC("RpcFetchTimeFromMasterSync", player, TimeController.Instance.CurrentTime, TimeController.Instance.Day);
	}
	


	[PunRPC]
	void RpcFetchTimeFromMasterSync(int time, int day)
	{
		// In arena, dungeon or PvP-arena modes time is not synced, and sound starts on floor 0
		// with the day flag set to true.
		if(!OtherMode)	{
			gc.time.SyncTime(time, day, true);
			
			gc.sound.Init(gc.map.CurrentFloor, gc.time.dayTime);
			FovController.Instance.Init(gc.map.CurrentFloor, gc.time.CurrentTimeState);
		} else	{
			gc.sound.Init(0, true);
		}
	}

	[PunRPC]
	void RpcRpcSyncTime(int time, int day)
	{
		gc.time.SyncTime (time, day);
	}

	[PunRPC]
	void RpcReceiveChat(string text)
	{
		GameController.instance.hud.ui_Chat.ReceivedText(text);
	}

	[PunRPC]
	void RpcReceiveEmote(int emote, int id)	{
		// Finds the sender by ID and shows the emote on that player's TagObject, which is expected
		// to be a PlayerController.
		for(int i = 0; i < PhotonNetwork.playerList.Length; i++)	{
			if(PhotonNetwork.playerList[i].ID == id)	{
				GameController.instance.sound.PlaySfx(Sfx.emote);
				((PlayerController)PhotonNetwork.playerList[i].TagObject).ShowEmote(emote);
			}
		}
	}

	[PunRPC]
	void RpcKickPlayer(PhotonMessageInfo info)	{
		// Only the room's master may kick.
		if(!info.sender.isMasterClient)	{
			return;
		}
		// The game is saved before the message is shown and the client disconnects.
		GameController.instance.Save (true, false);

		GameController.instance.hud.ui_Message.Show(Translations.kKicked);
		GameController.instance.networkController.Disconnect();
	}

	/// <summary>
	/// Runs on the master. A seed is rejected when the same asset already sits at that position on
	/// any floor. The placement is rebroadcast only if PlaceObject returns true, so rejected
	/// placements never reach the other peers.
	/// </summary>
	[PunRPC]
	void RpcTellMasterPlaceObject(Vector2 pos, int assetId, int floor)	{
		ObjectAsset item = gc.world.itemAssetList.Item(assetId);
		bool placed = false;
		if(item.prefab != null)
		{
			if(item.Seed) {
				Objects o = gc.world.FindObjectByPosition(pos, -1);
				if(o != null && o.asset == item) {
					return;
				}
			}
			placed = gc.map.PlaceObject(pos, item, item.Seed, floor);
		}
		if(placed)
			photonView.RPC("RpcPlaceObject", PhotonTargets.Others, pos, item.id, floor);
	}

	[PunRPC]
	void RpcPlaceObject(Vector2 pos, int assetId, int floor)	{
		ObjectAsset item = gc.world.itemAssetList.Item(assetId);
		if(item.prefab != null)	{
			gc.map.PlaceObject(pos, item, item.Seed, floor);
		}
	}

	/// <summary>
	/// The master applies the removal itself, then relays it to everyone else.
	/// </summary>
	[PunRPC]
	void RpcTellMasterRemovePlacedObject(Vector2 pos, int floor, int assetId)	{
		RpcRemovePlacedObject(pos, floor, assetId);
		photonView.RPC("RpcRemovePlacedObject", PhotonTargets.Others, pos, floor, assetId);
	}

	[PunRPC]
	void RpcRemovePlacedObject(Vector2 pos, int floor, int assetId)	{
		// Removes the object only when the asset id matches, so a request aimed at an object that
		// has since been replaced does nothing.
		Objects item = gc.world.FindObjectByPosition(pos, -1);
		if(item != null)	{
			if(item.asset.id == assetId)
				item.Dead(false);
		}
	}

	[PunRPC]
	void RpcEraseFloorObject(int x, int y, int floor, int resourceDropId)	{
		// The erase itself always happens. Drops appear only for a local player on the same floor
		// within 6 units: a squared distance of 36 or less. An offset of (4,4) gives 32 and drops;
		// (5,4) gives 41 and does not. A NullReferenceException in the drop step is ignored.
		gc.map.EreaseFloorObject(x, y, floor, -1, false);
		try	{
	        if(resourceDropId != -1 && gc.player.CurrentFloor == floor)    {                                                                                                  
	            Vector2 pos = new Vector2(x, y);
	            if(Vector2.SqrMagnitude(gc.player.MyPosition - pos) <= 36f)    {
	                ResourceAsset res = gc.world.resourceAssetList.Item(resourceDropId);
	                if(res != null)
	                    res.DropItems(pos, 0, false);
	            }
	        }
    	} catch(System.NullReferenceException)	{}
	}

	[PunRPC]
	void RpcTileChanged(int x, int y, int floor, int brushId)	{
		gc.map.ChangeTileTo(x, y, floor, brushId, false, false);
	}

	[PunRPC]
	void RpcObjectTileChanged(int x, int y, int floor, int brushId)	{
		gc.map.ChangeFloorTileTo(x, y, floor, brushId, false, false);
	}

	[PunRPC]
	void RpcUnitDestroyed(int assetId, Vector2 pos, int floor)	{
        // Uses the same 6-unit radius as floor-object drops, but checks with Distance instead of
        // squared distance.
        if (gc.player != null && gc.player.CurrentFloor == floor && Vector2.Distance(gc.player.MyPosition, pos) <= 6)
        {
            UnitAsset asset = gc.world.unitAssetList.Item(assetId);
            if (asset != null)
            {
                asset.DropItems(pos, false);
                GameController.instance.sound.PlaySfx(asset.deadSound);
            }
        }
	}

	/// <summary>
	/// Arena, dungeon and PvP-arena modes start play at once without copying the master's world.
	/// Other modes ask the master for it.
	/// </summary>
	public void FetchWorldFromMaster()	{
		if(this.OtherMode)	{
			gc.hud.ui_Multiplayer.Close();
			GameController.instance.Play();
		} else	{
			photonView.RPC("RpcFetchWorld", PhotonTargets.MasterClient, PhotonNetwork.player);	
		}
	}	

	[PunRPC]
	void RpcFetchWorld(PhotonPlayer requester)	{
		// Runs on the master and replies only to the requester with the seed, the current floor
		// and the floor object data.
		MapFloorObjectData d = gc.map.FetchFloorMapData();
		photonView.RPC("RpcWorldFetched", requester, gc.map.MapSeed, gc.map.CurrentFloor, d.PositionArray, d.TileDataArray);
	}

	[PunRPC]
	void RpcWorldFetched(int seed, int floor, Vector2[] objectPosition, long[] objectData)	{
		// The world is set before the UI closes and play starts, so Play runs on the fetched map.
		gc.map.SetFetchedWorld(seed, floor, objectPosition, objectData);
		gc.hud.ui_Multiplayer.Close();
		GameController.instance.Play ();
	}

	[PunRPC]
	void RpcFloorChanged(int floor, Vector2 pos)	{
		gc.map.ClientSyncFloor(pos, floor);
	}

	public void FetchChunkFromMaster(int floor, int xChunk, int yChunk, bool[] chunksToFetch)	{
		photonView.RPC("RpcFetchChunk", PhotonTargets.MasterClient, PhotonNetwork.player, floor, xChunk, yChunk, chunksToFetch);
	}

	[PunRPC]
	void RpcFetchChunk (PhotonPlayer requester, int floor, int xChunk, int yChunk, bool[] chunksToFetch)
	{
		// When the map returns null, no reply is sent and the requester receives nothing.
		MapChunkData d = gc.map.FetchCurrentChunkData (floor, xChunk, yChunk, chunksToFetch);
		if (d != null) {
			photonView.RPC ("RpcChunkFetched", requester, d.tilePosition, d.tileData, d.floorTileData, d.extra, floor);
		}
	}

	[PunRPC]
	void RpcChunkFetched(Vector2[] tilePosition, long[] tileData, long[] floorTileData, int[] extra, int floor)	{
		gc.map.SetFetchedChunk(tilePosition, tileData, floorTileData, extra, floor);
	}

	[PunRPC]
	void RpcApplyItem(int id, int count)		{
		ItemAsset item = GameController.instance.world.itemAssetList.Item(id);
		// The item is added with a fresh, empty ItemProperties.
		gc.inventory.AddToInventory(item, count, new ItemProperties (), false);
	}

	[PunRPC]
	void RequestSave()	{
		// Saves the full data with -1 as the argument.
		SaveController.instance.SaveFullData(-1);
	}

	[PunRPC]
	void RpcFixMapSeed(int seed)	{
		// Passes the seed received from the network directly to the map.
		GameController.instance.map.FixMapSeed(seed);
	}
}
