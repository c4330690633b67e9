/*
 * Counters that hand out increasing ids for objects and for quests, logging each one.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "PersistAsset", menuName = "Assets/PersistAsset")]
public class PersistAsset : ScriptableObject
{
    public int lastId;
    public int lastQuestId = 1000;

    public int GetNextId()
    {
        // Increments before returning, so from lastId 0 the first id is 1; quest ids likewise
        // start at 1001.
        lastId++;
        Debug.Log("Current ID " + lastId);
        return lastId;
    }

    public int GetNextQuestId()
    {
        lastQuestId++;
        Debug.Log("Current Quest ID " + lastQuestId);
        return lastQuestId;
    }
}
