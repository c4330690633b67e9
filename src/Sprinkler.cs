/*
 * Placeable that waters the tiles around it at a fixed interval. InitPlaced turns the asset's
 * interval from hours into seconds and starts _Water under the tag instanceIdString, and Remove
 * kills that tag before destroying the object. Only tools interact with it, and they deal damage.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using MovementEffects;
using CodeStage.AntiCheat.ObscuredTypes;

public class Sprinkler : PlacableObject
{
    /// <summary>
    /// Seconds between waterings; zero until InitPlaced sets it.
    /// </summary>
    int interval;    

    override public WorldObjectSaveData Save()
    {
        UpdateBasicSaveData();
        return saveData;
    }

    override public void Load(int id)
    {
        instanceId = id;
        instanceIdString = instanceId.ToString();
        if (ES2.Exists(SavePath)) // looks for the file based on the files destination
        {
            saveData.instanceId = id;
        }
        else
        {
            SaveNewInstanceId();
        }
    }

    override public void InitPlaced(Vector2 pos, ItemProperties prop, bool delay = false, int currentFloor = 0, bool mine = true)
    {
        base.InitPlaced(pos, prop, delay, currentFloor, mine);

        interval = WaitInSecs((int)this.Asset<SprinklerAsset>().interval);
        Timing.KillCoroutines(instanceIdString);
        Timing.RunCoroutine(_Water(), instanceIdString);
    }

    private int WaitInSecs(int i)
    {
        return i * TimeController.Instance.HourInSeconds;
    }

    IEnumerator<float> _Water()
    {
        while(true)
        {            
            if (GameController.instance.IsPlaying())
            {
                // While the game is playing, waits the full interval, e.g. 2 hours at 30 seconds
                // per hour is 60 seconds; otherwise it polls every 5 seconds.
                yield return Timing.WaitForSeconds(interval);

                // The playing state is checked again because it can change during the wait.
                if (GameController.instance.IsPlaying() == true && GameController.instance.player != null && gameObject != null)
                {
                    // The area size and diagonal coverage come from the sprinkler asset.
                    GameController.instance.map.WaterTiles(MyPosition, (int)this.Asset<SprinklerAsset>().xSize, (int)this.Asset<SprinklerAsset>().ySize, this.Asset<SprinklerAsset>().diagonal);
                }
            }
            else
            {
                yield return Timing.WaitForSeconds(5f);
            }
                
        }
    }

    override public bool Interact(ObjectAsset obj)
    {
        // Bare hands and non-tool items return false, so Use is never reached from here.
        if (obj != null && obj.Tool)
        {
            var damage = obj == null ? Definitions.kHandsDamage : obj.Damage;
            TakeDamage(damage, 0);
            return true;
        }
        return false;
    }

    override public void Remove()
    {
        Timing.KillCoroutines(instanceIdString);
        Destroy(gameObject);
    }
}
