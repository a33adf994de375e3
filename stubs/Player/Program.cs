// Stand-in for Unity's player: loads scene scLoading (or the scene named as the argument) and runs
// frames, reading typed commands: tap [PATH], click PATH, send PATH METHOD [ARG], show, wait SECONDS, quit.
using System;
using System.Collections.Concurrent;
using System.Diagnostics;
using System.Threading;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public static class Program
{
    const float frame = 1f / 30f;

    public static int Main(string[] args)
    {
        // the game logs in where this setting says: the server stand-in on this machine unless told otherwise
        if (string.IsNullOrEmpty(Environment.GetEnvironmentVariable("GAME_LOGIN_URL")))
            Environment.SetEnvironmentVariable("GAME_LOGIN_URL", "http://127.0.0.1:8080/game/login/Login");
        SceneManager.sceneBuilder = Scenes.build;
        SceneManager.LoadScene(args.Length > 0 ? args[0] : "scLoading");

        BlockingCollection<string> commands = new BlockingCollection<string>();
        Thread reader = new Thread(() =>
        {
            string line;
            while ((line = Console.ReadLine()) != null) commands.Add(line);
            commands.Add("quit");
        });
        reader.IsBackground = true;
        reader.Start();

        Stopwatch clock = Stopwatch.StartNew();
        double waitUntil = 0;
        while (!Application.quitRequested)
        {
            string cmd;
            if (clock.Elapsed.TotalSeconds >= waitUntil && commands.TryTake(out cmd))
            {
                if (!run(cmd.Trim(), clock, ref waitUntil)) break;
            }
            double start = clock.Elapsed.TotalSeconds;
            EngineLoop.step(frame);
            int rest = (int)((frame - (clock.Elapsed.TotalSeconds - start)) * 1000);
            if (rest > 0) Thread.Sleep(rest);
        }
        return 0;
    }

    static bool run(string cmd, Stopwatch clock, ref double waitUntil)
    {
        string[] p = cmd.Split(new[] { ' ' }, 4, StringSplitOptions.RemoveEmptyEntries);
        if (p.Length == 0) return true;
        switch (p[0])
        {
            case "quit":
                return false;
            case "tap":
                if (p.Length > 1) Input.tap(GameObject.Find(p[1]));
                else Input.tap();
                break;
            case "wait":
                waitUntil = clock.Elapsed.TotalSeconds + float.Parse(p[1], System.Globalization.CultureInfo.InvariantCulture);
                break;
            case "click":
                GameObject.Find(p[1]).GetComponent<Button>().onClick.Invoke();
                break;
            case "send":
                if (p.Length > 3) GameObject.Find(p[1]).SendMessage(p[2], p[3]);
                else GameObject.Find(p[1]).SendMessage(p[2]);
                break;
            case "show":
                show();
                break;
            default:
                Console.WriteLine("commands: tap [PATH] | click PATH | send PATH METHOD [ARG] | show | wait SECONDS | quit");
                break;
        }
        return true;
    }

    // the texts of the active objects, with their paths
    public static void show()
    {
        foreach (Text text in UnityEngine.Object.FindObjectsOfType<Text>())
        {
            if (!text.enabled || string.IsNullOrEmpty(text.text)) continue;
            Console.WriteLine(path(text.transform) + ": " + text.text.Replace("\n", " / "));
        }
    }

    static string path(Transform t)
    {
        return t.parent == null ? "/" + t.name : path(t.parent) + "/" + t.name;
    }
}
