using System;
using System.Diagnostics;
using System.Globalization;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;

// The start: plays the engine's part. It loads the first scene, tells the engine what each scene
// of the boot chain holds, runs frames at 60 per second of real time (web requests take real time)
// and prints each scene load and each log line. It stops after a set game time (seconds, first
// argument, 10 by default).
const float FrameTime = 1f / 60f;
float seconds = args.Length > 0 ? float.Parse(args[0], CultureInfo.InvariantCulture) : 10f;

SceneManager.sceneLoaded += (scene, mode) => Console.WriteLine($"[{Time.unscaledTime,6:0.00}s] scene loaded: {scene.name}");
Application.logMessageReceived += (message, stackTrace, type) =>
{
    Console.WriteLine($"[{Time.unscaledTime,6:0.00}s] {type}: {message}");
    if (type == LogType.Exception)
    {
        Console.WriteLine(stackTrace);
    }
};

Scenes.RegisterBootScenes();
EngineHost.LoadScene(Scenes.FirstScene);

Stopwatch clock = Stopwatch.StartNew();
for (int frame = 1; frame * FrameTime <= seconds + 1e-4f; frame++)
{
    EngineHost.Frame(FrameTime);
    TimeSpan ahead = TimeSpan.FromSeconds(frame * FrameTime) - clock.Elapsed;
    if (ahead > TimeSpan.Zero)
    {
        Thread.Sleep(ahead);
    }
}

Console.WriteLine($"[{Time.unscaledTime,6:0.00}s] stopped in scene {SceneManager.GetActiveScene().name}");
