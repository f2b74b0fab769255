/*
 * Sends ZPL label data to Zebra printers, reached either over TCP by IP or through a driver
 * connection by printer name. Printers are looked up by a type key in static dictionaries that the
 * configuration fills under "Kitchen". The constructor fills the dictionaries, probes each printer
 * once by opening and closing a connection, and starts the periodic status timer. PrintLabel
 * checks an IP printer before sending and records failures in UnavailablePrinters, which the timer
 * also updates.
 */
using Newtonsoft.Json.Linq;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Timers;
using Configuration = LormeDor.Front.Plugin.Kitchen.Properties.Configuration;

using Zebra.Sdk.Comm;
using Zebra.Sdk.Printer;

namespace LormeDor.Front.Plugin.Kitchen
{
    public class Printer: IDisposable
    {
        private static readonly string kitchenUSBPrinterName = Configuration.Default.KitchenUSBPrinterName;
        private static readonly string kitchenPrinterIp = Configuration.Default.KitchenPrinterIp;

        /// <summary>
        /// Port for every TCP connection, used by both the probes and the label sends.
        /// </summary>
        public static readonly int Port = Configuration.Default.DefaultPrinterPort;

        /// <summary>
        /// Maps a type key to a printer IP. It is static, so Timer and every Printer instance share
        /// it.
        /// </summary>
        public static Dictionary<string, string> Ips = new Dictionary<string, string>();
        public static Dictionary<string, string> Names = new Dictionary<string, string>();
        /// <summary>
        /// Holds the IPs currently known to be unreachable. PrintLabel and the timer add to it,
        /// only the timer removes from it, and each IP appears at most once.
        /// </summary>
        public static List<string> UnavailablePrinters = new List<string>();

        private static readonly string encoding = Configuration.Default.Encoding;
        public Printer()
        {
            // An empty setting leaves that route out. Because the dictionaries are static, a
            // second Printer in the same process finds "Kitchen" already present and Add throws.
            if (!string.IsNullOrEmpty(kitchenPrinterIp)) Ips.Add("Kitchen", kitchenPrinterIp);
            if (!string.IsNullOrEmpty(kitchenUSBPrinterName)) Names.Add("Kitchen", kitchenUSBPrinterName);
            


            foreach (KeyValuePair<string, string> printer in Ips)
            {
                try
                {
                    Connection connection = new TcpConnection(printer.Value, LormeDor.Front.Plugin.Kitchen.Properties.Configuration.Default.DefaultPrinterPort);
                    Resto.Front.Api.PluginContext.Log.Info($"Ip Printer {printer.Key} - \"{printer.Value}\" Connected status: {connection.Connected}");

                    try
                    {
                        connection.Open();
                    }
                    catch (ConnectionException ex)
                    {
                        Resto.Front.Api.PluginContext.Log.Error(ex.ToString());
                    }
                    catch (Zebra.Sdk.Printer.ZebraPrinterLanguageUnknownException ex)
                    {
                        Resto.Front.Api.PluginContext.Log.Error(ex.ToString());
                    }
                    finally
                    {
                        // The probe only logs the outcome and keeps no result. The connection is
                        // closed whether Open worked or not.
                        connection.Close();
                    }
                }
                catch (Exception ex)
                {
                    Resto.Front.Api.PluginContext.Log.Error(ex.Message, ex);
                }
            }

            foreach (KeyValuePair<string, string> printer in Names)
            {
                try
                {
                    Connection connection = new DriverPrinterConnection(printer.Value);
                    Resto.Front.Api.PluginContext.Log.Info($"USB Printer {printer.Key} - \"{printer.Value}\" Connected status: {connection.Connected}");

                    try
                    {
                        connection.Open();
                    }
                    catch (Exception ex)
                    {
                        Resto.Front.Api.PluginContext.Log.Error(ex.ToString());
                    }
                    finally
                    {
                        connection.Close();
                    }
                }
                catch (Exception ex)
                {
                    Resto.Front.Api.PluginContext.Log.Error(ex.Message, ex);
                }
            }

            // Started after the dictionaries are filled, since each tick reads Printer.Ips.
            Timer.StartCheckPrintersStatusTimer();
        }
        public static bool CheckPrinterAvailability(string ip)
        {
            // An IP counts as reachable when a TCP connection to it on Port opens. Any exception
            // from construction or Open gives false, and the connection is closed either way.
            var res = true;            
            Connection conn = null;
            try
            {

                conn = new TcpConnection(ip, Port);
                conn.Open();                
            }
            catch (Exception)
            {
                res = false;                
            }
            finally
            {
                if (conn != null)
                {
                    conn.Close();
                }
            }
            return res;
        }

        public static void PrintLabel(string type, string zplData)
        {
            try
            {
                string kitchenPrinterIp;
                // The IP and driver routes are independent. A type with both entries prints on
                // both, and an unreachable IP does not block the driver route.
                if (Ips.TryGetValue(type, out kitchenPrinterIp))
                {
                    if (CheckPrinterAvailability(kitchenPrinterIp))
                    {
                        SendZplOverTcp(zplData, kitchenPrinterIp);
                    }
                    else
                    {
                        Resto.Front.Api.PluginContext.Log.Info($"Cannot print stick - printer {kitchenPrinterIp} is unavailable.");
                        // The IP is added here without a warning. The timer then shows no
                        // "unavailable" warning for it, but still reports when it becomes
                        // reachable again.
                        if (!UnavailablePrinters.Contains(kitchenPrinterIp)) { UnavailablePrinters.Add(kitchenPrinterIp); }
                    }
                }
                string kitchenPrinterName;
                if (Names.TryGetValue(type, out kitchenPrinterName))
                    SendZplOverUsb(zplData, kitchenPrinterName);
            }
            catch (Exception ex)
            {
                Resto.Front.Api.PluginContext.Log.Error(ex.Message, ex);
            }
        }

        private static void SendZplOverTcp(string zplData, string productPrinterIp)
            {
            Connection connection = null;
            try
            {

                connection = new TcpConnection(productPrinterIp, Port);
                Resto.Front.Api.PluginContext.Log.Info($"Printer connection: Connected:{connection.Connected}");
                
                connection.Open();

                // The bytes use the code page named by the Encoding setting, and an unknown name
                // makes GetEncoding throw, which the catch logs. The log shows them as
                // dash-separated hex, so "^XA" appears as 5E-58-41.
                Resto.Front.Api.PluginContext.Log.Info("Recived byte[]: " + BitConverter.ToString(Encoding.GetEncoding(encoding).GetBytes(zplData)));

                connection.Write(Encoding.GetEncoding(encoding).GetBytes(zplData));
                connection.Close();
            }
            catch (Exception ex)
            {
                Resto.Front.Api.PluginContext.Log.Error(ex.Message, ex);
                if(connection!=null) connection.Close();
            }
        }

        private static void SendZplOverUsb(string zplData, string printerName)
        {

            var connection = new DriverPrinterConnection(printerName);
            Resto.Front.Api.PluginContext.Log.Info($"printerName: " + printerName);
            Resto.Front.Api.PluginContext.Log.Info($"Printer connection: Connected:{connection.Connected}");

            try
            {
                connection.Open();
                // Read timeouts of 20000 ms are set after Open. The data on this route is always
                // UTF-8, unlike the TCP route's configured encoding.
                connection.MaxTimeoutForRead = 20000;
                connection.TimeToWaitForMoreData = 20000;
                Resto.Front.Api.PluginContext.Log.Info("Recived byte[]: " + BitConverter.ToString(Encoding.UTF8.GetBytes(zplData)));
                connection.Write(Encoding.UTF8.GetBytes(zplData));
            }
            catch (Exception ex)
            {
                Resto.Front.Api.PluginContext.Log.Error(ex.Message, ex);
                connection.Close();
            }
            finally
            {

                // The connection is closed on every path, and on failure the catch has already
                // closed it once.
                connection.Close();
            }
        }

        /// <summary>
        /// Logs every Zebra driver printer by name and address, and every directly attached USB
        /// printer by address. Only ConnectionException is caught; other errors go to the caller.
        /// </summary>
        private static void FindPrinter()
        {
            // Find connected printer

            try
            {
                var driverPrinters = Zebra.Sdk.Printer.Discovery.UsbDiscoverer.GetZebraDriverPrinters();
                foreach (Zebra.Sdk.Printer.Discovery.DiscoveredPrinterDriver printer in driverPrinters)
                {

                    Resto.Front.Api.PluginContext.Log.Info("Printer name: " + printer.PrinterName);
                    Resto.Front.Api.PluginContext.Log.Info("Printer adress: " + printer.Address);

                }
                var usbPrinters = Zebra.Sdk.Printer.Discovery.UsbDiscoverer.GetZebraUsbPrinters();

                foreach (Zebra.Sdk.Printer.Discovery.DiscoveredUsbPrinter printer in usbPrinters)
                {

                    Resto.Front.Api.PluginContext.Log.Info("USB printer adress: " + printer.Address);

                }

            }
            catch (Zebra.Sdk.Comm.ConnectionException e)
            {
                Resto.Front.Api.PluginContext.Log.Error("Error discovering local printers: " + e.Message);
            }
            Resto.Front.Api.PluginContext.Log.Info("Done discovering local printers.");

        }

        /// <summary>
        /// Holds nothing to release, though the plugin still pushes the Printer onto its disposal
        /// stack.
        /// </summary>
        public void Dispose()
        {
            
        }
    }
}
