/*
 * Carries a PLU search query through preprocessing. The original text stays fixed, while
 * SearchQuery, an optional quantity and the skip flags can be changed; null means not set.
 */
namespace CyroRex.Portos.POS.Modules.PresentationLogicModule.Services.PluQueryProcessing
{
    internal class PluQueryPreprocessingContext
    {
        public PluQueryPreprocessingContext(string originalSearchQuery)
        {
            this.OriginalSearchQuery = SearchQuery = originalSearchQuery;
        }

        public string OriginalSearchQuery { get; }
        public string SearchQuery { get; set; }
        public decimal? Quantity { get; set; }
        public bool? SkipSearchingByName { get; set; }
        public bool? SkipSearchingByCode { get; set; }
    }
}
