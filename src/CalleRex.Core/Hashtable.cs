using System.Collections.Generic;

namespace CalleRex.Core
{
    /// <summary>
    /// Field name to value, as the stores persist them; Add throws on a repeated key.
    /// </summary>
    public class Hashtable : Dictionary<string, object>
    {
    }
}
