using System;
using System.Diagnostics;
using System.IO;

/// <summary>
/// The content-server stand-in (stubs/ContentServer/server.py), started once per test run on a
/// free port, with http_proxy pointing at it. Call Start before a test's first web request: the
/// web requests' HttpClient reads http_proxy once per process.
/// </summary>
public static class ContentServer
{
    private static Process server;

    public static void Start()
    {
        if (server != null)
        {
            return;
        }
        string root = AppContext.BaseDirectory;
        while (!File.Exists(Path.Combine(root, "stubs", "ContentServer", "server.py")))
        {
            root = Path.GetDirectoryName(root.TrimEnd(Path.DirectorySeparatorChar)) ?? throw new FileNotFoundException("stubs/ContentServer/server.py");
        }
        ProcessStartInfo info = new ProcessStartInfo("python3")
        {
            RedirectStandardOutput = true,
            RedirectStandardError = true,
            UseShellExecute = false
        };
        info.ArgumentList.Add(Path.Combine(root, "stubs", "ContentServer", "server.py"));
        info.ArgumentList.Add("--port");
        info.ArgumentList.Add("0");
        server = Process.Start(info);
        server.ErrorDataReceived += (sender, e) => { };
        server.BeginErrorReadLine();
        string ready = server.StandardOutput.ReadLine() ?? throw new InvalidOperationException("content server did not start");
        Environment.SetEnvironmentVariable("http_proxy", "http://" + ready.Substring("ready on ".Length));
        AppDomain.CurrentDomain.ProcessExit += (sender, e) => server.Kill();
    }
}
