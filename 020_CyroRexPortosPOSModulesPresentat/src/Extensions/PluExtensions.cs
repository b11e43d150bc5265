/*
 * Tests whether any of a Plu's codes starts with a pattern, using culture-aware comparison that
 * ignores case and diacritics.
 */
using System;
using System.Globalization;
using System.Linq;
using CyroRex.mPOS.Core.Models;
using CyroRex.Collections.Extensions;

namespace CyroRex.Portos.POS.Modules.PresentationLogicModule.Extensions
{
    public static class PluExtensions
    {
        /// <summary>
        /// IgnoreNonSpace makes accented and plain letters compare equal and IgnoreCase drops case,
        /// so the pattern "ab" matches the code "ÁB12".
        /// </summary>
        private static readonly CompareOptions CompareOpts = CompareOptions.IgnoreCase | CompareOptions.IgnoreNonSpace;

        /// <summary>
        /// True when any barcode begins with the pattern, ignoring
        /// case and diacritics.
        /// </summary>
        public static bool AnyBarcodeBeginsWith(this Plu self, CompareInfo cultureCompareInfo, string pattern)
        {
            if (cultureCompareInfo == null)
            {
                throw new ArgumentNullException(nameof(cultureCompareInfo));
            }

            var barcodes = self.Codes;


            // A Plu with null or empty Codes never matches, whatever the pattern.
            if (barcodes.IsNullOrEmpty())
            {
                return false;
            }

            // Null codes are skipped, because IsPrefix throws on a null source.
            return barcodes.Any(barcode => barcode != null && cultureCompareInfo.IsPrefix(barcode, pattern, CompareOpts));
        }
    }
}
