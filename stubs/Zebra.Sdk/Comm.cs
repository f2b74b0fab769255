// Stand-in for the label printer SDK's connections: printers are devices, so this holds only what
// the kitchen plugin calls. A network printer is real TCP to its address and port; a printer
// installed under a driver name is a file of that name in the folder that the environment
// variable ZEBRA_DRIVER_PRINTERS names, and what it is sent is appended to that file.
using System;
using System.IO;
using System.Net.Sockets;

namespace Zebra.Sdk.Comm
{
    public interface Connection
    {
        bool Connected { get; }
        void Open();
        void Close();
        void Write(byte[] data);
    }

    public class ConnectionException : Exception
    {
        public ConnectionException(string message, Exception innerException = null) : base(message, innerException)
        {
        }
    }

    public class TcpConnection : Connection
    {
        private readonly string address;
        private readonly int port;
        private TcpClient client;

        public TcpConnection(string address, int port)
        {
            this.address = address;
            this.port = port;
        }

        public bool Connected => client != null && client.Connected;

        public void Open()
        {
            try
            {
                client = new TcpClient();
                client.Connect(address, port);
            }
            catch (Exception ex)
            {
                Close();
                throw new ConnectionException($"Could not connect to {address}:{port}", ex);
            }
        }

        public void Close()
        {
            client?.Close();
            client = null;
        }

        public void Write(byte[] data)
        {
            if (!Connected) throw new ConnectionException("The connection is not open");
            client.GetStream().Write(data, 0, data.Length);
        }
    }

    public class DriverPrinterConnection : Connection
    {
        public const string PrintersFolderVariable = "ZEBRA_DRIVER_PRINTERS";
        private readonly string printerName;
        private FileStream file;

        public DriverPrinterConnection(string printerName)
        {
            this.printerName = printerName;
        }

        public int MaxTimeoutForRead { get; set; }
        public int TimeToWaitForMoreData { get; set; }
        public bool Connected => file != null;

        public void Open()
        {
            var folder = Environment.GetEnvironmentVariable(PrintersFolderVariable);
            var path = string.IsNullOrEmpty(folder) ? null : Path.Combine(folder, printerName);
            if (path == null || !File.Exists(path)) throw new ConnectionException($"No printer is installed as \"{printerName}\"");
            file = new FileStream(path, FileMode.Append, FileAccess.Write);
        }

        public void Close()
        {
            file?.Dispose();
            file = null;
        }

        public void Write(byte[] data)
        {
            if (!Connected) throw new ConnectionException("The connection is not open");
            file.Write(data, 0, data.Length);
        }
    }
}
