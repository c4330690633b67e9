using UnityEngine;
using CreativeSpore.SuperTilemapEditor;

/// <summary>
/// One dungeon layout in the scene: which dungeon it is, its tilemap (for the camera bounds),
/// where players enter and where monsters, mini bosses, bosses and treasures are placed.
/// </summary>
public class DungeonInstanceController : MonoBehaviour {

    public int dungeonId;
    public Tilemap map;
    public Transform entrance;
    public Transform[] monsterSpawns = new Transform[0];
    public Transform[] miniBossSpawns = new Transform[0];
    public Transform[] bossSpawns = new Transform[0];
    public Transform[] treasureSpawns = new Transform[0];

    public Vector3 Entrance {
        get { return entrance != null ? entrance.position : transform.position; }
    }

    public void SetCameraBounds() {
        if (map == null) {
            return;
        }
        Vector3 o = map.transform.position;
        GameController.instance.camera.SetBounds(o.x, o.x + map.GridWidth, o.y, o.y + map.GridHeight);
    }
}
