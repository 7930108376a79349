/*
 * Launches a stub server as a dotnet child process bound to loopback on a free port with a fresh
 * temporary data folder. The constructor blocks until the port accepts TCP connections. Tests read
 * Port and DataDir to configure the client under test and to reach files the server writes.
 * Dispose kills the process tree and deletes the data folder.
 */
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;

namespace CYRIBEX.TransitAgent.Tests.SecurityStandIns;

/// <summary>
/// Starts one of the signing-server stand-ins (stubs/&lt;name&gt;, built beside the tests) as a process on
/// 127.0.0.1 with a free port and its own data folder, and stops it on dispose.
/// </summary>
public sealed class StandIn : IDisposable
{
    private readonly Process _process;

    public int Port { get; }
    public string DataDir { get; }

    public StandIn(string name, string scheme = "http", params string[] arguments)
    {
        Port = FreePort();
        DataDir = Directory.CreateTempSubdirectory("standin-").FullName;
        // The walk climbs from the test output folder to the folder holding the solution file. If
        // no such folder exists, Parent turns null and the loop fails.
        var testDir = new DirectoryInfo(AppContext.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar));
        var root = testDir;
        while (!File.Exists(Path.Combine(root.FullName, "CYRIBEX.TransitAgent.sln"))) root = root.Parent!;
        // Same configuration and framework folders as the tests: bin/<configuration>/<framework>.
        var dll = Path.Combine(root.FullName, "stubs", name, "bin", testDir.Parent!.Name, testDir.Name, name + ".dll");
        var start = new ProcessStartInfo("dotnet") { RedirectStandardOutput = true, RedirectStandardError = true };
        // ArgumentList passes each value as its own argument, so paths with spaces stay intact;
        // extra arguments follow the standard ones.
        foreach (var argument in new[] { dll, "--urls", $"{scheme}://127.0.0.1:{Port}", "--Data", DataDir }.Concat(arguments))
            start.ArgumentList.Add(argument);
        _process = Process.Start(start)!;
        // Redirected output is drained asynchronously so the server never blocks on a full pipe.
        _process.OutputDataReceived += (_, _) => { };
        _process.ErrorDataReceived += (_, _) => { };
        _process.BeginOutputReadLine();
        _process.BeginErrorReadLine();
        var until = DateTime.UtcNow.AddSeconds(60);
        // Polls every 200 ms for up to 60 seconds. An early exit of the process or the deadline
        // throws with the name and port.
        while (!Listening())
        {
            if (_process.HasExited || DateTime.UtcNow > until)
                throw new InvalidOperationException($"{name} did not start on port {Port}");
            Thread.Sleep(200);
        }
    }

    private bool Listening()
    {
        try
        {
            using var client = new TcpClient();
            client.Connect(IPAddress.Loopback, Port);
            return true;
        }
        catch (SocketException)
        {
            return false;
        }
    }

    private static int FreePort()
    {
        // Port 0 lets the OS choose an unused loopback port, which is released at once for the
        // server to bind.
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        var port = ((IPEndPoint)listener.LocalEndpoint).Port;
        listener.Stop();
        return port;
    }

    public void Dispose()
    {
        // Kill(true) ends the whole process tree, and waiting for exit comes before the folder is
        // deleted recursively.
        if (!_process.HasExited) _process.Kill(true);
        _process.WaitForExit();
        _process.Dispose();
        Directory.Delete(DataDir, true);
    }
}
