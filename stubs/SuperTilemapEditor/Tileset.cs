// Stand-in for CreativeSpore.SuperTilemapEditor tilesets: Tileset (tiles with parameters and prefab data, brushes by id), TileData packing (tile id 16 bits, brush id 13 bits, 3 flip flags), no rendering.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace CreativeSpore.SuperTilemapEditor
{
    /// <summary>A GameObject the tilemap puts on every cell that shows this tile (at the cell corner + offset).</summary>
    [Serializable]
    public class TilePrefabData
    {
        public GameObject prefab;
        public Vector3 offset;
    }

    [Serializable]
    public class ParameterContainer
    {
        private readonly Dictionary<string, object> m_params = new Dictionary<string, object>();

        public void SetParam(string name, int value) { m_params[name] = value; }
        public void SetParam(string name, bool value) { m_params[name] = value; }

        public int GetIntParam(string name, int defaultValue = 0)
        {
            object v;
            return m_params.TryGetValue(name, out v) && v is int ? (int)v : defaultValue;
        }

        public bool GetBoolParam(string name, bool defaultValue = false)
        {
            object v;
            return m_params.TryGetValue(name, out v) && v is bool ? (bool)v : defaultValue;
        }
    }

    [Serializable]
    public class Tile
    {
        public ParameterContainer paramContainer = new ParameterContainer();
        public TilePrefabData prefabData = new TilePrefabData();
    }

    /// <summary>
    /// A brush paints a tile id into the cells that carry its brush id. The default paints its own
    /// <see cref="tileId"/>; a subclass may override Refresh for autotiling.
    /// </summary>
    public class TilesetBrush : ScriptableObject
    {
        public int tileId = Tileset.k_TileId_Empty;

        public virtual uint Refresh(Tilemap tilemap, int gridX, int gridY, uint tileData)
        {
            if (tileId == Tileset.k_TileId_Empty) return tileData;
            return (tileData & ~Tileset.k_TileDataMask_TileId) | ((uint)tileId & Tileset.k_TileDataMask_TileId);
        }
    }

    public class Tileset : ScriptableObject
    {
        public const uint k_TileData_Empty = 0xFFFFFFFF;
        public const int k_TileId_Empty = 0xFFFF;
        public const int k_BrushId_Default = 0;
        public const uint k_TileDataMask_TileId = 0x0000FFFF;
        public const uint k_TileDataMask_BrushId = 0x1FFF0000;
        public const int k_TileDataOffset_BrushId = 16;
        public const uint k_TileFlag_Rot90 = 0x20000000;
        public const uint k_TileFlag_FlipV = 0x40000000;
        public const uint k_TileFlag_FlipH = 0x80000000;

        public List<Tile> Tiles = new List<Tile>();
        private readonly Dictionary<int, TilesetBrush> m_brushes = new Dictionary<int, TilesetBrush>();

        /// <summary>Host: puts a tile at a given id; the gap below it is filled with blank tiles.</summary>
        public Tile AddTile(int tileId, Tile tile)
        {
            while (Tiles.Count <= tileId) Tiles.Add(new Tile());
            Tiles[tileId] = tile ?? new Tile();
            return Tiles[tileId];
        }

        /// <summary>Host: registers a brush under an id (> 0).</summary>
        public TilesetBrush AddBrush(int brushId, TilesetBrush brush)
        {
            m_brushes[brushId] = brush;
            return brush;
        }

        /// <summary>Host: a simple brush that paints tileId.</summary>
        public TilesetBrush AddBrush(int brushId, int tileId, string name = null)
        {
            TilesetBrush brush = ScriptableObject.CreateInstance<TilesetBrush>();
            brush.tileId = tileId;
            if (name != null) brush.name = name;
            return AddBrush(brushId, brush);
        }

        public TilesetBrush FindBrush(int brushId)
        {
            TilesetBrush brush;
            return brushId > 0 && m_brushes.TryGetValue(brushId, out brush) ? brush : null;
        }

        public Tile GetTile(int tileId)
        {
            return tileId >= 0 && tileId < Tiles.Count ? Tiles[tileId] : null;
        }

        public static int GetTileIdFromTileData(uint tileData)
        {
            return (int)(tileData & k_TileDataMask_TileId);
        }

        public static int GetBrushIdFromTileData(uint tileData)
        {
            return (int)((tileData & k_TileDataMask_BrushId) >> k_TileDataOffset_BrushId);
        }
    }

    /// <summary>Unpacked cell value. A new TileData is an empty tile (65535) with no brush.</summary>
    public class TileData
    {
        public int tileId = Tileset.k_TileId_Empty;
        public int brushId = Tileset.k_BrushId_Default;
        public bool flipHorizontal;
        public bool flipVertical;
        public bool rot90;

        public TileData() { }

        public TileData(uint tileData)
        {
            SetData(tileData);
        }

        public void SetData(uint tileData)
        {
            tileId = Tileset.GetTileIdFromTileData(tileData);
            brushId = Tileset.GetBrushIdFromTileData(tileData);
            flipHorizontal = (tileData & Tileset.k_TileFlag_FlipH) != 0;
            flipVertical = (tileData & Tileset.k_TileFlag_FlipV) != 0;
            rot90 = (tileData & Tileset.k_TileFlag_Rot90) != 0;
        }

        public uint BuildData()
        {
            uint data = ((uint)tileId & Tileset.k_TileDataMask_TileId)
                | (((uint)brushId << Tileset.k_TileDataOffset_BrushId) & Tileset.k_TileDataMask_BrushId);
            if (flipHorizontal) data |= Tileset.k_TileFlag_FlipH;
            if (flipVertical) data |= Tileset.k_TileFlag_FlipV;
            if (rot90) data |= Tileset.k_TileFlag_Rot90;
            return data;
        }
    }
}
