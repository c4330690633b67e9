/// <summary>
/// Terrain kind of a generated cell (MapData.tileMap, TileMapTileAsset.myTile). The values are the
/// ground tileset's tile ids (TileMapTileAsset.MyTileId), one per ground asset, and follow
/// TilesetHelpers: Water and Swamp are 4 and 5; the kinds that carry resources are 0, 2, 3, 4, 5,
/// 7, 10, 11 and 23.
/// </summary>
public enum TypeTile
{
	Grass = 0,
	Cliff = 1,
	Dirt = 2,
	Sand = 3,
	Water = 4,
	Swamp = 5,
	Rock = 6,
	Meadow = 7,
	Floor = 8,
	Tilled = 9,
	CaveFloor = 10,
	Gravel = 11,
	CaveRock = 12,
	Bedrock = 13,
	Hole = 14,
	Watered = 15,
	Stone = 16,
	CaveStone = 17,
	DeepRock = 18,
	Magma = 19,
	Crystal = 20,
	Rubble = 23
}
