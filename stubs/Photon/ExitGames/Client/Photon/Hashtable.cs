// ExitGames.Client.Photon stand-in (not the Photon client library): the property Hashtable and its Merge.
using System.Collections;
using System.Collections.Generic;
using System.Linq;

namespace ExitGames.Client.Photon
{
    // Room properties: a dictionary whose indexer answers null for a missing key.
    public class Hashtable : Dictionary<object, object>
    {
        public new object this[object key]
        {
            get { object value; return key != null && TryGetValue(key, out value) ? value : null; }
            set { base[key] = value; }
        }
    }

    public static class Extensions
    {
        // Copies every entry of addHash into target, replacing values under the same key.
        public static void Merge(this IDictionary target, IDictionary addHash)
        {
            if (target == null || addHash == null || ReferenceEquals(target, addHash)) return;
            foreach (object key in addHash.Keys.Cast<object>().ToList())
                target[key] = addHash[key];
        }
    }
}
