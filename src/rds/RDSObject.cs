/*
 * Default IRDSObject. It stores a weight and the unique, always and enabled flags as settable
 * properties, and gives empty virtual hooks that subclasses override to react when they are
 * evaluated or hit.
 */
using System;

namespace rds
{
    /// <summary>
    /// Base entry: weight (a relative weight, not a 0-1 chance), flags and the draw hooks, which
    /// do nothing unless overridden.
    /// </summary>
    public class RDSObject : IRDSObject
    {
        /// <summary>
        /// The parameterless form gives weight 1, not unique, not always, enabled.
        /// </summary>
        public RDSObject() : this(1, false, false, true)
        {
        }

        public RDSObject(double probability, bool unique = false, bool always = false, bool enabled = true)
        {
            rdsProbability = probability;
            rdsUnique = unique;
            rdsAlways = always;
            rdsEnabled = enabled;
        }

        public double rdsProbability { get; set; }
        public bool rdsUnique { get; set; }
        public bool rdsAlways { get; set; }
        public bool rdsEnabled { get; set; }
        public IRDSTable rdsTable { get; set; }

        public virtual void OnRDSPreResultEvaluation(EventArgs e)
        {
        }

        public virtual void OnRDSHit(EventArgs e)
        {
        }

        public virtual void OnRDSPostResultEvaluation(ResultEventArgs e)
        {
        }

        public override string ToString()
        {
            // The type name is followed by the weight, as in "RDSObject (p=1)".
            return GetType().Name + " (p=" + rdsProbability + ")";
        }
    }
}
