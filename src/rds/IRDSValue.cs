namespace rds
{
    /// <summary>
    /// An entry that carries a plain value.
    /// </summary>
    public interface IRDSValue<T> : IRDSObject
    {
        T rdsValue { get; }
    }
}
