using System;
using System.Collections.Concurrent;
using System.IO.Ports;
using System.Threading;
using CyroRex.PosScale.Protocols.Apollo;
using CyroRex.PosScale.Protocols.Nixdorf;
using CyroRex.PosScale.Protocols.UniproxChecksum;
using FakeDevices.Scales;
using Microsoft.Extensions.Logging.Abstractions;
using Xunit;

namespace Devices.Tests.Scales
{
    public sealed class ScaleTests
    {
        private static CancellationToken FiveSeconds => new CancellationTokenSource(TimeSpan.FromSeconds(5)).Token;

        [Fact]
        public void ApolloMeasureReturnsTheWeightOnTheScaleAndTellsAnUnstableOne()
        {
            using (var fake = new FakeApolloScale { Weight = 1.25m })
            using (var port = new SerialPort(fake.PortName))
            {
                var scale = new ApolloScale(NullLoggerFactory.Instance, port);

                var stable = scale.Measure(FiveSeconds);
                Assert.True(stable.IsValid && stable.IsStable);
                Assert.Equal(1.25m, stable.Weight);
                Assert.Equal("kg", stable.Unit);

                fake.IsStable = false;
                Assert.False(scale.Measure(FiveSeconds).IsStable);
            }
        }

        [Fact]
        public void ApolloMeasureWithNoProductOnTheScaleThrows()
        {
            using (var fake = new FakeApolloScale { Weight = null })
            using (var port = new SerialPort(fake.PortName))
            {
                var scale = new ApolloScale(NullLoggerFactory.Instance, port);

                var error = Assert.Throws<InvalidOperationException>(() => scale.Measure(FiveSeconds));
                Assert.Contains("No product", error.Message);
            }
        }

        [Fact]
        public void NixdorfMeasureReturnsTheWeightOnTheScaleAndRefusesAnUnstableOne()
        {
            using (var fake = new FakeNixdorfScale { Weight = 0.875m })
            using (var port = NixdorfScale.CreateDefaultSerialPort(fake.PortName))
            {
                var scale = new NixdorfScale(NullLoggerFactory.Instance, port);

                var stable = scale.Measure(FiveSeconds);
                Assert.True(stable.IsValid);
                Assert.Equal(0.875m, stable.Weight);

                fake.IsStable = false;
                var unstable = scale.Measure(FiveSeconds);
                Assert.False(unstable.IsValid);
                Assert.True(unstable.Flags.HasFlag(NixdorfScaleMeasureResultFlags.Unstable));
            }
        }

        [Fact]
        public void NixdorfBelowZeroFlagMakesTheWeightNegative()
        {
            using (var fake = new FakeNixdorfScale { Weight = -0.1m })
            using (var port = new SerialPort(fake.PortName))
            {
                Assert.Equal(-0.1m, new NixdorfScale(NullLoggerFactory.Instance, port).Measure(FiveSeconds).Weight);
            }
        }

        [Fact]
        public void UniproxScaleRaisesThePushedProductCodeAndWeightAndDropsABadCode()
        {
            using (var fake = new FakeUniproxScale())
            using (var port = new SerialPort(fake.PortName))
            {
                var scale = new UniproxChecksumObservableScale(NullLoggerFactory.Instance, port);
                var received = new BlockingCollection<UniproxChecksumData>();
                scale.DataReceived += (sender, data) => received.Add(data);
                scale.Start();

                fake.Send("2712345012509"); // wrong check digit (8 is right)
                Thread.Sleep(300);
                fake.Push(271234, 1250);

                Assert.True(received.TryTake(out var first, 5000));
                Assert.Equal(271234, first.ProductCode);
                Assert.Equal(1250u, first.WeightInGrams);
                Assert.Equal(1.25m, first.WeightInKilograms);
                Assert.Empty(received);
                scale.Stop();
            }
        }
    }
}
