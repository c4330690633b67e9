/*
 * Base for loot-table objects that can produce fresh copies of themselves: rdsCreateInstance
 * builds the runtime type through reflection with its parameterless constructor, so each subclass
 * needs one or must override it.
 */
using System;
using rds.attributes;
using UnityEngine;

namespace rds
{
    public class RDSCreatableObject : RDSObject, IRDSObject, IRDSObjectCreator
    {

        public RDSCreatableObject()
            : base()
        {

        }


        public virtual IRDSObject rdsCreateInstance()
        {
            return (IRDSObject)Activator.CreateInstance(this.GetType());
        }
    }
}
