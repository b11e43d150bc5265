// Replacement of the Portos API server: its state in memory, seeded from seed.json, with the reads, writes, sessions and pushes the client's calls reach.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using CyroRex.mPOS.Core;
using CyroRex.mPOS.Core.DTOs;
using CyroRex.mPOS.Core.Events;
using CyroRex.mPOS.Core.Models.Security;
using CyroRex.Portos.Notifications.Client;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace CyroRex.mPOS.ApiClient.Server
{
    internal sealed partial class PortosServer
    {
        /// <summary>The kinds of resource, each with the property it is also found by beside its Id, and the DTO it is sent as.</summary>
        private static readonly Dictionary<string, (string NaturalKey, Type DtoType)> Resources = new Dictionary<string, (string, Type)>
        {
            ["articleCategories"] = ("Label", typeof(ArticleCategoryDto)),
            ["currencies"] = ("Label", typeof(CurrencyDto)),
            ["customers"] = ("CardId", typeof(CustomerDto)),
            ["dailySalesReports"] = ("Id", typeof(DailySalesReportDto)),
            ["devices"] = ("Name", typeof(DeviceDto)),
            ["fiscals"] = ("Name", typeof(FiscalDto)),
            ["orderEndpoints"] = ("Name", typeof(OrderEndpointDto)),
            ["orders"] = ("Id", typeof(OrderDto)),
            ["paymentTypes"] = ("Number", typeof(PaymentTypeDto)),
            ["plus"] = ("Id", typeof(PluDto)),
            ["roles"] = ("Name", typeof(RoleDto)),
            ["stocks"] = ("Name", typeof(StockDto)),
            ["tickets"] = ("Id", typeof(TicketDto)),
            ["users"] = ("UserName", typeof(UserProfileDto)),
            ["vats"] = ("Category", typeof(VatDto)),
            ["zones"] = ("Name", typeof(ZoneDto)),
        };

        private readonly object sync = new object();
        private readonly Dictionary<string, List<JObject>> tables = new Dictionary<string, List<JObject>>();
        private readonly Dictionary<string, Session> sessions = new Dictionary<string, Session>();
        private readonly List<PortosNotificationClient> connections = new List<PortosNotificationClient>();
        private readonly List<DeviceCommand> commands = new List<DeviceCommand>();
        private long lastId;

        private PortosServer(JObject seed)
        {
            foreach (var name in Resources.Keys)
            {
                // Each row takes the shape of its DTO, keeping what only the server reads (a user's PIN).
                var rows = ((JArray)seed[name] ?? new JArray()).Cast<JObject>().Select(r =>
                {
                    var row = JObject.FromObject(r.ToObject(Resources[name].DtoType));
                    row.Merge(r, new JsonMergeSettings { MergeArrayHandling = MergeArrayHandling.Replace });
                    return row;
                }).ToList();
                foreach (var row in rows.Where(r => IsEmpty(r["Id"])))
                    row["Id"] = IsEmpty(row[Resources[name].NaturalKey]) ? NewId() : row[Resources[name].NaturalKey].ToString();
                tables[name] = rows;
            }
        }

        /// <summary>The commands sent to the devices behind the server (fiscal print jobs, the drawer, order printers), oldest first.</summary>
        internal IReadOnlyList<DeviceCommand> Commands
        {
            get { lock (sync) return commands.ToArray(); }
        }

        /// <summary>A server in the state of the seed shipped in this assembly.</summary>
        public static PortosServer Load()
        {
            using (var stream = typeof(PortosServer).Assembly.GetManifestResourceStream("CyroRex.mPOS.ApiClient.seed.json"))
            using (var reader = new JsonTextReader(new StreamReader(stream)) { DateParseHandling = DateParseHandling.None })
                return new PortosServer(JObject.Load(reader));
        }

        /// <summary>The resources that pass the filter, in the order stored, as copies.</summary>
        public TDto[] Query<TDto>(string resourceName, Func<TDto, bool> filter)
        {
            lock (sync)
                return tables[resourceName].Select(r => r.ToObject<TDto>()).Where(filter).ToArray();
        }

        /// <summary>The resource found by its Id or natural key, as a copy; null when there is none.</summary>
        public T Find<T>(string resourceName, string key)
            where T : class
        {
            lock (sync)
                return FindRow(resourceName, key)?.ToObject<T>();
        }

        /// <summary>Stores the resource under the key (or its own key, or a new Id), raising its version; pushes the change.</summary>
        public T Save<T>(string accessToken, string resourceName, string key, object resource)
        {
            return Write(accessToken, (session, changes) => Store(session, changes, resourceName, key, JObject.FromObject(resource)).ToObject<T>());
        }

        /// <summary>Removes the resource and gives it back; null when there is none. Pushes the change.</summary>
        public T Remove<T>(string accessToken, string resourceName, string key, Action<JObject> check = null)
            where T : class
        {
            return Write(accessToken, (session, changes) =>
            {
                var row = FindRow(resourceName, key);
                if (row == null)
                    return null;
                check?.Invoke(row);
                tables[resourceName].Remove(row);
                changes.Add(new Change(resourceName, ResourceChangeAction.Deleted, session, row));
                return row.ToObject<T>();
            });
        }

        /// <summary>Records a command to a device behind the server; the device is not reached, the command succeeds.</summary>
        public void Record(string deviceName, string command, object payload)
        {
            lock (sync)
                commands.Add(new DeviceCommand(deviceName, command, payload == null ? null : JToken.FromObject(payload)));
        }

        internal bool Connect(PortosNotificationClient client, string accessToken)
        {
            lock (sync)
            {
                if (accessToken == null || !sessions.ContainsKey(accessToken))
                    return false;
                connections.Add(client);
                return true;
            }
        }

        internal void Disconnect(PortosNotificationClient client)
        {
            lock (sync)
                connections.Remove(client);
        }

        /// <summary>Runs a write for a signed-in session under the lock, then pushes its changes to the connected clients.</summary>
        private T Write<T>(string accessToken, Func<Session, List<Change>, T> write)
        {
            var changes = new List<Change>();
            T result;
            PortosNotificationClient[] receivers;
            lock (sync)
            {
                var session = RequireSession(accessToken);
                result = write(session, changes);
                receivers = connections.ToArray();
            }

            foreach (var change in changes)
            {
                foreach (var receiver in receivers)
                    receiver.Receive(change.ResourceName, change.Action, new UserIdentity(change.Session.UserName, change.Session.DeviceName), change.Resource.ToObject(Resources[change.ResourceName].DtoType));
            }
            return result;
        }

        private JObject Store(Session session, List<Change> changes, string resourceName, string key, JObject row)
        {
            var naturalKey = Resources[resourceName].NaturalKey;
            key = IsEmpty(key) ? (string)row["Id"] ?? (string)row[naturalKey] : key;
            var old = IsEmpty(key) ? null : FindRow(resourceName, key);
            var table = tables[resourceName];

            if (old != null)
                row["Id"] = old["Id"];
            else if (IsEmpty(row["Id"]))
                row["Id"] = naturalKey == "Id" || IsEmpty(row[naturalKey]) ? NewId() : row[naturalKey].ToString();
            row["Version"] = ((long?)old?["Version"] ?? 0) + 1;
            if (old == null)
                table.Add(row);
            else
                table[table.IndexOf(old)] = row;

            changes.Add(new Change(resourceName, old == null ? ResourceChangeAction.Created : ResourceChangeAction.Updated, session, row));
            return row;
        }

        private JObject FindRow(string resourceName, string key)
        {
            var naturalKey = Resources[resourceName].NaturalKey;
            return key == null ? null : tables[resourceName].FirstOrDefault(r => (string)r["Id"] == key || r[naturalKey]?.ToString() == key);
        }

        private Session RequireSession(string accessToken)
        {
            if (accessToken != null && sessions.TryGetValue(accessToken, out var session))
                return session;
            throw new ServerError(HttpStatusCode.Unauthorized, ErrorCodes.Unauthorized, "Sign in first.");
        }

        private string NewId() => (++lastId).ToString("x8");

        private static bool IsEmpty(JToken token) => token == null || token.Type == JTokenType.Null || token.Type == JTokenType.String && string.IsNullOrEmpty((string)token);

        private sealed class Session
        {
            public Session(string userName, string deviceName)
            {
                UserName = userName;
                DeviceName = deviceName;
            }

            public string UserName { get; }

            public string DeviceName { get; }
        }

        private sealed class Change
        {
            public Change(string resourceName, ResourceChangeAction action, Session session, JObject resource)
            {
                ResourceName = resourceName;
                Action = action;
                Session = session;
                Resource = (JObject)resource.DeepClone();
            }

            public string ResourceName { get; }

            public ResourceChangeAction Action { get; }

            public Session Session { get; }

            public JObject Resource { get; }
        }
    }

    /// <summary>A command the server sent to a device behind it: a fiscal print job, the drawer, an order printer.</summary>
    internal sealed class DeviceCommand
    {
        public DeviceCommand(string deviceName, string command, JToken payload)
        {
            DeviceName = deviceName;
            Command = command;
            Payload = payload;
        }

        public string DeviceName { get; }

        public string Command { get; }

        public JToken Payload { get; }
    }
}
