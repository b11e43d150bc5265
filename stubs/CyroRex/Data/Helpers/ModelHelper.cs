// Stand-in for the maker's CyroRex.Data.Helpers.ModelHelper: reading a model's key by its type.
using System;
using System.Reflection;

namespace CyroRex.Data.Helpers
{
    public static class ModelHelper
    {
        /// <summary>
        /// The key is the model's public Id property; a type without one must be an IModel, whose
        /// GetId gives the key.
        /// </summary>
        public static Func<object, object> CreateGetModelKeyDelegate(Type modelType)
        {
            if (modelType == null)
                throw new ArgumentNullException(nameof(modelType));

            var idProperty = modelType.GetProperty("Id", BindingFlags.Public | BindingFlags.Instance);
            if (idProperty != null && idProperty.GetIndexParameters().Length == 0)
                return model => idProperty.GetValue(model);

            if (typeof(IModel).IsAssignableFrom(modelType))
                return model => ((IModel)model).GetId();

            throw new ArgumentException($"{modelType} has no Id property and is no {nameof(IModel)}.", nameof(modelType));
        }
    }
}
