/*
 * Turns model ids into string cache keys and back by calling two functions given at construction,
 * both of which must be non-null. Nothing checks that the two functions undo each other; Convert
 * and ConvertBack only pass the value through to them.
 */
using System;

namespace CyroRex.Portos.POS.Modules.BusinessLogicModule.Services
{
    internal class DelegateModelIdToStringConverter<TKey> : IModelIdToStringConverter<TKey>
    {
        private readonly Func<TKey, string> convert;
        private readonly Func<string, TKey> convertBack;

        public DelegateModelIdToStringConverter(
            Func<TKey, string> convert,
            Func<string, TKey> convertBack)
        {
            this.convert = convert ?? throw new ArgumentNullException(nameof(convert));
            this.convertBack = convertBack ?? throw new ArgumentNullException(nameof(convertBack));
        }

        public string Convert(TKey key)
        {
            return convert(key);
        }

        public TKey ConvertBack(string key)
        {
            return convertBack(key);
        }
    }
}
