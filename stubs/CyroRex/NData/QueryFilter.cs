// Stand-in for the maker's CyroRex.NData query filter: the filter properties a subclass declares, by name.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;

namespace CyroRex.NData
{
    public abstract class QueryFilter<T>
    {
        /// <summary>
        /// One parameter per filter property that holds a value, named as the property.
        /// </summary>
        public IEnumerable<KeyValuePair<string, string>> GetParameters()
        {
            return GetSetProperties().Select(p => new KeyValuePair<string, string>(p.Key, FormatValue(p.Value.Value))).ToArray();
        }

        /// <summary>
        /// True when the item passes every filter property that holds a value: the item's property
        /// of the same name must equal it. A filter property the model has no property for (such as
        /// a text search) is left to the subclass.
        /// </summary>
        public virtual bool Filter(T item)
        {
            foreach (var property in GetSetProperties())
            {
                var itemProperty = item.GetType().GetProperty(property.Key, BindingFlags.Public | BindingFlags.Instance);
                if (itemProperty != null && !Equals(itemProperty.GetValue(item), property.Value.Value))
                    return false;
            }
            return true;
        }

        private IEnumerable<KeyValuePair<string, IFilterProperty>> GetSetProperties()
        {
            return GetType().GetProperties(BindingFlags.Public | BindingFlags.Instance)
                .Where(p => typeof(IFilterProperty).IsAssignableFrom(p.PropertyType) && p.GetIndexParameters().Length == 0)
                .Select(p => new KeyValuePair<string, IFilterProperty>(p.Name, (IFilterProperty)p.GetValue(this)))
                .Where(p => p.Value != null && p.Value.HasValue);
        }

        private static string FormatValue(object value)
        {
            switch (value)
            {
                case null: return "null";
                case bool b: return b ? "true" : "false";
                case IFormattable f: return f.ToString(null, CultureInfo.InvariantCulture);
                default: return value.ToString();
            }
        }
    }
}
