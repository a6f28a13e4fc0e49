/*
 * Starts the alarm host through a bash script and runs the alarm server inside it, then points the
 * Servicios_Torrorix client at that server's HTTP port. The constructor runs the script's "up"
 * step, which prints the host address, then its "exec" step, which keeps the server process
 * running with its address and ports. Dispose runs these steps in reverse: it kills the server,
 * then takes the host down with "down". The host id, the address and the UDP port stay fixed for
 * the fixture's lifetime, so tests read Address and UdpPort from it.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using Xunit;

namespace MasterDetailPageNavigation.Tests
{
    // The alarm host (stubs/alarm-host.sh) with the alarm company's server (stubs/AlarmServer) in it; Servicios_Torrorix points at it.
    public class AlarmServerFixture : IDisposable
    {
        /// <summary>
        /// The host id is the process id folded into 1..254, e.g. process id 1000 gives 1000 % 254
        /// = 238, plus 1 = 239; the same id is passed to up, exec and down.
        /// </summary>
        readonly string script, host = (Environment.ProcessId % 254 + 1).ToString();
        readonly Process server;

        public string Address { get; }
        /// <summary>
        /// Picked by the field initializer, so it is set before the constructor body passes it to
        /// the server.
        /// </summary>
        public int UdpPort { get; } = FreePort(SocketType.Dgram, ProtocolType.Udp);

        public AlarmServerFixture()
        {
            var dir = new DirectoryInfo(AppContext.BaseDirectory);
            // The parent of the test output folder names the build configuration, e.g.
            // bin/Debug/net10.0/ gives "Debug", so the server build of the same configuration is
            // loaded.
            string configuration = dir.Parent.Name;
            // Walks up from the output folder to the first ancestor holding stubs/alarm-host.sh;
            // with none, dir.Parent becomes null and the loop throws.
            while (!File.Exists(Path.Combine(dir.FullName, "stubs", "alarm-host.sh")))
                dir = dir.Parent;
            script = Path.Combine(dir.FullName, "stubs", "alarm-host.sh");
            string dll = Path.Combine(dir.FullName, "stubs", "AlarmServer", "bin", configuration, "net10.0", "AlarmServer.dll");
            int httpPort = FreePort(SocketType.Stream, ProtocolType.Tcp);

            // Run waits for "up" to exit and throws on a non-zero exit code, so the trimmed output
            // read here is the address the host printed.
            Address = Run("up", host).StandardOutput.ReadToEnd().Trim();
            server = Start("exec", host, "dotnet", dll, Address, httpPort.ToString(), UdpPort.ToString());
            var ready = new ManualResetEventSlim();
            server.OutputDataReceived += (s, e) => ready.Set();
            server.BeginOutputReadLine();
            // Any first output line from the server counts as ready; the wait lasts at most 30
            // seconds, and a process that has already exited also fails the start.
            if (!ready.Wait(30000) || server.HasExited)
                throw new InvalidOperationException("The alarm server did not start");
            Servicios_Torrorix.Config.URL = $"http://{Address}:{httpPort}/";
        }

        /// <summary>
        /// Runs the script under bash with each argument passed as its own entry, so none of them
        /// is split or quoted by a shell, and stdout is redirected for the caller to read.
        /// </summary>
        Process Start(params string[] args)
        {
            var info = new ProcessStartInfo("bash") { RedirectStandardOutput = true };
            info.ArgumentList.Add(script);
            foreach (var a in args)
                info.ArgumentList.Add(a);
            return Process.Start(info);
        }

        Process Run(params string[] args)
        {
            var p = Start(args);
            p.WaitForExit();
            if (p.ExitCode != 0)
                throw new InvalidOperationException("alarm-host.sh " + string.Join(" ", args) + " failed");
            return p;
        }

        /// <summary>
        /// Binding to port 0 lets the OS choose a free port; the socket is disposed on return, and
        /// only the port number is kept.
        /// </summary>
        static int FreePort(SocketType type, ProtocolType protocol)
        {
            using var s = new Socket(AddressFamily.InterNetwork, type, protocol);
            s.Bind(new IPEndPoint(IPAddress.Any, 0));
            return ((IPEndPoint)s.LocalEndPoint).Port;
        }

        public void Dispose()
        {
            // The server is killed and awaited before "down", so the host is not taken down while
            // the server still runs in it.
            server.Kill();
            server.WaitForExit();
            Run("down", host);
        }
    }

    /// <summary>
    /// xUnit builds one AlarmServerFixture for all test classes marked with this collection name
    /// and disposes it after the last one.
    /// </summary>
    [CollectionDefinition(Name)]
    public class AlarmServerCollection : ICollectionFixture<AlarmServerFixture>
    {
        public const string Name = "AlarmServer";
    }
}
