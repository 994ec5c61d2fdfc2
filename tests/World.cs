// Test helper: a fresh stand-in world for each test (objects, scenes, log, saves in a temporary folder).
using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public sealed class World : IDisposable
{
    public readonly string persistent;

    public World()
    {
        Runtime.Reset();
        persistent = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
        Settings.persistentDataPath = Path.Combine(persistent, "persistent");
        Settings.temporaryCachePath = Path.Combine(persistent, "cache");
        Settings.platform = RuntimePlatform.LinuxPlayer;
        Settings.reachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        DebugManager.debugApiHost = string.Empty;
        Application.targetFrameRate = -1;
        lock (Debug.lines) Debug.lines.Clear();
    }

    public void Dispose()
    {
        Runtime.Reset();
        try { Directory.Delete(persistent, true); } catch (IOException) { }
    }

    /// <summary>True when some logged line contains the text.</summary>
    public static bool Logged(string text)
    {
        lock (Debug.lines) return Debug.lines.Exists(l => l.Contains(text));
    }

    public static void NoErrors()
    {
        Assert.Empty(Runtime.Exceptions);
    }
}
