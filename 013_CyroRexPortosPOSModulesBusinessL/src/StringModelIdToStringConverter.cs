/*
 * Identity converter for string model ids: Convert and ConvertBack both return the key unchanged,
 * and one shared instance is exposed through Instance.
 */
using CyroRex.mPOS.Core.Models;
using CyroRex.mPOS.Core.Models.Queries;

namespace CyroRex.Portos.POS.Modules.BusinessLogicModule.Services
{
    internal class StringModelIdToStringConverter
        : IModelIdToStringConverter<string>
    {
        public static StringModelIdToStringConverter Instance { get; } = new StringModelIdToStringConverter();

        public string Convert(string key) => key;

        public string ConvertBack(string key) => key;
    }
}
