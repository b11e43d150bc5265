// Stand-in for the maker's CyroRex.NData query-string options: whether and how the parameters are ordered.
namespace CyroRex.NData
{
    public class QueryOptionsStringSerializationOptions
    {
        /// <summary>
        /// When set, parameters are ordered by name, so equal queries give equal strings.
        /// </summary>
        public bool SortParameters { get; set; }

        public SortOptionsStringSerializationOptions Sort { get; } = new SortOptionsStringSerializationOptions();
    }

    public class SortOptionsStringSerializationOptions
    {
        public SortOptionsSerializationFormat Format { get; set; }
    }

    public enum SortOptionsSerializationFormat
    {
        SortAscending,
        SortDescending,
    }
}
