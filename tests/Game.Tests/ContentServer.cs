using System;
using System.Diagnostics;
using System.IO;
using System.Runtime.CompilerServices;

/// <summary>
/// The content-server stand-in (stubs/ContentServer/server.py) on 127.0.0.1, with http_proxy
/// pointing at it; the web requests read http_proxy at each request. Start() keeps one shared
/// server for the whole run; a test may start its own (a port, a data folder, a delay) and
/// dispose it, which leaves nothing listening on that port: the server is down. Every server
/// also stops by itself once the test run's end closes its stdin.
/// </summary>
public sealed class ContentServer : IDisposable
{
    public static readonly string Folder = Path.Combine(Root(), "stubs", "ContentServer");

    private static ContentServer shared;

    private readonly Process process;
    private bool stopped;

    public ContentServer(int port = 0, string data = null, float delay = 0f, string delayPath = "/")
    {
        ProcessStartInfo info = new ProcessStartInfo("python3")
        {
            RedirectStandardInput = true,
            RedirectStandardOutput = true,
            RedirectStandardError = true,
            UseShellExecute = false
        };
        foreach (string argument in new[] { Path.Combine(Folder, "server.py"), "--until-stdin-closes", "--port", port.ToString(), "--data", data ?? Path.Combine(Folder, "data"), "--delay", delay.ToString(System.Globalization.CultureInfo.InvariantCulture), "--delay-path", delayPath })
        {
            info.ArgumentList.Add(argument);
        }
        process = Process.Start(info);
        process.ErrorDataReceived += (sender, e) => { };
        process.BeginErrorReadLine();
        string ready = process.StandardOutput.ReadLine() ?? throw new InvalidOperationException("content server did not start");
        Port = int.Parse(ready.Substring(ready.LastIndexOf(':') + 1));
        Environment.SetEnvironmentVariable("http_proxy", "http://127.0.0.1:" + Port);
    }

    public int Port { get; }

    public static void Start()
    {
        if (shared == null)
        {
            shared = new ContentServer();
            AppDomain.CurrentDomain.ProcessExit += (sender, e) => shared.Dispose();
        }
        Environment.SetEnvironmentVariable("http_proxy", "http://127.0.0.1:" + shared.Port);
    }

    public void Dispose()
    {
        if (!stopped)
        {
            stopped = true;
            process.Kill();
            process.WaitForExit();
            process.Dispose();
        }
    }

    private static string Root([CallerFilePath] string source = "")
    {
        for (string root = AppContext.BaseDirectory; root != null; root = Path.GetDirectoryName(root.TrimEnd(Path.DirectorySeparatorChar)))
        {
            if (File.Exists(Path.Combine(root, "stubs", "ContentServer", "server.py")))
            {
                return root;
            }
        }
        return Path.GetFullPath(Path.Combine(Path.GetDirectoryName(source), "..", ".."));
    }
}
