/*
 * Unit data for a character that has a station object, a shop list and a quest it starts.
 */
using UnityEngine;

[CreateAssetMenu(fileName = "Npc.", menuName = "Assets/NPCAsset")]
public class NPCAsset : UnitAsset
{
    public ObjectAsset station;
    public ItemProperty followProperty;
    public Sprite wantBubble;
    public IAPAssetList sellList;

    public QuestAsset questStart;

}
