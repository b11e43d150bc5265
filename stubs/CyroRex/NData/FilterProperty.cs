// Stand-in for the maker's CyroRex.NData filter property: one value a query filters on.
namespace CyroRex.NData
{
    public interface IFilterProperty
    {
        bool HasValue { get; }
        object Value { get; }
    }

    public class FilterProperty<TValue> : IFilterProperty
    {
        private TValue value;

        /// <summary>
        /// False until a value is set; a filter property without a value filters nothing.
        /// </summary>
        public bool HasValue { get; private set; }

        public TValue Value
        {
            get => value;
            set
            {
                this.value = value;
                HasValue = true;
            }
        }

        /// <summary>
        /// Keeps only the models whose property equals the value.
        /// </summary>
        public void Equal(TValue value)
        {
            Value = value;
        }

        object IFilterProperty.Value => Value;
    }
}
