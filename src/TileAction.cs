/*
 * Counts the hits left on dug tiles, keyed by tile position, in two dictionaries: one for ground
 * (layer 0) and one for any other layer. An entry is created on the first hit and removed once its
 * count drops to 0 or below. Digged returns true on the hit that finishes the tile.
 */
using System.Collections.Generic;
using UnityEngine;

public class TileAction
{
	
	private Dictionary<Vector2, int> hitsToGo = new Dictionary<Vector2, int>();

	private Dictionary<Vector2, int> hitsToGoFloorObject = new Dictionary<Vector2, int>();

	public TileAction()
	{

	}

	public bool Digged(Vector2 pos, ObjectAsset asset, int dmg = 1, int layer = 0)
	{
		// Any non-zero layer value goes to the floor-object dictionary.
		if (layer == 0)
		{
			return this.DiggedGround(pos, asset, dmg);
		}
		return this.DiggedGroundObject(pos, asset, dmg);
	}

	private bool DiggedGround(Vector2 pos, ObjectAsset asset, int dmg)
	{
		if (this.hitsToGo.ContainsKey(pos))
		{
			this.hitsToGo[pos] -= dmg;
			if (this.hitsToGo[pos] <= 0)
			{
				this.hitsToGo.Remove(pos);
				return true;
			}
		}
		else
		{
			int baseHp = (int)asset.baseHp;
			// An asset with baseHp 1 breaks on its first hit and never gets an entry.
			if (baseHp == 1)
			{
				return true;
			}
			// The first hit always removes exactly one hit, whatever dmg is. Example: with baseHp
			// 3 and dmg 1, the first hit stores 2, the second leaves 1, and the third reaches 0,
			// removes the entry and returns true.
			this.hitsToGo.Add(pos, baseHp - 1);
		}
		return false;
	}

	private bool DiggedGroundObject(Vector2 pos, ObjectAsset asset, int dmg)
	{
		if (this.hitsToGoFloorObject.ContainsKey(pos))
		{
			this.hitsToGoFloorObject[pos] -= dmg;
			if (this.hitsToGoFloorObject[pos] <= 0)
			{
				this.hitsToGoFloorObject.Remove(pos);
				return true;
			}
		}
		else
		{
			// Uses the same first-hit rule as DiggedGround, but on the separate floor-object
			// dictionary, so ground and floor object at one position are counted independently.
			int baseHp = (int)asset.baseHp;
			if (baseHp == 1)
			{
				return true;
			}
			this.hitsToGoFloorObject.Add(pos, baseHp - 1);
		}
		return false;
	}

}
