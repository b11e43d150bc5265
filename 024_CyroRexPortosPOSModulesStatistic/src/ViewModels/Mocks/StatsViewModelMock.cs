/*
 * Design-time data source for the statistics screen. Its constructor fills most properties with
 * mock charts carrying sample data, plus a mock product table and a mock user filter. Every setter
 * is private, so the set of objects is fixed once the constructor returns.
 */
namespace CyroRex.Portos.POS.Modules.StatisticsModule.ViewModels.Mocks
{
    using CyroRex.Portos.POS.Infrastructure.Controls.Filters;
    using CyroRex.Portos.POS.Modules.StatisticsModule.ViewModels.StatsViewModels;

    internal class StatsViewModelMock
    {
        #region Constructors

        public StatsViewModelMock()
        {
            // Each chart is created once here; the UI binds to these instances for the lifetime of
            // the mock.
            this.UsersFilter = new FilterCategoryViewModelMock();
            this.ArticleCategoriesChart = new PieChartViewModelMock("Obrat podľa platidiel");
            this.CustomersChart = new PieChartViewModelMock("Obrat podľa platidiel");
            this.HourlyChart = new HourlyChartViewModelMock("Obrat podľa hodiny");
            // A real money pie chart with no SetData call, so this chart starts with no data.
            this.PaymentTypesChart = new MoneyPieChartViewModel("Obrat podľa platidiel");
            this.UsersChart = new PieChartViewModelMock("Obrat podľa zamestnanca");
            this.VatAmountsChart = new PieChartViewModelMock("Obrat podľa triedy DPH");
            this.StocksChart = new PieChartViewModelMock("Obrat podľa skladu");
            // Uses the product table mock, whose rows are rebuilt on every read of Data.
            this.PLUStats = new PLUStatsViewModelMock();
        }

        #endregion Constructors

        #region Properties

        public FilterCategoryViewModelMock UsersFilter { get; private set; }

        public IMoneyPieChartViewModel ArticleCategoriesChart { get; private set; }

        public IMoneyPieChartViewModel CustomersChart { get; private set; }

        public IHourlyChartViewModel HourlyChart { get; private set; }

        public IMoneyPieChartViewModel PaymentTypesChart { get; private set; }

        public IMoneyPieChartViewModel UsersChart { get; private set; }

        public IMoneyPieChartViewModel VatAmountsChart { get; private set; }

        /// <summary>
        /// Not assigned in the constructor, so this property reads null.
        /// </summary>
        public UsersDiscountChart UsersDiscountChart { get; private set; }

        public IMoneyPieChartViewModel StocksChart { get; private set; }

        public IPLUStatsViewModel PLUStats { get; private set; }

        /// <summary>
        /// A fixed display name for the device the statistics refer to.
        /// </summary>
        public string StatsFiscalName => "Fiskálna tlačiareň 1";

        #endregion Properties
    }
}
