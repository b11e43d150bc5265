/*
 * Decides from the query's characters which PLU searches can be skipped. If SkipSearchingByName is
 * already set, neither flag is touched.
 */
using System.Linq;

namespace CyroRex.Portos.POS.Modules.PresentationLogicModule.Services.PluQueryProcessing
{
    class SearchModeQueryPreprocessor : IPluQueryPreprocessor
    {
        private static SearchModeQueryPreprocessor instance;

        public static SearchModeQueryPreprocessor Instance
        {
            get { return instance ?? (instance = new SearchModeQueryPreprocessor()); }
        }


        public PluQueryPreprocessingResult Process(PluQueryPreprocessingContext context)
        {
            if (context.SkipSearchingByName == null)
            {
                var query = context.SearchQuery;
                if (query != null)
                {
                    // "12345" skips only the name search, "abc12" skips only the code search, and
                    // an empty query skips only the name search. Eleven or more digits skip
                    // neither search.
                    context.SkipSearchingByName = query.Length <= 10 && query.All(char.IsDigit);
                    context.SkipSearchingByCode = query.Any(c => !char.IsDigit(c));
                }
            }

            return PluQueryPreprocessingResult.Continue;
        }
    }
}
