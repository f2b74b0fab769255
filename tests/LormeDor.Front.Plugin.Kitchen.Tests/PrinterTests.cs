/*
 * Tests Printer's label sending and Timer's availability check. The network printer is a
 * TcpListener on a fixed free port; the driver printer is an empty file in a fresh folder that
 * ZEBRA_DRIVER_PRINTERS names. The static constructor sets both and creates Printer once. The
 * check runs Timer's private static OnTimedEvent through reflection with null arguments instead of
 * waiting for a timer to fire.
 */
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using LormeDor.Front.Plugin.Kitchen.Properties;
using Xunit;

namespace LormeDor.Front.Plugin.Kitchen.Tests
{
    /// <summary>
    /// The kitchen printer is a TcpListener of the test's on this machine and the driver printer a
    /// file; Printer reads its settings once, so they are set and Printer is created once, as the
    /// plugin's start does.
    /// </summary>
    public class PrinterTests
    {
        /// <summary>
        /// One port serves the whole class: each test starts and stops its own listener on it, and
        /// ReuseAddress lets the port be bound again right after a stop.
        /// </summary>
        private static readonly int port = Host.FreePort();
        private static readonly string driverPrinterFile;

        static PrinterTests()
        {
            _ = Host.Front;
            Configuration.Default["KitchenPrinterIp"] = "127.0.0.1";
            Configuration.Default["DefaultPrinterPort"] = port;
            var folder = Host.NewFolder();
            Environment.SetEnvironmentVariable("ZEBRA_DRIVER_PRINTERS", folder);
            driverPrinterFile = Path.Combine(folder, Configuration.Default.KitchenUSBPrinterName);
            File.WriteAllBytes(driverPrinterFile, new byte[0]);
            new Printer();
        }

        private static TcpListener Listen()
        {
            var listener = new TcpListener(IPAddress.Loopback, port);
            listener.Server.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
            listener.Start();
            return listener;
        }

        private static byte[] ReadConnection(TcpListener listener)
        {
            using (var client = listener.AcceptTcpClient())
            using (var received = new MemoryStream())
            {
                client.ReceiveTimeout = 10000;
                // CopyTo reads until the sender closes, so one call returns one whole connection's
                // bytes; the 10 s receive timeout fails a stalled read instead of hanging.
                client.GetStream().CopyTo(received);
                return received.ToArray();
            }
        }

        private static void CheckPrinters() =>
            typeof(Timer).GetMethod("OnTimedEvent", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, new object[] { null, null });

        [Fact]
        public void PrintLabelSendsToNetworkAndDriverPrintersOrMarksThePrinterUnavailable()
        {
            // The Cyrillic letter tells the encodings apart: the network printer gets
            // windows-1251, one byte for it, while the driver file gets UTF-8, two bytes for it.
            const string zpl = "^XA^FDЖ^FS^XZ";
            File.WriteAllBytes(driverPrinterFile, new byte[0]);
            var listener = Listen();
            try
            {
                Printer.PrintLabel("Kitchen", zpl);

                // The availability probe connects first and sends nothing; the label follows.
                Assert.Empty(ReadConnection(listener));
                Assert.Equal(Encoding.GetEncoding("windows-1251").GetBytes(zpl), ReadConnection(listener));
            }
            finally
            {
                listener.Stop();
            }
            // The file was emptied at the start of the test, so it holds just this label.
            Assert.Equal(Encoding.UTF8.GetBytes(zpl), File.ReadAllBytes(driverPrinterFile));
            Assert.DoesNotContain("127.0.0.1", Printer.UnavailablePrinters);

            Printer.PrintLabel("Kitchen", zpl);

            Assert.Contains("127.0.0.1", Printer.UnavailablePrinters);
            Assert.Equal(Encoding.UTF8.GetBytes(zpl + zpl), File.ReadAllBytes(driverPrinterFile));
        }

        [Fact]
        public void PrinterCheckWarnsOnceWhenDownAndNotifiesOnceWhenBack()
        {
            var listener = Listen();
            // The first check runs with the printer up, to set a known state; its messages are
            // then cleared.
            CheckPrinters();
            Host.Front.Messages.Clear();

            listener.Stop();
            CheckPrinters();
            CheckPrinters();
            listener = Listen();
            CheckPrinters();
            CheckPrinters();
            listener.Stop();

            // Two checks while the printer is down give one warning, and two while it is up again
            // give one notification: only changes of state are reported.
            Assert.Equal(new[] { "warning", "notification" }, Host.Front.Messages.Select(m => m.kind));
            Assert.All(Host.Front.Messages, m => Assert.Contains("Kitchen", m.message));
        }
    }
}
