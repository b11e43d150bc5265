/*
 * Exposes each statistics print switch as a typed getter over the module's stored settings. Every
 * getter calls GetValue<bool> with its own property name as the key and true as the default. The
 * only exception is PrintPlusByUserSection, which defaults to false.
 */
namespace CyroRex.Portos.POS.Modules.StatisticsModule.Configuration
{
    using CyroRex.Portos.POS.Infrastructure.Models;

    /// <summary>
    /// Chart view models take IStatisticsModuleSettings, so they accept either this class or
    /// StatisticsModuleSettingsMock.
    /// </summary>
    internal sealed class StatisticsModuleSettings : PosModuleSettings, IStatisticsModuleSettings
    {
        /// <summary>
        /// Passes the existing settings to the base constructor; this class adds only the typed
        /// getters over them.
        /// </summary>
        public StatisticsModuleSettings(PosModuleSettings baseSettings)
                   : base(baseSettings)
        {
        }

        public bool PrintTotalAmountsSection
        {
            get
            {
                // The key comes from nameof, so renaming a property also changes which stored
                // setting it reads; the second argument is the default.
                return base.GetValue<bool>(nameof(PrintTotalAmountsSection), true);
            }
        }

        public bool PrintPaymentTypesSection
        {
            get
            {
                return base.GetValue<bool>(nameof(PrintPaymentTypesSection), true);
            }
        }

        public bool PrintVatAmountsSection
        {
            get
            {
                return base.GetValue<bool>(nameof(PrintVatAmountsSection), true);
            }
        }

        public bool PrintUsersSection
        {
            get
            {
                return base.GetValue<bool>(nameof(PrintUsersSection), true);
            }
        }

        public bool PrintUserDiscountsSection
        {
            get
            {
                return base.GetValue<bool>(nameof(PrintUserDiscountsSection), true);
            }
        }

        public bool PrintUserPaymentsSection
        {
            get
            {
                return base.GetValue<bool>(nameof(PrintUserPaymentsSection), true);
            }
        }

        public bool PrintUserTicketsCountSection
        {
            get
            {
                return base.GetValue<bool>(nameof(PrintUserTicketsCountSection), true);
            }
        }

        public bool PrintUserQuantititesSection
        {
            get
            {
                return base.GetValue<bool>(nameof(PrintUserQuantititesSection), true);
            }
        }

        public bool PrintPlusByUserSection
        {
            get
            {
                // Passes false as its default, the only getter in this class that does.
                return base.GetValue<bool>(nameof(PrintPlusByUserSection), false);
            }
        }

        public bool PrintArticleCategoriesSection
        {
            get
            {
                return base.GetValue<bool>(nameof(PrintArticleCategoriesSection), true);
            }
        }

        public bool PrintStocksSection
        {
            get
            {
                return base.GetValue<bool>(nameof(PrintStocksSection), true);
            }
        }

        public bool PrintCustomersSection
        {
            get
            {
                return base.GetValue<bool>(nameof(PrintCustomersSection), true);
            }
        }

        public bool PrintHoursSection
        {
            get
            {
                return base.GetValue<bool>(nameof(PrintHoursSection), true);
            }
        }

        public bool PrintPlusByArticleCategorySection
        {
            get
            {
                // The per-category product listing defaults to true, unlike the per-user listing
                // above.
                return base.GetValue<bool>(nameof(PrintPlusByArticleCategorySection), true);
            }
        }
    }
}
