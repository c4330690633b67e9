/// <summary>
/// Static lookups that classify integer brush and tile ids with fixed switch tables. Each answers
/// whether an item can be placed, whether a tile is water, whether it is walkable, and whether it
/// holds a resource, and gives the regrowth target for a brush. Unlisted ids fall to the default
/// branch: false for every check except WalkableBrush, which defaults to true. The two regrowing
/// brushes, 71 and 113, also appear in the placement and resource lists.
/// </summary>
public class TilesetHelpers
{
	public TilesetHelpers()
	{

	}

	public static bool CanPlaceItemOnTileBrush(int brushId)
	{
        switch (brushId)
        {
            case 65:
            case 71:
            case 73:
            case 74:
            case 75:
            case 76:
            case 164:
            case 165:
            case 166:
            case 167:
            case 168:
            case 113:
            case 114:
            case 115:
            case 2:
            case 12:
            case 20:
            case 40:
            case 83:
            case 93:
                return true;
            default:
                return false;
        }
	}

	public static bool IsWater(int tileId)
	{
        switch (tileId)
        {
            case 4:
            case 5:
                return true;
            default:
                return false;
        }
	}

	/// <summary>
	/// The listed ids are the only ones that block walking, and the regrowth targets 51 and 55 are
	/// among them.
	/// </summary>
	public static bool WalkableBrush(int brushId)
	{
        switch (brushId)
        {
            case 48:
            case 51:
            case 55:
            case 82:
            case 103:
            case 119:
            case 123:
            case 129:
            case 134:
                return false;
            default:
                return true;
        }
	}

	/// <summary>
	/// Takes tile ids, not brush ids, so 2 here does not refer to brush 2 in BrushHaveResource.
	/// </summary>
	public static bool TileHaveResource(int tileId)
	{
        switch (tileId)
        {
            case 0:
            case 2:
            case 3:
            case 5:
            case 7:
            case 10:
            case 11:
            case 23:
            case 4:
                return true;
            default:
                return false;
        }
	}

	public static bool BrushHaveResource(int brushId)
	{
        switch (brushId)
        {
            case 2:
            case 20:
            case 12:
            case 34:
            case 40:
            case 65:
            case 71:
            case 113:
            case 17:
                return true;
            default:
                return false;
        }
		
	}

	public static bool BrushTileWillRegen(int brushId)
	{
        switch (brushId)
        {
            case 71:
            case 113:
                return true;
            default:
                return false;
        }
	}

	/// <summary>
	/// Returns -1 for any brush for which BrushTileWillRegen is false. Callers should check
	/// BrushTileWillRegen first or handle -1.
	/// </summary>
	public static int BrushTileWillRegenTo(int brushId)
	{
        switch (brushId)
        {
            case 71:
                return 51;
            case 113:
                return 55;
        }
        return -1;
	}
}
