// The start: boots the game as its first scene did and runs the player loop, taking typed commands
// (click PATH, tap, load SCENE, scene, quit) from standard input. Usage: Start [--api-host URL]
using System;
using System.Collections.Concurrent;
using System.Threading;
using UnityEngine;

public static class Program
{
    public static int Main(string[] args)
    {
        Console.OutputEncoding = System.Text.Encoding.UTF8;
        string apiHost = null;
        for (int i = 0; i + 1 < args.Length; i++)
        {
            if (args[i] == "--api-host") apiHost = args[i + 1];
        }

        ConcurrentQueue<string> commands = new ConcurrentQueue<string>();
        Thread reader = new Thread(() =>
        {
            string line;
            while ((line = Console.ReadLine()) != null) commands.Enqueue(line);
            commands.Enqueue("quit");
        });
        reader.IsBackground = true;
        reader.Start();

        Host.Boot(apiHost);
        while (true)
        {
            string command;
            while (commands.TryDequeue(out command))
            {
                if (!Host.Execute(command)) return 0;
            }
            Runtime.Frame();
        }
    }
}
