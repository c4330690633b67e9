/*
 * Drives one player character, either the local one or a network copy of another player, covering
 * its look, equipment stats, health and hunger, status effects, mounting, death and respawn. The
 * local copy owns the real state: it listens to hotkey, equipment, floor and level events, changes
 * HP through UpdateHP, and publishes item ids, hair, face, nickname, level and title as Photon
 * custom properties. Remote copies are kinematic triggers that rebuild their sprites from those
 * properties and forward damage and status effects to the owning client by RPC. Timed effects run
 * as coroutines grouped under string tags, so they can be cancelled as a group on death, poison
 * cure or an equipment change.
 */
using System.Collections.Generic;
using UnityEngine;
using MovementEffects;
using DG.Tweening;
using CodeStage.AntiCheat.ObscuredTypes;
using Hashtable = ExitGames.Client.Photon.Hashtable;


public class PlayerController : UnitBody {

	/// <summary>
	/// Coroutine tags for killing groups of effects. Positive potions and non-poison negatives
	/// share the stats tag, while poison gets its own tag so RemovePoison can stop it alone; each
	/// accessory slot has its own tag so its passive can be restarted on its own.
	/// </summary>
	private const string statsTag = "Regen"; 
	private const string poisonTag = "Poison";
	private const string hungerTag = "Hunger";
	private const string accessory1Tag = "access1";
    private const string accessory2Tag = "access2";

	#region events
	/// <summary>
	/// Raised with current and max HP after any change, so listeners redraw from absolute values
	/// and never from deltas.
	/// </summary>
	public delegate void OnHpUpdate(int current, int max);
	public event OnHpUpdate onHpUpdate;
	
	public delegate void OnHungerUpdate(int current,int max); // used by ui
	public event OnHungerUpdate onHungerUpdate;
	
	
	public delegate void OnExtraSpeedChanged(float speed); // used by movement
	public event OnExtraSpeedChanged onExtraSpeedChanged;
	
	/// <summary>
	/// Carries the haste bonus while a haste potion runs and 0 when it ends or potion stats are
	/// reset.
	/// </summary>
	public delegate void OnPotionSpeedChange(int speed);
	public event OnPotionSpeedChange onPotionSpeedChange;

	public delegate void OnPlayerDead();
	public event OnPlayerDead onPlayerDead;

	public delegate void OnMounted(bool mounted, float speed, Sfx rideSound);
	public event OnMounted onMounted;
	#endregion


	// PARTS OF THE CHARACTER
	[SerializeField]
	private PlayerWeapon myWeapon;
	[SerializeField]
	private SpriteRenderer helmetSprite;
	[SerializeField]
	private SpriteRenderer faceSprite;
	[SerializeField]
	private SpriteRenderer armorSprite;
	[SerializeField]
	private SpriteRenderer armSprite;
	[SerializeField]
	private SpriteRenderer leftFootSprites;
	[SerializeField]
	private SpriteRenderer rightFootSprites;
	// MOUNT
	[SerializeField]
	private GameObject mount;
	[SerializeField]
	private SpriteRenderer mountHead;
	[SerializeField]
	private SpriteRenderer mountTail;
	[SerializeField]
	private SpriteRenderer[] mountLeg; // 0 = front right, 1 = front left, 2 = back right, 3 = back left
	[SerializeField]
	private SpriteRenderer mountBody;
	[SerializeField]
	private TextMesh nicknameText;
	[SerializeField]
	private TextMesh clanText;
	[SerializeField]
	private SpriteRenderer rankIcon;
	
	[SerializeField]
	private GameObject branding; // multiplayer
	[SerializeField]
	private SpriteRenderer emote;
	/// <summary>
	/// Becomes "emote" plus the owner id in a room, so killing one player's hide-emote coroutine by
	/// tag does not cancel another player's.
	/// </summary>
	private string emoteTag = "emote";
	private Transform emoteTrans;

	// character base sprites, used when a piece of armor has no sprite
	private Sprite handSprite;
	private Sprite leftLegSprite;
	private Sprite rightLegSprite;
	private Sprite hairSprite;
	private Sprite headSprite;
	private Sprite bodySprite;

	// player light
	private ObscuredBool lighted = false;

	// movement
	private Vector3 touchDestination;
	// references
	protected Rigidbody2D myRigidBody;
	/// <summary>
	/// Cached GameController singleton, set in Start; most methods need Start to have run first.
	/// </summary>
	private GameController gc;
	private PlayerProperties playerProperties;


	// EQUIPMENT PROPERTIES
	private List<ItemProperty> equipmentProperties = new List<ItemProperty>();
	/// <summary>
	/// Immunities are rebuilt from the equipment property list on every equipment change and are
	/// checked before poison, burn or bleed coroutines start.
	/// </summary>
	private ObscuredBool immunedToPoision = false;
	private ObscuredBool potionBlock = false;
	private ObscuredBool medKitBlock = false;
	private ObscuredBool immunedToBurning = false;
	private ObscuredBool immunedToBleeding = false;

	/// <summary>
	/// Defense values summed from worn equipment, separate from the potion bonuses below; the
	/// Defense and MagicDefense getters add the two together.
	/// </summary>
	private ObscuredInt defense = 0;
	private ObscuredInt magicDefense = 0;

	private PlayerMovement playerMovement;
	private PlayerWeapon playerWeapon;
	private List<StatusEffect> statusEffects = new List<StatusEffect>();
	/// <summary>
	/// Temporary bonuses added and removed by the iron skin coroutines, and forced back to 0 by
	/// ResetPotionStats.
	/// </summary>
	private ObscuredInt potionDefense = 0;
	private ObscuredInt potionMagicDefense = 0;
	public bool mounted = false;
	
	
	// multiplayer
	private bool started = false;
	private PhotonView photonView;
	/// <summary>
	/// Records which event set Start subscribed to (local or remote), so OnDestroy unsubscribes the
	/// same set.
	/// </summary>
	private bool destoryMine = false;

	/// <summary>
	/// Set once the remote copy's hair and face have been read from the owner's properties, which
	/// ends the polling coroutine.
	/// </summary>
	private bool characterBaseUpdated = false;
	
	private ExitGames.Client.Photon.Hashtable updatedProps;

	/// <summary>
	/// One Hashtable kept for the player's life and added to over time, so each SetCustomProperties
	/// call sends every key written so far, not just the one that changed.
	/// </summary>
	private Hashtable customProperties = new Hashtable();
	
	/// <summary>
	/// At most one pet at a time; cleared through RemovePet when the pet's onDead fires.
	/// </summary>
	private Unit currentPet;
	/// <summary>
	/// Captures the prefab's body, leg and arm sprites before any armor replaces them, so
	/// UpdateArmorSprite can restore them when armor is removed. The nameplate, rank icon, branding
	/// and emote start hidden until multiplayer data shows up.
	/// </summary>
	protected override void Setup() {
		base.Setup();

		bodySprite = armorSprite.sprite;
		leftLegSprite = leftFootSprites.sprite;
		rightLegSprite = rightFootSprites.sprite;
		handSprite = armSprite.sprite;
		myRigidBody = GetComponent<Rigidbody2D>();
		playerProperties = new PlayerProperties();
		playerMovement = GetComponent<PlayerMovement>();
		playerWeapon = GetComponentInChildren<PlayerWeapon>();
		photonView = GetComponent<PhotonView>();
		nicknameText.gameObject.SetActive(false);
		rankIcon.gameObject.SetActive(false);
		branding.SetActive(false);
		emote.enabled = false;
		emoteTrans = emote.transform;
	}

	/// <summary>
	/// Guarded by started because Init may call Start before Unity does. The local player hooks
	/// game events and writes its own properties, while a remote copy turns off physics, makes its
	/// collider a trigger, applies the owner's current properties and polls for name, clan title
	/// and base look. Both register in the multiplayer player list once.
	/// </summary>
	void Start () {
		if (!started) {
			gc = GameController.instance;
			if (gc.multiplayer.inRoom) {
				photonView.owner.TagObject = this;
				emoteTag = "emote" + photonView.ownerId;
			}
			if (Mine) {
				destoryMine = true;
				gc.hotkey.onWeaponChanged += OnWeaponChanged;
				gc.equipment.onEquipmentChanged += Gc_equipment_onEquipmentChanged;
				gc.map.onFloorChanged += Gc_map_onFloorChanged;
				LevelController.onLevelGain += Gc_level_onLevelGain;
				
			}
			else {
				destoryMine = false;
				// remote player
				myRigidBody.isKinematic = true;
				gc.networkController.onPlayerPropChanged += OnPhotonPlayerPropertiesChanged;
				UpdateFromPlayerProperties(photonView.owner.customProperties);
				Timing.RunCoroutine(_UpdateCharacterBase());
				Timing.RunCoroutine(_SetNickname().CancelWith(gameObject));
				Timing.RunCoroutine(_SetClanTitle().CancelWith(gameObject));
				myCollider.isTrigger = true;
				
			}
			if (!gc.multiplayer.players.Contains(this)) {
				gc.multiplayer.players.Add(this);
			}
			started = true;
		}
	}

	 

	/// <summary>
	/// Only reacts while the game is playing; in a room it also republishes the new level through
	/// UpdateRankIcon.
	/// </summary>
	private void Gc_level_onLevelGain(LevelSkills skill, int level) {
		if (gc.IsPlaying(false)) {
            if (gc.multiplayer.inRoom) {
				UpdateRankIcon();
			}	
			LevelUpFireworks();
		}
	}

	/// <summary>
	/// Takes a pooled firework and places it one unit above the sprite position.
	/// </summary>
	private void LevelUpFireworks() {
		// level Up fireworks
		var firework = FastPoolManager.GetPool((int) GlobalPoolID.Fireworks, null, true).FastInstantiate();
		firework.transform.position = SpritePosition + Vector2.up;
		
		gc.sound.PlaySfx(Sfx.openTreasure);
	}


	/// <summary>
	/// Unsubscribes whichever event set Start chose, and kills the emote tween so it does not act
	/// on a destroyed renderer.
	/// </summary>
	private void OnDestroy() {
		if (gc.multiplayer.players.Contains(this)) {
			gc.multiplayer.players.Remove(this);
		}
		emote.enabled = false;
		emote.DOKill();
		if (destoryMine) {
			gc.hotkey.onWeaponChanged -= OnWeaponChanged;
			gc.equipment.onEquipmentChanged -= Gc_equipment_onEquipmentChanged; 
			gc.map.onFloorChanged -= Gc_map_onFloorChanged;
			LevelController.onLevelGain -= Gc_level_onLevelGain;
		}
		else {
			gc.networkController.onPlayerPropChanged -= OnPhotonPlayerPropertiesChanged; 
		}
	}

	/// <summary>
	/// The payload is expected as [player, changed properties]. Only the copy whose owner matches,
	/// and which is not local, applies the changes, so the local player never overwrites itself
	/// from its own broadcast.
	/// </summary>
	void OnPhotonPlayerPropertiesChanged(object[] playerAndUpdatedProps) {
        if (gc == null) {
            return;
        } 
		if ((playerAndUpdatedProps[0] as PhotonPlayer) == photonView.owner) {
			if (!Mine) {
				updatedProps = (playerAndUpdatedProps[1] as ExitGames.Client.Photon.Hashtable);
				UpdateFromPlayerProperties(updatedProps);
			}
		}
	}

	 
	/// <summary>
	/// Polls once a second until the owner has published a nickname, then shows it and, for remote
	/// players, adds an on-screen indicator. It stops after the first success, so later nickname
	/// changes are not picked up here.
	/// </summary>
	private IEnumerator<float> _SetNickname() {
		while (true) {
			if (photonView.owner.customProperties.ContainsKey("nickname")) {
				nicknameText.gameObject.SetActive(true);
				nicknameText.text = (string) photonView.owner.customProperties["nickname"];
				if (!Mine) {
					gc.hud.ui_PlayerIndicator.Add(this, photonView.owner);
				}
				yield break;
			}
			yield return Timing.WaitForSeconds(1f);
		}
	}

	/// <summary>
	/// Same polling as the nickname; an empty title hides the clan label instead of showing a blank
	/// line.
	/// </summary>
	private IEnumerator<float> _SetClanTitle() {
		while (true) {
			if (photonView.owner.customProperties.ContainsKey("title")) {
				string title = (string) photonView.owner.customProperties["title"];
				if (title == string.Empty) {
					clanText.gameObject.SetActive(false);
				}
				else {
					clanText.gameObject.SetActive(true);
					clanText.text = title;
					
				}
				yield break;
			}
			yield return Timing.WaitForSeconds(1f);
		}
	}
	
	/// <summary>
	/// Waits until the copy is alive and both hair and face keys exist. An index that is not an int
	/// or is out of range still counts as done but leaves the sprite unchanged. Afterwards the
	/// whole property set is applied again, because UpdateHelmetSprite falls back to hairSprite,
	/// which is only correct once hair is known.
	/// </summary>
	private IEnumerator<float> _UpdateCharacterBase() {
		while (true) {
			if (gameObject == null) {
				yield break;
			}

			if (!characterBaseUpdated && Alive) {
				bool hairDone = false;
				bool faceDone = false;
				if (photonView.owner.customProperties.ContainsKey("hair")) {
					object hairValue = photonView.owner.customProperties["hair"];
					if (hairValue is int && IndexInRange(gc.charCreator.playerAsset.hair, (int) hairValue)) {
						hairSprite = gc.charCreator.playerAsset.hair[(int) hairValue].sprite;
						helmetSprite.sprite = hairSprite;
					}
					hairDone = true;
				}
				if (photonView.owner.customProperties.ContainsKey("face")) {
					object faceValue = photonView.owner.customProperties["face"];
					if (faceValue is int && IndexInRange(gc.charCreator.playerAsset.face, (int) faceValue)) {
						headSprite = gc.charCreator.playerAsset.face[(int) faceValue];
						faceSprite.sprite = headSprite;
					}
					faceDone = true;
				}
				
				if (hairDone && faceDone) {
					characterBaseUpdated = true;
					UpdateFromPlayerProperties(photonView.owner.customProperties);
					yield break;
				}
			}
			yield return Timing.WaitForSeconds(1f);
		}
	}


	/// <summary>
	/// False for a null collection or any index outside 0 to Count-1; for example, a count of 3
	/// accepts only 0, 1 and 2.
	/// </summary>
	private static bool IndexInRange(System.Collections.ICollection collection, int index) {
		return collection != null && index >= 0 && index < collection.Count;
	}

	/// <summary>
	/// Shows the local rank icon and publishes the current level so remote copies can pick the
	/// matching icon.
	/// </summary>
	private void UpdateRankIcon() {
		rankIcon.sprite = gc.level.RankIcon;
		rankIcon.gameObject.SetActive(true);
		customProperties["level"] = gc.level.Level;
		PhotonNetwork.player.SetCustomProperties(customProperties);
	}
	
	/// <summary>
	/// Applies only the keys present in the table, so a partial update leaves other parts of the
	/// look alone. Values are cast straight to int item ids; the local side writes -1 for empty
	/// slots.
	/// </summary>
	private void UpdateFromPlayerProperties(Hashtable hash) {
		if (hash.ContainsKey("armor")) {
			var armor = gc.world.itemAssetList.Item((int) hash["armor"]); 
			
			if (armor == null) {
				UpdateArmorSprite(null);
			}
			else {
				UpdateArmorSprite(armor.Asset<ArmorAsset>());
			}
		}
		if (hash.ContainsKey("helmet")) {
			var helmet = gc.world.itemAssetList.Item((int) hash["helmet"]);
			
			UpdateHelmetSprite(helmet);
		}
		// Mount toggles on the mounted flag, so the flag is set to the opposite of the wanted
		// result first: a null asset forces the dismount branch, and a real asset the mount
		// branch.
		if (hash.ContainsKey("mount")) {
			var mount = gc.world.itemAssetList.Item((int) hash["mount"]);
			if (mount == null) {
				mounted = true;
			}
			else {
				mounted = false;
			}
				Mount(mount);
			
		}

		if (hash.ContainsKey("weapon")) {
			var weapon = gc.world.itemAssetList.Item((int) hash["weapon"]); 
			playerWeapon.WeaponSync(weapon);
		}
		if (hash.ContainsKey("level")) {
			rankIcon.sprite = gc.level.RankIconForLevel((int) hash["level"]);
		   rankIcon.gameObject.SetActive(true);
		}
		
		if (hash.ContainsKey("shield")) {
			var shield = gc.world.itemAssetList.Item((int) hash["shield"]);
			UpdateShieldSprite(shield);
		}
		
	}

	/// <summary>
	/// A zero hole position means no teleport. The player is dismounted on any floor change because
	/// Mount refuses to run off floor 0.
	/// </summary>
	void Gc_map_onFloorChanged(Vector2 holePosition, int floor) {
		if (holePosition != Vector2.zero) {
			myTransform.position = holePosition - Definitions.kHalfVector;	// the centre of the hole's cell; the player stands on the cell of his position + 0.5
			gc.camera.CenterOnMe(MyPosition);
		}
		if (mounted) {
			Mount(null);	
		}
		myFloor = floor;
	}

	/// <summary>
	/// True on the client that owns this PhotonView; that client alone changes HP and status
	/// effects.
	/// </summary>
	public bool Mine {
		get {
			return photonView.isMine;
		}
	}
	 
	/// <summary>
	/// Runs Start first if needed, because gc is read right away. In a room it publishes hair,
	/// face, nickname, level and clan title before the shared Init, which reads the title back from
	/// customProperties.
	/// </summary>
	public void Init(Sprite faceSprite, Sprite hairSprite) {
        if (!started) {
            Start();
        }
		if (gc.multiplayer.inRoom) {
			customProperties["hair"] = gc.charCreator.CurrentHair;
			customProperties["face"] = gc.charCreator.CurrentFace;
			customProperties["nickname"] = gc.charCreator.CharName;
			customProperties["level"] = gc.level.Level;
			customProperties["title"] = GameController.instance.hud.ui_Clans.Title;
			PhotonNetwork.player.SetCustomProperties(customProperties);
		}
		headSprite = faceSprite;
		this.hairSprite = hairSprite;
		this.faceSprite.sprite = faceSprite;
		helmetSprite.sprite = hairSprite;
		playerMovement.Pause = false;
		Init();
	}

	/// <summary>
	/// Writes the position only when no starting location is saved yet, so the first spawn in a
	/// slot is kept.
	/// </summary>
	void SaveStartingLocation() {
		if (!ES2.Exists(gc.SlotSavePath + "&tag=starting")) {
			ES2.Save(myTransform.position, gc.SlotSavePath + "&tag=starting");
		}
	}

	/// <summary>
	/// Saved starting position if one exists, else a fresh spawn location.
	/// </summary>
	Vector3 StartingLocation {
		get {
			if (ES2.Exists(gc.SlotSavePath + "&tag=starting")) {
				return ES2.Load<Vector3>(gc.SlotSavePath + "&tag=starting");
			}
			else {
				return gc.map.FindSpawnLocation(-1); 
			}
		}
	}
	 
	/// <summary>
	/// Load gets true when this client plays someone else's world or is in the other mode, and a
	/// missing save gets a new spawn. The checks after it override the loaded position: a loaded
	/// non-master client in a room, the other mode, or an out-of-bound position all respawn through
	/// FindSpawnLocation.
	/// </summary>
	public override void Init() {
        bool multiplayer = gc.multiplayer.inRoom; 
		
        if (!Load(multiplayer && !gc.multiplayer.MyWorld || gc.multiplayer.OtherMode)) {
			// new world , new spawn
			
			myTransform.position = gc.map.FindSpawnLocation(-1);
		}
        else if (multiplayer && !gc.multiplayer.IsMaster) { // multiplayer spawn
			// A loaded save on a non-master client still spawns fresh, since the saved position
			// belongs to another world.
			myTransform.position = gc.map.FindSpawnLocation(-1);
		}
		
		// WAITING ROOM SPAWN
		if (gc.multiplayer.OtherMode) {
			// The other mode always takes a spawn point, whatever was loaded.
			myTransform.position = gc.map.FindSpawnLocation(-1);
		}
		else if (OutOfBound) {
			// Also catches a loaded position of exactly zero or below zero on either axis.
			myTransform.position = gc.map.FindSpawnLocation(-1);
		}
		// Runs after every position fix, so only a valid position can become the saved starting
		// location.
		SaveStartingLocation();

		// MULTIPLAYER STUFF
		if (multiplayer) {
			// The local nameplate is filled straight from the character creator; remote copies
			// fill theirs through _SetNickname.
			nicknameText.text = gc.charCreator.CharName;
			nicknameText.gameObject.SetActive(true);
			if ((string)	customProperties["title"] != string.Empty) {
				clanText.text = (string)	customProperties["title"];
				clanText.gameObject.SetActive(true);
			}
			else {
				clanText.gameObject.SetActive(false);
			}
		   UpdateRankIcon();
		}
		else {
			nicknameText.gameObject.SetActive(false);
			rankIcon.gameObject.SetActive(false);
			clanText.gameObject.SetActive(false);
		}
		emote.enabled = false;

		// Clears effects and potion stats before the equipment refresh, so stale bonuses from an
		// earlier session cannot add on top.
		statusEffects.Clear();
		ResetPotionStats();
		UpdateEquipment();
		Dismount();

		gameObject.SetActive(true);
		gc.camera.AddCamera(myTransform);
		myCollider.enabled = true;
		// misc reset

		 
		
		canShowEffect = true;
		dead = false;
		
		myWeapon.OnWeaponChanged(gc.hotkey.WeaponSlot);

		// Kills any earlier hunger loop first, so repeated Init calls leave exactly one running.
		Timing.KillCoroutines(hungerTag);
		Timing.RunCoroutine(_HungerRegen(), hungerTag);
	}


	/// <summary>
	/// True when the position is exactly the origin or has a negative x or y; for example, (3,
	/// -0.5, 0) is out of bound.
	/// </summary>
	bool OutOfBound {
		get {
			return myTransform.position == Vector3.zero || myTransform.position.x < 0 || myTransform.position.y < 0;
		}
	}

	public void SetFloor(int floor) {
		myFloor = floor;	
	}

	/// <summary>
	/// The resurrection stone is used offline, on floor 0, or when no other players are in the
	/// room; otherwise the player gets a normal spawn point. Afterwards the floor is reset to 0, HP
	/// is fully restored, UI listeners get fresh values, and other clients are told to show this
	/// copy again.
	/// </summary>
	public void Respawn() {
		
		// reset position
		if (gc.world.ResStone != null) {
			if (!gc.multiplayer.online || myFloor == 0 || PhotonNetwork.otherPlayers.Length == 0) {
				var pos = gc.world.ResStone.MyPosition;
				gc.world.ResStone.Resurrection();
				myTransform.position = pos;
			}
			else {
				myTransform.position = gc.map.FindSpawnLocation(-1);
			} 
		}
		
		else {
			myTransform.position = gc.map.FindSpawnLocation(-1);
		}

		// Reset after the position is chosen, because both spawn paths put the player on the
		// surface.
		myFloor = 0;

		// Killed coroutines never remove their own entries, so the list is cleared here or old
		// effects would block new ones of the same kind.
		statusEffects.Clear();
		ResetPotionStats();
		gc.camera.CenterOnMe(MyPosition);

		playerProperties.FullHeal();
		gameObject.SetActive(true);

		myCollider.enabled = true;
		
		UpdateEquipment();
		canShowEffect = true;
		dead = false;
		Dismount();

		if (onHpUpdate != null) {
			onHpUpdate(playerProperties.CurrentHP, playerProperties.MaxHP);
		}

		if (onHungerUpdate != null) {
			onHungerUpdate(playerProperties.CurrentHunger, playerProperties.MaxHunger);
		}

		// Remote copies reactivate through RpcRespawn after a one-second delay.
		if (gc.multiplayer.inRoom) {
			photonView.RPC("RpcRespawn", PhotonTargets.Others);
		}
	}

    /// <summary>
    /// Empties the property list; Gc_equipment_onEquipmentChanged refills it when the equipment
    /// event fires.
    /// </summary>
    private void UpdateEquipment() {
        equipmentProperties.Clear();
    }

	string SavePath {
		get {
			return GameController.instance.SlotSavePath + Tag;
		}
	}

	public string Tag {
		get {
			return "&tag=PC";
		}
	}
	/// <summary>
	/// Returns true only when a save exists. Without one, HP, max HP and hunger start at 100 and
	/// the hair style at 0. A saved position of zero is replaced by a spawn location. The HP and
	/// hunger events fire either way so the UI matches the loaded state.
	/// </summary>
	bool Load(bool clientOrArena) {
        bool ret = false;

        if (ES2.Exists(SavePath)) {
            playerProperties = ES2.Load<PlayerProperties>(SavePath);
            Vector2 pos = playerProperties.Load(clientOrArena);
            if (pos == Vector2.zero) {
                pos = gc.map.FindSpawnLocation(-1);
            }
            myTransform.position = pos;
            ret = true;
        }

        else {
            playerProperties.currentHP = 100;
            playerProperties.maxHP = 100;
            playerProperties.currentHunger = 100;
            playerProperties.currentHairStyle = 0;
        }
        if (onHpUpdate != null) {
            onHpUpdate(playerProperties.CurrentHP, playerProperties.MaxHP);
        }

        if (onHungerUpdate != null) {
            onHungerUpdate(playerProperties.CurrentHunger, playerProperties.MaxHunger);
        }
        UpdateZ();
        return ret;
    }

	// saving for client copy of other worlds/waiting room as well
	public override WorldObjectSaveData Save() {
		// A full save with the current position happens offline, or online in the player's own
		// world; in another world or in the other mode only a partial save is written. The method
		// always returns null.
		bool writeNewProp = (gc.multiplayer.online) ? (gc.multiplayer.MyWorld) : true;
		if (gc.multiplayer.OtherMode) {
			writeNewProp = false;
		}
		if (writeNewProp) {
			playerProperties.PreSave(MyPosition);
		}
		else {
			playerProperties.PartialSave();
		}
		
		ES2.Save(playerProperties, SavePath); 
        return null;
	}

	/// <summary>
	/// A positive value takes HP away, which is why Heal negates its argument. A hit of 800 or more
	/// is passed to CheckDead as colDamage.
	/// </summary>
	void UpdateHP(int v) {
		bool changed = playerProperties.UpdateHP(v);
		if (changed && onHpUpdate != null) {
			onHpUpdate(playerProperties.CurrentHP, playerProperties.MaxHP);
		}
        // Runs even when HP did not change, so a player already at zero still goes through the
        // death check.
        CheckDead(v >= 800);
	}

	/// <summary>
	/// Like UpdateHP, a positive value moves hunger toward Hungry, and Eat negates its argument.
	/// </summary>
	void UpdateHunger(int v) {
		playerProperties.UpdateHunger(v);
		if (onHungerUpdate != null) {
			onHungerUpdate(playerProperties.CurrentHunger, playerProperties.MaxHunger);
		}
	}

	/// <summary>
	/// Heal(5) becomes UpdateHP(-5), so HP rises by 5.
	/// </summary>
	void Heal(int v) {
		UpdateHP(v * -1);
	}

	void Eat(int v) {
		UpdateHunger(v * -1);
	}

	/// <summary>
	/// Raises max HP (20 if no amount is given) and pushes the new values to listeners.
	/// </summary>
	void IncreaseMaxHp(int v = 20) {
		playerProperties.IncreaseMaxHP(v);
		if (onHpUpdate != null) {
			onHpUpdate(playerProperties.CurrentHP, playerProperties.MaxHP);
		}
	}

	#region currentPet
	/// <summary>
	/// Ignored while a pet exists; the pet spawns at the player's position and clears itself on
	/// death through RemovePet.
	/// </summary>
	public void SpawnPet(ObjectAsset pet) {
		if (currentPet == null) {
			currentPet = gc.map.SpawnUnit(MyPosition.x, MyPosition.y, pet);
			currentPet.onDead += RemovePet;
		}
	}

	/// <summary>
	/// Always unsubscribes from the dying unit, but clears currentPet only when it is that same
	/// unit.
	/// </summary>
	void RemovePet(Vector2 pos, Objects unit, bool playerKilled) {
		unit.onDead -= RemovePet;
		if (currentPet == unit) {
			currentPet = null;
		}
	}
	#endregion

	#region equipment passives & Statuse effects

	/// <summary>
	/// Only the HP regen property has an effect: it heals value every 5 seconds while playing and
	/// alive, until the accessory tag is killed. Any other property yields once and ends.
	/// </summary>
	IEnumerator<float> _Accessory(int value, ItemProperty property) {
		ObscuredBool hpRegen = (property == ItemProperty.HPRegen);
		if (hpRegen) {
			while (true) {
				if (gc.IsPlaying(true) && !playerProperties.Dead && hpRegen == true) {
					Heal(value);
				}

				yield return Timing.WaitForSeconds(5f);
			}
		}
		yield return 0;

	}

	/// <summary>
	/// Counts down one second at a time and updates the HUD, then lifts the potion block. Killing
	/// the stats tag skips the unblock, which is why ResetPotionStats clears potionBlock.
	/// </summary>
	IEnumerator<float> _PotionCooldown(int duration) {
		while (duration > 0) {
			duration--;
			gc.hud.ui_Status.UpdateStatus(StatusEffect.PotionBlock, duration);
			yield return Timing.WaitForSeconds(1f);
		}
		potionBlock = false;
	}
	/// <summary>
	/// The block lasts cooldown seconds while healing runs only for the first duration ticks. For
	/// example, cooldown 10 and duration 3 heal on the first three seconds and unblock after ten.
	/// If duration exceeds cooldown, healing stops when the cooldown ends.
	/// </summary>
	IEnumerator<float> _MedKitCooldown(int cooldown, int duration, int value) {
		while (cooldown > 0) {
			cooldown--;
			gc.hud.ui_Status.UpdateStatus(StatusEffect.MedKitBlock, cooldown);

			if (gc.IsPlaying(true) && !playerProperties.Dead && duration > 0) {
				Heal(value);
			}
			duration--;
			yield return Timing.WaitForSeconds(1f);
		}
		medKitBlock = false;
	}


	/// <summary>
	/// Returns at once when the player is immune or the same effect is already running, so a second
	/// poison does not stack or refresh the first. Otherwise it deals value HP each second for
	/// duration seconds while playing.
	/// </summary>
	IEnumerator<float> _NegativeHP(int duration, int value, StatusEffect effect) {
		if (effect == StatusEffect.Poison && immunedToPoision) {
			yield break;
		}
		if (effect == StatusEffect.Burning && immunedToBurning) {
			yield break;
		}
		if (effect == StatusEffect.Bleeding && immunedToBleeding) {
			yield break;
		}
		if (statusEffects.Contains(effect)) {
			// don't repead burns, bleeds, or poison
			yield break;
		}
		// The entry is removed when the countdown ends; a killed coroutine leaves it behind until
		// Init, Respawn or RemovePoison clears it.
		statusEffects.Add(effect); 
		while (duration > 0) {
			if (gc.IsPlaying(true)) {
				UpdateHP(value);
			}
			duration--;
			gc.hud.ui_Status.UpdateStatus(effect, duration);
			yield return Timing.WaitForSeconds(1f);
		}
		statusEffects.Remove(effect);
	}

	/// <summary>
	/// The magic defense bonus is added at the start and taken off when the countdown ends. If the
	/// coroutine is killed in between, ResetPotionStats zeroes the bonus instead.
	/// </summary>
	IEnumerator<float> _MagicIronSkin(int value, int duration) {
		if (statusEffects.Contains(StatusEffect.MagicIronSkin)) { // can't stack
			yield break;
		}
		statusEffects.Add(StatusEffect.MagicIronSkin);
		potionMagicDefense += value;
		while (duration > 0) {
			duration--;
			gc.hud.ui_Status.UpdateStatus(StatusEffect.MagicIronSkin, duration);
			yield return Timing.WaitForSeconds(1f);
		}
		// Subtracts the same value it added, so other bonuses stay intact.
		potionMagicDefense -= value;
		statusEffects.Remove(StatusEffect.MagicIronSkin);
	}

	IEnumerator<float> _IronSkin(int value, int duration) {
		if (statusEffects.Contains(StatusEffect.IronSkin)) { // can't stack
			yield break;
		}
		statusEffects.Add(StatusEffect.IronSkin);
		potionDefense += value;
		while (duration > 0) {
			duration--;
			gc.hud.ui_Status.UpdateStatus(StatusEffect.IronSkin, duration);

			yield return Timing.WaitForSeconds(1f);
		}
		potionDefense -= value;
		statusEffects.Remove(StatusEffect.IronSkin);
	}

	/// <summary>
	/// Heals value once per second for duration seconds while the game is playing and the player is
	/// alive; unlike the iron skin effects it does not check statusEffects, so regens can overlap.
	/// </summary>
	IEnumerator<float> _HPRegen(int value, int duration) {
		int times = duration;
		while (times > 0) {
			if (gc.IsPlaying(true) && !playerProperties.Dead) {
				Heal(value);
			}

			times--;
			gc.hud.ui_Status.UpdateStatus(StatusEffect.Regen, times);

			yield return Timing.WaitForSeconds(1f);

		}
	}
	/// <summary>
	/// Sends the haste value at the start and 0 at the end. A second haste while one runs
	/// overwrites the speed, and the first one to finish sets it back to 0.
	/// </summary>
	IEnumerator<float> _Haste(int value, int duration) {
		int times = duration;
		if (onPotionSpeedChange != null) {
			onPotionSpeedChange(value);
		}
		while (times > 0) {
			times--;
			gc.hud.ui_Status.UpdateStatus(StatusEffect.Haste, times);

			yield return Timing.WaitForSeconds(1f);
		}
		if (onPotionSpeedChange != null) {
			onPotionSpeedChange(0);
		}
	} 
	/// <summary>
	/// An endless loop started by Init. While Hungry the player loses 1 HP each second; otherwise
	/// hunger grows by 1 every HungerWait seconds. While paused, dead or in the other mode it just
	/// waits a second.
	/// </summary>
	IEnumerator<float> _HungerRegen() {
		while (true) {
			if (gc.IsPlaying(true) && !playerProperties.Dead && !gc.multiplayer.OtherMode) {
				if (playerProperties.Hungry) {
					yield return Timing.WaitForSeconds(1f);
					UpdateHP(1);
				}
				else {
					// The wait happens before the update, so a state change is only seen after the
					// full interval.
					yield return Timing.WaitForSeconds(HungerWait);
					UpdateHunger(1);
				}
			}
			else {
				yield return Timing.WaitForSeconds(1f);
			}
		}
	}

	/// <summary>
	/// Length of one in-game hour in seconds divided by the hunger rate, giving the seconds between
	/// hunger ticks.
	/// </summary>
	float HungerWait {
		get {
			return gc.time.HourInSeconds / Definitions.kHungerRate;
		}
	}
	#endregion

	#region Horse stuff
	/// <summary>
	/// Acts as a toggle. When already mounted it dismounts and publishes -1; otherwise it mounts
	/// only on floor 0, showing a message and returning early elsewhere. Only the owning client in
	/// a room publishes, so remote copies calling this from UpdateFromPlayerProperties do not
	/// rebroadcast.
	/// </summary>
	public void Mount(ObjectAsset mount) {
		if (mounted) {
			Dismount();
			customProperties["mount"] = -1;
		}
		else {
			if (CurrentFloor != 0) {
				gc.hud.ui_Message.Show(Translations.kCantDoThat, true);
				return;
			}
			

			// Sets the sprites, hides the shadow and lifts the rider sprite by 0.25 before
			// onMounted passes the mount's speed and ride sound to movement.
			UpdateMountSprites(mount.Asset<MountAsset>());
			mounted = true;
			this.mount.SetActive(true);
			shadow.enabled = false;
			spriteTransform.localPosition = new Vector2(0f, 0.25f);
			gc.sound.PlaySfx(mount.useSound);
			if (onMounted != null) {
				onMounted(true, mount.Asset<MountAsset>().Speed, mount.Asset<MountAsset>().rideSound);
			}
			customProperties["mount"] = mount.id;
		}
		if (gc.multiplayer.inRoom && Mine) {
			PhotonNetwork.player.SetCustomProperties(customProperties);
		}
	}

	/// <summary>
	/// Reverses Mount's visual changes and tells movement to go back to speed 1 with no ride sound;
	/// it does not publish, so callers that need the network change write the property themselves.
	/// </summary>
	void Dismount() {

		mounted = false;
		mount.SetActive(false);
		spriteTransform.localPosition = Vector2.zero;
		shadow.enabled = true;
		if (onMounted != null) {
			onMounted(false, 1f, Sfx.None);
		}
	}

	/// <summary>
	/// All four legs use the asset's single arm sprite.
	/// </summary>
	void UpdateMountSprites(MountAsset mount) {
		mountHead.sprite = mount.head;
		mountBody.sprite = mount.body;
		mountTail.sprite = mount.tail;
		mountLeg[0].sprite = mount.arm;
		mountLeg[1].sprite = mount.arm;
		mountLeg[2].sprite = mount.arm;
		mountLeg[3].sprite = mount.arm;
	}

	#endregion

	#region overrides
	/// <summary>
	/// The owning client runs the effect; a remote copy forwards it to the owner by RPC, which
	/// calls back into this method on that client.
	/// </summary>
	public override void AddStatusEffect(StatusEffect effect, int duration, int value) {
		if (Mine) {
			string tag = statsTag;
			// Poison goes under its own tag so RemovePoison can cancel it without touching other
			// effects.
			if (effect == StatusEffect.Poison) {
				tag = poisonTag;
			}
			Timing.RunCoroutine(_NegativeHP(duration, value, effect), tag);
		}
		else {
			photonView.RPC("RpcAddStatusEffect", photonView.owner, effect, duration, value); 
		}

	}

	/// <summary>
	/// Damage is always applied on the owner. A remote copy sends it by RPC, and the owner then
	/// reduces it by defense and broadcasts the visuals.
	/// </summary>
	public override void TakeDamage(int damage, UnitBody unit, bool knockback = false, bool magic = false) {
		
		if (Mine) {
			if (!magic) {
				TakeDamage(damage);
			}
			else {
				TakeMagicDamage(damage);
			}
		}
		else {
			if (!magic) {
				photonView.RPC("RpcTakeDamage", photonView.owner, damage);
			}
			else {
				photonView.RPC("RpcTakeMagicDamage", photonView.owner, damage);
			}
		}
	}

	/// <summary>
	/// On the owner the damage is reduced by MagicDefense with a minimum of 1 and then sent to the
	/// other clients. There the Mine branch is skipped and only the visuals run with the already
	/// reduced number.
	/// </summary>
	protected override void TakeMagicDamage(int damage, int effect = 0) {
		if (Mine) {
			damage -= MagicDefense;
			if (damage <= 0) {
				damage = 1;
			}
			UpdateHP(damage);

			
			// For example, 10 magic damage against magic defense 12 gives -2, raised to 1, and the
			// others receive 1.
			if (gc.multiplayer.inRoom) {
				photonView.RPC("RpcTakeMagicDamage", PhotonTargets.Others, damage);
			}
		}
		// Runs on every copy, so the owner and each remote client show the hit once.
		var crit = false;
		this.ShowDamageText(damage, crit, true); 
		DamagedEffect();
		DamagedSound();
			

	}


	/// <summary>
	/// Same floor at 1 as magic damage, but the visuals go through RpcSyncDamage, which is called
	/// locally and then broadcast to the other clients.
	/// </summary>
	protected override void TakeDamage(int damage, int effect = 0) {
		if (Mine) {
			damage -= Defense;
			if (damage <= 0) {
				damage = 1;
			}
			UpdateHP(damage);

			// Called directly so the owner shows the hit without waiting for the network.
			RpcSyncDamage(damage);
			if (gc.multiplayer.inRoom) {
				photonView.RPC("RpcSyncDamage", PhotonTargets.Others, damage);
			}
		}

	}

	/// <summary>
	/// Visual feedback only; HP changes happen solely on the owner.
	/// </summary>
	[PunRPC]
	void RpcSyncDamage(int damage) {
		var crit = false;
		this.ShowDamageText(damage, crit, true); 
		DamagedEffect();
		DamagedSound();
	}

	#endregion

	#region health stuff

	/// <summary>
	/// Equipment defense plus the iron skin bonus; for example, 8 from equipment and 5 from a
	/// potion give 13.
	/// </summary>
	int Defense {
		get {
			return defense + potionDefense;
		}
	}
	int MagicDefense {
		get {
			return magicDefense + potionMagicDefense;
		}
	}

	/// <summary>
	/// Clears blocks and potion defenses and turns haste speed back to 0. It is needed after
	/// killing the stats tag, because killed coroutines never run their cleanup.
	/// </summary>
	void ResetPotionStats() {
		medKitBlock = false;
		potionBlock = false;
		potionDefense = 0;
		potionMagicDefense = 0;
		if (onPotionSpeedChange != null) {
			onPotionSpeedChange(0);
		}
	}

	/// <summary>
	/// Only the owner decides death; a remote call is logged and ignored. The dead flag makes the
	/// sequence run once per death.
	/// </summary>
	void CheckDead(bool colDamage = false) {
        if (!Mine) {
            MyAnalytics.LogEvent("NotMineDead", "xBUG");
            return;
        }
        // Order: notify listeners and peers, post leaderboard scores, close the inventory, play
        // the effects, enter game over state, and schedule GameOver 1.5 seconds later.
        if (playerProperties.Dead && !dead) {
            
			if (onPlayerDead != null) {
				onPlayerDead();
			}
			if (gc.multiplayer.inRoom) {
				photonView.RPC("RpcDead", PhotonTargets.Others);
			}
			//post to leaderboards
			SocialController.instance.PostHighScore(StatsType.Level, GameController.instance.level.Level);
			if (!gc.multiplayer.online || gc.multiplayer.MyWorld) {
				SocialController.instance.PostHighScore(StatsType.NightsSurvived, TimeController.Instance.Day);
			}
			gc.hud.CloseInventory(); 
			dead = true;
			DeadEffect();
			DeadSound();
			gc.SetGameOverState();
			// Invoke calls by method name, so renaming GameOver means changing this string too.
			Invoke("GameOver", 1.5f);
			// Stops every timed effect. ResetPotionStats then undoes the bonuses those coroutines
			// would have removed themselves.
			Timing.KillCoroutines(statsTag);
			Timing.KillCoroutines(poisonTag);
			ResetPotionStats();

            if (gc.HARDCORE) {
                // DON'T CHANGE PERMADEATH RULES
            }
            
			else {
				// In survival PVP, death out of bound or from colDamage only logs. Otherwise a
				// DropProtect item ring is destroyed in place of the drop, and without one all
				// hotkey items drop at the death position.
				myCollider.enabled = false;
				if (gc.multiplayer.SurvivalPVP) {
                    //or were in a waiting room (hole)
                    if (OutOfBound || colDamage) {
                        // The OutOfBound check covers the case in which the player died in a
                        // waiting room, where dropping items would place them in the wrong world.
                        MyAnalytics.LogEvent("OutOfBound", "Bug");
                    }                     
                    else if (EquipmentPropertiesContain(ItemProperty.DropProtect)) {
						gc.equipment.DestroyRingOfDeath();
					}
					else {
						gc.hotkey.DropAllItems(MyPosition);
					}
					MyAnalytics.LogDead(CurrentFloor);
				}
			}
			// The object is hidden before saving, and Respawn or Init turn it back on.
			gameObject.SetActive(false);

			// Saves right away, so the state after death, including dropped items, is written
			// before game over.
			gc.Save(true);

            // When a client that is not the master dies from colDamage, the master's user id is
            // logged.
            if (colDamage) {
                if (gc.multiplayer.online && !gc.multiplayer.IsMaster) {

                    for (int i = 0; i < PhotonNetwork.playerList.Length; i++) {
                        if (PhotonNetwork.playerList[i].isMasterClient) {
                            
                            MyAnalytics.LogEvent("DIED IN:" + PhotonNetwork.playerList[i].userId, "MAPBUG");
                        }
                    }
                }
            }

		}
	}

	void GameOver() {
		gc.GameOver();
	}

	/// <summary>
	/// Cancels only poison-tagged coroutines, removes the poison entry those coroutines would
	/// leave, and sets the HUD timer to 0.
	/// </summary>
	void RemovePoison() {
		Timing.KillCoroutines(poisonTag);		
		statusEffects.Remove(StatusEffect.Poison);
		gc.hud.ui_Status.UpdateStatus(StatusEffect.Poison, 0);
	}


	#endregion

	#region items usage 

	/// <summary>
	/// Empty slots do nothing. A potion is refused while the potion block lasts, before anything is
	/// used up; other food ignores the block. Each food flag starts its own effect, and permanent
	/// stat food also quick-saves.
	/// </summary>
	public void UseItem(InventorySlot slot) { 
		if (slot.item == null){
			return;
		}
		
		var statsChanged = false;
		if (slot.item.Food) {
			var food = (FoodAsset) slot.item; 
			// Only potions set the block, so ordinary food can be eaten during a potion cooldown.
			if (food.Potion) {
				if (potionBlock) {
					return;
				}
				// The block is set before the cooldown coroutine starts, and the coroutine clears
				// it when the cooldown ends.
				potionBlock = true;
				Timing.RunCoroutine(_PotionCooldown(food.EatingCoolDown), statsTag);
			}
			if (food.HungerRecover != 0) {
				Eat(food.HungerRecover);
			}
			// Immunity is checked here and again inside _NegativeHP.
			if (food.Poisonious && !immunedToPoision) {
				Timing.RunCoroutine(_NegativeHP(food.Duration, food.PoisonValue, StatusEffect.Poison), poisonTag);
			}
			if (food.Regen) {
				Timing.RunCoroutine(_HPRegen(food.HPRecover, food.Duration), statsTag);
			}
			if (food.RemovePoison) {
				RemovePoison();
			}
			if (food.HasteValue > 0) {
				Timing.RunCoroutine(_Haste(food.HasteValue, food.Duration), statsTag);
			}
			if (food.DefensePotion) {
				Timing.RunCoroutine(_IronSkin(food.DefenseValue, food.Duration), statsTag);
			}
			if (food.MagicDefensePotion) {
				Timing.RunCoroutine(_MagicIronSkin(food.MagicDefenseValue, food.Duration), statsTag);
			}

			if (food.HPRecover != 0) {
				Heal(food.HPRecover);
			}
			// StatsFoodAsset raises max HP permanently, so a quick-save right after keeps the
			// gain.
			if (food is StatsFoodAsset) {
				IncreaseMaxHp(slot.item.Asset<StatsFoodAsset>().PermaHP);
				statsChanged = true;
			}
			gc.sound.PlaySfx(food.useSound);
			// When Use returns false the hotkey selection is refreshed.
			if (!slot.Use(1)) {
				gc.hud.ui_HotKeys.ReselectCurrentHotkey();
			}
			if (statsChanged) {
				gc.QuickSave(false, true, true);
			}
		}

		else if (slot.item.MedKit) {
			// The block is released by _MedKitCooldown or by ResetPotionStats.
			if (medKitBlock) {
				return;
			}
            medKitBlock = true;
			Timing.RunCoroutine(
				_MedKitCooldown(slot.item.Asset<MedKitAsset>().EatingCoolDown,
					slot.item.Asset<MedKitAsset>().Duration,
					slot.item.Asset<MedKitAsset>().StatusValue), statsTag);
			gc.sound.PlaySfx(slot.item.useSound);
			if (!slot.Use(1)) {
				gc.hud.ui_HotKeys.ReselectCurrentHotkey();
			}
		}
	}

	#endregion

	#region movement

	/// <summary>
	/// Does nothing once dead, so a dead player's movement is not touched.
	/// </summary>
	public void StopMovement() {
		if (!dead) {

			playerMovement.StopMovement();
		}
	}

	/// <summary>
	/// Passes the pause flag straight to PlayerMovement; Init(face, hair) turns pause off.
	/// </summary>
	public void MovePause(bool pause) {
		playerMovement.Pause = pause;
	}

	#endregion

	/// <summary>
	/// Public wrappers that let other components run the protected UnitBody position helpers.
	/// </summary>
	public void DoUpdateZ() {
		UpdateZ();
	}


	public void DoRoundMyPosition() {
		RoundMyPosition();
	}

	#region conditionals

	/// <summary>
	/// Set by OnWeaponChanged when the held item has a light radius.
	/// </summary>
	public bool Light {
		get {
			return lighted;
		}
	}
	public bool Chicken {
		get {
			return equipmentProperties.Contains(ItemProperty.ChickenFollow);
		}
	}
	/// <summary>
	/// Reads the list built in Gc_equipment_onEquipmentChanged; CheckDead uses it for DropProtect.
	/// </summary>
	public bool EquipmentPropertiesContain(ItemProperty property) {
		return equipmentProperties.Contains(property);
	}
	#endregion

	#region SubscribeEvents

	/// <summary>
	/// A weapon with a light radius copies that radius onto the asset and turns light on; anything
	/// else turns it off. The item id, or -1 for an empty hand, is published so remote copies can
	/// sync the weapon.
	/// </summary>
	void OnWeaponChanged(InventorySlot weapon) {
		if (weapon != null && weapon.item != null) {
			if (weapon.item.LightRadius > 0) {
				asset.lightRadius = weapon.item.LightRadius;
				lighted = true;
			}
			else {
				lighted = false;
			}
			customProperties["weapon"] = weapon.item.id;
		}
		else {
			lighted = false;
			customProperties["weapon"] = -1;
		}

		if (gc.multiplayer.inRoom) { 
			PhotonNetwork.player.SetCustomProperties(customProperties);
		}
	}
	/// <summary>
	/// Keeps the property list free of duplicates.
	/// </summary>
	void AddToEquipmentProperties(ItemProperty prop) {
		if (!equipmentProperties.Contains(prop)) {
			equipmentProperties.Add(prop);
		}
	}
	/// <summary>
	/// Rebuilds everything from zero on each call: properties, both defenses, speed and immunities.
	/// For example, a helmet with defense 2, armor with defense 5 and enchant value 1, and no
	/// accessories gives defense 8. The speed total goes to movement, and in a room the ids are
	/// published at the end.
	/// </summary>
	void Gc_equipment_onEquipmentChanged(InventorySlot helmet, InventorySlot armor, InventorySlot accessory, InventorySlot accessory2, InventorySlot projectile) {
		equipmentProperties.Clear();
		defense = 0;
		magicDefense = 0;
		float totalSpeedChange = 0;
		immunedToPoision = false;
		immunedToBurning = false;
		immunedToBleeding = false;
		// An empty helmet slot goes back to the hair sprite through UpdateHelmetSprite(null).
		if (helmet == null || helmet.item == null) {
			UpdateHelmetSprite(null);
			customProperties["helmet"] = -1;
		}
		else {
			UpdateHelmetSprite(helmet.item);
			AddToEquipmentProperties(((EquipmentAsset) helmet.item).itemProperty);
			AddToEquipmentProperties(helmet.EnchantmentProperty);
			defense += helmet.item.Asset<EquipmentAsset>().Defense;
			magicDefense += helmet.item.Asset<EquipmentAsset>().MagicDefense;
			totalSpeedChange += helmet.item.Asset<EquipmentAsset>().MoveSpeed;
			customProperties["helmet"] = helmet.item.id;
		}

		if (armor != null && armor.item != null) {
			UpdateArmorSprite(armor.item.Asset<ArmorAsset>());
			AddToEquipmentProperties(((EquipmentAsset) armor.item).itemProperty);
			AddToEquipmentProperties(armor.EnchantmentProperty);
			// The armor's enchant value adds to both defenses; the helmet adds only its enchant
			// property.
			defense += armor.item.Asset<EquipmentAsset>().Defense + armor.EnchantValue;
			magicDefense += armor.item.Asset<EquipmentAsset>().MagicDefense + armor.EnchantValue;
			totalSpeedChange += armor.item.Asset<EquipmentAsset>().MoveSpeed;
			customProperties["armor"] = armor.item.id;
		}
		else {
			UpdateArmorSprite(null);
			customProperties["armor"] = -1;
		}

		// Old accessory passives are killed before new ones start, so a regen never runs twice
		// after re-equipping.
		Timing.KillCoroutines(accessory1Tag);
		Timing.KillCoroutines(accessory2Tag); 

		if (accessory != null && accessory.item != null) {
			AccessoryAsset acc = (AccessoryAsset) accessory.item;
			Timing.RunCoroutine(_Accessory(acc.ItemPropertyValue, acc.itemProperty), accessory1Tag);
			AddToEquipmentProperties(((EquipmentAsset) accessory.item).itemProperty);
			
			defense += accessory.item.Asset<EquipmentAsset>().Defense;
			magicDefense += accessory.item.Asset<EquipmentAsset>().MagicDefense;
			totalSpeedChange += accessory.item.Asset<EquipmentAsset>().MoveSpeed;
			// Armor is handled before the accessory, so a shield's sprite replaces the armor's arm
			// sprite. Only the first accessory slot can show and publish a shield.
			if (acc.Shield) {
				customProperties["shield"] = acc.id;
				armSprite.sprite = acc.ItemSprite;
			}
			else {
				customProperties["shield"] = -1;
			}
		}
		else {
			customProperties["shield"] = -1;
		}
		if (accessory2 != null && accessory2.item != null) {
			AccessoryAsset acc2 = (AccessoryAsset) accessory2.item;
			Timing.RunCoroutine(_Accessory(acc2.ItemPropertyValue, acc2.itemProperty), accessory2Tag);
			AddToEquipmentProperties(((EquipmentAsset) accessory2.item).itemProperty);
			
			defense += accessory2.item.Asset<EquipmentAsset>().Defense;
			magicDefense += accessory2.item.Asset<EquipmentAsset>().MagicDefense;
			totalSpeedChange += accessory2.item.Asset<EquipmentAsset>().MoveSpeed;
		}

		// Immunities are read only after every slot has added its properties, so any slot can
		// grant them.
		if (equipmentProperties.Contains(ItemProperty.ImmunePoison)) {
			immunedToPoision = true;
		}
		if (equipmentProperties.Contains(ItemProperty.ImmuneFire)) {
			immunedToBurning = true;
		}
		if (equipmentProperties.Contains(ItemProperty.ImmuneBleed)) {
			immunedToBleeding = true;
		}

		// Sends the summed move speed from helmet, armor and both accessories, 0 when nothing
		// changes speed.
		if (onExtraSpeedChanged != null) {
			onExtraSpeedChanged(totalSpeedChange);
		}
		if (gc.multiplayer.inRoom) {
			PhotonNetwork.player.SetCustomProperties(customProperties);
		}
	}


	/// <summary>
	/// Null falls back to the hair sprite, so the helmet renderer also shows the hair.
	/// </summary>
	void UpdateHelmetSprite(ObjectAsset helmetAsset) {
		if (helmetAsset != null) {
			helmetSprite.sprite = helmetAsset.sprite;
		}
		else {
			helmetSprite.sprite = hairSprite;
		}
	}
	/// <summary>
	/// Arm and leg sprites change only when the armor has them; both legs follow the left-leg
	/// check. Null armor restores every base sprite saved in Setup.
	/// </summary>
	void UpdateArmorSprite(ArmorAsset armorAsset) {
		if (armorAsset != null) {
			armorSprite.sprite = armorAsset.bodySprite;
			// Armor without an arm sprite keeps whatever arm sprite is already shown.
			if (armorAsset.armSprite != null) {
				armSprite.sprite = armorAsset.armSprite;
			}
			if (armorAsset.leftLegSprite != null) {
				leftFootSprites.sprite = armorAsset.leftLegSprite;
				rightFootSprites.sprite = armorAsset.rightLegSprite;
			}

		}
		else {
			armorSprite.sprite = bodySprite;
			armSprite.sprite = handSprite;
			leftFootSprites.sprite = leftLegSprite;
			rightFootSprites.sprite = rightLegSprite;
		}
	}

	/// <summary>
	/// A null shield changes nothing; an armor update restores the base arm.
	/// </summary>
	void UpdateShieldSprite(ObjectAsset shieldAsset) {
		if (shieldAsset != null) {
			armSprite.sprite = shieldAsset.ItemSprite;
		}
	}

	#endregion


	#region multiplayer stuff

	/// <summary>
	/// Sends only to other clients; the local attack has already played.
	/// </summary>
	public void SyncAttack(bool attacking, Sfx attackSound, Vector3 pos) {
		photonView.RPC("RpcAttack", PhotonTargets.Others, attacking, attackSound, pos);
	}

	public void SyncFireMissle(Vector2 direction, int floor, int weaponPower, int assetID) {
		photonView.RPC("RpcFireMissile", PhotonTargets.Others, direction, floor, weaponPower, assetID);
	}

	/// <summary>
	/// Fired only when the local player is on the same floor. Pooled ammo is launched from this
	/// copy's position with the sender's direction and power.
	/// </summary>
	[PunRPC]
	void RpcFireMissile(Vector2 direction, int floor, int weaponPower, int assetID) {
		if (gc.player.CurrentFloor == floor) {
			var ammoAsset = gc.world.ammoAssetList.Item(assetID);
		     var ammo = FastPoolManager.GetPool(ammoAsset.id, ammoAsset.prefab)
				.FastInstantiate();
			ammo.GetComponent<Ammo>().Launch(gameObject, MyPosition, direction, floor, weaponPower, false); 
		}
	}

	/// <summary>
	/// Sound and slash effect play only for a nonzero sound within hearing range; the attacking
	/// flag is always updated.
	/// </summary>
	[PunRPC]
	void RpcAttack(bool attacking, Sfx attackSound, Vector3 pos) {
		if ((int) attackSound != 0 && CanHearSound) {
			gc.sound.PlaySfx(attackSound);
            FastPoolManager.GetPool((int) GlobalPoolID.Slash)
                .FastInstantiate(pos);
		}
		
		myWeapon.attacking = attacking;
	}

	/// <summary>
	/// Within hearing range means a squared distance of at most 100, so up to 10 units from the
	/// local player.
	/// </summary>
	public bool CanHearSound {
		get {
			
			// Comparing to false uses Unity's object-to-bool check, which is also false for
			// destroyed objects.
			if (gameObject == false || gameObject == null || gc == null || gc.player == null) {
				return false;
			}
			return (Vector2.SqrMagnitude(gc.player.MyPosition - MyPosition) <= 100);	
		}
		
		
	}

	/// <summary>
	/// Reaches the owner, and the protected overloads apply defense and broadcast the result.
	/// </summary>
	[PunRPC]
	void RpcTakeDamage(int damage) {
		TakeDamage(damage); 
	}

	[PunRPC]
	void RpcTakeMagicDamage(int damage) {
		TakeMagicDamage(damage);
	}

	/// <summary>
	/// Remote side of CheckDead: only visuals and hiding, no save or item drop.
	/// </summary>
	[PunRPC]
	void RpcDead() {
		dead = true;
		DeadEffect();
		DeadSound();
		gameObject.SetActive(false);
	}

	/// <summary>
	/// The object is reactivated a second later through Invoke, which goes by method name, so
	/// ActivatePlayerObject must keep that name.
	/// </summary>
	[PunRPC]
	void RpcRespawn() {
		dead = false;
		Invoke("ActivatePlayerObject", 1f); 
	}

	void ActivatePlayerObject() {
		gameObject.SetActive(true);
	}

	[PunRPC]
	void RpcAddStatusEffect(StatusEffect effect, int duration, int value) {
		AddStatusEffect(effect, duration, value);
	}

	/// <summary>
	/// Branding turns the whole player object on or off along with the branding object.
	/// </summary>
	public void ShowBranding() {
		gameObject.SetActive(true);
		branding.SetActive(true);
	}
	public void HideBranding() {
		gameObject.SetActive(false);
		branding.SetActive(false);
	}

	/// <summary>
	/// DOComplete ends any running punch so the scale goes back to normal, and the earlier hide
	/// coroutine is killed so the new emote gets the full 3 seconds.
	/// </summary>
	public void ShowEmote(int emote) {
		emoteTrans.DOComplete();
		this.emote.sprite = gc.hud.ui_Emotes.Emote(emote);
		this.emote.enabled = true;
		Timing.KillCoroutines(emoteTag); 
		Timing.RunCoroutine(_HideEmote().CancelWith(gameObject), emoteTag);
	}

	/// <summary>
	/// Waits one frame before the punch-scale tween, keeps the emote visible for 3 seconds, then
	/// hides it; CancelWith stops it if the object is destroyed.
	/// </summary>
	IEnumerator<float> _HideEmote() {
		yield return 0;
		emoteTrans.DOPunchScale(new Vector2(1.2f, 1.2f), 1f, 10, 0.05f);
		yield return Timing.WaitForSeconds(3f);
		emote.enabled = false;
	}
	#endregion
}
