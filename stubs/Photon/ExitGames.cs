// Stand-in for ExitGames.Client.Photon (the Photon client library): the Hashtable used for custom properties (missing keys read as null) and DebugLevel.
using System.Collections.Generic;

namespace ExitGames.Client.Photon
{
    public class Hashtable : Dictionary<object, object>
    {
        public new object this[object key]
        {
            get
            {
                object value;
                return TryGetValue(key, out value) ? value : null;
            }
            set { base[key] = value; }
        }
    }

    public enum DebugLevel { }
}
