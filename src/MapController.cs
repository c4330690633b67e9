/*
 * Keeps a stack of floors, each a base tilemap of ground brushes (map) paired with an object
 * tilemap (floorObjectLayer) and a container for spawned objects, and runs generation, saving,
 * multiplayer chunk streaming, floor changes and tool actions on them. A floor's content starts
 * from mapGen.GenerateMap(floor, seed). Saved ES2 data, the list of dug-out cells (caveCleared)
 * and rolled resources are then laid over it, and loaded[] records which floors are filled, so
 * ChangeFloor builds a floor once. Clients request 10x10 chunks with LoadChunkData, the master
 * answers through FetchCurrentChunkData, and SetFetchedChunk writes the reply. Tool methods decode
 * cells through the shared scratch tileData, pass damage to a per-floor TileAction, rewrite cells
 * and raise the matching events. Awake must run before anything else, since it sizes the per-floor
 * arrays from map.Length.
 */
using UnityEngine;
using System;
using System.Collections.Generic;
using CreativeSpore.SuperTilemapEditor;

using CodeStage.AntiCheat.ObscuredTypes;
using MovementEffects;

public class MapController : MonoBehaviour
{
	/// <summary>
	/// Number of chunks per axis that chunkLoaded tracks on each floor; a chunk is 10x10 cells.
	/// LoadMapDataFromSave also uses it as the stop count for repair hole-ups, so that loop ends
	/// once 21 holes exist.
	/// </summary>
	private const int chunks = 20;

	/// <summary>
	/// One container per floor. Spawned objects and units are parented under their floor's
	/// container, so switching a container on or off shows or hides everything on that floor.
	/// </summary>
	[SerializeField] private GameObject[] floorContainer;
	/// <summary>
	/// Base layer per floor, indexed by floor number; its length is Floors. GoDown moves to the
	/// next index and GoUp to the previous one.
	/// </summary>
	public Tilemap[] map;
	/// <summary>
	/// Object layer per floor, parallel to map. A non-empty tileId marks an object or resource in
	/// that cell, and the tile's kTileToAsset parameter leads to its asset id.
	/// </summary>
	public Tilemap[] floorObjectLayer;

    public MapGenerator mapGen;
	public ObjectAsset stairsUpAsset;
    public Tilemap arenaMap;
    public Tilemap arenaWaitingArea;
    public Tilemap dungeonWaitingArea;
	public Tilemap pvpArenaWaitingArea;
	
    /// <summary>
    /// Returned as is by FindSpawnLocation when the multiplayer mode is Arena, PVPArena or Dungeon,
    /// instead of searching the map.
    /// </summary>
    [SerializeField] private Vector2 arenaStartPosition;
	[SerializeField] private Vector2 pvpArenaStartPosition;
	[SerializeField] private Vector2 dungeonStartPosition;

	public LayerMask unwalkableMask;
	public Vector2 gridWorldSize;

	/// <summary>
	/// Shared scratch decoder for packed cell data. Many methods overwrite it, including
	/// TileIsFreeFromObjects and GetTileBrush, so a method must decode again after calling one of
	/// them before reading tileData.
	/// </summary>
	private TileData tileData;
 	public GameObject playerPrefab;
	public ItemAssetList items;
	public WorldSpawnAsset spawnList;

	private Transform myTransform;
	/// <summary>
	/// One TileAction per floor. Its Digged call accumulates hits on a cell and returns true once
	/// the cell breaks.
	/// </summary>
	private TileAction[] levelTileAction;
	public LayerMask objectsCollisonMask;

	/// <summary>
	/// Raycast buffer for RemoveStairs and RemoveObjectAtPosition; hits beyond the fifth are
	/// dropped by RaycastNonAlloc.
	/// </summary>
	private RaycastHit2D[] collisionHits = new RaycastHit2D[5];

	private WorldStateController world;

	/// <summary>
	/// Generation seed. Every floor can be rebuilt from GenerateMap(floor, seed), so the saved seed
	/// plus saved differences reproduce the world.
	/// </summary>
	private int seed;
	
	/// <summary>
	/// Per-floor flag telling whether the floor's tilemaps already hold content. ChangeFloor loads
	/// or generates when it is false, and Save only writes floors whose flag is true.
	/// </summary>
	private bool[] loaded;
	private Transform currentMapTransform;

	[SerializeField] private ObscuredInt currentFloor = 0;
	private ObscuredInt width;
	private ObscuredInt height;

	/// <summary>
	/// Cells dug out on floors below 0, stored at index floor - 1. They are replayed as blank cells
	/// over a freshly generated floor, because base tiles of floors 2 and deeper are not saved.
	/// </summary>
	private List<Vector2>[] caveCleared;
	/// <summary>
	/// True for 2.5 seconds after a master's floor change; CanFloorChange refuses while it is set.
	/// </summary>
	private bool floorChangeCoolDown = false;
	
	private ObscuredBool myWorld = false;

	/// <summary>
	/// Reused map from cell key (z * GridHeight + x) to object tile data; it holds only non-empty
	/// cells and is cleared before each floor is collected.
	/// </summary>
	private Dictionary<int, uint> mapFloorSaveData = new Dictionary<int, uint>();

	/// <summary>
	/// Indexed [floor, chunkX, chunkZ]. A chunk is marked at the moment it is requested from the
	/// master, not when its data arrives.
	/// </summary>
	private bool[,,] chunkLoaded;
	/// <summary>
	/// 3x3 request flags around a centre chunk: 0 to 2 are the row above (z + 1), 3 to 5 the same
	/// row, 6 to 8 the row below, each row running left to right, so index 4 is the centre.
	/// </summary>
	private bool[] chunksToFetch = new bool[9];

	/// <summary>
	/// Set by Init and cleared when _GenerateMap finishes.
	/// </summary>
	public bool GeneratingMap;

	/// <summary>
	/// Instance ids of machines already spawned by GenerateMapData, used to detect a second machine
	/// with the same id.
	/// </summary>
	private List<int> idValidationCheck = new List<int>();

	public event OnUnitSpawned onUnitSpawned;
	public event OnObjectSpawned onObjectSpawned;
	public event OnObjectPlaced onObjectPlaced;
    public event OnFloorChanged onFloorChanged;
    public event OnFloorObjectErased onFloorObjectErased;
    public event OnTileChanged onTileChanged;
    public event OnFloorObjectTileChanged onFloorObjectTileChanged;

    /// <summary>
    /// Reused instantiation data [floor, position] handed to PhotonNetwork.InstantiateSceneObject.
    /// </summary>
    private object[] spawnSyncData = new object[2];
    /// <summary>
    /// Scratch values for ChangeTileTo and ChangeFloorTileTo. Only brushId is set on each call, so
    /// the other fields keep whatever they held before.
    /// </summary>
    private TileData changeTileTo = new TileData();
    private TileData changeFloorTileTo = new TileData();

	#region Initialize

	/// <summary>
	/// Per-floor arrays (levelTileAction, loaded, chunkLoaded) are sized from map.Length here, and
	/// caveCleared gets a fixed 9 lists.
	/// </summary>
	void Awake()
	{
		this.myTransform = this.transform;

		this.tileData = new TileData();

		this.currentFloor = 0;
		
		this.levelTileAction = new TileAction[this.map.Length];
		this.loaded = new bool[this.map.Length];
		
		// Width and Height are read once from floor 0 and then bound loops and checks on every
		// floor.
		this.width = this.map[0].GridWidth;
		this.height = this.map[0].GridWidth;

		for(int i = 0; i < this.levelTileAction.Length; i++)
		{
			this.levelTileAction[i] = new TileAction();
		}
		
		this.caveCleared = new List<Vector2>[9];
		for(int i = 0; i < this.caveCleared.Length; i++)
		{
			this.caveCleared[i] = new List<Vector2>();
		}

		// An index outside Floors x 20 x 20 throws; NeedToLoadChunk catches that and treats the
		// chunk as not needed.
		this.chunkLoaded = new bool[this.Floors, chunks, chunks];
	}

	void Start()
	{
		this.world = GameController.instance.world;
		// RegenResources reacts to time-of-day changes and starts regrowth only at DeepNight.
		GameController.instance.time.onTimeChange += this.RegenResources;

		// Camera bounds of floor 0 with a 1.5 margin on the left, bottom and top and 0.15 on the
		// right; ResetBounds sets the same values.
		GameController.instance.camera.SetBounds(this.myTransform.position.x - 1.5f, this.myTransform.position.x + (this.map[0].GridWidth) - 0.15f, this.myTransform.position.y - 1.5f, this.myTransform.position.y + this.map[0].GridHeight + 1.5f);	
	}

	#endregion

	#region Save / Load
	/// <summary>
	/// Saves only the current floor. Other floors keep whatever an earlier Save or QuickSave wrote.
	/// </summary>
	public void QuickSave()
	{
		int floor = this.CurrentFloor;

		// Base tiles are written only for floors 0 and 1. Deeper floors are rebuilt from the seed
		// and caveCleared when loaded.
		bool saveTileMap = floor < 2;

		uint[] mapTiles = new uint[this.map[floor].GridWidth * this.map[floor].GridHeight];
		this.mapFloorSaveData.Clear();

		TileData tileData = new TileData();
		for(int z = 0; z < this.map[floor].GridHeight; z++)
		{
			// Cell key is z * GridHeight + x; for example, with a grid height of 200, cell (3, 2)
			// gets key 403. LoadMapDataFromSave splits keys back with % and / in the same way.
			int row = z * this.map[floor].GridHeight;
			for(int x = 0; x < this.map[floor].GridWidth; x++)
			{
				if(saveTileMap)
				{
					mapTiles[row + x] = this.map[floor].GetTileData(x, z); 
				}

				uint tileDataV = this.floorObjectLayer[floor].GetTileData(x, z);
				tileData.SetData(tileDataV);

				if(tileData.tileId != Tileset.k_TileId_Empty)
				{
					this.mapFloorSaveData.Add(row + x, tileDataV);
				}
			}
		}
		
		if(saveTileMap)
		{
			ES2.Save(mapTiles, this.MapSavePath(floor));
		}

		// Writes the dictionary form of the object layer and then deletes the array-form key for
		// that floor, so a later load cannot pick up the array data.
		ES2.Save(this.mapFloorSaveData, this.NewMapFloorSavePath(floor));

		ES2.Delete(this.MapFloorSavePath(floor));
		
		// Cleared cells of floor n sit at caveCleared[n - 1] and are saved under the mapCData tag
		// with n.
		if(floor > 0)
		{
			ES2.Save(this.caveCleared[floor - 1], this.MapClearSavePath(floor));
		}


		ES2.Save(floor, MapCurrentFloorSavePath);
	}

	/// <summary>
	/// Full save of all loaded floors; nothing is written unless this is the player's own world.
	/// </summary>
	public void Save()
	{
		if(!this.MyWorld) return;
		

		// Removes base-tile data for floors 2 and deeper, so loading those floors always
		// regenerates them from the seed.
		for(int i = 2; i < this.Floors; i++)
		{
			ES2.Delete(this.MapSavePath(i));
		}

		// Base tiles for floors 0 and 1 are written only when those floors are loaded; an unloaded
		// floor keeps its earlier save.
		for(int i = 0, length = 2; i < length; i++)
		{
			if(loaded[i])
			{
				uint[] mapTiles = new uint[this.map[i].GridWidth * this.map[i].GridHeight];

				int height = this.map[i].GridHeight;
				int width = this.map[i].GridWidth;
				for(int z = 0; z < height; z++)
				{
					int row = z * this.map[i].GridHeight;
					for(int x = 0; x < width; x++)
					{
						mapTiles[row + x] = this.map[i].GetTileData(x, z);
					}
				}

				ES2.Save(mapTiles, this.MapSavePath(i));
			}
		}

		TileData tileData = new TileData();
		// Object layers and cleared cells are written for every loaded floor, reusing
		// mapFloorSaveData after clearing it.
		for(int i = 0; i < this.Floors; i++)
		{
			if(this.loaded[i])
			{
				this.mapFloorSaveData.Clear();

				int height = this.map[i].GridHeight;
				int width = this.map[i].GridWidth;
				for(int z = 0; z < height; z++)
				{
					int row = z * this.map[i].GridHeight;
					for(int x = 0; x < width; x++)
					{
						uint tileDataV = this.floorObjectLayer[i].GetTileData(x, z);
						tileData.SetData(tileDataV);

						if(tileData.tileId != Tileset.k_TileId_Empty)
						{
							this.mapFloorSaveData.Add(row + x, tileDataV);
						}
					}
				}

				ES2.Save(this.mapFloorSaveData, this.NewMapFloorSavePath(i));

				ES2.Delete(this.MapFloorSavePath(i));
				
				if(i >= 1)
				{
					ES2.Save(this.caveCleared[i-1], this.MapClearSavePath(i));
				}
			}
		}

		// Seed and current floor are written last.
		ES2.Save(seed, this.MapSeedSavePath);
		ES2.Save(this.CurrentFloor, this.MapCurrentFloorSavePath);
	}

	public bool MyWorld
	{
		get
		{
			return this.myWorld;
		}
		set
		{
			this.myWorld = value;
		}
	}

	/// <summary>
	/// Writes a seed straight to the save slot; the in-memory seed is left as it is.
	/// </summary>
	public void FixMapSeed(int seed)
	{
		ES2.Save(seed, this.MapSeedSavePath);
	}

	/// <summary>
	/// Keys are the slot path plus "&amp;tag=" and a tag with the floor number appended; for floor
	/// 3 the cleared-cell tag is "mapCData3".
	/// </summary>
	private string MapClearSavePath(int floor)
	{
		return GameController.instance.SlotSavePath + "&tag=mapCData" + floor;
	}

	private string MapSavePath(int floor)
	{
		return GameController.instance.SlotSavePath + "&tag=mapData" + floor;
	}

	private string MapFloorSavePath(int floor)
	{
		return GameController.instance.SlotSavePath + "&tag=mapFloorData" + floor;
	}

	private string NewMapFloorSavePath(int floor)
	{
		return GameController.instance.SlotSavePath + "&tag=nmapFloorData" + floor;
	}

	private string MapSeedSavePath
	{
		get
		{
			return GameController.instance.SlotSavePath + "&tag=mapSd";
		}
	}

	private string MapCurrentFloorSavePath
	{
		get
		{
			return GameController.instance.SlotSavePath + "&tag=mapCF";
		}
	}

	/// <summary>
	/// Removes the base-tile, object (old and new format), cleared-cell, seed and current-floor
	/// keys for a slot path.
	/// </summary>
	public void ResetMapContent(string path)
	{
		for(int i = 0; i < this.Floors; i++)
		{
			ES2.Delete(path + "&tag=mapData" + i);
			ES2.Delete(path + "&tag=mapFloorData" + i);
			ES2.Delete(path + "&tag=nmapFloorData" + i);
			ES2.Delete(path + "&tag=mapCData" + i);
		}

		ES2.Delete(path + "&tag=mapSd");
		ES2.Delete(path + "&tag=mapCF");
	}

	/// <summary>
	/// Seed and current floor are taken from the save only when present; otherwise the values
	/// already in memory are kept. The result is whether the current floor had any data.
	/// </summary>
	private bool Load()
	{
		if(ES2.Exists(this.MapSeedSavePath))
		{
			seed = ES2.Load<int>(this.MapSeedSavePath);		
		}

		if(ES2.Exists(this.MapCurrentFloorSavePath))
		{
			currentFloor = ES2.Load<int>(this.MapCurrentFloorSavePath);
		}

		return this.LoadMapDataFromSave(this.currentFloor, true);
	}

	/// <summary>
	/// Fills one floor from save data and returns false when nothing was found, which makes callers
	/// generate the floor instead. Base tiles come from the save (floors 0 and 1) or from the seed,
	/// then the object layer from either save format, and finally floor 1 gets hole-ups repaired.
	/// </summary>
	private bool LoadMapDataFromSave(int floor, bool init = false)
	{
        // A guest in a multiplayer room never loads from local saves.
        if(GameController.instance.multiplayer.inRoom && !GameController.instance.multiplayer.MyWorld)
        {
            return false;
        }

        bool anyData = false;
		// Only floor 1 starts with filledPit false; any HoleUp tile found while loading sets it.
		// If none is found, hole-ups are created at random below.
		bool filledPit = floor == 1 ? false : true;
		
        // Three reference values: nothingData is the raw value 65535, pitUpData the same with
        // tileId set to HoleUp, and blankData the same with brushId set to Blank.
        TileData localTileData = new TileData();
      	localTileData.SetData(65535);
      	uint nothingData = localTileData.BuildData();

      	localTileData.tileId = (int)MapFloorObjectTile.HoleUp;

      	uint pitUpData = localTileData.BuildData();

		localTileData.SetData(65535);
		localTileData.brushId = (int)BrushType.Blank;
        uint blankData = localTileData.BuildData();

        localTileData.SetData(65535);
        List<Vector2> stolenHoleUp = new List<Vector2>();
        // Saved base tiles are only used on floors 0 and 1.
        if(ES2.Exists(this.MapSavePath(floor)) && floor < 2)
        {
        	this.loaded[floor] = true;

        	uint[] mapTiles = ES2.LoadArray<uint>(this.MapSavePath(floor));
			for(int i = 0; i < mapTiles.Length; i++)
	        {
	        	// Index i splits into x = i % GridWidth and z = i / GridHeight; with a 200-cell
	        	// grid, i = 403 gives (3, 2).
	        	int x = i % this.map[floor].GridWidth;
	        	int z = Mathf.FloorToInt(i / this.map[floor].GridHeight);
	        	// A saved base cell equal to nothingData is replaced with the blank brush and
	        	// logged. On floor 1 it is also queued to get a HoleUp object after the object
	        	// layer loads.
	        	if(mapTiles[i] == nothingData)
	        	{
	        		mapTiles[i] = blankData;
	        	
		        	if(floor == 1)
		        	{
		        		stolenHoleUp.Add(new Vector2(x, z));
		        	}	

		        	MyAnalytics.LogEvent("Blank tile", "BUG");
	        	}

	        	this.map[floor].SetTileData(x, z, mapTiles[i]);
	        }
			
	        this.map[floor].UpdateMeshImmediate();
	        anyData = true;
        }


        bool caveChanged = false;

        // A deeper floor, or floor 1 without saved base tiles, is regenerated from the seed. Its
        // saved dug-out cells are then blanked again so past digging is restored.
        if(!anyData && floor > 0)
        {
			this.loaded[floor] = true;

			MapData mapData = this.mapGen.GenerateMap(floor, seed);
    		this.DrawMap(mapData.tileMap, mapData.brushType, Vector2.zero, floor, true, true);

			if(ES2.Exists(this.MapClearSavePath(floor)))
			{
				this.caveCleared[floor-1] = ES2.LoadList<Vector2>(this.MapClearSavePath(floor));
				for(int i = 0; i < this.caveCleared[floor-1].Count; i++)
				{
					this.map[floor].SetTileData(this.caveCleared[floor-1][i], blankData);
				}
				
				this.map[floor].UpdateMeshImmediate();
			}		

			caveChanged = true;	
			anyData = true;
        }

		//load the map floor
		if(ES2.Exists(this.NewMapFloorSavePath(floor)))
		{
			Dictionary<int, uint> floorSaveData = ES2.LoadDictionary<int, uint>(this.NewMapFloorSavePath(floor));
			
			foreach(KeyValuePair<int, uint> pair in floorSaveData)
			{
				int x = pair.Key % this.floorObjectLayer[floor].GridWidth;
				// Same key split as the base tiles: x = key % width, z = key / height.
				int z = Mathf.FloorToInt(pair.Key / this.floorObjectLayer[floor].GridHeight);
				
				if(!filledPit)
				{
					localTileData.SetData(pair.Value);
					if(localTileData.tileId == (int)MapFloorObjectTile.HoleUp)
					{
						filledPit = true;
					}
				}

				this.floorObjectLayer[floor].SetTileData(x, z, pair.Value);				
			}

			this.floorObjectLayer[floor].UpdateMeshImmediate();
		    anyData = true;
		}
		else if(ES2.Exists(this.MapFloorSavePath(floor)))
		{
			uint[] floorSaveData = ES2.LoadArray<uint>(this.MapFloorSavePath(floor));
			for(int i = 0; i < floorSaveData.Length; i++)
	        {
	        	int x = i % this.floorObjectLayer[floor].GridWidth;
	        	int z = Mathf.FloorToInt(i / this.floorObjectLayer[floor].GridHeight);
		        
		        if(!filledPit)
				{
					localTileData.SetData(floorSaveData[i]);
					if(localTileData.tileId == (int)MapFloorObjectTile.HoleUp)
					{
						filledPit = true;
					}
				}

				this.floorObjectLayer[floor].SetTileData(x, z, floorSaveData[i]);	
			}
			
			this.floorObjectLayer[floor].UpdateMeshImmediate();	

	        anyData = true;
		}
		else if(caveChanged)
		{
			this.LoadFloorResources(floor);
		}

		// No data at all: the repair steps below are skipped.
		if(!anyData) return anyData;

		// Cells that held nothingData on floor 1 get a HoleUp object written over their object
		// tile.
		if(stolenHoleUp.Count > 0)
		{
			for(int i = 0; i < stolenHoleUp.Count; i++)
			{
				this.floorObjectLayer[1].SetTileData((int)stolenHoleUp[i].x, (int)stolenHoleUp[i].y, pitUpData);
			}
		}

		// Floor 1 ended with no HoleUp. Random cells in [10, 190) whose object tile is empty get a
		// HoleUp and a blank base cell. The loop stops after 21 holes or 2001 tries, whichever
		// comes first, and both floor-1 meshes are rebuilt.
		if(!filledPit)
		{
			MyAnalytics.LogEvent("Missing hole up", "BUG");

    		//create missing hole ups
			int holeMade = 0;
			int limit = 0;
			do
			{
				limit++;

				int x = this.Random(10, 190);
				int z = this.Random(10, 190);


				uint existingTileData = this.floorObjectLayer[1].GetTileData(x, z);
				localTileData.SetData(existingTileData);
				if(localTileData.tileId == Tileset.k_TileId_Empty)
				{
					holeMade++;
					this.floorObjectLayer[1].SetTileData(x, z, pitUpData);
					this.map[1].SetTileData(x, z, blankData);
				}

			}while(limit <= 2000 && holeMade <= chunks);

			this.floorObjectLayer[1].UpdateMeshImmediate();
			this.map[1].UpdateMeshImmediate();
		}

        return anyData;
	}

	#endregion


	#region Fetched Data

	/// <summary>
	/// Returns the 100 base-layer cells of chunk (_x, _y), row by row; chunk (2, 3) covers x 20 to
	/// 29 and z 30 to 39. Object data is not included and no bounds check is made.
	/// </summary>
	public MapChunkData FetchCurrentMapData(int floor, int _x, int _y)
	{
        MapChunkData chunkData = new MapChunkData(100);

        int startX = _x * 10;
		int endX = startX + 10;
        int startY = _y * 10;
		int endY = startY + 10;

		int dataCount = 0;
		for(int z = startY; z < endY; z++)
		{
			for(int x = startX; x < endX; x++)
			{
				chunkData.tilePosition[dataCount] = new Vector2(x, z);
				chunkData.tileData[dataCount] = this.map[floor].GetTileData(x, z);
				
				dataCount++;
			}
		}
		
		return chunkData;
	}

	/// <summary>
	/// Master side of chunk streaming: gathers base data, object data and plant stages for every
	/// flagged chunk of the 3x3 block around (_x, _y).
	/// </summary>
	public MapChunkData FetchCurrentChunkData(int floor, int _x, int _y, bool[] chunksToFetch)
	{
		int activeChunks = 0;
		for(int i = 0; i < chunksToFetch.Length; i++)
		{
			activeChunks += chunksToFetch[i] ? 1 : 0;
		}

		// 100 slots per flagged chunk; with no flags set the result is null.
		int DataSize = 100 * activeChunks;

		if(DataSize <= 0) return null;

		MapChunkData chunkData = new MapChunkData(DataSize);
		int dataCount = 0;

		for(int c = 0; c < chunksToFetch.Length; c++)
		{

			if(!chunksToFetch[c]) continue;

			int chunkOffsetX = 0;
			int chunkOffsetZ = 0;
			// Offsets in cells follow the chunksToFetch layout: index 0 is one chunk left and one
			// up, index 8 one right and one down.
			switch(c)
			{
				case 0: chunkOffsetX -= 10; chunkOffsetZ += 10; break;
				case 1: chunkOffsetX += 0; chunkOffsetZ += 10; break;
				case 2: chunkOffsetX += 10; chunkOffsetZ += 10; break;


				case 3: chunkOffsetX -= 10; chunkOffsetZ += 0; break;
				case 4: chunkOffsetX += 0; chunkOffsetZ += 0; break;
				case 5: chunkOffsetX += 10; chunkOffsetZ += 0; break;


				case 6: chunkOffsetX -= 10; chunkOffsetZ -= 10; break;
				case 7: chunkOffsetX += 0; chunkOffsetZ -= 10; break;
				case 8: chunkOffsetX += 10; chunkOffsetZ -= 10; break;
			}


			// For example, _x = 2, _y = 3 and c = 0 give x 10 to 19 and z 40 to 49.
			int startX = _x * 10 + chunkOffsetX;
			int endX = startX + 10;
	        int startY = _y * 10 + chunkOffsetZ;
			int endY = startY + 10;

			TileData localTileData = new TileData();
			// emptyData is a default TileData; blankData is the same with the Blank brush. They
			// replace values that cannot be written.
			uint emptyData = localTileData.BuildData();

			localTileData.brushId = (int)BrushType.Blank;
	        uint blankData = localTileData.BuildData();
	        localTileData.SetData(65535);

			for(int z = startY; z < endY; z++)
			{
				for(int x = startX; x < endX; x++)
				{
					if(dataCount >= DataSize) break;

					// Cells on row or column 0 and cells at or past Width or Height are skipped
					// without advancing dataCount, so trailing slots stay at default values. Their
					// zero position makes SetFetchedChunk ignore them.
					if(x <= 0 || z <= 0 || x >= this.Width || z >= this.Height) continue;

					chunkData.tilePosition[dataCount] = new Vector2(x, z);
                    
                    uint floorData = this.floorObjectLayer[floor].GetTileData(x, z);

                    try
                    {
								chunkData.floorTileData[dataCount] = floorData;
								
                    }
                    catch(SystemException)
                    {
                        chunkData.floorTileData[dataCount] = emptyData;
					}

                    try
                    {
						chunkData.tileData[dataCount] = this.map[floor].GetTileData(x, z);
                    }
                    catch(SystemException)
                    {
                        chunkData.tileData[dataCount] = blankData;
					}
                    
                    localTileData.SetData(floorData);
                    // For a plant seed tile, the plant's growth stage is sent in extra so the
                    // client can match it; other cells leave extra at its default.
                    if(localTileData.tileId != Tileset.k_TileId_Empty)
                    {
						int itemAssetId = this.floorObjectLayer[floor].Tileset.Tiles[localTileData.tileId].paramContainer.GetIntParam(Definitions.kTileToAsset, -1);
						
						if(itemAssetId != -1)
						{
							try
                            {
                                ObjectAsset asset = items.Item(itemAssetId);

                                if(asset != null && asset.Seed) //is plant?
								{
									Objects item = this.world.FindObjectByPosition(chunkData.tilePosition[dataCount], -1);
									if(item != null && item is PlantObject)
									{
										chunkData.extra[dataCount] = ((PlantObject)item).Stage;
									}
								}
							}
							catch(SystemException e)
							{
								// Any failure during the plant lookup is rethrown with the asset
								// id added to the message.
								throw new Exception("Plant fail: id:" + itemAssetId + " " + e.Message);	
							}
						}
					}

					dataCount++;
				}

				if(dataCount >= DataSize)
				{
					break;
				}
			}
		}
		
		return chunkData;
	}

	/// <summary>
	/// Every non-empty object cell of the current floor, scanned column by column (x outer), with
	/// tile data widened to long for transport.
	/// </summary>
	public MapFloorObjectData FetchFloorMapData()
	{
		List<Vector2> tilePosition = new List<Vector2>();
		List<long> tileData = new List<long>();
		TileData floorObjects = new TileData();

		for(int x = 0; x < this.Width; x++)
		{
			for(int z = 0; z < this.Height; z++)
			{
				uint floorData = this.floorObjectLayer[this.CurrentFloor].GetTileData(x, z);
				floorObjects.SetData(floorData);
				if(floorObjects.tileId != Tileset.k_TileId_Empty)
				{
					tilePosition.Add(new Vector2(x,z));
					tileData.Add(floorData);	
				}
			}
		}
		
		return new MapFloorObjectData()
		{
			position = tilePosition, 
			tileData = tileData
		};
	}

	public int MapSeed
	{
		get
		{
			return this.seed;
		}
	}

	/// <summary>
	/// Client side of chunk streaming: writes each received base and object cell, syncs plant
	/// stages, then rebuilds both meshes once.
	/// </summary>
	public void SetFetchedChunk(Vector2[] tilePosition, long[] tileData, long[] floorTileData, int[] extra, int floor)
	{
		TileData localTileData = new TileData();

		uint emptyData = localTileData.BuildData();
        localTileData.brushId = (int)BrushType.Blank;
        uint blankData = localTileData.BuildData();
        localTileData.SetData(65535);

		for(int i = 0; i < tilePosition.Length; i++)
		{
			// Positions equal to (0, 0) are padding from unused slots; the fetch never sends that
			// cell anyway.
			if(tilePosition[i] == Vector2.zero) continue;

			try
            {
				// Convert.ToUInt32 throws OverflowException for a long outside the uint range;
				// that is a SystemException, so the cell falls back to blank base and empty
				// object.
				this.map[floor].SetTileData(tilePosition[i], Convert.ToUInt32(tileData[i]));
				uint floorData = Convert.ToUInt32(floorTileData[i]);
				this.floorObjectLayer[floor].SetTileData(tilePosition[i], floorData);
				
				localTileData.SetData(floorData);
				if(localTileData.tileId != Tileset.k_TileId_Empty)
				{
					int assetId = this.floorObjectLayer[floor].Tileset.Tiles[localTileData.tileId].paramContainer.GetIntParam(Definitions.kTileToAsset, -1);
					
					if(assetId != -1)
					{
                        ObjectAsset itemAsset = items.Item(assetId);

                        // continue only skips the object sync for this cell; the tile data has
                        // already been written.
                        if(itemAsset == null || itemAsset.prefab == null || itemAsset.NoObjectLoad) continue;

						Objects item = this.world.FindObjectByPosition(tilePosition[i], -1);
						if(itemAsset.Seed && item is PlantObject)//Plant data comes in mp here
						{
							((PlantObject)item).SyncStage(extra[i]);
						}
					}
				}
			}
			catch(SystemException)
			{
				this.map[floor].SetTileData(tilePosition[i], blankData);
				this.floorObjectLayer[floor].SetTileData(tilePosition[i], emptyData);
				continue;
			}
		}

		this.map[floor].UpdateMeshImmediate();
		this.floorObjectLayer[floor].UpdateMeshImmediate();
	}

	/// <summary>
	/// Rebuilds a floor on a client from the master's seed and object list. Map state is reset
	/// without a floor change, both layers are cleared, the base is generated and drawn without a
	/// mesh update, and the objects are then applied.
	/// </summary>
	public void SetFetchedWorld(int seed, int floor, Vector2[] objectPosition, long[] objectData)
	{
		this.Reset(false);
		this.world.Reset(false);

		this.ClearMap();
		this.ClearFloorMap();
		
		this.loaded[floor] = true;
		this.currentFloor = floor;
		this.seed = seed;

		MapData mapData = this.mapGen.GenerateMap(floor, seed);
		this.DrawMap(mapData.tileMap, mapData.brushType, Vector2.zero, floor, false, false);

        TileData localTileData = new TileData();
        localTileData.brushId = (int)BrushType.Blank;
        uint blankData = localTileData.BuildData();

        localTileData.SetData(65535);
        localTileData.tileId = (int)MapFloorObjectTile.HoleUp;
        uint holeData = localTileData.BuildData();

        localTileData.SetData(65535);
        localTileData.tileId = (int)MapFloorObjectTile.HoleDown;
        
        uint holeDownData = localTileData.BuildData();

        localTileData.SetData(65535);
		for(int i = 0; i < objectPosition.Length; i++)
		{
			if(objectPosition[i] != Vector2.zero)
			{
				uint spawnData = Convert.ToUInt32(objectData[i]);
				this.floorObjectLayer[floor].SetTileData(objectPosition[i], spawnData);
				localTileData.SetData(spawnData);
				if(localTileData.tileId != Tileset.k_TileId_Empty)
				{
					int assetId = this.floorObjectLayer[floor].Tileset.Tiles[localTileData.tileId].paramContainer.GetIntParam(Definitions.kTileToAsset, -1);
						
					if(assetId != -1)
					{
						int x = (int)objectPosition[i].x;
						int z = (int)objectPosition[i].y;

						ObjectAsset itemAsset = items.Item(assetId);

                        // Assets with no prefab, or with NoObjectLoad, are not spawned. A wall
                        // tile just blanks its base cell, and a hole on floor 0 or 1 opens the
                        // base on both floors and writes the opposite hole on the other floor.
                        if(itemAsset.prefab == null || itemAsset.NoObjectLoad)
						{
							bool asResource = itemAsset is ResourceAsset;
							if(itemAsset.WallTile)
							{
								this.map[floor].SetTileData(x, z, blankData);
							}
							else if(floor == 0 && asResource && itemAsset.Asset<ResourceAsset>().tileId == MapFloorObjectTile.HoleDown)
							{
								this.map[0].SetTileData(x, z, blankData);
								this.map[1].SetTileData(x, z, blankData);
	                    		this.floorObjectLayer[1].SetTileData(x, z, holeData);
							}

							else if(floor == 1 && asResource && itemAsset.Asset<ResourceAsset>().tileId == MapFloorObjectTile.HoleUp)
							{
								this.map[0].SetTileData(x, z, blankData);
								this.map[1].SetTileData(x, z, blankData);
	                    		this.floorObjectLayer[0].SetTileData(x, z, holeDownData);
							}
						}
						else
						{
							// Assets with a prefab are spawned through LoadObject and the cell
							// under them is blanked.
							this.LoadObject(x, z, itemAsset, false, floor, false);
							this.map[floor].SetTileData(x, z, blankData);
						}

					}
				}
			}
		}

        // Floors 0 and 1 both get their base meshes rebuilt, because the hole pairs above write to
        // both.
        if(floor == 0 || floor == 1)
        {
            this.map[1].UpdateMeshImmediate();
            this.map[0].UpdateMeshImmediate();
        }
        else
        {   
		    this.map[floor].UpdateMeshImmediate();
        }

		this.floorObjectLayer[floor].UpdateMeshImmediate();
	}

	/// <summary>
	/// Client request for chunk data around a cell; the master client never asks. Chunk coordinates
	/// use integer division, so cell (37, 12) is chunk (3, 1).
	/// </summary>
	public void LoadChunkData(int x, int y, int floor, bool single = false)
	{
		if(PhotonNetwork.isMasterClient) return;

		int _x = x / 10;
		int _z =  y / 10;

		if(!single)
		{
			// Each neighbour is flagged only the first time it is checked, since NeedToLoadChunk
			// marks it as loaded; neighbours outside the grid come back false.
			chunksToFetch[0] = this.NeedToLoadChunk(0, floor, _x - 1, _z +1);
			chunksToFetch[1] = this.NeedToLoadChunk(1, floor, _x, _z +1);
			chunksToFetch[2] = this.NeedToLoadChunk(2, floor, _x + 1, _z +1);


			chunksToFetch[3] = this.NeedToLoadChunk(3, floor, _x - 1, _z);
			chunksToFetch[4] = this.NeedToLoadChunk(4, floor, _x, _z);
			chunksToFetch[5] = this.NeedToLoadChunk(5, floor, _x + 1, _z);


			chunksToFetch[6] = this.NeedToLoadChunk(6, floor, _x - 1, _z - 1);
			chunksToFetch[7] = this.NeedToLoadChunk(7, floor, _x, _z - 1);
			chunksToFetch[8] = this.NeedToLoadChunk(8, floor, _x + 1, _z - 1);
		}
		else
		{
			// Single mode asks only for the centre chunk, whatever chunkLoaded says.
			chunksToFetch[0] = false;
			chunksToFetch[1] = false;
			chunksToFetch[2] = false;


			chunksToFetch[3] = false;
			chunksToFetch[4] = true;
			chunksToFetch[5] = false;


			chunksToFetch[6] = false;
			chunksToFetch[7] = false;
			chunksToFetch[8] = false;
		}

		bool anyChunks = false;
		// The request goes out only if at least one flag is set.
		for(int i = 0; i < chunksToFetch.Length; i++)
		{
			if(chunksToFetch[i])
			{
				anyChunks = true;
				break;
			}
		}


		if(anyChunks)
		{
			GameController.instance.multiplayer.FetchChunkFromMaster(this.CurrentFloor, _x, _z, chunksToFetch);
		}
	}

	/// <summary>
	/// Returns true only on the first call for a chunk and marks it at once. Coordinates outside
	/// the array throw, which is caught and answered with false.
	/// </summary>
	private bool NeedToLoadChunk(int pos, int floor, int x, int y)
	{
        try
        {
		    bool value = !this.chunkLoaded[floor, x, y];
		    this.chunkLoaded[floor, x, y] = true;

		    return value;
        }
        catch
        {
            return false;
        }
	}

	#endregion


	#region Generation Calls

	/// <summary>
	/// Starts a new world session: all floors are marked unloaded, every chunk flag is cleared and
	/// every floor container is switched on. _GenerateMap then runs as a coroutine with
	/// GeneratingMap set.
	/// </summary>
	public void Init()
	{
		this.ResetBounds();
		
		for(int i = 0; i < this.Floors; i++)
		{
			this.loaded[i] = false;
			for(int chunkX = 0; chunkX < chunks; chunkX++)
			{
				for(int chunkZ = 0; chunkZ < chunks; chunkZ++)
				{
					this.chunkLoaded[i, chunkX, chunkZ] = false;
				}
			}

			this.floorContainer[i].SetActive(true);
		}

		this.currentFloor = 0;
		this.GeneratingMap = true;
		Timing.RunCoroutine(this._GenerateMap());
	}

	public void ResetBounds()
	{
		GameController.instance.camera.SetBounds(this.myTransform.position.x - 1.5f, this.myTransform.position.x + (this.map[0].GridWidth) - 0.15f, this.myTransform.position.y - 1.5f, this.myTransform.position.y + this.map[0].GridHeight + 1.5f);	
	}

	/// <summary>
	/// Camera bounds here are exactly the tilemap's rectangle, with no margins.
	/// </summary>
	public void InitArena()
	{
		GameController.instance.camera.SetBounds(this.arenaWaitingArea.transform.position.x, this.arenaWaitingArea.transform.position.x + (this.arenaWaitingArea.GridWidth), this.arenaWaitingArea.transform.position.y, this.arenaWaitingArea.transform.position.y + this.arenaWaitingArea.GridHeight);
	}

	public void InitPVPArena()
	{
		GameController.instance.camera.SetBounds(this.pvpArenaWaitingArea.transform.position.x, this.pvpArenaWaitingArea.transform.position.x + (this.pvpArenaWaitingArea.GridWidth), this.pvpArenaWaitingArea.transform.position.y, this.pvpArenaWaitingArea.transform.position.y + this.pvpArenaWaitingArea.GridHeight);
	}

	public void InitDungeon()
	{
		GameController.instance.camera.SetBounds(this.dungeonWaitingArea.transform.position.x, this.dungeonWaitingArea.transform.position.x + (this.dungeonWaitingArea.GridWidth), this.dungeonWaitingArea.transform.position.y, this.dungeonWaitingArea.transform.position.y + this.dungeonWaitingArea.GridHeight);
	}

	/// <summary>
	/// Entering the arena also clears all world objects.
	/// </summary>
	public void EnterArena()
	{
		GameController.instance.camera.SetBounds(this.arenaMap.transform.position.x, this.arenaMap.transform.position.x + (this.arenaMap.GridWidth), this.arenaMap.transform.position.y, this.arenaMap.transform.position.y + this.arenaMap.GridHeight);
		
		GameController.instance.world.ClearObjects();
	}

	/// <summary>
	/// With resetFloor true, the current floor stays loaded and ChangeFloor moves the player from
	/// it to floor 0. With false, every floor is marked unloaded and no floor change happens. Chunk
	/// flags are cleared in both cases.
	/// </summary>
	public void Reset(bool resetFloor = true)
	{
		for(int i = 0; i < this.Floors; i++)
		{
			if(i != this.CurrentFloor || !resetFloor)
			{
				this.loaded[i] = false;
			}

			for(int chunkX = 0; chunkX < chunks; chunkX++)
			{
				for(int chunkZ = 0; chunkZ < chunks; chunkZ++)
				{
					this.chunkLoaded[i, chunkX, chunkZ] = false;
				}
			}
		}

		if(resetFloor)
		{
			this.ChangeFloor(Vector2.zero, this.CurrentFloor, 0);
		}
	}

	/// <summary>
	/// Clearing also resets MaxGridX and MaxGridY to Width - 1 and Height - 1 on each floor.
	/// </summary>
	public void ClearMap()
	{
		for(int i = 0; i < this.Floors; i++)
		{
			this.map[i].ClearMap();
			this.map[i].MaxGridX = this.Width - 1;
			this.map[i].MaxGridY = this.Height - 1;
			this.map[i].UpdateMeshImmediate();
		}
	}

	public void ClearFloorMap()
	{
		for(int i = 0; i < this.Floors; i++)
		{
			this.floorObjectLayer[i].ClearMap();
			this.floorObjectLayer[i].MaxGridX = this.Width - 1;
			this.floorObjectLayer[i].MaxGridY = this.Height - 1;
			this.floorObjectLayer[i].UpdateMeshImmediate();
		}
	}

	/// <summary>
	/// Draws floor 0 from a given seed with no loading, resources or flags.
	/// </summary>
	public void GenMapTest(int seed)
	{
		MapData mapData = this.mapGen.GenerateMap(0, seed);
		this.DrawMap(mapData.tileMap, mapData.brushType, Vector2.zero, 0, false, true);
	}
    /// <summary>
    /// Waits a frame, clears both layers, waits 0.25 seconds (0.01 x 25) and then tries Load. When
    /// nothing is found, a new seed in 0..99 is drawn and floors 0 and 1 are generated.
    /// GenerateMapData then spawns objects, and GeneratingMap is cleared last.
    /// </summary>
    private IEnumerator<float> _GenerateMap()
    {
    	float delayTime = 0.01f;
		yield return 0;
		this.ClearMap();
		this.ClearFloorMap();
		yield return Timing.WaitForSeconds(delayTime * 25);

		if(!this.Load())
    	{
			this.loaded[0] = true;
	    	
    		this.seed = this.Random(0, 100);
    		
	    	MapData mapData = this.mapGen.GenerateMap(0, this.seed);
	    	this.DrawMap(mapData.tileMap, mapData.brushType, Vector2.zero, 0, false, true);
	    	
	    	this.loaded[1] = true;
	    	
	    	mapData = this.mapGen.GenerateMap(1, this.seed);
	    	this.DrawMap(mapData.tileMap, mapData.brushType, Vector2.zero, 1, false, true);
	    	yield return 0;
    	}
    	else
    	{
    		yield return 0;
    	}
		
		this.GenerateMapData();
		yield return 0;

		this.GeneratingMap = false;
    }

    /// <summary>
    /// Spawns saved world objects and units when world.Load returns data. Otherwise it rolls fresh
    /// resources for floors 1 and 0.
    /// </summary>
    private void GenerateMapData()
	{
		List<WorldObjectSaveData> data = this.world.Load();
		TileData localTileData = new TileData();
		localTileData.brushId = (int)BrushType.Blank;
        uint blankData = localTileData.BuildData();

        this.idValidationCheck.Clear();

		if(data != null)
		{
        	this.loaded[this.CurrentFloor] = true;
			bool hasWalls = false;
			for(int i = 0, length = data.Count; i < length; i++)
			{
				ObjectAsset asset = this.items.Item(data[i].objectAssetId);
				
				if(asset != null)
				{
					if(asset is MachineAsset)
					{
						// Machines sharing an instanceId are treated as duplicates. The extra copy
						// is erased from its floor's object layer rather than spawned, and the
						// account is flagged for validation.
						if(this.idValidationCheck.Contains(data[i].instanceId))
						{
							if(!GameController.instance.validateAccount)
							{
								GameController.instance.validateAccount = true;
							}

		                    MyAnalytics.LogEvent("MAP DUPLICATE ITEM " + asset.id, "xBUG");
		                    this.floorObjectLayer[data[i].floor].Erase((int)data[i].position.x, (int)data[i].position.y);
							continue;
						}

						this.idValidationCheck.Add(data[i].instanceId);
					}

					// A saved object standing on a non-walkable base cell gets that cell blanked,
					// so the object sits on open ground.
					localTileData.SetData(this.map[data[i].floor].GetTileData(data[i].position));
					if(!TilesetHelpers.WalkableBrush(localTileData.brushId))
					{
						hasWalls = true;

						this.map[data[i].floor].SetTileData(data[i].position, blankData);
					}

					// Ids that are not item assets are tried as unit assets and spawned as units.
					Objects item = this.LoadObject((int)data[i].position.x, (int)data[i].position.y, asset, false, data[i].floor, true);
					item.Load(data[i].instanceId);
				}
				else
				{
					asset = this.world.unitAssetList.Item(data[i].objectAssetId);
					if(asset != null)
					{
						Unit item = this.SpawnUnit(data[i].position.x, data[i].position.y, asset, data[i].floor);
						item.Load(data[i].instanceId);
					}
				}
			}

			// Only the current floor's meshes are rebuilt here, with the non-immediate UpdateMesh.
			if(hasWalls)
			{
				this.map[(int)this.currentFloor].UpdateMesh();
			}

			this.floorObjectLayer[this.CurrentFloor].UpdateMesh();
		}
		else
		{
        	// Floor 1 resources are rolled before floor 0. A HoleDown rolled on floor 0 then
        	// overwrites floor 1's cell with a blank base and a HoleUp object.
        	this.LoadFloorResources(1);

			localTileData.SetData(65535);
			localTileData.tileId = (int)MapFloorObjectTile.HoleUp;
	        uint holeData = localTileData.BuildData();

    		for(int i = 0; i < this.map[0].GridWidth; i++)
			{
				for(int j = 0; j < this.map[0].GridHeight; j++)
				{
					uint mapData = this.map[0].GetTileData(i,j);
					this.tileData.SetData(mapData);
					// Base cells are read from floor 0 and rolled with spawns[0]; the resulting
					// object tiles are written to the current floor's object layer.
					if(TilesetHelpers.BrushHaveResource(this.tileData.brushId))
					{
						ResourceAsset asset = this.spawnList.spawns[0].RollResourceForBrush(this.tileData.brushId) as ResourceAsset;
						
						if(asset == null) continue;
						
						this.tileData.SetData(65535);

						this.tileData.tileId = asset.TileId;

						this.CurrentMapFloorObject.SetTileData(i, j, this.tileData.BuildData());

						if(asset.tileId == MapFloorObjectTile.HoleDown)
						{	
							this.map[1].SetTileData(i, j, blankData);
    	            		this.floorObjectLayer[1].SetTileData(i, j, holeData);
						}
					}
				}
			}

			this.map[1].UpdateMesh();
    		this.floorObjectLayer[1].UpdateMesh();
        	this.CurrentMapFloorObject.UpdateMesh();
		}
	}

	/// <summary>
	/// Regrowth runs only at DeepNight and only outside a multiplayer room.
	/// </summary>
	private void RegenResources(TimeController.TimeState state)
	{
		if(state == TimeController.TimeState.DeepNight && !GameController.instance.multiplayer.inRoom)
		{
			Timing.RunCoroutine(this._RegenResources());
		}
	}

	/// <summary>
	/// Tries up to 25 random cells in the player's current chunk and places at most 3 resources on
	/// empty object cells whose brush allows them. Rolls that give HoleDown are skipped.
	/// </summary>
	private void RegenCurrentChunk()
	{
		if(GameController.instance.player == null) return;
		
		// Chunk origin: the cast comes first, so x = 37.6 gives 37 / 10 * 10 = 30, and the random
		// cells span 30 to 39.
		int chunkX = (int)GameController.instance.player.MyPosition.x / 10 * 10;
		int chunkZ = (int)GameController.instance.player.MyPosition.y / 10 * 10;

		int limit = 25;

		int count = 0;
		TileData floorObjects = new TileData();
		TileData localTileData = new TileData();
		while(limit > 0)
		{
			limit--;

			int x = this.Random(chunkX, chunkX + 10);
			int z = this.Random(chunkZ, chunkZ + 10);

			localTileData.SetData(this.map[this.CurrentFloor].GetTileData(x, z));
			floorObjects.SetData(this.floorObjectLayer[this.CurrentFloor].GetTileData(x, z));

			if(floorObjects.tileId == Tileset.k_TileId_Empty &&
				TilesetHelpers.BrushHaveResource(localTileData.brushId))
			{
				ResourceAsset asset = this.spawnList.spawns[this.CurrentFloor].RollResourceForBrush(localTileData.brushId) as ResourceAsset;
				
				if(asset == null) continue;

				if(asset.tileId != MapFloorObjectTile.HoleDown)
				{
					floorObjects.SetData(65535);

					floorObjects.tileId = asset.TileId;

					this.floorObjectLayer[this.CurrentFloor].SetTileData(x, z, floorObjects.BuildData());

					count++;
				}
			}

			if(count >= 3) break;
		}
	}

    /// <summary>
    /// Regrows the current floor: first the player's chunk, then, unless the floor already holds
    /// 700 or more objects, up to 50 changes over at most 1000 random tries.
    /// </summary>
    private IEnumerator<float> _RegenResources()
    {
        yield return 0;
		this.RegenCurrentChunk();
		yield return 0;

		TileData floorObjects = new TileData();
		int count = 0;

		int floor = this.CurrentFloor;
		for(int x = 0; x < this.Width; x++)
		{
			for(int z = 0; z < this.Height; z++)
			{
				floorObjects.SetData(this.floorObjectLayer[floor].GetTileData(x, z));
				if(floorObjects.tileId != Tileset.k_TileId_Empty) count++;
			}
		}
		
		if(count >= 700)
		{
			yield break;
        }

		count = 0;

		int limit = 0;

		TileData localTileData = new TileData();
		bool mapRefresh = false;
		while(count < 50 && limit < 1000)
		{
			// Cells within 14 of any edge are never picked; with a width of 200 the range is 14 to
			// 185.
			int x = this.Random(14, this.Width - 14);
			int z = this.Random(14, this.Height - 14);

			// In this loop floorObjects holds the base cell and localTileData the object cell.
			floorObjects.SetData(this.map[floor].GetTileData(x, z));
			localTileData.SetData(this.floorObjectLayer[floor].GetTileData(x, z));
			
			Vector2 regenPos = new Vector2(x, z);
			if(localTileData.tileId == Tileset.k_TileId_Empty && 
				TilesetHelpers.BrushHaveResource(floorObjects.brushId) &&
				GameController.instance.player.MyRoundedPosition != regenPos)
			{
				// On floor 0 some brushes change into another brush instead of growing an object.
				// A target of -1 means no change and does not count.
				if(floor == 0 && TilesetHelpers.BrushTileWillRegen(floorObjects.brushId))
				{
					localTileData.SetData(65535);
					localTileData.brushId = TilesetHelpers.BrushTileWillRegenTo(floorObjects.brushId);
					if(localTileData.brushId != -1)
					{
						mapRefresh = true;
						this.map[floor].SetTileData(x, z, localTileData.BuildData());
						count++;
					}
				}
				else
				{
					ResourceAsset asset = this.spawnList.spawns[floor].RollResourceForBrush(floorObjects.brushId) as ResourceAsset;
					
					// A null roll still uses up one try.
					if(asset == null) { limit++; continue; }

					if(asset.tileId != MapFloorObjectTile.HoleDown)
					{
						localTileData.SetData(65535);

						localTileData.tileId = asset.TileId;

						this.floorObjectLayer[floor].SetTileData(x, z, localTileData.BuildData());

						count++;
					}
				}
			}
			limit++;
		}

		if(mapRefresh)
		{
			this.map[floor].UpdateMeshImmediate();
		}
		this.floorObjectLayer[floor].UpdateMeshImmediate();

		yield return 0;
    }

	/// <summary>
	/// Writes each entry of brush as the base brush at index i with tileId 0, skipping the excluded
	/// cell. The mesh is rebuilt only when draw is true, immediately when immediateUpdate is set.
	/// </summary>
	public void DrawMap(TypeTile[] map, BrushType[] brush, Vector2 exclude, int floor = 0, bool immediateUpdate = false, bool draw = true)
	{
		this.tileData = new TileData();
		exclude = this.CurrentMap.GetMapPosition(exclude);
		// An exclude position that maps to (0, 0) means no exclusion, so cell (0, 0) can never be
		// excluded.
		int excludeX = exclude == Vector2.zero ? -1 : (int)exclude.x;
		int excludeZ = exclude == Vector2.zero ? -1 : (int)exclude.y;

        TileData localTileData = new TileData();
        bool playerInGame = GameController.instance.multiplayer.inRoom;
      	localTileData.tileId = (int)MapFloorObjectTile.HoleUp;
      	uint pitUp = localTileData.BuildData();

      	localTileData.SetData(65535);
      	localTileData.tileId = (int)MapFloorObjectTile.HoleDown;
        uint pitDown = localTileData.BuildData();

		for(int i = 0; i < map.Length; i++)
		{
			// Same index split as elsewhere: x = i % width, z = i / height, taken from the current
			// floor's tilemap.
			int x = i % this.CurrentMap.GridWidth;
			int z = Mathf.FloorToInt(i / this.CurrentMap.GridHeight);

			if(excludeX == x && excludeZ == z)
			{
				continue;
			}
			
			//Dont overwirte fetched pit logos
			if(playerInGame)
			{
				uint objectData = this.floorObjectLayer[floor].GetTileData(x, z);
				if(objectData == pitUp || objectData == pitDown)
				{
					continue;
				}
			}

			this.tileData.tileId = 0;
			this.tileData.brushId = (int)brush[i];

			this.map[floor].SetTileData(x, z, this.tileData.BuildData());
		}

		if(draw)
		{
			if(immediateUpdate)
			{
				this.map[floor].UpdateMeshImmediate();
			}
			else
			{
				this.map[floor].UpdateMesh();
			}
		}
	}

	#endregion

	/// <summary>
	/// Returns a float random based on min and max.
	/// </summary>
	/// <returns>The <see cref="System.Single"/>.</returns>
	/// <param name="min">Minimum.</param>
	/// <param name="max">Max.</param>
	public float RandomF(float min, float max)
	{
		return UnityEngine.Random.Range(min, max);
	}

	/// <summary>
	/// UnityEngine.Random.Range with ints excludes max, so Random(0, 100) gives 0 to 99.
	/// </summary>
	public int Random(int min, int max)
	{
		return UnityEngine.Random.Range(min, max);
	}

    /// <summary>
    /// In arena, dungeon or PvP arena modes a fixed start is returned. Otherwise random cells are
    /// tried up to 10001 times, and if none is spawnable the last random cell is returned anyway.
    /// </summary>
    public Vector2 FindSpawnLocation(int floor = -1)
    {
        if(GameController.instance.multiplayer.Arena)
        {
            return this.arenaStartPosition;
        }
        else if(GameController.instance.multiplayer.Dungeon)
        {
            return this.dungeonStartPosition;
        }
		else if(GameController.instance.multiplayer.PVPArena)
		{
			return this.pvpArenaStartPosition;
		}

		if(floor == -1) floor = this.CurrentFloor;

		Vector2 position = new Vector2(this.Random(0, this.Width), this.Random(0, this.Height));
		if(Spawnable(position, floor))
		{
			return position;
		}

		int count = 0;

		do
		{
			position = new Vector2(this.Random(0, this.Width), this.Random(0, this.Height));
			count++;
		}while(!Spawnable(position, floor) && count < 10000);

		return position;
    }

    /// <summary>
    /// In a room the unit is created as a network scene object carrying [floor, position]; offline
    /// it comes from the pool. Either way it is parented to its floor and onUnitSpawned is raised.
    /// </summary>
    public Unit SpawnUnit(float x, float y, ObjectAsset unitAsset, int floor = -1)
    {
        Vector2 position = new Vector2(x, y);
		
		floor = floor == -1 ? this.CurrentFloor : floor;
		GameObject obj = null;
		this.spawnSyncData[0] = floor;
		this.spawnSyncData[1] = position;
		if(GameController.instance.multiplayer.inRoom)
		{
			obj = PhotonNetwork.InstantiateSceneObject(unitAsset.prefab.name, position, Quaternion.identity, 0, this.spawnSyncData);
		}
		else
		{
			obj = FastPoolManager.GetPool(unitAsset.id, unitAsset.prefab, true).FastInstantiate();
		}

		Unit item = obj.GetComponent<Unit>();
		item.MyTransform.SetParent(this.floorContainer[floor].transform, false);
		item.InitUnit(position, new ItemProperties(), false, floor);
        
        if(this.onUnitSpawned != null)
        {
            this.onUnitSpawned.Invoke(position, item);
        }

        return item;
    }

	/// <summary>
	/// Clears the cell on the floor below (floor + 1), removes any object there, and places stairs
	/// up after a short delay. This gives the removed object's collider time to go before the
	/// placement check. The floor below is switched on only for the raycast, as in RemoveStairs,
	/// and left as it was. It returns false on the deepest floor.
	/// </summary>
	public bool PlaceStairs(Vector2 pos, int floor)
	{
		int floorUp = floor + 1;
		if(floorUp < this.Floors)
		{
			TileData localTileData = new TileData();
			localTileData.brushId = (int)BrushType.Blank;
			uint blankData = localTileData.BuildData();

			this.map[floorUp].SetTileData(pos, blankData);
        	this.map[floorUp].UpdateMeshImmediate();

        	this.floorObjectLayer[floorUp].Erase(pos);
 	       	this.floorObjectLayer[floorUp].UpdateMeshImmediate();
 	       	
			bool active = this.floorContainer[floorUp].activeSelf;
			this.floorContainer[floorUp].SetActive(true);
			this.RemoveObjectAtPosition(pos, floorUp);
			this.floorContainer[floorUp].SetActive(active);

			Timing.RunCoroutine(this._PlaceIn(pos, this.stairsUpAsset, false, floorUp));        	 
			return true;
		}

		return false;
	}

	/// <summary>
	/// Switches floorCheck's container on so colliders exist for a 0.15-unit downward ray. It kills
	/// stairsUpAsset objects when removeUp is set, or asset id 309 objects otherwise, and then
	/// leaves the container switched off whatever it was before.
	/// </summary>
	public void RemoveStairs(Vector2 pos, int floorCheck, bool removeUp)
	{
		
		this.floorContainer[floorCheck].SetActive(true);
		int count = Physics2D.RaycastNonAlloc(pos, Vector2.down, this.collisionHits, 0.15f, this.objectsCollisonMask);
		if(count > 0)
		{
			for(int i = 0; i < count; i++)
			{
				Objects obj = this.collisionHits[i].collider.GetComponent<Objects>();
				if(removeUp)
				{
					if(obj != null && obj.CurrentFloor == floorCheck && obj.asset == this.stairsUpAsset)
					{
						obj.Dead(false);
					}
				}
				else
				{
					if(obj != null && obj.CurrentFloor == floorCheck && obj.asset.id == 309)
					{
						obj.Dead(false);
					}
				}
			}
		}

		this.floorContainer[floorCheck].SetActive(false);
	}

	/// <summary>
	/// Kills every hit object on floorCheck; the caller must have that floor's container active or
	/// the ray finds nothing.
	/// </summary>
	private void RemoveObjectAtPosition(Vector2 pos, int floorCheck)
	{
		int count = Physics2D.RaycastNonAlloc(pos, Vector2.down, this.collisionHits, 0.15f, this.objectsCollisonMask);
		if(count > 0)
		{
			for(int i = 0; i < count; i++)
			{
				Objects obj = this.collisionHits[i].collider.GetComponent<Objects>();
				if(obj != null && obj.CurrentFloor == floorCheck)
				{
					obj.Dead(false);
				}
			}
		}
	}

	/// <summary>
	/// After 0.05 seconds it places stairsUpAsset with the object checks applied.
	/// </summary>
	private IEnumerator<float> _PlaceIn(Vector3 pos, ObjectAsset itemAsset, bool seed, int floor)
	{
		yield return Timing.WaitForSeconds(.05f);
		this.PlaceObject(pos, this.stairsUpAsset, false, floor, true, true);
	}

	/// <summary>
	/// Places an item on the map.
	/// </summary>
	/// <param name="pos">Position</param>
	/// <param name="itemAsset">Added worldObjects/returns false if problem</param>
	public bool PlaceObject(Vector3 pos, ObjectAsset itemAsset, bool seed = false, int floor = -1, bool objectCollisionFloorCheck = false, bool mine = true)
	{
        // Steps: resolve the floor, snap to a cell, check brush and occupancy unless seed is set,
        // apply the per-asset rules for ids 581 and 309, spawn from the pool, raise
        // onObjectPlaced, and write the object tile.
        floor = floor == -1 ? this.CurrentFloor : floor;
		pos = this.map[floor].GetMapPosition(pos);

        //Check if tile is compatable and there are no other items in it
        if(seed)
        {
		}
		else
		{
			if(!TilesetHelpers.CanPlaceItemOnTileBrush(this.GetTileBrush(pos, floor)) || 
				!this.TileIsFreeFromObjects(pos, false, floor))
			{
				return false;
			}
		}
		// Asset 581 is refused while world.ResStone exists and whenever the current floor is not
		// 0.
		if(itemAsset.id == 581)
		{
			if(this.world.ResStone != null)
			{
				GameController.instance.hud.ui_Message.Show(Translations.kResStoneCap, true);
				return false;
			}
			if(this.CurrentFloor != 0)
			{
				GameController.instance.hud.ui_Message.Show(Translations.kCantDoThat, true);
				return false;
			}
		}
		// Asset 309 is refused on the last floor, since PlaceStairs needs the floor below it.
		if(itemAsset.id == 309 && this.currentFloor + 1 >= this.Floors)
		{
			GameController.instance.hud.ui_Message.Show(Translations.kCantPlace, true);
			return false;
		}
        
		GameObject obj = this.world.AddPool(FastPoolManager.GetPool(itemAsset.id, itemAsset.prefab, true), itemAsset.DestroyPool).FastInstantiate();
		Objects item = obj.GetComponent<Objects>();
		item.MyTransform.SetParent(this.floorContainer[floor].transform, false);
		item.InitPlaced(pos, new ItemProperties(), true, floor, mine);
	
        if(this.onObjectPlaced != null)
        {
            this.onObjectPlaced.Invoke(pos, item, false);
        }

        if(itemAsset.id == 309)
        {
            this.PlaceStairs(pos, floor);
        }

        // Only a mapObjectTileId above 0 writes an object tile.
        if(itemAsset.mapObjectTileId > 0)
        {
            TileData floorObjects = new TileData();
            floorObjects.tileId = (int)itemAsset.mapObjectTileId;
            this.floorObjectLayer[floor].SetTileData(pos, floorObjects.BuildData());
            
            this.floorObjectLayer[floor].UpdateMesh();
        }
		
		return true;
	}

    /// <summary>
    /// Erases the object tile only when its asset parameter matches assetId, so a different object
    /// in that cell is kept.
    /// </summary>
    public void ClearMapObjectTile(Vector2 pos, int floor, int assetId)
    {
        Tile tile = this.floorObjectLayer[floor].GetTile(pos);
        if(tile != null && tile.paramContainer.GetIntParam(Definitions.kTileToAsset, -1) == assetId)
        {
            this.floorObjectLayer[floor].Erase(pos);
            this.floorObjectLayer[floor].UpdateMesh();
        }
    }
    
    /// <summary>
    /// Pooled loot is parented to its floor, given the quantity and announced through
    /// onObjectSpawned.
    /// </summary>
    public void LootSpawn(Vector3 pos, ObjectAsset itemAsset, bool delay = true, int floor = -1, int quantity = 1)
	{
		GameObject obj = this.world.AddPool(FastPoolManager.GetPool(itemAsset.id, itemAsset.prefab, true), itemAsset.DestroyPool).FastInstantiate();
		Objects item = obj.GetComponent<Objects>();
		
		floor = floor == -1 ? this.CurrentFloor : floor;
		item.MyTransform.SetParent(this.floorContainer[floor].transform, false);
		item.InitLootable(pos, new ItemProperties(), delay, floor);
		item.Quantity = quantity;
		
      	if(this.onObjectSpawned != null)
        {
            this.onObjectSpawned.Invoke(pos, item);
        }
      }

	/// <summary>
	/// Spawns a saved or fetched object at an exact cell and raises onObjectPlaced with load set to
	/// true. An object tile is written whenever mapObjectTileId is 0 or more.
	/// </summary>
	private Objects LoadObject(int x, int z, ObjectAsset itemAsset, bool delay = false, int floor = -1, bool mine = true)
	{
		Vector2 position = new Vector2(x, z);

		GameObject obj = this.world.AddPool(FastPoolManager.GetPool(itemAsset.id, itemAsset.prefab, true), itemAsset.DestroyPool).FastInstantiate();
		Objects item = obj.GetComponent<Objects>();
		
		floor = floor == -1 ? this.CurrentFloor : floor;
		item.MyTransform.SetParent(this.floorContainer[floor].transform, false);
		item.InitPlaced(position, new ItemProperties(), delay, floor, mine);

        if(this.onObjectPlaced != null)
        {
            this.onObjectPlaced.Invoke(position, item, true);
        }

        if((int)itemAsset.mapObjectTileId > -1)
		{
		    TileData localTileData = new TileData();
		    localTileData.tileId = (int)itemAsset.mapObjectTileId;
		    this.floorObjectLayer[floor].SetTileData(x, z, localTileData.BuildData());	
		}

        return item;
	}

    /// <summary>
    /// The copy is dropped at to on the current floor with the slot's properties.
    /// </summary>
    public void SpawnItemCopy(InventorySlot slot, Vector2 from, Vector2 to, bool delay = false)
	{
	    GameObject obj = this.world.AddPool(FastPoolManager.GetPool(slot.item.id, slot.item.prefab, true), slot.item.DestroyPool).FastInstantiate();
		Objects item = obj.GetComponent<Objects>();
		
		item.MyTransform.SetParent(this.floorContainer[this.CurrentFloor].transform, false);

		item.InitLootable(to, slot.properties, delay, this.CurrentFloor);
        
        if(this.onObjectSpawned != null)
        {
            this.onObjectSpawned.Invoke(to, item);
        }
    }

	/// <summary>
	/// Activates only the current floor's container
	/// </summary>
	public void CurrentFloorSet()
	{
		for(int i = 0; i < this.map.Length; i++)
		{
			if(this.CurrentFloor == i)
			{
				this.floorContainer[i].SetActive(true);
			}
			else
			{
				this.floorContainer[i].SetActive(false);
			}
		}
	}

    /// <summary>
    /// In a room only the master may change floors, never in SurvivalPVP, and every other player
    /// must be within 7 units (squared distance up to 49). The cooldown check applies offline too.
    /// </summary>
    private bool CanFloorChange(Vector2 pos)
    {
        if(GameController.instance.multiplayer.inRoom)
        {
            if(!GameController.instance.multiplayer.IsMaster)
            {
                GameController.instance.hud.ui_Message.Show(Translations.kMasterChangeFloor, true);
            
                return false;
            }

			if(GameController.instance.multiplayer.SurvivalPVP)
			{
				GameController.instance.hud.ui_Message.Show(Translations.kPVPChangeFloor, true);
				
				return false;
			}

            PhotonPlayer[] players = PhotonNetwork.otherPlayers;
            for(int i = 0; i < players.Length; i++)
            {
                if(Vector2.SqrMagnitude(((PlayerController)players[i].TagObject).MyPosition - pos) > 7 * 7)
                {
                    GameController.instance.hud.ui_Message.Show(Translations.kEveryoneMustBeNearBy, true);
                
                    return false;
                }
            }
        }


		if(this.floorChangeCoolDown) return false;

        return true;
    }

	private IEnumerator<float> _FloorChangeCoolDown()
	{
		floorChangeCoolDown = true;
		
		yield return Timing.WaitForSeconds(2.5f);

		floorChangeCoolDown = false;
	}

	/// <summary>
	/// The quest gate is checked before the floor below is known to exist; past the last floor
	/// nothing happens.
	/// </summary>
	public void GoDown(Vector2 pos)
	{
		if(!this.CanFloorChange(pos)) return;
		

		if(GameController.instance.quest.CanGoDownToFloor(this.currentFloor))
		{
			if(this.currentFloor + 1 < this.map.Length)
			{
				this.ChangeFloor(pos, this.currentFloor, this.currentFloor + 1);
				MyAnalytics.LogEvent("Floor_" + this.CurrentFloor, "Floor");
			}
		}
		else
		{
			GameController.instance.hud.ui_Message.Show(string.Format(LanguageController.instance.Translate(Translations.kQuestNeedsCompleted), GameController.instance.quest.FloorQuestName(this.currentFloor)), false);
		}
	}

	public void GoUp(Vector2 pos)
	{
        if(!this.CanFloorChange(pos)) return;

		if(this.currentFloor > 0)
		{
			this.ChangeFloor(pos, this.currentFloor, this.currentFloor - 1);
		}
	}

    /// <summary>
    /// Client side of a floor change started by the master. No local save is read: an unloaded
    /// floor is generated without resources, then FloorChanged requests chunk data from the master.
    /// </summary>
    public void ClientSyncFloor(Vector2 pos, int floor)
    {
        GameController.instance.hud.BlackOut();
        GameController.instance.player.MovePause(true);
		GameController.instance.player.StopMovement();

        this.floorContainer[this.CurrentFloor].SetActive(false);
		this.currentFloor = floor;
	    this.floorContainer[floor].SetActive(true);

		if(!this.loaded[this.CurrentFloor])
		{
			Timing.RunCoroutine(this._GenerateFloor(this.CurrentFloor, pos, false, () => this.FloorChanged(pos)));
		}
		else
		{
        	Timing.RunCoroutine(this._RefreshMap(pos));
		}
    }

	/// <summary>
	/// currentFloor is set before loading, because the load and callback code uses CurrentFloor. An
	/// unloaded floor is taken from the save when possible; otherwise it is generated with
	/// resources and its saved dug-out cells are blanked. A loaded floor only has its meshes
	/// refreshed.
	/// </summary>
	private void ChangeFloor(Vector2 pos, int from, int to)
	{
        GameController.instance.hud.BlackOut();
        GameController.instance.player.MovePause(true);
		GameController.instance.player.StopMovement();
		
		this.floorContainer[from].SetActive(false);
		this.currentFloor = to;
		this.floorContainer[to].SetActive(true);

		if(!this.loaded[this.CurrentFloor])
		{
            if(!this.LoadMapDataFromSave(this.CurrentFloor))
			{
                Timing.RunCoroutine(this._GenerateFloor(this.CurrentFloor, pos, true, () =>
				{
					if(ES2.Exists(this.MapClearSavePath(this.CurrentFloor)))
					{
						TileData localTileData = new TileData();
						localTileData.brushId = (int)BrushType.Blank;
                        uint blankData = localTileData.BuildData();

						this.caveCleared[this.CurrentFloor-1] = ES2.LoadList<Vector2>(this.MapClearSavePath(this.CurrentFloor));

						for(int i = 0; i < this.caveCleared[this.CurrentFloor-1].Count; i++)
						{
							this.map[this.CurrentFloor].SetTileData(this.caveCleared[this.CurrentFloor-1][i], blankData);
						}

				        this.map[this.CurrentFloor].UpdateMeshImmediate();
					}

					this.FloorChanged(pos);
				}));
            }
            else
            {
                this.FloorChanged(pos);
            }
		}
		else
		{
			Timing.RunCoroutine(this._RefreshMap(pos));
		}
	}

	/// <summary>
	/// Finishes every floor change: master cooldown, fade-in, arrival-cell repair and
	/// onFloorChanged. An online non-master also requests the 3x3 chunks around pos.
	/// </summary>
	private void FloorChanged(Vector2 pos)
	{
		if(GameController.instance.multiplayer.IsMaster)
		{
			Timing.RunCoroutine(this._FloorChangeCoolDown());
		}

		GameController.instance.hud.Fade();
		GameController.instance.player.MovePause(false);

		// If the arrival cell is a wall, it becomes the blank brush and its object is erased (a
		// pit-up stays: it is the way back up), so the player never lands inside solid ground.
		int brushType = this.GetTileBrush(pos, this.CurrentFloor);

		if(!TilesetHelpers.WalkableBrush(brushType))
		{
			bool pitUp = new TileData(this.floorObjectLayer[this.CurrentFloor].GetTileData(pos)).tileId == (int)MapFloorObjectTile.HoleUp;
			TileData localTileData = new TileData();
			localTileData.brushId = (int)BrushType.Blank;
			uint blankData = localTileData.BuildData();

			this.map[this.CurrentFloor].SetTileData(pos, blankData);
			if(!pitUp) this.floorObjectLayer[this.CurrentFloor].Erase(pos);

			this.map[this.CurrentFloor].UpdateMeshImmediate();
			this.floorObjectLayer[this.CurrentFloor].UpdateMeshImmediate();
		}

		if(this.onFloorChanged != null)
		{
		    this.onFloorChanged.Invoke(pos, this.CurrentFloor);
		}

		if(GameController.instance.multiplayer.online && !GameController.instance.multiplayer.IsMaster)
		{
			this.LoadChunkData((int)pos.x, (int)pos.y, this.CurrentFloor, false);
		}
	}

	/// <summary>
	/// Each step waits 0.1 seconds, so the two mesh rebuilds happen on separate frames before
	/// FloorChanged.
	/// </summary>
	private IEnumerator<float> _RefreshMap(Vector2 pos)
	{
		yield return Timing.WaitForSeconds(.1f);
		this.map[this.CurrentFloor].UpdateMeshImmediate();
		yield return Timing.WaitForSeconds(.1f);
		this.floorObjectLayer[this.CurrentFloor].UpdateMeshImmediate();
        yield return Timing.WaitForSeconds(.1f);
        this.FloorChanged(pos);
	}

	/// <summary>
	/// The arrival cell pos is excluded from drawing, so it keeps the base tile it already had.
	/// With loadResources, LoadFloorResources marks the floor loaded; without it the flag is set
	/// directly. The callback runs last.
	/// </summary>
	private IEnumerator<float> _GenerateFloor(int floor, Vector2 pos, bool loadResources, System.Action callback)
	{
		yield return 0;

		MapData mapData = this.mapGen.GenerateMap(floor, seed);
		this.DrawMap(mapData.tileMap, mapData.brushType, pos, floor, true);

		yield return 0;

		if(loadResources)
		{
            this.LoadFloorResources(floor);
			yield return 0;
		}
		else
		{
			this.loaded[floor] = true;
		}

		if(callback != null) callback();
	}

	/// <summary>
	/// Every cell whose brush allows resources gets a roll from spawns[floor]; null rolls leave the
	/// cell empty. The floor is marked loaded first.
	/// </summary>
	private void LoadFloorResources(int floor)
	{
		this.loaded[floor] = true;
		
		for(int i = 0; i < this.map[floor].GridWidth; i++)
		{
			for(int j = 0; j < this.map[floor].GridHeight; j++)
			{
				uint mapData = this.map[floor].GetTileData(i,j);
				this.tileData.SetData(mapData);
				if(TilesetHelpers.BrushHaveResource(this.tileData.brushId))
				{
					ResourceAsset asset = this.spawnList.spawns[floor].RollResourceForBrush(this.tileData.brushId) as ResourceAsset;
					
					if(asset == null) continue;
					
					this.tileData.SetData(65535);

		            this.tileData.tileId = asset.TileId;

					this.floorObjectLayer[floor].SetTileData(i, j, this.tileData.BuildData());
				}
			}
		}

		this.floorObjectLayer[floor].UpdateMeshImmediate();
	}

	public Transform FloorContainerTransform(int i)
	{
		return this.floorContainer[i].transform;
	}

	public int Floors
	{
		get
		{
			return this.map.Length;
		}
	}

	public int CurrentFloor
	{
		get
		{
			return this.currentFloor;
		}
	}

	public Tilemap CurrentMap
	{
		get
		{
			return this.map[this.CurrentFloor];
		}
	}

	public Tilemap CurrentMapFloorObject
	{
		get
		{
			return this.floorObjectLayer[this.CurrentFloor];
		}
	}

	#region Object // Movement Calls

	/// <summary>
	/// A spawn cell must accept items, be free of objects and carry brush 40 or 113.
	/// </summary>
	private bool Spawnable(Vector2 pos, int floor)
	{
		pos = this.map[floor].GetMapPosition(pos);
		int brushType = this.GetTileBrush(pos, floor);

        if(!TilesetHelpers.CanPlaceItemOnTileBrush(brushType) || !this.TileIsFreeFromObjects(pos, false, floor))
		{
			return false;
		}

        if(brushType == 40 || brushType == 113)
        {
            return true;
        }

        return false;
	}

	/// <summary>
	/// Tile is walkable?
	/// </summary>
	/// <param name="pos"></param>
	/// <returns></returns>
	public bool WalkableTile(Vector2 pos)
	{
		pos = this.CurrentMap.GetMapPosition(pos);

		int brushType = this.GetTileBrush(pos);

		if(!TilesetHelpers.CanPlaceItemOnTileBrush(brushType) || !this.TileIsFreeFromObjects(pos))
		{
			return false;
		}
		
		if(!TilesetHelpers.WalkableBrush(brushType))
		{
			return false;
		}

		return true;
	}

	/// <summary>
	/// Tiles free from object? (default current floor)
    /// 
    /// Checks to see if there is object apon the tile currently
	/// </summary>
	/// <returns><c>true</c>, if is free from objects was tiled, <c>false</c> otherwise.</returns>
	/// <param name="pos">Position.</param>
	private bool TileIsFreeFromObjects(Vector2 pos, bool walkableCheck = false, int floor = -1)
	{
		Tilemap floorMap = floor == -1 ? this.CurrentMapFloorObject : this.floorObjectLayer[floor];

		uint floorObjectData = floorMap.GetTileData(pos);
		this.tileData.SetData(floorObjectData);
		if(this.tileData.tileId != Tileset.k_TileId_Empty)
		{
			int itemAssetId = floorMap.Tileset.Tiles[this.tileData.tileId].paramContainer.GetIntParam(Definitions.kTileToAsset, -1);
			if(itemAssetId == -1) return false;
			
			if(walkableCheck)
			{
				bool walkable = floorMap.Tileset.Tiles[this.tileData.tileId].paramContainer.GetBoolParam(Definitions.kTileWalkable, false);
				return walkable;
			}

			ObjectAsset asset = this.world.itemAssetList.Item(itemAssetId);
            if(asset.Seed && this.world.FindObjectByPosition(pos, -1) == null)
            {
		        MyAnalytics.LogEvent("floor has seedid, but no object", "BUG");
                return true;
            }

            return false;
		}

		return true;
	}

	/// <summary>
	/// An object tile decides through its walkable parameter; without one, the base brush decides.
	/// </summary>
	public bool CheckFloorObjectWalkable(Vector2 pos, int floor = -1)
	{
		Tilemap floorMap = floor == -1 ? this.CurrentMapFloorObject : this.floorObjectLayer[floor];
		Tilemap brushMap = floor == -1 ? this.CurrentMap : this.map[floor];
		
		pos = floorMap.GetMapPosition(pos);

		int x = (int)pos.x;
		int z = (int)pos.y;

		uint floorObjectData = floorMap.GetTileData(x, z);
		this.tileData.SetData(floorObjectData);
		if(this.tileData.tileId != Tileset.k_TileId_Empty)
		{
			int itemAssetId = floorMap.Tileset.Tiles[this.tileData.tileId].paramContainer.GetIntParam(Definitions.kTileToAsset, -1);
			if(itemAssetId == -1) return false;
			
			bool walkable = floorMap.Tileset.Tiles[this.tileData.tileId].paramContainer.GetBoolParam(Definitions.kTileWalkable, false);
			return walkable;
		}

		//No floor object, get map brush
		floorObjectData = brushMap.GetTileData(x, z);
		this.tileData.SetData(floorObjectData);
		if(!TilesetHelpers.WalkableBrush(this.tileData.brushId)) return false;

		return true;
	}

	/// <summary>
	/// Returns the tile brush this object is on the currentMap
	/// </summary>
	/// <returns>The tile range.</returns>
	/// <param name="tileData">Tile data.</param>
	public int GetTileBrush(Vector3 pos, int floor = -1)
	{
		uint data = this.map[floor == -1 ? this.CurrentFloor : floor].GetTileData(pos);
        this.tileData.SetData(data);

        int tileId = this.tileData.tileId;
        
        if(tileId == Tileset.k_TileId_Empty) return -1;
        
   		return this.tileData.brushId;
	}

    /// <summary>
    /// Compares the current floor's cell asset with type; empty cells and tiles without an asset
    /// give false.
    /// </summary>
    public bool IsTileType(Vector3 pos, TypeTile type)
	{
		uint data = this.CurrentMap.GetTileData(pos);
        this.tileData.SetData(data);

        int tileId = this.tileData.tileId;
        
        if(tileId == Tileset.k_TileId_Empty) return false;
        
   		int assetId = this.CurrentMap.Tileset.Tiles[this.tileData.tileId].paramContainer.GetIntParam(Definitions.kTileToAsset, -1);
   		if(assetId == -1) return false;
   		
   		TileMapTileAsset asset = this.items.Item(assetId) as TileMapTileAsset;
   		
   		return asset.myTile == type;
	}

	public int TileType(Vector3 pos, int floor = -1, bool collisionDeadCheck = false)
	{
        floor = floor == -1 ? this.CurrentFloor : floor;
		
		uint data = this.map[floor].GetTileData(pos);
        this.tileData.SetData(data);

        int tileId = this.tileData.tileId;
        
        // With collisionDeadCheck, an empty or non-walkable cell deals 999 damage to the player
        // before returning -1.
        if(collisionDeadCheck)
        {
            if(tileId == Tileset.k_TileId_Empty || !TilesetHelpers.WalkableBrush(this.tileData.brushId))
            {
                GameController.instance.player.TakeDamage(999, null, false, false);
                return -1;
            }
        }
        		
        if(tileId == Tileset.k_TileId_Empty) return -1;
        
   		int assetId = this.map[floor].Tileset.Tiles[this.tileData.tileId].paramContainer.GetIntParam(Definitions.kTileToAsset, -1);
   		if(assetId == -1) return -1;
   		
   		TileMapTileAsset asset = this.items.Item(assetId) as TileMapTileAsset;
   		
   		return asset.MyTileId;
	}
    
    /// <summary>
    /// Hoe or shovel dig on the current floor. Past the occupancy check an object tile can only be
    /// a seed tile with no object, and that goes to HandleFloorObjectMap; otherwise the base tile
    /// is dug.
    /// </summary>
    public int DigTileTo(Vector3 pos, int power, bool hoe = true, bool shovel = false)
    {
		if(GameController.instance.multiplayer.OtherMode) return -1;

		pos = this.CurrentMapFloorObject.GetMapPosition(pos);
		int x = (int)pos.x;
		int z = (int)pos.y;
		
    	if(!this.TileIsFreeFromObjects(pos)) return -1;

		uint floorObjectData = this.CurrentMapFloorObject.GetTileData(x, z);
		this.tileData.SetData(floorObjectData);
		if(this.tileData.tileId != Tileset.k_TileId_Empty)
		{
			return this.HandleFloorObjectMap(pos, x, z, power, false, false, false, hoe, shovel);
		}

		return this.ToolTheTile(pos, x, z, power, false, false, false, hoe, shovel);
    }
	
	#region Tiles

	/// <summary>
	/// Tool the tile at the given position, handling any floor object on it first
	/// </summary>
	/// <param name="pos"></param>
	public int ToolTheTile(Vector3 pos, int power, bool hands = true, bool axe = false, bool pick = false, bool hoe = false, bool shovel = false)
	{
		if(GameController.instance.multiplayer.OtherMode) return -1;

		pos = this.CurrentMap.GetMapPosition(pos);
		int x = (int)pos.x;
		int z = (int)pos.y;
		
		// An occupied cell is handled as an object hit; an occupied cell with an empty object tile
		// cannot be hit.
		if(!this.TileIsFreeFromObjects(pos))
        {
        	uint floorObjectData = this.CurrentMapFloorObject.GetTileData(x, z);
			this.tileData.SetData(floorObjectData);

			if(this.tileData.tileId != Tileset.k_TileId_Empty)
        	{
				// The flags line up with HandleFloorObjectMap's; shovel is not passed on.
				return this.HandleFloorObjectMap(pos, x, z, power, hands, axe, pick, hoe);
			}
			else
			{
        		return -1;
			}
		}

		// A free cell can still carry a seed tile with no object behind it, which is hit as an
		// object.
		uint floorData = this.CurrentMapFloorObject.GetTileData(x, z);
		this.tileData.SetData(floorData);

		if(this.tileData.tileId != Tileset.k_TileId_Empty)
    	{
			return this.HandleFloorObjectMap(pos, x, z, power, hands, axe, pick, hoe);
		}

		return this.ToolTheTile(pos, x, z, power, hands, axe, pick, hoe, shovel);
	}

	/// <summary>
	/// Returns -1 off water or swamp, 0 on water with no object, or the object's asset id as the
	/// catch. That object is erased with a 20% chance (RandomF(0, 1) &lt;= 0.2).
	/// </summary>
	public int FishAtTile(Vector3 pos, int power)
    {
        if(GameController.instance.multiplayer.OtherMode) return -1;

        pos = this.CurrentMap.GetMapPosition(pos);
		int x = (int)pos.x;
		int z = (int)pos.y;
        
        uint data = this.CurrentMap.GetTileData(x, z);
        this.tileData.SetData(data); 
		
		if(this.tileData.brushId == (int)BrushType.Water ||
           this.tileData.brushId == (int)BrushType.Swamp)
		{	
			uint floorObjectData = this.CurrentMapFloorObject.GetTileData(x, z);
			this.tileData.SetData(floorObjectData);
			if(this.tileData.tileId == Tileset.k_TileId_Empty)
			{
				return 0;
			}

            int assetId = this.CurrentMapFloorObject.Tileset.Tiles[this.tileData.tileId].paramContainer.GetIntParam(Definitions.kTileToAsset, -1);
			if(assetId == -1) return 0;
			
			if(RandomF(0,1) <= 0.2f)
			{
            	this.EreaseFloorObject(x, z, this.CurrentFloor, -1);
			}
			
			return assetId;
        }

		return -1;
	}

	/// <summary>
	/// Only Tilled cells can be watered; FillTile is forced, so its shoveled and occupancy checks
	/// do not apply.
	/// </summary>
	public bool WaterTheTile(Vector3 pos)
	{
		if(GameController.instance.multiplayer.OtherMode) return false;
		
		pos = this.CurrentMap.GetMapPosition(pos);
		int x = (int)pos.x;
		int z = (int)pos.y;
		
		uint data = this.CurrentMap.GetTileData(x,z);
		this.tileData.SetData(data);

		if(this.tileData.brushId != (int)BrushType.Tilled)
		{
			return false;
		}

		return this.FillTile(pos, BrushType.TilledWatered, true);
	}

	/// <summary>
	/// Fills a water bucket from a water tile
	/// </summary>
	/// <returns>1 or 2 by water kind, -1 if not water.</returns>
	/// <param name="pos">Position.</param>
	public int FillWaterBucket(Vector3 pos)
	{
		if(GameController.instance.multiplayer.OtherMode) return -1;

		pos = this.CurrentMap.GetMapPosition(pos);
		int x = (int)pos.x;
		int z = (int)pos.y;

		uint data = this.CurrentMap.GetTileData(x,z);
		this.tileData.SetData(data);

		if(this.tileData.brushId == (int)BrushType.Water)
		{
			int assetId = this.CurrentMap.Tileset.Tiles[this.tileData.tileId].paramContainer.GetIntParam(Definitions.kTileToAsset, -1);
			if(assetId != -1)
			{
				TileMapTileAsset asset = this.items.Item(assetId) as TileMapTileAsset;
				
				// Each fill counts as a power-1 hit on the water tile. Once Digged reports it
				// broken, the cell becomes Shoveled, but the return value still reports the water
				// kind.
				if(this.levelTileAction[this.CurrentFloor].Digged(pos, asset, 1))
				{
					this.FillTile(pos, BrushType.Shoveled, true);
				}
			}

			return 1;
		}
		else if(this.tileData.brushId == (int)BrushType.Swamp)
		{
			int assetId = this.CurrentMap.Tileset.Tiles[this.tileData.tileId].paramContainer.GetIntParam(Definitions.kTileToAsset, -1);
			if(assetId != -1)
			{
				TileMapTileAsset asset = this.items.Item(assetId) as TileMapTileAsset;
				
				if(this.levelTileAction[this.CurrentFloor].Digged(pos, asset, 1))
				{
					this.FillTile(pos, BrushType.Shoveled, true);
				}
			}

			return 2;
		}

		return -1;
	}

	/// <summary>
	/// Covers a (2 * xTiles + 1) by (2 * yTiles + 1) rectangle; without diagonal only the centre
	/// row and column count, so xTiles = yTiles = 1 gives 5 cells. Only Tilled cells change,
	/// keeping their other packed fields.
	/// </summary>
	public void WaterTiles(Vector3 pos, int xTiles, int yTiles, bool diagonal)
	{
		if(GameController.instance.multiplayer.OtherMode) return;

		pos = this.CurrentMap.GetMapPosition(pos);

		int x = (int)pos.x;
		int z = (int)pos.y;
		
		for(int i = -xTiles; i <= xTiles; i++)
		{
			for(int j = -yTiles; j <= yTiles; j++)
			{
				if(diagonal || i == 0 || j == 0)
				{
					uint data = this.CurrentMap.GetTileData(x + i, z + j);
					this.tileData.SetData(data);
					if(this.tileData.brushId != (int)BrushType.Tilled)
					{
						continue;
					}

					this.tileData.brushId = (int)BrushType.TilledWatered;
					this.CurrentMap.SetTileData(x + i, z + j, this.tileData.BuildData());
				}
			}
		}
		
		this.CurrentMap.UpdateMesh();
	}
	#endregion

	#region Tile Helpers

	/// <summary>
	/// The first true tool flag picks the rule checked; with no flag set only Diggable is needed.
	/// Results are -1 for a refusal, -2 for a hit that has not broken the tile yet, or the tile's
	/// previous brush id once it breaks.
	/// </summary>
	private int ToolTheTile(Vector2 pos, int x, int z, int power, bool hands, bool axe, bool pick, bool hoe, bool shovel)
	{
		uint data = this.CurrentMap.GetTileData(x, z);
		this.tileData.SetData(data);

		if(this.tileData.tileId == Tileset.k_TileId_Empty) return -1;

		int assetId = this.CurrentMap.Tileset.Tiles[this.tileData.tileId].paramContainer.GetIntParam(Definitions.kTileToAsset, -1);
		if(assetId == -1) return -1;

		TileMapTileAsset asset = this.items.Item(assetId) as TileMapTileAsset;
		
		if(!asset.Diggable) return -1;
		
		if(hands)
		{
			if(!asset.Handsable) return -1;
		}
		else if(axe)
		{
			if(!asset.Axeable) return -1;
		}
		else if(pick)
		{
			if(!asset.Pickable) return -1;
			
			if(power < asset.MinPowerRequired)
			{
				GameController.instance.hud.ui_Message.Show(Translations.kNeedBetterTool, true);
				return -1;
			}
		}
		else if(hoe)
		{
			if(!asset.Hoeable) return -1;
		}
		else if(shovel)
		{
			if(!asset.Shovelable) return -1;
		}

		this.DamagedEffect(asset, pos);

		//If dug return destroyed block
		if(!this.levelTileAction[this.CurrentFloor].Digged(pos, asset, power))
		{
			return -2;
		}

		int id = this.tileData.brushId;
		// A dig roll with no result (-1) leaves the tile as it is.
		int digTo = asset.DigTo(hoe);
		if(digTo != -1) this.ChangeTileTo(x, z, this.CurrentFloor, digTo);
		
		// Only the master, in its own world, records dug cells below floor 0, since those are what
		// Save writes as caveCleared.
		if(digTo != -1 && PhotonNetwork.isMasterClient && GameController.instance.multiplayer.MyWorld && this.CurrentFloor > 0)
		{
			this.caveCleared[this.CurrentFloor - 1].Add(pos);
		}
		
		this.TileDigged(pos, asset);

		return id;
	}

	/// <summary>
	/// Expects this.tileData to already hold the object cell, as every caller decodes it just
	/// before the call.
	/// </summary>
	private int HandleFloorObjectMap(Vector2 pos, int x, int z, int power, bool hands = true, bool axe = false, bool pick = false, bool hoe = false, bool shovel = false)
	{
		int assetId = this.CurrentMapFloorObject.Tileset.Tiles[this.tileData.tileId].paramContainer.GetIntParam(Definitions.kTileToAsset, -1);
		if(assetId == -1)
        {
        	return -1;
		}

		ItemAsset asset = this.items.Item(assetId);

        bool asResource = asset is ResourceAsset;
        bool isWallTile = asset is WallTileAsset;

        // A machine, storage or light tile with no world object behind it is erased and logged,
        // then the hit goes on.
        if(asset is MachineAsset || asset is StorageAsset || asset.LightRadius != 0)
        {
		    if(this.world.FindObjectByPosition(pos, this.CurrentFloor) == null)
            {
                this.CurrentMapFloorObject.Erase(pos);
                MyAnalytics.LogEvent("dup object clear", "BUG");
            }
        }
        
		if(hands)
		{
			if(!asset.Handsable) return -1;
		}
		else if(axe)
		{
			if(!asset.Axeable) return -1;
		}
		else if(pick)
		{
			if(!asset.Pickable) return -1;

			if(asResource && power < asset.Asset<ResourceAsset>().MinPowerRequired)
			{
				GameController.instance.hud.ui_Message.Show(Translations.kNeedBetterTool, true);
				return -1;
			}
		}
		else if(shovel)
		{
			if(!asset.Shovelable) return -1;
		}

        // Wall tiles can only be broken in the player's own world.
        if(isWallTile)
		{	//no walls on arena
			if(!GameController.instance.multiplayer.MyWorld)
			{
			    return -1;
			}
		}

		this.DamagedEffect(asset, pos);
		//If dug return destroyed block
		if(!this.levelTileAction[this.CurrentFloor].Digged(pos, asset, power, 1))
		{
			return -2;
		}
        
		// Resources drop their items and pass their id to the erase event; other objects pass -1.
		if(asResource)
		{
			((ResourceAsset)asset).DropItems(pos);
			this.EreaseFloorObject(x, z, this.CurrentFloor, asset.id);
		}
		else
		{
			if(this.CurrentFloor > 0 && asset is TileMapTileAsset && PhotonNetwork.isMasterClient && GameController.instance.multiplayer.MyWorld)
			{
				this.caveCleared[this.CurrentFloor - 1].Add(pos);
			}

			this.EreaseFloorObject(x, z, this.CurrentFloor, -1);
		}

		// A successful break returns the broken asset's id, so callers can tell it from a refusal
		// (-1) and from a hit that leaves the object standing (-2).
		return assetId;
	}

	#region SUPERTILE_OVERRIDE
	

	/// <summary>
	/// Writes a brush into the base layer. Floors other than the current one are rebuilt
	/// immediately, the current floor lazily unless immediate is set, and onTileChanged is raised
	/// when doDelegate is true.
	/// </summary>
	public void ChangeTileTo(int x, int z, int floor, int brushId, bool doDelegate = true, bool immediate = false)
	{
        if(GameController.instance.multiplayer.OtherMode) return;

		this.changeTileTo.brushId = brushId;
        this.map[floor].SetTileData(x, z, this.changeTileTo.BuildData());

        if(immediate || floor != this.currentFloor)
        {
            this.map[floor].UpdateMeshImmediate();
        }
        else
        {
            this.map[floor].UpdateMesh();
        }

		if(doDelegate && this.onTileChanged != null)
		{
			this.onTileChanged.Invoke(x, z, floor, brushId);
		}
	}

    /// <summary>
    /// Same flow as ChangeTileTo, but the brush id goes into the object layer and
    /// onFloorObjectTileChanged is raised.
    /// </summary>
    public void ChangeFloorTileTo(int x, int z, int floor, int brushId, bool doDelegate = true, bool immediate = false)
	{
        if(GameController.instance.multiplayer.OtherMode) return;

		this.changeFloorTileTo.brushId = brushId;
        this.floorObjectLayer[floor].SetTileData(x, z, this.changeFloorTileTo.BuildData());

		if(immediate || floor != this.currentFloor)
        {
            this.floorObjectLayer[floor].UpdateMeshImmediate();
        }
        else
        {
            this.floorObjectLayer[floor].UpdateMesh();
        }
		
        if(doDelegate && this.onFloorObjectTileChanged != null)
		{
			this.onFloorObjectTileChanged.Invoke(x, z, floor, brushId);
		}
	}

	/// <summary>
	/// resourceDropId travels to onFloorObjectErased unchanged; it is -1 when no resource dropped.
	/// </summary>
	public void EreaseFloorObject(int x, int z, int floor, int resourceDropId, bool doDelegate = true)
	{
		if(GameController.instance.multiplayer.OtherMode) return;

        this.floorObjectLayer[floor].Erase(x, z);

        if(floor != currentFloor)
		{
            this.floorObjectLayer[floor].UpdateMeshImmediate();
		}
		else
		{
        	this.floorObjectLayer[floor].UpdateMesh();
		}

        if(doDelegate && this.onFloorObjectErased != null)
		{
			this.onFloorObjectErased.Invoke(x, z, floor, resourceDropId);
		}
	}

	private void TileDigged(Vector3 pos, TileMapTileAsset tileAsset)
	{
		if(tileAsset != null)
		{
			tileAsset.DropItems(pos);
		}
	}
	#endregion

	#region Effects
	protected void DamagedEffect(ObjectAsset asset, Vector2 pos)
	{
		// Only damagedEffect values above 10000 spawn an effect, and the value itself is the pool
		// id.
		if((int)asset.damagedEffect > 10000)
		{
			FastPoolManager.GetPool((int)asset.damagedEffect, null, true).FastInstantiate(pos, Quaternion.identity);
		}
	}
	#endregion

	#region Fill

	/// <summary>
	/// With force, the occupancy and Shoveled checks are skipped. The change always rebuilds the
	/// mesh immediately and raises onTileChanged.
	/// </summary>
	public bool FillTile(Vector3 pos, BrushType brush, bool force = false, int floor = -1)
	{
		if(GameController.instance.multiplayer.OtherMode) return false;

		floor = floor == -1 ? this.CurrentFloor : floor;

		pos = this.map[floor].GetMapPosition(pos);

		int x = (int)pos.x;
		int z = (int)pos.y;
		
		if(!force)
		{
			if(!this.TileIsFreeFromObjects(pos, false, floor))
				return false;
		}
		
		uint data = this.CurrentMap.GetTileData(x, z);
		this.tileData.SetData(data);
		
		if(!force)
		{
			if(this.tileData.tileId == Tileset.k_TileId_Empty || this.tileData.brushId != (int)BrushType.Shoveled)
				return false;
		}

		this.ChangeTileTo(x, z, floor, (int)brush, true, true);
		return true;
	}

    public void PlaceObjectTileObjectDelay(Vector3 pos, MapFloorObjectTile tile, int floor = -1)
	{
		Timing.RunCoroutine(this._DelayPlace(pos, tile, floor));
	}

	private IEnumerator<float> _DelayPlace(Vector3 pos, MapFloorObjectTile tile, int floor)
	{
		yield return Timing.WaitForSeconds(.05f);
		this.PlaceObjectTileObject(pos, tile, floor);
	}

	/// <summary>
	/// Writes tile as an object only into an empty object cell; the position is snapped using the
	/// current floor's object layer.
	/// </summary>
	public bool PlaceObjectTileObject(Vector3 pos, MapFloorObjectTile tile, int floor = -1)
	{
		if(GameController.instance.multiplayer.OtherMode) return false;

		pos = this.CurrentMapFloorObject.GetMapPosition(pos);
		int x = (int)pos.x;
		int z = (int)pos.y;

        floor = floor == -1 ? this.CurrentFloor : floor;

		uint floorData = this.floorObjectLayer[floor].GetTileData(x,z);
		this.tileData.SetData(floorData);
		if(this.tileData.tileId != Tileset.k_TileId_Empty)
		{
			return false;
		}

		this.tileData.SetData(65535);
		this.tileData.tileId = (int)tile;
		this.floorObjectLayer[floor].SetTileData(x, z, this.tileData.BuildData());
		this.floorObjectLayer[floor].UpdateMeshImmediate();
        
		return true;
	}

	/// <summary>
	/// The cell must accept items, be free, have a walkable base and hold no object. The wall brush
	/// is then written into the object layer.
	/// </summary>
	public bool PlaceWallTile(Vector3 pos, WallBrushType brush)
	{
		if(GameController.instance.multiplayer.OtherMode) return false;
		
		pos = this.CurrentMap.GetMapPosition(pos);
		int x = (int)pos.x;
		int z = (int)pos.y;

		if(!TilesetHelpers.CanPlaceItemOnTileBrush(GetTileBrush(pos)) ||
			!this.TileIsFreeFromObjects(pos))
		{
			return false;
		}
		uint mapData = this.CurrentMap.GetTileData(x,z);
		this.tileData.SetData(mapData);
		if(!TilesetHelpers.WalkableBrush(this.tileData.brushId))
		{
			return false;
		}

		uint floorData = this.CurrentMapFloorObject.GetTileData(x,z);
		this.tileData.SetData(floorData);
		if(this.tileData.tileId != Tileset.k_TileId_Empty)
		{
			return false;
		}

		this.ChangeFloorTileTo(x, z, this.CurrentFloor, (int)brush, true);

		return true;
	}

    /// <summary>
    /// A tile with no interact parameter is hit by hand with power 1, and the result is true only
    /// when it is not -1 or -2. Interact values 20 and 21 are master-only. Otherwise the object
    /// layer brush is set to the interact value.
    /// </summary>
    public bool InteractWithTile(Vector3 pos)
    {
        if(GameController.instance.multiplayer.OtherMode) return false;
        
		pos = this.CurrentMap.GetMapPosition(pos);
		int x = (int)pos.x;
		int z = (int)pos.y;

        uint floorData = this.CurrentMapFloorObject.GetTileData(x, z);
		this.tileData.SetData(floorData);
		if(this.tileData.tileId == Tileset.k_TileId_Empty)
		{
			return false;
		}

        int interactId = this.CurrentMapFloorObject.Tileset.Tiles[this.tileData.tileId].paramContainer.GetIntParam(Definitions.kTileInteract, -1);
		if(interactId == -1 && this.tileData.tileId != Tileset.k_TileId_Empty)
		{
            int toolResult = this.HandleFloorObjectMap(pos, x, z, 1);
            return toolResult >= 0;
        }

        if(interactId == 20 || interactId == 21)
        {
            if(!GameController.instance.multiplayer.IsMaster)
            {
                GameController.instance.hud.ui_Message.Show(Translations.kLocked, true);
                                	
                return false;
            }
        }
        
        this.ChangeFloorTileTo(x, z, this.currentFloor, interactId);
        
        return true;
    }

	/// <summary>
	/// The cell must be free and carry the plant's plantedOn brush, or TilledWatered when the plant
	/// allows it. PlaceObject is then called with seed set, so its own brush check is skipped.
	/// </summary>
	public bool PlantSeed(Vector3 pos, PlantAsset plant)
	{
		if(GameController.instance.multiplayer.OtherMode) return false;

		pos = this.CurrentMap.GetMapPosition(pos);
		
		if(!this.TileIsFreeFromObjects(pos))
		{
			return false;
		}

		uint data = this.CurrentMap.GetTileData(pos);
		this.tileData.SetData(data);
		
		if(this.tileData.tileId == Tileset.k_TileId_Empty || 
		   (this.tileData.brushId != (int)plant.plantedOn && 
		    !(this.tileData.brushId == (int)BrushType.TilledWatered && plant.CanPlantOnWetTilled)))
		{
			return false;
		}

		return this.PlaceObject(pos, plant, true);
	}
	#endregion
	
	#endregion

	#endregion

	/// <summary>
	/// Cell count of the current floor's tilemap.
	/// </summary>
	public int MaxSize
	{
		get
		{
			return this.CurrentMap.GridWidth * this.CurrentMap.GridHeight;
		}
	}

	public int Width
	{
		get
		{
			return this.width;
		}
	}

	public int Height
	{
		get
		{
			return this.height;
		}
	}

	public delegate void OnUnitSpawned(Vector2 pos, Objects item);
	public delegate void OnObjectSpawned(Vector2 pos, Objects item);
	public delegate void OnObjectPlaced(Vector2 pos, Objects item, bool load);
	public delegate void OnFloorChanged(Vector2 holePosition, int floor);
	/// <summary>
	/// resourceDropId is the dropped resource's asset id, or -1 when the erase dropped nothing.
	/// </summary>
	public delegate void OnFloorObjectErased(int x, int y, int floor, int resourceDropId);
    public delegate void OnTileChanged(int x, int y, int floor, int brushId);
    public delegate void OnFloorObjectTileChanged(int x, int y, int floor, int brushId);
}
