/*
 * Save record for a world object's instance id, asset id, position and floor.
 */
using UnityEngine;

public class WorldObjectSaveData
{
    public int instanceId;
    public int objectAssetId;
    public Vector2 position;
    public int floor;

    public WorldObjectSaveData()
    { 
    
    }

}
