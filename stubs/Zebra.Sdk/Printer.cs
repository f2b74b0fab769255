// Stand-in for the label printer SDK's printer types and discovery: printers are devices, so this
// holds only what the kitchen plugin calls. Driver printers are the files in the folder that
// ZEBRA_DRIVER_PRINTERS names (see Comm.cs); no printer is attached by USB on this machine.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Zebra.Sdk.Comm;

namespace Zebra.Sdk.Printer
{
    public class ZebraPrinterLanguageUnknownException : Exception
    {
    }
}

namespace Zebra.Sdk.Printer.Discovery
{
    public class DiscoveredPrinterDriver
    {
        public string PrinterName { get; set; }
        public string Address { get; set; }
    }

    public class DiscoveredUsbPrinter
    {
        public string Address { get; set; }
    }

    public static class UsbDiscoverer
    {
        public static List<DiscoveredPrinterDriver> GetZebraDriverPrinters()
        {
            var folder = Environment.GetEnvironmentVariable(DriverPrinterConnection.PrintersFolderVariable);
            if (string.IsNullOrEmpty(folder) || !Directory.Exists(folder)) return new List<DiscoveredPrinterDriver>();
            return Directory.GetFiles(folder)
                .Select(path => new DiscoveredPrinterDriver { PrinterName = Path.GetFileName(path), Address = path })
                .ToList();
        }

        public static List<DiscoveredUsbPrinter> GetZebraUsbPrinters()
        {
            return new List<DiscoveredUsbPrinter>();
        }
    }
}
