// Stand-in for a serial cable: two linked virtual serial ports (ptys) made by socat, one for the library under test, one for the fake device.
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;

namespace FakeDevices
{
    public sealed class VirtualSerialPorts : IDisposable
    {
        private readonly Process socat;
        private readonly string folder;

        public VirtualSerialPorts()
        {
            folder = Path.Combine(Path.GetTempPath(), "vsp-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            AppPort = Path.Combine(folder, "app");
            DevicePort = Path.Combine(folder, "device");

            socat = Process.Start(new ProcessStartInfo("socat",
                $"pty,raw,echo=0,link={AppPort} pty,raw,echo=0,link={DevicePort}")
            {
                UseShellExecute = false
            });

            var deadline = DateTime.UtcNow.AddSeconds(10);
            while (!(File.Exists(AppPort) && File.Exists(DevicePort)))
            {
                if (socat.HasExited || DateTime.UtcNow > deadline)
                {
                    Dispose();
                    throw new InvalidOperationException("socat did not create the virtual serial ports.");
                }

                Thread.Sleep(20);
            }
        }

        /// <summary>The path the library under test opens.</summary>
        public string AppPort { get; }

        /// <summary>The path the fake device opens.</summary>
        public string DevicePort { get; }

        public void Dispose()
        {
            try
            {
                if (!socat.HasExited)
                {
                    socat.Kill();
                    socat.WaitForExit(5000);
                }
            }
            catch (InvalidOperationException)
            {
                // already ended
            }

            socat.Dispose();

            try
            {
                Directory.Delete(folder, true);
            }
            catch (IOException)
            {
            }
        }
    }
}
