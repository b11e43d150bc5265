/*
 * Tests run an EPSONCustomerDisplay of 20 columns by 2 rows over a SerialPort to a
 * FakeEpsonDisplay. The fake decodes the bytes it receives into the rows it shows and into its
 * brightness. The display writes asynchronously through the serial link, so each check polls the
 * fake instead of reading it once.
 */
using System;
using System.IO.Ports;
using System.Text;
using System.Threading;
using CyroRex.CustomerDisplay.EPSON;
using FakeDevices.CustomerDisplay;
using Xunit;

namespace Devices.Tests.CustomerDisplay
{
    public sealed class EPSONCustomerDisplayTests : IDisposable
    {
        /// <summary>
        /// The fake and the display share the same size and ASCII encoding, so the rows compare
        /// character for character.
        /// </summary>
        private readonly FakeEpsonDisplay fake = new FakeEpsonDisplay(20, 2, Encoding.ASCII);
        private readonly EPSONCustomerDisplay display;

        public EPSONCustomerDisplayTests()
        {
            display = new EPSONCustomerDisplay(20, 2, new SerialPort(fake.PortName, 9600));
        }

        public void Dispose()
        {
            // The display is disposed before the fake, so its port is released while the other end
            // still exists.
            display.Dispose();
            fake.Dispose();
        }

        /// <summary>
        /// Polls for up to 30 seconds until the rows, joined with "|", match. On a timeout the
        /// message shows the rows the fake last held.
        /// </summary>
        private void AssertShown(params string[] lines) =>
            Assert.True(SpinWait.SpinUntil(() => string.Join("|", fake.Lines) == string.Join("|", lines), 30000), string.Join("|", fake.Lines));

        [Fact]
        public void WriteLinesPutsEachLineOnItsRowCutToTheWidth()
        {
            display.WriteLines(new[] { "Chlieb", "Spolu 12.50 EUR a viac" }, Encoding.ASCII);
            // "Spolu 12.50 EUR a viac" has 22 characters, so only the first 20 reach the second
            // row.
            AssertShown("Chlieb", "Spolu 12.50 EUR a vi");

            display.WriteLines(new[] { "Mlieko" }, Encoding.ASCII);
            // A shorter write still rewrites every row, so the second row is blanked rather than
            // kept.
            AssertShown("Mlieko", "");
        }

        [Fact]
        public void ClearScreenBlanksTheDisplay()
        {
            display.WriteLines(new[] { "Chlieb", "1.20" }, Encoding.ASCII);
            AssertShown("Chlieb", "1.20");

            display.ClearScreen();
            AssertShown("", "");
        }

        [Fact]
        public void BrightnessIsSetWithinOneToFour()
        {
            display.SetBrightnessLevel(EPSONBrightnessLevel.Brightness2);
            Assert.True(SpinWait.SpinUntil(() => fake.Brightness == 2, 30000));

            // 5 is outside one to four, so the call throws without the fake's brightness being
            // awaited.
            Assert.Throws<ArgumentOutOfRangeException>(() => display.SetBrightnessLevel(5));
        }
    }
}
