/*
 * Runs three scale protocols against fake scales, each reached through a serial port named by the
 * fake's PortName. The Apollo and Nixdorf tests set the fake's Weight and IsStable, then call
 * Measure and check the result. The Uniprox test starts an observable scale and collects its
 * DataReceived events. It waits on an error-signalling logger factory, so it sends the next input
 * only after the previous one has been read.
 */
using System;
using System.Collections.Concurrent;
using System.IO.Ports;
using System.Threading;
using CyroRex.PosScale.Protocols.Apollo;
using CyroRex.PosScale.Protocols.Nixdorf;
using CyroRex.PosScale.Protocols.UniproxChecksum;
using FakeDevices.Scales;
using Microsoft.Extensions.Logging;
using Microsoft.Extensions.Logging.Abstractions;
using Xunit;

namespace Devices.Tests.Scales
{
    public sealed class ScaleTests
    {
        /// <summary>
        /// Each read makes a new token source, so every Measure call gets its own 30 seconds,
        /// counted from that moment.
        /// </summary>
        private static CancellationToken Timeout => new CancellationTokenSource(TimeSpan.FromSeconds(30)).Token;

        [Fact]
        public void ApolloMeasureReturnsTheWeightOnTheScaleAndTellsAnUnstableOne()
        {
            // The fake is built first so its PortName exists when the SerialPort opens it; the
            // nested usings dispose the port before the fake.
            using (var fake = new FakeApolloScale { Weight = 1.25m })
            using (var port = new SerialPort(fake.PortName))
            {
                var scale = new ApolloScale(NullLoggerFactory.Instance, port);

                var stable = scale.Measure(Timeout);
                Assert.True(stable.IsValid && stable.IsStable);
                Assert.Equal(1.25m, stable.Weight);
                Assert.Equal("kg", stable.Unit);

                fake.IsStable = false;
                // Apollo still returns an unstable weight and reports it through IsStable, while
                // the Nixdorf test expects such a result to be marked invalid.
                Assert.False(scale.Measure(Timeout).IsStable);
            }
        }

        [Fact]
        public void ApolloMeasureWithNoProductOnTheScaleThrows()
        {
            // A null Weight leaves nothing on the fake's platform, and Measure must throw instead
            // of returning a result.
            using (var fake = new FakeApolloScale { Weight = null })
            using (var port = new SerialPort(fake.PortName))
            {
                var scale = new ApolloScale(NullLoggerFactory.Instance, port);

                var error = Assert.Throws<InvalidOperationException>(() => scale.Measure(Timeout));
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

                var stable = scale.Measure(Timeout);
                Assert.True(stable.IsValid);
                Assert.Equal(0.875m, stable.Weight);

                fake.IsStable = false;
                var unstable = scale.Measure(Timeout);
                // An unstable reading comes back as an invalid result carrying the Unstable flag,
                // not as an exception.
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
                Assert.Equal(-0.1m, new NixdorfScale(NullLoggerFactory.Instance, port).Measure(Timeout).Weight);
            }
        }

        [Fact]
        public void UniproxScaleRaisesThePushedProductCodeAndWeightAndDropsABadCode()
        {
            using (var fake = new FakeUniproxScale())
            using (var port = new SerialPort(fake.PortName + "-missing"))
            {
                var errors = new ErrorSignallingLoggerFactory();
                var scale = new UniproxChecksumObservableScale(errors, port);
                var received = new BlockingCollection<UniproxChecksumData>();
                // The blocking collection lets the test wait, with a timeout, for items added by
                // this handler.
                scale.DataReceived += (sender, data) => received.Add(data);

                // A port that could not be opened leaves the scale stopped, so Start can be tried again.
                Assert.Throws<UnauthorizedAccessException>(() => scale.Start());
                port.PortName = fake.PortName;
                scale.Start();

                // The scale reads whatever has arrived as one code, so the good code follows once the bad one is read and logged.
                fake.Send("2712345012509"); // wrong check digit (8 is right)
                // The wait lasts up to 30 seconds; a false result fails the test before anything
                // more is sent.
                Assert.True(errors.Logged.Wait(TimeSpan.FromSeconds(30)));
                // 1250 grams becomes 1.25 kilograms (1250 / 1000), as the assertions below check.
                fake.Push(271234, 1250);

                Assert.True(received.TryTake(out var first, 30000));
                Assert.Equal(271234, first.ProductCode);
                Assert.Equal(1250u, first.WeightInGrams);
                Assert.Equal(1.25m, first.WeightInKilograms);
                // Nothing else arrived, so the code with the wrong check digit raised no event.
                Assert.Empty(received);
                scale.Stop();
            }
        }

        /// <summary>Signals when the scale logs an error, that is once it has read and dropped what arrived.</summary>
        private sealed class ErrorSignallingLoggerFactory : ILoggerFactory, ILogger
        {
            /// <summary>
            /// Once set, it stays set, so a wait that starts after the error was logged still
            /// returns at once.
            /// </summary>
            public ManualResetEventSlim Logged { get; } = new ManualResetEventSlim();

            /// <summary>
            /// Every category gets this same object, so any logger the scale creates reaches
            /// Logged.
            /// </summary>
            public ILogger CreateLogger(string categoryName) => this;

            public void Log<TState>(LogLevel logLevel, EventId eventId, TState state, Exception exception, Func<TState, Exception, string> formatter)
            {
                // Only errors signal; log calls at any other level are ignored.
                if (logLevel == LogLevel.Error)
                    Logged.Set();
            }

            public bool IsEnabled(LogLevel logLevel) => true;

            public IDisposable BeginScope<TState>(TState state) => null;

            public void AddProvider(ILoggerProvider provider)
            {
            }

            public void Dispose()
            {
            }
        }
    }
}
