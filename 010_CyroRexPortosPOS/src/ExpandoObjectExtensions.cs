/*
 * Sets a value at a dot-separated path inside a string-keyed dictionary. Missing intermediate
 * segments become new Dictionary<object, object> levels, and existing ones are walked into. For
 * example, Patch("a.b", 5) on an empty dictionary yields {a: {b: 5}}.
 */
using System;
using System.Collections.Generic;
using System.Dynamic;

namespace CyroRex.Portos.POS
{
    public static class ExpandoObjectExtensions
    {
        public static IDictionary<string, object> Patch(this IDictionary<string, object> expandoObject, string path, object value)
        {
            IDictionary<object, object> inner = null;
            var parts = path.Split('.');

            for (var i = 0; i < parts.Length; ++i)
            {
                var isFirst = i == 0;
                var isLast = i == parts.Length - 1;
                var key = parts[i];

                // An existing key at the last segment is left untouched, so Patch never overwrites
                // a value that is already set.
                if (!(isFirst ? expandoObject.ContainsKey(key) : inner.ContainsKey(key)))
                {
                    if (isLast)
                    {
                        if(isFirst) expandoObject.Add(key, value);
                        else inner.Add(key, value);
                    }
                    else
                    {
                        var newObject = new Dictionary<object, object>();
                        if (isFirst) expandoObject.Add(key, newObject);
                        else inner.Add(key, newObject);

                        inner = newObject;
                    }
                }
                else if(!isLast)
                {
                    // Existing intermediate values must be IDictionary<object, object>, or this
                    // cast throws InvalidCastException.
                    if (isFirst) inner = (IDictionary<object, object>)expandoObject[key];
                    else inner = (IDictionary<object, object>)inner[key];
                }
            }

            return expandoObject;
        }
    }
}
