/// <summary>
/// Tile id on a floor's object layer (resources, holes, markers of placed objects); None = no tile.
/// HoleDown (76) and HoleUp (108) are the ids MapController hard-codes for holes and pit-ups.
/// </summary>
public enum MapFloorObjectTile
{
	None = 0,
	HoleDown = 76,
	HoleUp = 108
}
