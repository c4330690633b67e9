/// <summary>
/// One generated floor: two flat row-major arrays of size*size cells, index i = z * size + x.
/// MapController draws brushType[i] as the cell's brush; tileMap holds the terrain kind.
/// </summary>
public class MapData
{
	public int size;
	public TypeTile[] tileMap;
	public BrushType[] brushType;

	public MapData(int size)
	{
		this.size = size;
		tileMap = new TypeTile[size * size];
		brushType = new BrushType[size * size];
	}
}
