namespace CyroRex.Portos.POS.Infrastructure.ViewModels
{
    /// <summary>
    /// A source property name and the proxy property name it is raised under.
    /// </summary>
    public sealed class PropertyProxyNamePair
    {
        public PropertyProxyNamePair(string propertyName, string propertyProxyName)
        {
            PropertyName = propertyName;
            PropertyProxyName = propertyProxyName;
        }

        public string PropertyName { get; }

        public string PropertyProxyName { get; }
    }
}
