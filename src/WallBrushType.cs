/// <summary>
/// Wall and door brushes of the object-layer tileset (values are brush ids). A door's tiles carry
/// the tile parameter `brushTo` pointing at its other state; 20 and 21 (the gate) can only be
/// switched by the host.
/// </summary>
public enum WallBrushType
{
	WoodWall = 1,
	StoneWall = 2,
	BrickWall = 3,
	Fence = 4,
	WoodDoor = 10,
	WoodDoorOpen = 11,
	Gate = 20,
	GateOpen = 21
}
