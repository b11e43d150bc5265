// Replacement of the Portos API server: tickets, their closing into the open daily sales report, the daily closing, cash transfers, orders and the commands to the fiscal printers and order endpoints behind it.
using System;
using System.Collections.Generic;
using System.Linq;
using CyroRex.mPOS.Core.DTOs;
using CyroRex.mPOS.Core.Models;
using Newtonsoft.Json.Linq;

namespace CyroRex.mPOS.ApiClient.Server
{
    internal sealed partial class PortosServer
    {
        /// <summary>What only the server sets on a ticket: its closing.</summary>
        private static readonly string[] TicketCloseFields = { "IsClosed", "CloseInfo" };

        /// <summary>
        /// Stores the tickets, all or none: one without a key as a new ticket, one with a key over
        /// the ticket the server has, which must be open. The closing fields stay as the server
        /// has them; new lines are numbered. Each order endpoint the items name gets an order of the ticket, once.
        /// </summary>
        public T[] SaveTickets<T>(string accessToken, IReadOnlyList<KeyValuePair<string, object>> tickets)
        {
            return Write(accessToken, (session, changes) =>
            {
                var rows = tickets.Select(t =>
                {
                    var row = JObject.FromObject(t.Value);
                    var key = t.Key;
                    var old = key == null ? null : FindRow("tickets", key) ?? throw ServerError.NotFound("ticket", key);
                    row["Id"] = key;
                    if (old != null && (bool)old["IsClosed"])
                        throw ServerError.Conflict($"The ticket '{key}' is closed.");
                    foreach (var field in TicketCloseFields)
                        row[field] = old?[field]?.DeepClone() ?? (field == "IsClosed" ? new JValue(false) : JValue.CreateNull());
                    // A line without a number gets the next after the ticket's highest (the first is 1); numbered lines keep theirs.
                    var items = ((JArray)row["Items"]).Cast<JObject>().ToList();
                    var number = items.Select(i => (uint?)i["Id"] ?? 0).DefaultIfEmpty().Max();
                    foreach (var item in items.Where(i => IsEmpty(i["Id"])))
                        item["Id"] = ++number;
                    return new KeyValuePair<string, JObject>(key, row);
                }).ToList();

                return rows.Select(r =>
                {
                    var row = Store(session, changes, "tickets", r.Key, r.Value);
                    AddOrders(session, changes, row.ToObject<TicketDto>().ToModel());
                    return row.ToObject<T>();
                }).ToArray();
            });
        }

        public T RemoveTicket<T>(string accessToken, string ticketId)
            where T : class
        {
            return Remove<T>(accessToken, "tickets", ticketId, row =>
            {
                if ((bool)row["IsClosed"])
                    throw ServerError.Conflict($"The ticket '{ticketId}' is closed.");
            });
        }

        /// <summary>
        /// Closes a paid open ticket on an active fiscal printer: it goes into the printer's open
        /// daily sales report (opened if there is none) under the next receipt number, and its receipt is
        /// sent to the printer.
        /// </summary>
        public T CloseTicket<T>(string accessToken, string ticketId, TicketCloseContext context)
        {
            return Write(accessToken, (session, changes) =>
            {
                var row = FindRow("tickets", ticketId) ?? throw ServerError.NotFound("ticket", ticketId);
                var ticket = row.ToObject<TicketDto>().ToModel();
                if (ticket.IsClosed)
                    throw ServerError.Conflict($"The ticket '{ticketId}' is closed.");
                var fiscalName = context?.Fiscal?.Name;
                RequireFiscal(fiscalName);
                if (ticket.PaymentsAmount < ticket.TotalAmountNettoRounded)
                    throw ServerError.BadRequest($"The payments of the ticket '{ticketId}' do not cover its amount.");

                var report = OpenReport(session, changes, fiscalName);
                var reportId = (string)report["Id"];
                var closeInfo = new TicketCloseInfo
                {
                    CloseDate = DateTime.UtcNow,
                    DeviceName = session.DeviceName,
                    UserName = session.UserName,
                    FiscalName = fiscalName,
                    Number = (uint)tables["tickets"].Count(t => t["CloseInfo"] is JObject info && (string)info["DailySalesReportId"] == reportId) + 1,
                    DailySalesReportNumber = NextReportNumber(fiscalName),
                    DailySalesReportId = reportId,
                };
                row = (JObject)row.DeepClone();
                row["IsClosed"] = true;
                row["CloseInfo"] = JObject.FromObject(closeInfo);
                if (context.Employee != null)
                    row["Employee"] = JObject.FromObject(context.Employee);

                Record(fiscalName, "PrintTicket", new { TicketId = ticketId, closeInfo.Number, FormOptions = context.Fiscal.Ticket?.FormOptions });
                return Store(session, changes, "tickets", ticketId, row).ToObject<T>();
            });
        }

        /// <summary>Ends the printer's open daily sales report (an empty one when none is open) under the number after its last.</summary>
        public T CloseDay<T>(string accessToken, string fiscalName)
        {
            return Write(accessToken, (session, changes) =>
            {
                RequireFiscal(fiscalName);
                var report = (JObject)OpenReport(session, changes, fiscalName).DeepClone();
                var number = NextReportNumber(fiscalName);
                report["IsClosed"] = true;
                report["Number"] = number;
                report["FiscalInfo"] = JObject.FromObject(new DailySalesReportFiscalInfo { CloseDate = DateTime.UtcNow });

                Record(fiscalName, "PrintDailySalesReport", new { Number = number });
                return Store(session, changes, "dailySalesReports", (string)report["Id"], report).ToObject<T>();
            });
        }

        /// <summary>Adds the transfer to the printer's open daily sales report (opened if there is none) and prints it.</summary>
        public T TransferCash<T>(string accessToken, string fiscalName, CashTransfer transfer)
        {
            return Write(accessToken, (session, changes) =>
            {
                RequireFiscal(fiscalName);
                if (transfer == null)
                    throw ServerError.BadRequest("No cash transfer.");
                var entry = JObject.FromObject(transfer);
                entry["UserName"] = transfer.UserName ?? session.UserName;
                if (transfer.Date == default)
                    entry["Date"] = DateTime.UtcNow;

                var report = (JObject)OpenReport(session, changes, fiscalName).DeepClone();
                ((JArray)report["CashTransfers"]).Add(entry);
                Record(fiscalName, "PrintCashTransfer", entry);
                return Store(session, changes, "dailySalesReports", (string)report["Id"], report).ToObject<T>();
            });
        }

        /// <summary>Sends a command to an active fiscal printer for a signed-in session.</summary>
        public object CommandFiscal(string accessToken, string fiscalName, string command, object payload)
        {
            return Write<object>(accessToken, (session, changes) =>
            {
                RequireFiscal(fiscalName);
                Record(fiscalName, command, payload);
                return null;
            });
        }

        /// <summary>Prints a preliminary receipt of a ticket on an order endpoint.</summary>
        public object PrintPreliminaryTicket(string accessToken, string ticketId, PrintPreliminaryTicketContext context)
        {
            return Write<object>(accessToken, (session, changes) =>
            {
                var ticket = FindRow("tickets", ticketId) ?? throw ServerError.NotFound("ticket", ticketId);
                var endpointName = context?.OrderEndpointName;
                if (FindRow("orderEndpoints", endpointName) == null)
                    throw ServerError.BadRequest($"No order endpoint '{endpointName}'.");
                Record(endpointName, "PrintPreliminaryTicket", ticket);
                return null;
            });
        }

        /// <summary>Sends the waiting orders of the given tickets (all tickets when none is given) to their endpoints and marks them processed.</summary>
        public T[] ProcessOrders<T>(string accessToken, ProcessOrdersContext context)
        {
            return Write(accessToken, (session, changes) =>
            {
                var ticketIds = context?.TicketIds ?? new List<string>();
                var orders = tables["orders"]
                    .Where(o => o["Status"].ToObject<OrderStatus>() == OrderStatus.ToBeProcessed
                        && (ticketIds.Count == 0 || ticketIds.Contains((string)o["TicketId"]))
                        && (context?.OrderEndpointName == null || (string)o["OrderEndpointName"] == context.OrderEndpointName))
                    .ToList();
                return orders.Select(o =>
                {
                    var order = (JObject)o.DeepClone();
                    Record((string)order["OrderEndpointName"], "PrintOrder", FindRow("tickets", (string)order["TicketId"]));
                    order["Status"] = (int)OrderStatus.Processed;
                    return Store(session, changes, "orders", (string)order["Id"], order).ToObject<T>();
                }).ToArray();
            });
        }

        public T SetOrderStatus<T>(string accessToken, string orderId, OrderStatusContext context)
        {
            return Write(accessToken, (session, changes) =>
            {
                var order = (JObject)(FindRow("orders", orderId) ?? throw ServerError.NotFound("order", orderId)).DeepClone();
                order["Status"] = (int)(context?.Status ?? throw ServerError.BadRequest("No status."));
                return Store(session, changes, "orders", orderId, order).ToObject<T>();
            });
        }

        private void AddOrders(Session session, List<Change> changes, Ticket ticket)
        {
            var endpointNames = ticket.Items.Where(i => i.Plu?.OrderEndpointNames != null).SelectMany(i => i.Plu.OrderEndpointNames).Distinct();
            foreach (var endpointName in endpointNames.Where(n => !tables["orders"].Any(o => (string)o["TicketId"] == ticket.Id && (string)o["OrderEndpointName"] == n)).ToList())
            {
                var order = new Order { TicketId = ticket.Id, OrderEndpointName = endpointName, Status = OrderStatus.ToBeProcessed, CreateDate = DateTime.UtcNow };
                Store(session, changes, "orders", null, JObject.FromObject(order));
            }
        }

        private JObject OpenReport(Session session, List<Change> changes, string fiscalName)
        {
            var report = tables["dailySalesReports"].FirstOrDefault(r => (string)r["FiscalName"] == fiscalName && !(bool)r["IsClosed"]);
            if (report != null)
                return report;
            var opened = new DailySalesReport { FiscalName = fiscalName, OpenDate = DateTime.UtcNow };
            return Store(session, changes, "dailySalesReports", null, JObject.FromObject(opened));
        }

        /// <summary>The number the printer's open daily sales report gets when the day is closed: the one after its last.</summary>
        private uint NextReportNumber(string fiscalName)
        {
            return tables["dailySalesReports"].Where(r => (string)r["FiscalName"] == fiscalName && (bool)r["IsClosed"]).Select(r => (uint)r["Number"]).DefaultIfEmpty().Max() + 1;
        }

        private void RequireFiscal(string fiscalName)
        {
            var fiscal = FindRow("fiscals", fiscalName);
            if (fiscal == null || !(bool)fiscal["IsActive"])
                throw ServerError.BadRequest($"No active fiscal printer '{fiscalName}'.");
        }
    }
}
