using System;
using System.Diagnostics;
using System.IO;
using System.Net.Sockets;
using System.Runtime.CompilerServices;
using System.Threading;
using LormeDor.Front.Plugin.Kitchen.Properties;

namespace LormeDor.Front.Plugin.Kitchen.Tests
{
    /// <summary>
    /// Starts the back-office server's stand-in (stubs/IikoServer, built with the solution) on a
    /// free port of this machine, has Mono trust its certificate, points the plugin's settings at
    /// it, and stops it at the end.
    /// </summary>
    public sealed class IikoServerFixture : IDisposable
    {
        public const string Password = "2f4eb661a7721a781fb00ebb04b9a86b234f0ec9";
        private readonly Process server;

        public IikoServerFixture()
        {
            _ = Host.Front;
            var port = Host.FreePort();
            // The path starts from this source file's folder, taken at compile time through
            // CallerFilePath; two levels up is the folder that holds stubs.
            var folder = Path.Combine(SourceFolder(), "..", "..", "stubs", "IikoServer", "bin");
            server = Start("dotnet", $"\"{Path.Combine(folder, "IikoServer.dll")}\" https://localhost:{port}/");
            // Polls every 100 ms. Once tries passes 600 (about a minute), or if the process has
            // exited, the fixture fails.
            for (var tries = 0; !Listening(port); tries++)
            {
                if (server.HasExited || tries > 600) throw new InvalidOperationException("The server's stand-in did not start");
                Thread.Sleep(100);
            }
            // This runs after the port answers, because the server writes cert.pem before it
            // starts listening. WaitForExit puts the trust in place before any request.
            Start("cert-sync", $"--user \"{Path.Combine(folder, "cert.pem")}\"").WaitForExit();

            Configuration.Default["IikoAddresServer"] = $"https://localhost:{port}/";
            Configuration.Default["IikoLogin"] = "admin";
            Configuration.Default["IikoPassword"] = Password;
        }

        private static string SourceFolder([CallerFilePath] string path = "") => Path.GetDirectoryName(path);

        private static Process Start(string program, string arguments)
        {
            var process = Process.Start(new ProcessStartInfo(program, arguments)
            {
                UseShellExecute = false,
                RedirectStandardOutput = true
            });
            // The redirected output is read asynchronously so a full pipe cannot block the child
            // process.
            process.BeginOutputReadLine();
            return process;
        }

        private static bool Listening(int port)
        {
            try
            {
                using (new TcpClient("localhost", port))
                {
                    return true;
                }
            }
            catch (SocketException)
            {
                return false;
            }
        }

        public void Dispose()
        {
            server.Kill();
            server.WaitForExit();
        }
    }
}
