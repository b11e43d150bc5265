/*
 * Carries a product code and a weight in grams decoded from a barcode-style payload.
 */
namespace CyroRex.PosScale.Protocols.UniproxChecksum
{
    public sealed class UniproxChecksumData
    {
        public UniproxChecksumData(int productCode, uint weightInGrams)
        {
            ProductCode = productCode;
            WeightInGrams = weightInGrams;
        }

        public int ProductCode { get; }

        public uint WeightInGrams { get; }

        /// <summary>
        /// Decimal division keeps fractions: 1250 grams gives 1.25.
        /// </summary>
        public decimal WeightInKilograms => (decimal)WeightInGrams / 1000;
    }
}
