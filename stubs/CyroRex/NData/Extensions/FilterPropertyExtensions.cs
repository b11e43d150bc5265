// Stand-in for the maker's CyroRex.NData.Extensions: setting the value a filter property compares with.
namespace CyroRex.NData.Extensions
{
    public static class FilterPropertyExtensions
    {
        public static void SetValue<TValue>(this FilterProperty<TValue> self, TValue value)
        {
            self.Value = value;
        }
    }
}
