namespace CyroRex.Portos.POS.Infrastructure.Extensions
{
    using Prism.Regions;

    public static class NavigationParametersExtensions
    {
        /// <summary>
        /// The parameter of that name as T, or T's default when it is missing or of another type.
        /// </summary>
        public static T GetAsOrDefault<T>(this NavigationParameters self, string key)
        {
            return self != null && self.ContainsKey(key) && self[key] is T value ? value : default(T);
        }
    }
}
