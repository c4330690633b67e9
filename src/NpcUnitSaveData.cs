/// <summary>
/// Save record holding only whether an NPC unit is stationed.
/// </summary>
public class NpcUnitSaveData
{
    public bool stationed;

    public NpcUnitSaveData()
    { 
    
    }
}
