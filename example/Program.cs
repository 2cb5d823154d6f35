// The start of the game: does the host's part that Unity would do. It registers a builder for every
// scene, loads the scene named on the command line (IntroScene by default), then reads commands from a
// file or standard input and prints what the game logs with the game time.
using System;
using System.Globalization;
using System.IO;
using UnityEngine;

public static class Program
{
    public static int Main(string[] args)
    {
        string scene = args.Length > 0 ? args[0] : "IntroScene";
        TextReader input = args.Length > 1 ? new StreamReader(args[1]) : Console.In;

        Host.Output = Console.WriteLine;
        Scenes.RegisterAll();

        // A leading seed is applied before the scene loads, so the draws made while it starts are seeded too.
        bool loaded = false;
        string line;
        while (!Host.HasQuit && (line = input.ReadLine()) != null)
        {
            line = line.Trim();
            if (line.Length == 0 || line.StartsWith("#")) continue;
            if (!loaded && !line.StartsWith("seed")) { Host.LoadScene(scene); loaded = true; }
            Console.WriteLine("> " + line);
            try
            {
                Commands.Run(line);
            }
            catch (Exception e) when (e is FormatException || e is ArgumentException || e is IndexOutOfRangeException)
            {
                Console.WriteLine("? " + e.Message);
            }
        }
        if (!loaded) Host.LoadScene(scene);
        Host.Quit();
        Console.WriteLine(string.Format("[{0,7:0.00}] end, {1} script error(s)", Time.time, Host.Errors.Count));
        return Host.Errors.Count == 0 ? 0 : 1;
    }
}

/// <summary>The input commands. A point is "x y" in world units or "@Name", the position of the
/// active object with that name.</summary>
public static class Commands
{
    public static void Run(string line)
    {
        string[] w = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
        int i = 1;
        switch (w[0])
        {
            case "wait": Host.Run(Number(w[1])); break;
            case "seed": UnityEngine.Random.InitState(int.Parse(w[1])); break;
            case "press": Host.SetPointer(Point(w, ref i)); Host.SetButton(true); Host.Step(Host.FrameLength); break;
            case "drag": Move(Point(w, ref i), w.Length > i ? Number(w[i]) : 0.3f); break;
            case "release": Host.SetButton(false); Host.Step(Host.FrameLength); break;
            case "tap": Host.Tap(Point(w, ref i)); break;
            case "swipe":
                Host.SetPointer(Point(w, ref i));
                Host.SetButton(true);
                Host.Step(Host.FrameLength);
                Move(Point(w, ref i), w.Length > i ? Number(w[i]) : 0.2f);
                Host.SetButton(false);
                Host.Step(Host.FrameLength);
                break;
            case "tilt": Host.SetTilt(new Vector3(Number(w[1]), Number(w[2]), 0f)); Host.Step(Host.FrameLength); break;
            case "click": Host.ClickButton(w[1]); Host.Step(Host.FrameLength); break;
            case "quit": Host.Quit(); break;
            default: throw new FormatException("unknown command " + w[0]);
        }
    }

    /// <summary>Moves the pointer in a straight line to a point over the given time, a frame at a time.</summary>
    static void Move(Vector2 to, float seconds)
    {
        Camera cam = Camera.main;
        Vector2 from = cam.ScreenToWorldPoint(Input.mousePosition);
        int frames = Mathf.Max(1, Mathf.RoundToInt(seconds / Host.FrameLength));
        for (int f = 1; f <= frames; f++)
        {
            Host.SetPointer(Vector2.Lerp(from, to, (float)f / frames));
            Host.Step(Host.FrameLength);
        }
    }

    static Vector2 Point(string[] w, ref int i)
    {
        if (w[i].StartsWith("@"))
        {
            GameObject go = GameObject.Find(w[i].Substring(1));
            if (go == null) throw new ArgumentException("no active object " + w[i]);
            i++;
            return go.transform.position;
        }
        Vector2 p = new Vector2(Number(w[i]), Number(w[i + 1]));
        i += 2;
        return p;
    }

    static float Number(string s) { return float.Parse(s, CultureInfo.InvariantCulture); }
}
