using System.Collections.Generic;

namespace rds
{
    /// <summary>
    /// A table is itself an entry, so tables nest; reading rdsResult performs a draw.
    /// </summary>
    public interface IRDSTable : IRDSObject
    {
        int rdsCount { get; set; }
        IEnumerable<IRDSObject> rdsContents { get; }
        IEnumerable<IRDSObject> rdsResult { get; }
    }
}
