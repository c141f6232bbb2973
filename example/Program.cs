// Does the engine's part of the start, as Unity would: sets the APK and data paths, creates the
// scene's "Main Camera" (Camera, GameSplash) and "GameStarter", and turns frames until
// Application.Quit or until nothing has been logged for some seconds; then prints what the screen
// shows. Usage: Example <apk> <data folder>
using System;
using System.Diagnostics;
using System.IO;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

public static class Example
{
    public static void Main(string[] args)
    {
        Application.dataPath = Path.GetFullPath(args[0]);
        Application.persistentDataPath = Path.GetFullPath(args[1]);
        Stopwatch idle = Stopwatch.StartNew();
        Application.logMessageReceived += (condition, stackTrace, type) => idle.Restart();

        GameObject camera = new GameObject("Main Camera");
        camera.AddComponent<Camera>();
        camera.AddComponent<GameSplash>();
        new GameObject("GameStarter");

        Stopwatch frame = Stopwatch.StartNew();
        while (!Application.isQuitting && idle.Elapsed.TotalSeconds < 5)
        {
            Thread.Sleep(20);
            Host.Frame((float)frame.Elapsed.TotalSeconds);
            frame.Restart();
        }
        Console.WriteLine(Application.isQuitting ? "== quit" : "== idle");
        Console.WriteLine("== screen:");
        foreach (Text text in Object.FindObjectsOfType<Text>())
        {
            Console.WriteLine("  " + text.name + ": " + text.text);
        }
    }
}
