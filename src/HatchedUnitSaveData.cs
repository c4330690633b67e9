/// <summary>
/// Save record for a hatched unit's age, adult flag, grow and feed timers, HP and canGive flag.
/// </summary>
public class HatchedUnitSaveData
{
    public int age;
    public bool adult;
    public int currentGrowTime;
    public int currentFeedTime;
    public int hp;
    public bool canGive;

    public HatchedUnitSaveData()
    {
        
    }
}
