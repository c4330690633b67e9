/// <summary>
/// Save record holding a single integer quantity for a feeder.
/// </summary>
public class FeederSaveData
{
    public int quantity;

    public FeederSaveData()
    { 
    
    }
}
