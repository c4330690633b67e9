using System;
using UnityEngine;

/// <summary>
/// Tile id on a floor's object layer (resources, holes, markers of placed objects); 0 = no tile.
/// A value type with enum-like named values that converts implicitly to int, because MapController
/// assigns it to int tile ids and compares it with -1 while other callers cast it.
/// HoleDown (76) and HoleUp (108) are the ids MapController hard-codes for holes and pit-ups.
/// </summary>
[Serializable]
public struct MapFloorObjectTile
{
	[SerializeField]
	private int value;

	public MapFloorObjectTile(int value)
	{
		this.value = value;
	}

	public static readonly MapFloorObjectTile None = new MapFloorObjectTile(0);
	public static readonly MapFloorObjectTile HoleDown = new MapFloorObjectTile(76);
	public static readonly MapFloorObjectTile HoleUp = new MapFloorObjectTile(108);

	public static implicit operator int(MapFloorObjectTile t)
	{
		return t.value;
	}

	public static explicit operator MapFloorObjectTile(int value)
	{
		return new MapFloorObjectTile(value);
	}

	public override bool Equals(object obj)
	{
		return obj is MapFloorObjectTile && ((MapFloorObjectTile)obj).value == value;
	}

	public override int GetHashCode()
	{
		return value;
	}

	public override string ToString()
	{
		return value == 76 ? "HoleDown" : value == 108 ? "HoleUp" : value.ToString();
	}
}
