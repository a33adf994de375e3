// Stand-in for Unity's player: loads scene scLoading (or the scene named as the argument) and runs
// frames, reading typed commands: tap [PATH] [SECONDS], click PATH, send PATH METHOD [ARG], show, wait SECONDS, quit.
// A step of a typed PATH may be written name[N]: the N-th of the same-named objects there.
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.Text.RegularExpressions;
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
                // tap [PATH] [SECONDS]: a lone number is the time to hold the button
                float seconds;
                if (p.Length == 1) Input.tap();
                else if (p.Length == 2 && float.TryParse(p[1], NumberStyles.Float, CultureInfo.InvariantCulture, out seconds)) Input.tap(null, seconds);
                else
                {
                    GameObject target = find(p[1], true);
                    if (target != null) Input.tap(target, p.Length > 2 ? float.Parse(p[2], CultureInfo.InvariantCulture) : 0);
                }
                break;
            case "wait":
                waitUntil = clock.Elapsed.TotalSeconds + float.Parse(p[1], CultureInfo.InvariantCulture);
                break;
            case "click":
                GameObject button = find(p[1]);
                if (button != null) button.GetComponent<Button>().onClick.Invoke();
                break;
            case "send":
                GameObject receiver = find(p[1]);
                if (receiver == null) break;
                if (p.Length > 3) receiver.SendMessage(p[2], p[3]);
                else receiver.SendMessage(p[2]);
                break;
            case "show":
                show();
                break;
            default:
                Console.WriteLine("commands: tap [PATH] [SECONDS] | click PATH | send PATH METHOD [ARG] | show | wait SECONDS | quit");
                break;
        }
        return true;
    }

    // The object at a typed path, or null with a line saying it is not there. As GameObject.Find, the path starts at an
    // active object and goes on through its children, but nothing is made for a missing path (for a tap, only a last
    // step below an object that is there: the part of a prefab that a ray hits, such as a slot's img_empty). A step may
    // be written name[N]: the N-th (from 1) of the same-named objects there; a plain name is the first that the rest fits.
    static GameObject find(string path, bool makeLast = false)
    {
        string[] steps = path.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries);
        List<Transform> starts = new List<Transform>();
        foreach (Transform t in UnityEngine.Object.FindObjectsOfType<Transform>())
            if (t.parent == null || !path.StartsWith("/")) starts.Add(t);
        Transform found = steps.Length > 0 ? walk(starts, steps, 0, steps.Length - 1) : null;
        if (found == null && makeLast && steps.Length > 1 && !steps[steps.Length - 1].EndsWith("]"))
        {
            found = walk(starts, steps, 0, steps.Length - 2);
            if (found != null) found = found.Find(steps[steps.Length - 1]);
        }
        if (found == null) Console.WriteLine(path + ": not there");
        return found == null ? null : found.gameObject;
    }

    static Transform walk(List<Transform> here, string[] steps, int i, int last)
    {
        Match m = Regex.Match(steps[i], @"^(.*)\[(\d+)\]$");
        string name = m.Success ? m.Groups[1].Value : steps[i];
        int n = m.Success ? int.Parse(m.Groups[2].Value) : 0;
        foreach (Transform t in here)
        {
            if (t.name != name || (m.Success && --n > 0)) continue;
            List<Transform> children = new List<Transform>();
            for (int c = 0; c < t.childCount; c++) children.Add(t.GetChild(c));
            Transform found = i == last ? t : walk(children, steps, i + 1, last);
            if (found != null || m.Success) return found;
        }
        return null;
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
