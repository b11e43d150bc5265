namespace CyroRex.Portos.POS.Modules.StatisticsModule.ViewModels.Mocks
{
    using CyroRex.Portos.POS.Modules.StatisticsModule.Configuration;

    internal class StatisticsModuleSettingsMock : IStatisticsModuleSettings
    {
        /// <summary>
        /// Auto-properties start false, so every section is off until a flag is set, which differs
        /// from the real class's defaults.
        /// </summary>
        public bool PrintTotalAmountsSection { get; set; }

        public bool PrintPaymentTypesSection { get; set; }

        public bool PrintVatAmountsSection { get; set; }

        public bool PrintUsersSection { get; set; }

        public bool PrintUserDiscountsSection { get; set; }

        public bool PrintUserPaymentsSection { get; set; }

        public bool PrintUserTicketsCountSection { get; set; }

        public bool PrintUserQuantititesSection { get; set; }

        public bool PrintPlusByUserSection { get; set; }

        public bool PrintArticleCategoriesSection { get; set; }

        public bool PrintStocksSection { get; set; }

        public bool PrintCustomersSection { get; set; }

        public bool PrintHoursSection { get; set; }

        public bool PrintPlusByArticleCategorySection { get; set; }

        /// <summary>
        /// One shared mutable instance: setting a flag here changes the switches seen by every mock
        /// built on it, such as UsersDiscountChartMock and VatAmountsChartMock.
        /// </summary>
        public static readonly StatisticsModuleSettingsMock Instance = new StatisticsModuleSettingsMock();
    }
}
