// Stand-in for Mono.Android's Org.Json.JSONObject (Android's org.json.JSONObject): a JSON object's name/value pairs,
// copied from a dictionary. Android's own class is its Java side, so here the object is its own Java object.
using System.Collections;
using System.Collections.Generic;
using Android.Runtime;
using Java.Interop;

namespace Org.Json
{
    public class JSONObject : Java.Lang.Object
    {
        private readonly Dictionary<string, object> values = new Dictionary<string, object>();

        public JSONObject(IDictionary copyFrom)
        {
            foreach (DictionaryEntry entry in copyFrom)
            {
                values[(string)entry.Key] = entry.Value;
            }
            SetHandle(JavaVM.NewReference(this), JniHandleOwnership.TransferLocalRef);
        }

        /// <summary>The name/value pairs, as the Java side reads them.</summary>
        internal IReadOnlyDictionary<string, object> Values => values;
    }
}
