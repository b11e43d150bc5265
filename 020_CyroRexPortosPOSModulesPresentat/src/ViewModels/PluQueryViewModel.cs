/*
 * Holds the filter criteria for a PLU list: stock, article category and a free-text search
 * pattern. Its Filter method is the predicate applied to each item. A null item is rejected, and
 * each non-empty criterion narrows the result; later checks are skipped once the result is false.
 * The search pattern matches a code or name substring (ignoring case and diacritics), an exact
 * alternative code, or the exact category label. The two skip flags turn off only the code and
 * name substring tests.
 */
using CyroRex.mPOS.Core.Models;
using CyroRex.Portos.POS.Infrastructure.ViewModels;
using System;
using System.Globalization;
using System.Linq;
using CyroRex.Common.Extensions;

namespace CyroRex.Portos.POS.Modules.PresentationLogicModule.ViewModels
{
    sealed class PluQueryViewModel
        : ViewModelBase
    {
        private string stockName;
        private string articleCategoryLabel;
        private string searchPattern;
        private bool skipSearchingByName;
        private bool skipSearchingByCode;
        private readonly CompareInfo cultureCompareInfo;

        public PluQueryViewModel()
        {
            // Uses the invariant culture so that substring matching does not depend on the current
            // UI culture.
            this.cultureCompareInfo = CultureInfo.InvariantCulture.CompareInfo;
        }

        public string ArticleCategoryLabel
        {
            get => articleCategoryLabel;
            set => SetValue(ref articleCategoryLabel, value);
        }

        public string SearchPattern
        {
            get => searchPattern;
            set => SetValue(ref searchPattern, value);
        }

        public string StockName
        {
            get => stockName;
            set => SetValue(ref stockName, value);
        }

        public bool SkipSearchingByName
        {
            get => skipSearchingByName;
            set => SetValue(ref skipSearchingByName, value);
        }

        public bool SkipSearchingByCode
        {
            get => skipSearchingByCode;
            set => SetValue(ref skipSearchingByCode, value);
        }

        public bool Filter(Plu p)
        {
            // A null item fails immediately, and every later check is guarded by result, so p is
            // never dereferenced when it is null.
            var result = p != null;

            var cmp = cultureCompareInfo;
            var stockName = StockName;
            var searchPattern = SearchPattern;
            var articleCategoryLabel = ArticleCategoryLabel;

            if (result && stockName.IsNotNullNorEmpty())
            {
                // The stock name must match exactly, and the comparison is case-sensitive, unlike
                // the category comparison below.
                result &= p.StockName == stockName;
            }

            if (result && articleCategoryLabel.IsNotNullNorEmpty())
            {
                result &= string.Equals(p.ArticleCategoryLabel, articleCategoryLabel, StringComparison.InvariantCultureIgnoreCase);
            }

            if (result && searchPattern.IsNotNullNorEmpty())
            {
                // Example: the pattern "cafe" matches the name "Café Latte" because IgnoreNonSpace
                // ignores accents, and the pattern "23" matches code 1234 as a substring.
                // Alternative codes and the category label must equal the pattern, apart from
                // case, and are tested even when both skip flags are set.
                result &= (!skipSearchingByCode && cmp.IndexOf(p.Code.ToString(), searchPattern, CompareOptions.IgnoreCase | CompareOptions.IgnoreNonSpace) != -1)
                    || (!skipSearchingByName && cmp.IndexOf(p.Name, searchPattern, CompareOptions.IgnoreCase | CompareOptions.IgnoreNonSpace) != -1)
                    || (p.Codes?.Any(c => c != null && c.Equals(searchPattern, StringComparison.OrdinalIgnoreCase)) ?? false)
                    || string.Equals(p.ArticleCategoryLabel, searchPattern, StringComparison.InvariantCultureIgnoreCase);
            }

            return result;
        }
    }
}
