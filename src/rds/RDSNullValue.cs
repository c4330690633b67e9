/*
 * Drop-table entry whose value is null at the given probability, so a roll can yield nothing.
 */
using rds;
using UnityEngine;

namespace rds
{
    public class RDSNullValue : RDSValue<object>
    {
        public RDSNullValue(double probability) : base(null, probability, false, false, true)
        {

        }
    }
}
