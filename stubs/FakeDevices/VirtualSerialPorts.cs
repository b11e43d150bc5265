// Stand-in for a serial cable: two linked virtual serial ports (ptys) made by socat, one for the library under test, one for the fake device; SerialDevice is the base of the fake serial devices.
using System;
using System.Diagnostics;
using System.IO;
using System.IO.Ports;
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

            var deadline = DateTime.UtcNow.AddSeconds(30);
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

namespace FakeDevices
{
    /// <summary>
    /// A fake device on the device end of its own <see cref="VirtualSerialPorts"/>: <see cref="Serve"/> runs in a loop on a
    /// thread of its own until the device is disposed. The library under test opens <see cref="PortName"/>.
    /// </summary>
    public abstract class SerialDevice : IDisposable
    {
        private readonly VirtualSerialPorts ports = new VirtualSerialPorts();
        private readonly Thread thread;
        private volatile bool running = true;

        protected SerialDevice()
        {
            Port = new SerialPort(ports.DevicePort) { ReadTimeout = 100 };
            Port.Open();
            thread = new Thread(Run) { IsBackground = true, Name = GetType().Name };
            thread.Start();
        }

        public string PortName => ports.AppPort;

        protected SerialPort Port { get; }

        /// <summary>Reads one request and answers it.</summary>
        protected abstract void Serve();

        /// <summary>Waits for the next byte; ends the loop once the device is disposed.</summary>
        protected byte ReadByte()
        {
            while (running)
            {
                try
                {
                    return (byte)Port.ReadByte();
                }
                catch (TimeoutException)
                {
                }
            }

            throw new OperationCanceledException();
        }

        protected void Write(params byte[] data) => Port.Write(data, 0, data.Length);

        private void Run()
        {
            try
            {
                while (running)
                {
                    Serve();
                }
            }
            catch (OperationCanceledException)
            {
            }
            catch (Exception ex)
            {
                if (running)
                {
                    Console.Error.WriteLine($"{GetType().Name} stopped: {ex}");
                }
            }
        }

        public void Dispose()
        {
            running = false;
            thread.Join();
            Port.Dispose();
            ports.Dispose();
        }
    }
}
