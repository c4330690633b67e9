/// <summary>
/// Save record for a plant's current stage, grow time and yield multiplier.
/// </summary>
public class PlantSaveData
{
    public int currentStage;
    public int growTime;
    public int yieldMultiplier;

    public PlantSaveData()
    {
        
    }
}
