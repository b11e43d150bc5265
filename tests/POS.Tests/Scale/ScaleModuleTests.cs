using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Reflection;
using System.Threading.Tasks;
using CyroRex.mPOS.Core.Models;
using CyroRex.Portos.POS.Infrastructure.Events;
using CyroRex.Portos.POS.Infrastructure.Models;
using CyroRex.Portos.POS.Modules.ScaleModule;
using CyroRex.Portos.POS.Modules.ScaleModule.Configuration;
using CyroRex.Portos.POS.Modules.ScaleModule.Services.UniproxChecksum;
using CyroRex.PosScale.Protocols.UniproxChecksum;
using FakeDevices.Scales;
using Microsoft.Extensions.Configuration;
using Newtonsoft.Json.Linq;
using POS.Tests.Fiscal;
using Xunit;

namespace POS.Tests.Scale
{
    /// <summary>
    /// The module initialized as the program does, against the fake scales on virtual serial ports.
    /// </summary>
    public class ScaleModuleTests
    {
        [Fact]
        public async Task ApolloWeighsASplittablePluAndLeavesOthersAsTheyAre()
        {
            var host = await ProgramHost.StartAsync();
            using (var scale = new FakeApolloScale { Weight = 1.234m })
            using (host.Modules.Initialize<ScaleModule>(("Active", "true"), ("ScaleType", "Apollo"), ("PortName", scale.PortName), ("MeasurementTimeout", "3000")))
            {
                var apples = new PluSelectedEventArgs(new Plu { Name = "Jablká", Unit = "kg", IsSplittable = true }, null);
                var espresso = new PluSelectedEventArgs(new Plu { Name = "Espresso", Unit = "ks" }, null);

                host.Modules.EventAggregator.GetEvent<PluSelectedEvent>().Publish(apples);
                host.Modules.EventAggregator.GetEvent<PluSelectedEvent>().Publish(espresso);

                Assert.Equal(1.234m, apples.Quantity);
                Assert.Null(espresso.Quantity);
            }
        }

        /// <summary>
        /// Mono's SerialPort raises no DataReceived (its ReceivedBytesThreshold is not implemented),
        /// so the device the module's factory makes is handed a frame as 003 reads it from the port.
        /// </summary>
        [Fact]
        public async Task UniproxCodeIsTurnedIntoThePluOfTheRegistersStock()
        {
            var host = await ProgramHost.StartAsync();
            // The label scale's product number is one of the apples' codes.
            var apples = host.Client.Api.Server.Find<JObject>("plus", "plu-4");
            ((JArray)apples["Codes"]).Add("271234");
            host.Client.Api.Server.Save<JObject>(host.Auth.AccessToken, "plus", "plu-4", apples);

            var configuration = new ConfigurationBuilder().AddInMemoryCollection(new Dictionary<string, string> { ["Scale:ScaleType"] = "UniproxChecksum", ["Scale:PortName"] = "/dev/null" }).Build();
            var settings = new ScaleModuleSettings(new PosModuleSettings(configuration.GetSection("Scale")));
            using (var device = new UniproxChecksumScaleDeviceFactory(host.Container).Create(settings))
            {
                // The device takes the stock of the register the user signs in at.
                await host.SignInAsync("admin", "1234");
                var selected = new BlockingCollection<PluSelectedEventArgs>();
                host.Modules.EventAggregator.GetEvent<PluSelectedEvent>().Subscribe((PluSelectedEventArgs e) => selected.Add(e), true);

                device.GetType().GetMethod("Device_DataReceived", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(device, new object[] { null, new UniproxChecksumData(271234, 1250) });

                Assert.True(selected.TryTake(out var args, 5000));
                Assert.Equal("plu-4", args.Plu.Id);
                Assert.Equal(1.25m, args.Quantity);
            }
        }
    }
}
