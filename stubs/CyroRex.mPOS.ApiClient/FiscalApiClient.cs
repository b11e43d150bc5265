// Stand-in for the Portos API client's fiscal printer calls: the in-memory server keeps the daily sales reports and records the print jobs and drawer openings it sends to the printers.
using System.Threading;
using System.Threading.Tasks;
using CyroRex.mPOS.Core.DTOs;
using CyroRex.mPOS.Core.Models;
using CyroRex.mPOS.Core.Models.Queries;
using CyroRex.Portos.API.Core.DTOs.Queries;

namespace CyroRex.mPOS.ApiClient
{
    public class FiscalApiClient
    {
        private readonly ResourceEndpoint<FiscalDto, Fiscal> endpoint;

        internal FiscalApiClient(PortosApi api) => endpoint = new ResourceEndpoint<FiscalDto, Fiscal>(api, "fiscals");

        private PortosApi Api => endpoint.Api;

        public Task<QueryResultDto<FiscalDto>> GetAll(FiscalQuery query, CancellationToken cancellationToken) => endpoint.GetAll(query, cancellationToken);

        public Task<FiscalDto> Get(string fiscalName, CancellationToken cancellationToken) => endpoint.Get(fiscalName, cancellationToken);

        public Task OpenDrawer(string fiscalName, CancellationToken cancellationToken) => Command(fiscalName, "OpenDrawer", null, cancellationToken);

        /// <summary>Adds the transfer to the printer's open daily sales report and gives the report back.</summary>
        public Task<DailySalesReportDto> CreateCashTransfer(string fiscalName, CashTransfer cashTransfer, CancellationToken cancellationToken)
        {
            return Api.Send("POST", endpoint.Path(fiscalName) + "/cashTransfers", cashTransfer, s => s.TransferCash<DailySalesReportDto>(Api.AccessToken, fiscalName, cashTransfer), cancellationToken);
        }

        /// <summary>The daily closing: ends and numbers the printer's open daily sales report and gives it back.</summary>
        public Task<DailySalesReportDto> DoDailySalesReport(string fiscalName, CancellationToken cancellationToken)
        {
            return Api.Send("POST", endpoint.Path(fiscalName) + "/dailySalesReport", null, s => s.CloseDay<DailySalesReportDto>(Api.AccessToken, fiscalName), cancellationToken);
        }

        public Task PrintRecordCopy(string fiscalName, RecordCopyContext context, CancellationToken cancellationToken) => Command(fiscalName, "PrintRecordCopy", context, cancellationToken);

        public Task PrintLastRecordCopy(string fiscalName, CancellationToken cancellationToken) => Command(fiscalName, "PrintLastRecordCopy", null, cancellationToken);

        public Task PrintOverviewSalesReport(string fiscalName, CancellationToken cancellationToken) => Command(fiscalName, "PrintOverviewSalesReport", null, cancellationToken);

        public Task PrintSummaryIntervalSalesReport(string fiscalName, IntervalSalesReportContext context, CancellationToken cancellationToken) => Command(fiscalName, "PrintSummaryIntervalSalesReport", context, cancellationToken);

        public Task PrintDetailedIntervalSalesReport(string fiscalName, IntervalSalesReportContext context, CancellationToken cancellationToken) => Command(fiscalName, "PrintDetailedIntervalSalesReport", context, cancellationToken);

        public Task PrintDailySalesReportCopy(string fiscalName, DailySalesReportCopyContext context, CancellationToken cancellationToken) => Command(fiscalName, "PrintDailySalesReportCopy", context, cancellationToken);

        public Task PrintLastDailySalesReportCopy(string fiscalName, CancellationToken cancellationToken) => Command(fiscalName, "PrintLastDailySalesReportCopy", null, cancellationToken);

        public Task PrintNonfiscalRecord(string fiscalName, NonfiscalRecordContext context, CancellationToken cancellationToken) => Command(fiscalName, "PrintNonfiscalRecord", context, cancellationToken);

        /// <summary>Sends the command to the printer behind the server; it is recorded there and succeeds, nothing is printed.</summary>
        private Task Command(string fiscalName, string command, object context, CancellationToken cancellationToken)
        {
            return Api.Send("POST", endpoint.Path(fiscalName) + "/" + command, context, s => s.CommandFiscal(Api.AccessToken, fiscalName, command, context), cancellationToken);
        }
    }
}
