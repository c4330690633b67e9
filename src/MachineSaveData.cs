/*
 * Save record for a machine's remaining seconds, harvestable flag and current recipe id.
 */
using UnityEngine;

public class MachineSaveData
{
    public int remainingSeconds;
    public bool harvestable;
    public int currentRecipeId;

    public MachineSaveData()
    {
        
    }

}
