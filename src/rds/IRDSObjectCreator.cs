namespace rds
{
    /// <summary>
    /// An entry that puts a fresh instance of itself into a result instead of itself.
    /// </summary>
    public interface IRDSObjectCreator
    {
        IRDSObject rdsCreateInstance();
    }
}
