using UnityEngine;

/// <summary>
/// Moves the local player from the movement axes ("Horizontal"/"Vertical") over walkable cells
/// only (MapController.CheckFloorObjectWalkable: an object tile's `walkable` parameter, else the
/// ground brush), sliding along blocked axes. Turns the eight-way facing and the weapon with it,
/// applies the equipment, potion and mount speed events, and stops while paused. Remote copies
/// follow the owner's position, facing and floor sent through OnPhotonSerializeView. A joined
/// client asks the host for the map chunks around it as it walks.
/// </summary>
public class PlayerMovement : MonoBehaviour
{
	[Header("Tiles per second on foot")]
	public float speed = 3f;
	public float deadZone = 0.1f;

	PlayerController player;
	PlayerWeapon weapon;
	Rigidbody2D body;
	Transform myTransform;

	FaceDirection faceDirection = FaceDirection.Down;
	bool pause;
	bool moving;
	float extraSpeed;
	int potionSpeed;
	float mountSpeed = 1f;
	bool subscribed;
	int chunkX = -1, chunkY = -1, chunkFloor = -1;

	Vector3 syncPosition;
	bool synced;

	public FaceDirection FaceDirection { get { return faceDirection; } }
	public bool Moving { get { return moving; } }

	public bool Pause
	{
		get { return pause; }
		set
		{
			pause = value;
			if (pause) StopMovement();
		}
	}

	/// <summary>
	/// Base speed times the mount multiplier, plus the equipment fraction and the potion percent.
	/// </summary>
	public float Speed
	{
		get { return speed * mountSpeed * (1f + extraSpeed) * (1f + potionSpeed / 100f); }
	}

	void Awake()
	{
		myTransform = transform;
		player = GetComponent<PlayerController>();
		weapon = GetComponentInChildren<PlayerWeapon>();
		body = GetComponent<Rigidbody2D>();
	}

	void Start()
	{
		if (player != null && !subscribed)
		{
			player.onExtraSpeedChanged += OnExtraSpeedChanged;
			player.onPotionSpeedChange += OnPotionSpeedChange;
			player.onMounted += OnMounted;
			subscribed = true;
		}
	}

	void OnDestroy()
	{
		if (player != null && subscribed)
		{
			player.onExtraSpeedChanged -= OnExtraSpeedChanged;
			player.onPotionSpeedChange -= OnPotionSpeedChange;
			player.onMounted -= OnMounted;
		}
	}

	void OnExtraSpeedChanged(float speed)
	{
		extraSpeed = speed;
	}

	void OnPotionSpeedChange(int speed)
	{
		potionSpeed = speed;
	}

	void OnMounted(bool mounted, float speed, Sfx rideSound)
	{
		mountSpeed = mounted && speed > 0f ? speed : 1f;
	}

	public void StopMovement()
	{
		moving = false;
		if (body != null) body.velocity = Vector2.zero;
	}

	void Update()
	{
		GameController gc = GameController.instance;
		if (player == null || gc == null) return;

		if (!player.Mine)
		{
			FollowSync();
			return;
		}
		if (pause || !gc.IsPlaying() || !player.Alive)
		{
			if (moving) StopMovement();
			return;
		}

		Vector2 input = new Vector2(Input.GetAxis("Horizontal"), Input.GetAxis("Vertical"));
		if (input.sqrMagnitude > 1f) input.Normalize();

		if (input.sqrMagnitude < deadZone * deadZone)
		{
			if (moving) StopMovement();
		}
		else
		{
			faceDirection = DirectionOf(input);
			moving = true;
			Move(input * Speed * Time.deltaTime);
			if (weapon != null) weapon.UpdatePosition(input);
		}
		// the weapon eases toward the facing a step per call
		if (weapon != null) weapon.ChangeWeaponDirection(faceDirection);
		LoadChunks(gc);
	}

	void Move(Vector2 delta)
	{
		Vector2 pos = player.MyPosition;
		Vector2 to = pos + delta;
		if (!CanStand(to))
		{
			if (delta.x != 0f && CanStand(new Vector2(to.x, pos.y)))
			{
				to = new Vector2(to.x, pos.y);
			}
			else if (delta.y != 0f && CanStand(new Vector2(pos.x, to.y)))
			{
				to = new Vector2(pos.x, to.y);
			}
			else
			{
				return;
			}
		}
		myTransform.position = new Vector3(to.x, to.y, myTransform.position.z);
		player.DoUpdateZ();
		player.DoRoundMyPosition();
	}

	/// <summary>
	/// A position stands on the cell its point + (0.5, 0.5) falls in, the same rounding the
	/// weapon's action spot uses; off the map never.
	/// </summary>
	bool CanStand(Vector2 pos)
	{
		MapController map = GameController.instance.map;
		Vector2 probe = pos + Definitions.kHalfVector;
		Vector2 cell = map.CurrentMap.GetMapPosition(probe);
		if (cell.x < 0 || cell.y < 0 || cell.x >= map.CurrentMap.GridWidth || cell.y >= map.CurrentMap.GridHeight)
		{
			return GameController.instance.multiplayer.OtherMode && OnModeArea(probe);
		}
		return map.CheckFloorObjectWalkable(probe);
	}

	/// <summary>
	/// In the arena, dungeon and PVP arena the player stands on the mode's own tilemaps (waiting
	/// area, arena, dungeon layout), off the floors: any painted, walkable cell of an active one.
	/// </summary>
	static bool OnModeArea(Vector2 probe)
	{
		CreativeSpore.SuperTilemapEditor.TileData data = new CreativeSpore.SuperTilemapEditor.TileData();
		foreach (CreativeSpore.SuperTilemapEditor.Tilemap t in Object.FindObjectsOfType<CreativeSpore.SuperTilemapEditor.Tilemap>())
		{
			Vector2 c = t.GetMapPosition(probe);
			data.SetData(t.GetTileData((int)c.x, (int)c.y));
			if (t.gameObject.activeInHierarchy && data.tileId != 65535 && TilesetHelpers.WalkableBrush(data.brushId))
			{
				return true;
			}
		}
		return false;
	}

	static FaceDirection DirectionOf(Vector2 v)
	{
		// eight sectors of 45 degrees, 0 = right, counter-clockwise
		float angle = Mathf.Atan2(v.y, v.x) * Mathf.Rad2Deg;
		int sector = Mathf.RoundToInt(angle / 45f);
		if (sector < 0) sector += 8;
		switch (sector % 8)
		{
			case 0: return FaceDirection.Right;
			case 1: return FaceDirection.TopRight;
			case 2: return FaceDirection.Up;
			case 3: return FaceDirection.TopLeft;
			case 4: return FaceDirection.Left;
			case 5: return FaceDirection.BottomLeft;
			case 6: return FaceDirection.Down;
			default: return FaceDirection.BottomRight;
		}
	}

	void LoadChunks(GameController gc)
	{
		if (!gc.multiplayer.inRoom || gc.multiplayer.IsMaster) return;
		Vector2 cell = player.MyRoundedPosition;
		int cx = (int)cell.x / 10, cy = (int)cell.y / 10;
		if (cx != chunkX || cy != chunkY || chunkFloor != player.CurrentFloor)
		{
			chunkX = cx;
			chunkY = cy;
			chunkFloor = player.CurrentFloor;
			gc.map.LoadChunkData((int)cell.x, (int)cell.y, player.CurrentFloor);
		}
	}

	void FollowSync()
	{
		if (!synced) return;
		if (Vector3.Distance(myTransform.position, syncPosition) >= 3f)
		{
			myTransform.position = syncPosition;
		}
		else
		{
			myTransform.position = Vector3.Lerp(myTransform.position, syncPosition, Mathf.Clamp01(Time.deltaTime * 10f));
		}
		if (weapon != null) weapon.ChangeWeaponDirection(faceDirection);
	}

	public void OnPhotonSerializeView(PhotonStream stream, PhotonMessageInfo info)
	{
		if (stream.isWriting)
		{
			stream.SendNext(myTransform.position);
			stream.SendNext((int)faceDirection);
			stream.SendNext(moving);
			stream.SendNext(player.CurrentFloor);
		}
		else
		{
			syncPosition = (Vector3)stream.ReceiveNext();
			faceDirection = (FaceDirection)(int)stream.ReceiveNext();
			moving = (bool)stream.ReceiveNext();
			int floor = (int)stream.ReceiveNext();
			if (player.CurrentFloor != floor) player.SetFloor(floor);
			synced = true;
		}
	}
}
