/// <summary>
/// Brushes of the base (ground) tileset; the values are the tileset's brush ids, written straight
/// into cells. What each id means to the game is fixed by TilesetHelpers and MapController:
/// walkable unless listed as solid, placeable/resource-bearing as listed there, 40 and 113 are
/// player spawn ground, 20 the blank (cleared) floor, 30 a dug hole that a TileAsset fills,
/// 96 tilled soil (the only brush that can be watered) and 161 watered tilled soil.
/// </summary>
public enum BrushType
{
	// walkable, placeable, resource-bearing
	Grass = 2,
	Dirt = 12,
	Blank = 20,
	Sand = 40,
	Meadow = 65,
	Rubble = 71,      // regrows into Rock on the surface
	Gravel = 113,     // regrows into Stone on the surface

	// walkable, resource-bearing (fish), not placeable
	Water = 17,
	Swamp = 34,

	// walkable, not placeable: farming
	Shoveled = 30,
	Tilled = 96,
	TilledWet = 96,   // what a hoe makes: tilled soil that can be watered
	TilledWatered = 161,

	// walkable, placeable floors (TileAsset fill types)
	WoodFloor = 73,
	StoneFloor = 74,
	BrickFloor = 75,
	CarpetFloor = 76,
	Path = 83,
	Bridge = 93,
	MarbleFloor = 114,
	TileFloor = 115,
	PlankFloor = 164,
	CobbleFloor = 165,
	SandstoneFloor = 166,
	CrystalFloor = 167,
	GoldFloor = 168,

	// solid (not walkable)
	Cliff = 48,
	Rock = 51,
	Stone = 55,
	Bedrock = 82,
	CaveRock = 103,
	CaveStone = 119,
	DeepRock = 123,
	Magma = 129,
	CrystalRock = 134
}
