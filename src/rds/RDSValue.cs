/*
 * Holds one value of type T together with the probability and the unique, always and enabled flags
 * kept by RDSObject; the two-argument constructor sets unique and always off and enabled on, and
 * ToString prints the value, or "null", with its probability.
 */
namespace rds
{
    /// <summary>
    /// An entry holding a value of type T.
    /// </summary>
    public class RDSValue<T> : RDSObject, IRDSValue<T>
    {
        public RDSValue(T value, double probability) : this(value, probability, false, false, true)
        {
        }

        public RDSValue(T value, double probability, bool unique, bool always, bool enabled)
            : base(probability, unique, always, enabled)
        {
            rdsValue = value;
        }

        public virtual T rdsValue { get; set; }

        public override string ToString()
        {
            return "RDSValue " + (rdsValue == null ? "null" : rdsValue.ToString()) + " (p=" + rdsProbability + ")";
        }
    }
}
