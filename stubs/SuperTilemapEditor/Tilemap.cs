// Stand-in for CreativeSpore.SuperTilemapEditor.Tilemap: a fixed-bounds grid of packed uint cells; brushes paint their tile on write; UpdateMesh only places tile prefabs (no rendering).
using System;
using System.Collections.Generic;
using UnityEngine;

namespace CreativeSpore.SuperTilemapEditor
{
    public class Tilemap : MonoBehaviour
    {
        [SerializeField]
        private Tileset m_tileset;
        [SerializeField]
        private Vector2 m_cellSize = new Vector2(1f, 1f);
        [SerializeField]
        private int m_minGridX, m_minGridY, m_maxGridX, m_maxGridY;

        // Cells inside [MinGrid..MaxGrid], row-major from (MinGridX, MinGridY). Writes outside the bounds are ignored.
        private uint[] m_cells;
        private int m_cellsMinX, m_cellsMinY, m_cellsW, m_cellsH;
        private readonly HashSet<long> m_dirty = new HashSet<long>();
        private readonly Dictionary<long, GameObject> m_tilePrefabs = new Dictionary<long, GameObject>();
        private readonly Dictionary<long, GameObject> m_tilePrefabSources = new Dictionary<long, GameObject>();

        public Tileset Tileset
        {
            get { return m_tileset; }
            set { m_tileset = value; }
        }
        public int MaxGridX { get { return m_maxGridX; } set { m_maxGridX = value; Resize(); } }
        public int MaxGridY { get { return m_maxGridY; } set { m_maxGridY = value; Resize(); } }
        public int GridWidth { get { return m_maxGridX - m_minGridX + 1; } }
        public int GridHeight { get { return m_maxGridY - m_minGridY + 1; } }

        /// <summary>Host: sets all four bounds at once (cells outside are dropped, new cells are empty).</summary>
        public void SetGridBounds(int minGridX, int minGridY, int maxGridX, int maxGridY)
        {
            m_minGridX = minGridX; m_minGridY = minGridY; m_maxGridX = maxGridX; m_maxGridY = maxGridY;
            Resize();
        }

        private void Resize()
        {
            int w = Math.Max(0, GridWidth), h = Math.Max(0, GridHeight);
            if (m_cells != null && m_cellsMinX == m_minGridX && m_cellsMinY == m_minGridY && m_cellsW == w && m_cellsH == h) return;
            uint[] cells = new uint[w * h];
            for (int i = 0; i < cells.Length; i++) cells[i] = Tileset.k_TileData_Empty;
            if (m_cells != null)
            {
                for (int y = 0; y < m_cellsH; y++)
                {
                    for (int x = 0; x < m_cellsW; x++)
                    {
                        int gx = x + m_cellsMinX, gy = y + m_cellsMinY;
                        if (gx < m_minGridX || gy < m_minGridY || gx > m_maxGridX || gy > m_maxGridY) continue;
                        cells[(gx - m_minGridX) + (gy - m_minGridY) * w] = m_cells[x + y * m_cellsW];
                    }
                }
            }
            m_cells = cells;
            m_cellsMinX = m_minGridX; m_cellsMinY = m_minGridY; m_cellsW = w; m_cellsH = h;
        }

        private int Index(int gridX, int gridY)
        {
            if (m_cells == null) Resize();
            if (gridX < m_minGridX || gridY < m_minGridY || gridX > m_maxGridX || gridY > m_maxGridY) return -1;
            return (gridX - m_minGridX) + (gridY - m_minGridY) * m_cellsW;
        }

        private static long Key(int gridX, int gridY)
        {
            return ((long)gridX << 32) | (uint)gridY;
        }

        private int ToGridX(Vector2 localPos) { return Mathf.FloorToInt(localPos.x / m_cellSize.x); }
        private int ToGridY(Vector2 localPos) { return Mathf.FloorToInt(localPos.y / m_cellSize.y); }

        public uint GetTileData(int gridX, int gridY)
        {
            int i = Index(gridX, gridY);
            return i < 0 ? Tileset.k_TileData_Empty : m_cells[i];
        }

        public uint GetTileData(Vector2 vLocalPos)
        {
            return GetTileData(ToGridX(vLocalPos), ToGridY(vLocalPos));
        }

        public void SetTileData(int gridX, int gridY, uint tileData)
        {
            int i = Index(gridX, gridY);
            if (i < 0) return;
            if (tileData != Tileset.k_TileData_Empty && m_tileset != null)
            {
                TilesetBrush brush = m_tileset.FindBrush(Tileset.GetBrushIdFromTileData(tileData));
                if (brush != null) tileData = brush.Refresh(this, gridX, gridY, tileData);
            }
            if (m_cells[i] == tileData) return;
            m_cells[i] = tileData;
            m_dirty.Add(Key(gridX, gridY));
        }

        public void SetTileData(Vector2 vLocalPos, uint tileData)
        {
            SetTileData(ToGridX(vLocalPos), ToGridY(vLocalPos), tileData);
        }

        /// <summary>Host: paints a tile id (and a brush id, 0 = none) into a cell.</summary>
        public void SetTile(int gridX, int gridY, int tileId, int brushId = Tileset.k_BrushId_Default)
        {
            SetTileData(gridX, gridY, new TileData { tileId = tileId, brushId = brushId }.BuildData());
        }

        public void Erase(int gridX, int gridY)
        {
            SetTileData(gridX, gridY, Tileset.k_TileData_Empty);
        }

        public void Erase(Vector2 vLocalPos)
        {
            Erase(ToGridX(vLocalPos), ToGridY(vLocalPos));
        }

        public Tile GetTile(int gridX, int gridY)
        {
            uint data = GetTileData(gridX, gridY);
            if (data == Tileset.k_TileData_Empty || m_tileset == null) return null;
            return m_tileset.GetTile(Tileset.GetTileIdFromTileData(data));
        }

        public Tile GetTile(Vector2 vLocalPos)
        {
            return GetTile(ToGridX(vLocalPos), ToGridY(vLocalPos));
        }

        /// <summary>Empties every cell and resets the bounds to the single cell (0,0).</summary>
        public void ClearMap()
        {
            foreach (GameObject go in m_tilePrefabs.Values)
            {
                if (go != null) UnityEngine.Object.Destroy(go);
            }
            m_tilePrefabs.Clear();
            m_tilePrefabSources.Clear();
            m_dirty.Clear();
            m_cells = null;
            m_minGridX = m_minGridY = m_maxGridX = m_maxGridY = 0;
            Resize();
        }

        public void UpdateMesh()
        {
            UpdateTilePrefabs();
        }

        public void UpdateMeshImmediate()
        {
            UpdateTilePrefabs();
        }

        /// <summary>Re-applies the brushes to every cell, then updates the tile prefabs.</summary>
        public void Refresh()
        {
            if (m_cells == null) Resize();
            for (int y = m_minGridY; y <= m_maxGridY; y++)
            {
                for (int x = m_minGridX; x <= m_maxGridX; x++)
                {
                    SetTileData(x, y, GetTileData(x, y));
                }
            }
            UpdateTilePrefabs();
        }

        void LateUpdate()
        {
            if (m_dirty.Count > 0) UpdateTilePrefabs();
        }

        /// <summary>The grid cell (as a Vector2 of whole numbers) under a world position.</summary>
        public Vector2 GetMapPosition(Vector2 worldPos)
        {
            Vector3 origin = transform.position;
            return new Vector2(Mathf.FloorToInt((worldPos.x - origin.x) / m_cellSize.x), Mathf.FloorToInt((worldPos.y - origin.y) / m_cellSize.y));
        }

        private void UpdateTilePrefabs()
        {
            if (m_dirty.Count == 0) return;
            long[] keys = new long[m_dirty.Count];
            m_dirty.CopyTo(keys);
            m_dirty.Clear();
            foreach (long key in keys)
            {
                int gx = (int)(key >> 32), gy = (int)(uint)key;
                Tile tile = GetTile(gx, gy);
                GameObject prefab = tile != null && tile.prefabData != null ? tile.prefabData.prefab : null;
                GameObject old, oldSource;
                if (m_tilePrefabs.TryGetValue(key, out old))
                {
                    m_tilePrefabSources.TryGetValue(key, out oldSource);
                    if (old != null && oldSource == prefab) continue;
                    if (old != null) UnityEngine.Object.Destroy(old);
                    m_tilePrefabs.Remove(key);
                    m_tilePrefabSources.Remove(key);
                }
                if (prefab == null) continue;
                GameObject go = (GameObject)UnityEngine.Object.Instantiate(prefab);
                go.transform.SetParent(transform, false);
                go.transform.localPosition = new Vector3(gx * m_cellSize.x, gy * m_cellSize.y, 0f) + tile.prefabData.offset;
                m_tilePrefabSources[key] = prefab;
                m_tilePrefabs[key] = go;
            }
        }
    }
}
