// Test helper: the game-server stand-in on a free loopback port, answering from a copy of tests/answers
// (with {BUNDLES} made the local bundle host), and the game's API-host setting pointed at it.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UnityEngine;

public sealed class Server : IDisposable
{
    readonly GameServer server;
    readonly string folder;

    public Server(World world)
    {
        folder = Path.Combine(world.persistent, "answers");
        string source = Path.Combine(AppContext.BaseDirectory, "answers");
        foreach (string file in Directory.GetFiles(source, "*.json", SearchOption.AllDirectories))
            Answer(Path.GetRelativePath(Path.Combine(source, "sp", "v1"), file).Replace(".json", string.Empty), File.ReadAllText(file));
        server = new GameServer(folder, GameServer.FreePort());
        DebugManager.debugApiHost = server.apiHost;
    }

    public string ApiHost { get { return server.apiHost; } }

    /// <summary>Writes (or replaces) the answer to sp/v1/PATH.</summary>
    public void Answer(string path, string json)
    {
        string file = Path.Combine(folder, "sp", "v1", path + ".json");
        Directory.CreateDirectory(Path.GetDirectoryName(file));
        File.WriteAllText(file, json.Replace("{BUNDLES}", "file://" + Application.dataPath + "/StreamingAssets/DefaultBundles/"));
    }

    /// <summary>Rewrites the answer to sp/v1/PATH.</summary>
    public void Edit(string path, Func<string, string> change)
    {
        string file = Path.Combine(folder, "sp", "v1", path + ".json");
        File.WriteAllText(file, change(File.ReadAllText(file)));
    }

    /// <summary>The API paths requested so far (without sp/v1/), in order.</summary>
    public List<string> Paths { get { return server.Requests.Select(r => r.path.Substring("sp/v1/".Length)).ToList(); } }

    /// <summary>The form of the last request to that API path (waiting for it: the game sends some requests without waiting on them).</summary>
    public Dictionary<string, string> Form(string path)
    {
        World.RunUntil(() => server.Requests.Any(r => r.path == "sp/v1/" + path));
        return server.Requests.Last(r => r.path == "sp/v1/" + path).form;
    }

    public void Dispose() { server.Dispose(); }
}
