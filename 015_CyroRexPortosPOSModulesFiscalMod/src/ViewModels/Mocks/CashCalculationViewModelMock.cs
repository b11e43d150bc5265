/*
 * Builds a fixed CashCalculationItems for the "EUR" currency code from fifteen coin and banknote
 * face values, ordered from 0.01 up to 500, creating a new instance on every read of Items.
 */
namespace CyroRex.Portos.POS.Modules.FiscalModule.ViewModels.Mocks
{
    public class CashCalculationViewModelMock
    {
        public CashCalculationItems Items
        {
            get
            {
                var coinBanknotes = new decimal[]
                {
                    0.01M,
                    0.02M,
                    0.05M,
                    0.10M,
                    0.20M,
                    0.50M,
                    1,
                    2,
                    5,
                    10,
                    20,
                    50,
                    100,
                    200,
                    500
                };

                return new CashCalculationItems("EUR", coinBanknotes);
            }
        }
    }
}
