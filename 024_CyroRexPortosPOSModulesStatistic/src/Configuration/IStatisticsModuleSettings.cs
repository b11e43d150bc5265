/*
 * Declares the switches that decide which sections the statistics export prints. VatAmountsChart
 * reads PrintVatAmountsSection and returns null from its export when the switch is false.
 */
namespace CyroRex.Portos.POS.Modules.StatisticsModule.Configuration
{
    internal interface IStatisticsModuleSettings
    {
        bool PrintTotalAmountsSection { get; }

        bool PrintPaymentTypesSection { get; }

        bool PrintVatAmountsSection { get; }

        bool PrintUsersSection { get; }

        bool PrintUserDiscountsSection { get; }

        bool PrintUserPaymentsSection { get; }

        bool PrintUserTicketsCountSection { get; }

        bool PrintUserQuantititesSection { get; }

        bool PrintPlusByUserSection { get; }

        bool PrintArticleCategoriesSection { get; }

        bool PrintStocksSection { get; }

        bool PrintCustomersSection { get; }

        bool PrintHoursSection { get; }

        bool PrintPlusByArticleCategorySection { get; }
    }
}
