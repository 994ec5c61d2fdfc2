// Test helper: a fresh stand-in world for each test (objects, scenes, log, saves in a temporary folder).
using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public sealed class World : IDisposable
{
    static readonly string location = StandInSettings.location;
    public readonly string persistent;

    public World()
    {
        Runtime.Reset();
        persistent = Path.Combine(Path.GetTempPath(), "game-tests-" + Guid.NewGuid().ToString("N"));
        StandInSettings.persistentDataPath = Path.Combine(persistent, "persistent");
        StandInSettings.temporaryCachePath = Path.Combine(persistent, "cache");
        StandInSettings.platform = RuntimePlatform.LinuxPlayer;
        StandInSettings.reachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        StandInSettings.location = location;
        // Nothing answers here: the game's own API host is never called from tests.
        DebugManager.debugApiHost = "http://127.0.0.1:1/sp/v1/";
        Application.targetFrameRate = -1;
        // Scaled time (waits, tweens) runs faster than real time, so that boots take a second or two.
        Time.timeScale = 4f;
        lock (Debug.lines) Debug.lines.Clear();
        AudioSource.played.Clear();
        SocialConnector.lastText = SocialConnector.lastUrl = SocialConnector.lastImagePath = null;
    }

    /// <summary>Starts the game as the start does and runs it until Title shows its login buttons.</summary>
    public static void BootToTitle()
    {
        Host.Boot(null);
        Assert.True(Host.RunUntil(() => Scene == "Title" && Active("Canvas/LoginBtns"), 30), "Title was not reached");
    }

    public static string Scene { get { return UnityEngine.SceneManagement.SceneManager.GetActiveScene().name; } }

    /// <summary>The active scene's controller.</summary>
    public static T Controller<T>() where T : Component
    {
        return UnityEngine.SceneManagement.SceneManager.GetRoot(Scene).GetComponent<T>();
    }

    /// <summary>Calls a method of the scene's code that its buttons or plug-ins would call.</summary>
    public static object Call(object target, string method, params object[] args)
    {
        return target.GetType().GetMethod(method, System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance).Invoke(target, args);
    }

    public static bool Active(string path)
    {
        GameObject go = Host.Find(path);
        return go != null && go.activeInHierarchy;
    }

    public static string Text(string path)
    {
        return Host.Find(path).GetComponent<UnityEngine.UI.Text>().text;
    }

    public static void Click(string path)
    {
        Assert.True(Host.Click(Host.Find(path)), "nothing to click at " + path);
    }

    public static void Run(float seconds) { Host.RunFor(seconds); }

    public static bool RunUntil(System.Func<bool> condition) { return Host.RunUntil(condition, 20); }

    /// <summary>Taps until the condition holds, as a player reads a story through.</summary>
    public static bool TapUntil(System.Func<bool> condition)
    {
        for (int i = 0; i < 100 && !condition(); i++)
        {
            Host.Tap();
            Host.RunFor(0.25f);
        }
        return condition();
    }

    /// <summary>Sets what a login sets, as Title does, and loads the scene.</summary>
    public static void Enter(GameDefine.LOGIN_TYPE type, string scene)
    {
        GameManager.gameManager.loginType = type;
        UnityEngine.SceneManagement.SceneManager.LoadScene(scene);
        Assert.True(RunUntil(() => Scene == scene), scene + " was not loaded");
    }

    public static T Load<T>(string file) where T : class
    {
        T data = null;
        SaveData.SaveDataManager.load<T>(file, obj => data = (T)obj, () => { });
        return data;
    }

    public static void Save(object data, string file)
    {
        SaveData.SaveDataManager.save(data, file, () => { }, () => { });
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
