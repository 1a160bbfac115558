/*
 * Base class for every test here. The constructor hooks Unity's log, points the persistent data
 * path at a new temp folder, resets EngineHost and clears the static fields of GameEventManager,
 * SaveObject and ScriptableObjectsCache, so each test starts from the game's boot state. Logged
 * errors and exceptions land in errors, which tests assert empty. Dispose undoes the hook, resets
 * the host and deletes the folder. The assembly attribute turns off parallel runs, since all tests
 * share this static state.
 */
using System;
using System.IO;
using System.Reflection;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Gives every test a fresh engine stand-in, an empty save folder and the game's static state
/// (event bus, save flag, cached assets) as at start-up.
/// </summary>
public abstract class EngineTest : IDisposable
{
    /// <summary>
    /// A new GUID per instance gives each test its own folder under the temp path.
    /// </summary>
    protected readonly string saveFolder = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));

    protected readonly System.Collections.Generic.List<string> errors = new System.Collections.Generic.List<string>();

    protected EngineTest()
    {
        Application.logMessageReceived += OnLog;
        // Set before the resets and before any scene is built.
        Environment.SetEnvironmentVariable("UNITY_PERSISTENT_DATA_PATH", saveFolder);
        EngineHost.Reset();
        // Cleared so the event bus used by the previous test is not reused.
        ResetStatic(typeof(GameEventManager), "instance");
        ResetStatic(typeof(SaveObject), "initialized");
        ResetStatic(typeof(ScriptableObjectsCache), "GAME_CONFIGURATION");
        ResetStatic(typeof(ScriptableObjectsCache), "SAVE_OBJECT");
        ResetStatic(typeof(ScriptableObjectsCache), "PLAYERGLOBALSTATE_OBJECT");
    }

    private void OnLog(string condition, string stackTrace, LogType type)
    {
        // Warnings and plain logs are ignored; the condition and the stack trace are kept together
        // so a failure is readable.
        if (type == LogType.Exception || type == LogType.Error)
        {
            errors.Add(condition + "\n" + stackTrace);
        }
    }

    public virtual void Dispose()
    {
        Application.logMessageReceived -= OnLog;
        EngineHost.Reset();
        // The folder exists only if something was written to it, so its absence is not an error.
        if (Directory.Exists(saveFolder))
        {
            Directory.Delete(saveFolder, true);
        }
    }

    protected static void ResetStatic(Type type, string field)
    {
        FieldInfo info = type.GetField(field, BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public);
        // Value-type fields go back to their default (false, 0) through Activator.CreateInstance,
        // and reference fields go to null. A misspelled name leaves info null, and the call
        // throws.
        info.SetValue(null, info.FieldType.IsValueType ? Activator.CreateInstance(info.FieldType) : null);
    }

    protected static T Get<T>(object target, string field)
    {
        // Searches only the runtime type itself, so a private field declared in a base class is
        // not found; GameSceneHarness.Set walks the base types for that case.
        return (T)target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).GetValue(target);
    }

    protected static void Set(object target, string field, object value)
    {
        target.GetType().GetField(field, BindingFlags.Instance | BindingFlags.NonPublic | BindingFlags.Public).SetValue(target, value);
    }
}
