/*
 * Holds an empty options dictionary and overrides no AdNetwork member.
 */
using System.Collections.Generic;

public class VungleNetwork : AdNetwork
{
    private Dictionary<string,object> options = new Dictionary<string,object>();
}
