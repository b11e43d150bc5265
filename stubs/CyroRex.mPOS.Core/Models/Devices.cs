// Stand-in for the product's CyroRex.mPOS.Core.Models devices: cash registers and their settings.
using System;
using System.Collections.Generic;
using System.Linq;

namespace CyroRex.mPOS.Core.Models
{
    /// <summary>A device the server knows (cash register, kitchen printer...), with its preferences.</summary>
    public class Device : ModelBase<Device>
    {
        public string Name { get; set; }

        public string Type { get; set; }

        public CashRegisterReadOnlyDeviceSettings Settings { get; set; } = new CashRegisterReadOnlyDeviceSettings();

        public override string GetId() => Id ?? Name;
    }

    public class CashRegisterDevice : ModelBase<CashRegisterDevice>
    {
        public string Name { get; set; }

        public CashRegisterReadOnlyDeviceSettings Settings { get; set; } = new CashRegisterReadOnlyDeviceSettings();

        public override string GetId() => Id ?? Name;

        public static CashRegisterDevice Create(Device device)
        {
            if (device == null)
                throw new ArgumentNullException(nameof(device));
            return new CashRegisterDevice { Id = device.Id, Version = device.Version, Name = device.Name, Settings = device.Settings };
        }
    }

    public interface ICashRegisterDeviceSettings
    {
        string DefaultFiscalName { get; }

        string DefaultOrderEndpointName { get; }

        string DefaultStockName { get; }

        bool LogoutAfterSaleExit { get; }

        /// <summary>The largest quantity one line may hold; 0 for no limit.</summary>
        decimal MaxQuantity { get; }

        bool MergeTicketItems { get; }

        bool OpenedPrices { get; }

        bool PrintPluStats { get; }

        bool SecretCustomersCardId { get; }

        bool NoticeOnNegativeSale { get; }

        bool CustomerMode { get; }

        bool VisibleQuantities { get; }

        bool PreferCodes { get; }

        /// <summary>How the product list is sorted: "Name", or by code.</summary>
        string SortPlusBy { get; }
    }

    public class CashRegisterReadOnlyDeviceSettings : ICashRegisterDeviceSettings
    {
        public string DefaultFiscalName { get; set; }

        public string DefaultOrderEndpointName { get; set; }

        public string DefaultStockName { get; set; }

        public bool LogoutAfterSaleExit { get; set; }

        public decimal MaxQuantity { get; set; }

        public bool MergeTicketItems { get; set; }

        public bool OpenedPrices { get; set; }

        public bool PrintPluStats { get; set; }

        public bool SecretCustomersCardId { get; set; }

        public bool NoticeOnNegativeSale { get; set; }

        public bool CustomerMode { get; set; }

        public bool VisibleQuantities { get; set; }

        public bool PreferCodes { get; set; }

        public string SortPlusBy { get; set; }
    }

    /// <summary>A device's preferences by name, as the server keeps them; read only.</summary>
    public class ReadOnlyDevicePreferences
    {
        public ReadOnlyDevicePreferences(IDictionary<string, string> values)
        {
            Values = new Dictionary<string, string>(values ?? new Dictionary<string, string>());
        }

        public ReadOnlyDevicePreferences(ReadOnlyDevicePreferences preferences)
            : this(preferences?.Values.ToDictionary(p => p.Key, p => p.Value) ?? throw new ArgumentNullException(nameof(preferences)))
        {
        }

        public IReadOnlyDictionary<string, string> Values { get; }

        public string GetValueOrDefault(string name) => Values.TryGetValue(name, out var value) ? value : null;
    }
}
