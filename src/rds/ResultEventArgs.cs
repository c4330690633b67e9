/*
 * Event arguments carrying the objects produced by one result evaluation; Result is set in the
 * constructor and is read-only afterward.
 */
using System;
using System.Collections.Generic;
using rds.attributes;
using UnityEngine;

namespace rds
{
    public class ResultEventArgs : EventArgs
    {

        public ResultEventArgs(IEnumerable<IRDSObject> result)
        {
            Result = result;
        }

        public IEnumerable<IRDSObject> Result { get; private set; }

    }

}
