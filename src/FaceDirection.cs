/// <summary>
/// Eight-way facing of the player, from the movement input.
/// </summary>
public enum FaceDirection
{
	Up = 0,
	Down,
	Left,
	Right,
	TopLeft,
	TopRight,
	BottomLeft,
	BottomRight
}
