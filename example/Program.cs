// Starts the program as the engine would: the server stand-in (or --server URL), the data folder
// (--data DIR), the scenes, "Login" first; then frames in real time and commands from standard input.
using System;
using System.Collections.Concurrent;
using System.Threading;
using StickmenServer;
using UnityEngine;
using UnityEngine.SceneManagement;

public static class Program
{
    public static void Main(string[] args)
    {
        GameServer server = null;
        string serverUrl = null;
        for (int i = 0; i + 1 < args.Length; i += 2)
        {
            if (args[i] == "--server")
                serverUrl = args[i + 1];
            else if (args[i] == "--data")
                Application.persistentDataPath = args[i + 1];
        }
        if (serverUrl == null)
        {
            server = GameServer.StartInProcess();
            serverUrl = server.BaseUrl;
        }
        GlobalSettings.SERVER_URL = serverUrl.EndsWith("/") ? serverUrl : serverUrl + "/";
        Console.WriteLine("server " + GlobalSettings.SERVER_URL + ", data " + Application.persistentDataPath);

        Scenes.Register();
        SceneManager.LoadScene(GlobalSettings.UNITY_LOGIN_SCENE);
        var host = new Host();
        host.RunFrames(Host.FRAME_TIME); // the scene is built before the first command is read
        var lines = new BlockingCollection<string>();
        new Thread(() =>
        {
            string line;
            while ((line = Console.ReadLine()) != null)
                lines.Add(line);
            lines.CompleteAdding();
        }) { IsBackground = true }.Start();

        while (!lines.IsCompleted)
        {
            if (!lines.TryTake(out var command, (int)(Host.FRAME_TIME * 1000)))
            {
                host.RunFrames(Host.FRAME_TIME);
                continue;
            }
            if (command.Trim() == "quit")
                break;
            Console.WriteLine("> " + command);
            try
            {
                var output = host.Execute(command);
                if (output.Length > 0)
                    Console.WriteLine(output);
            }
            catch (Exception e)
            {
                Console.WriteLine(e.Message);
            }
        }
        server?.Dispose();
    }
}
