/*
 * Holds map data for network transfer: a struct that turns its position and tile lists into
 * arrays, and a class that keeps four parallel per-tile arrays.
 */
using System.Collections.Generic;
using UnityEngine;

public struct MapFloorObjectData {
    public List<Vector2> position;
    public List<long> tileData;

    public Vector2[] PositionArray {
        get {
            return position.ToArray();
        }
    }

    public long[] TileDataArray {
        get {
            return tileData.ToArray();
        }
    }
}

public class MapChunkData {
    public Vector2[] tilePosition;
    public long[] tileData;
    public long[] floorTileData;
    public int[] extra;

    /// <summary>
    /// Every array gets the same size, so one index refers to the same tile in all four.
    /// </summary>
    public MapChunkData(int size) {
        tilePosition = new Vector2[size];
        tileData = new long[size];
        floorTileData = new long[size];
        extra = new int[size];
    }
}
