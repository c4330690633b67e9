using System;

namespace rds
{
    /// <summary>
    /// An entry of a loot table: its weight, its flags and the hooks a draw calls on it.
    /// </summary>
    public interface IRDSObject
    {
        double rdsProbability { get; set; }
        bool rdsUnique { get; set; }
        bool rdsAlways { get; set; }
        bool rdsEnabled { get; set; }
        IRDSTable rdsTable { get; set; }

        void OnRDSPreResultEvaluation(EventArgs e);
        void OnRDSHit(EventArgs e);
        void OnRDSPostResultEvaluation(ResultEventArgs e);
    }
}
