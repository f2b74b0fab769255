using System;
using System.IO;
using System.Net;
using System.Net.Sockets;
using Resto.Front.Api;
using Resto.Front.Api.Host;
using Xunit;

// The plugin's settings, printer tables and PluginContext are process-wide, so tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace LormeDor.Front.Plugin.Kitchen.Tests
{
    /// <summary>
    /// The front program's part, put into PluginContext once, with a data folder of its own.
    /// </summary>
    internal static class Host
    {
        private static readonly Lazy<FrontHost> front = new Lazy<FrontHost>(() =>
        {
            var host = new FrontHost(NewFolder());
            PluginContext.Operations = host;
            PluginContext.Notifications = host;
            PluginContext.Log = host;
            PluginContext.Integration = host;
            return host;
        });

        public static FrontHost Front => front.Value;

        public static string NewFolder()
        {
            var folder = Path.Combine(Path.GetTempPath(), "kitchen-tests-" + Guid.NewGuid());
            Directory.CreateDirectory(folder);
            return folder;
        }

        public static int FreePort()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            var port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }
    }
}
