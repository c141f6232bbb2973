/*
 * Builds a shared launcher test environment under a per-process temp folder: a data folder, a CDN
 * folder served by an in-process CdnServer on a free loopback port, and an APK zip at
 * Application.dataPath. The static constructor picks the port and routes HttpClient through that
 * server as a proxy. Tests call Reset first, then Remote or VersionResource to set versions,
 * Launch to build the scene, and the RunUntil helpers to pump frames until log text or an alert
 * appears. Console output is captured so Log can be asserted on and shown when a wait times out.
 */
using System;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// The tests' host: one APK path for the process (GameConfig reads it once), a fresh data folder,
/// the CDN stand-in in-process with the HTTP client pointed at it, and the printed log.
/// </summary>
public static class Scene
{
    /// <summary>
    /// The process id keeps concurrent test processes out of each other's folders.
    /// </summary>
    public static readonly string Root = Path.Combine(Path.GetTempPath(), "launcher-tests-" + Environment.ProcessId);
    public static readonly string Data = Path.Combine(Root, "data");
    /// <summary>
    /// Nested below the root given to CdnServer, so files written here sit under dev/android_cn/ on
    /// the server.
    /// </summary>
    public static readonly string Cdn = Path.Combine(Root, "cdn", "dev", "android_cn");
    public static readonly byte[] GameCore = File.ReadAllBytes(Path.Combine(AppContext.BaseDirectory, "maingame.dll"));
    static readonly string ms_strVersionFile = Path.Combine(AppContext.BaseDirectory, "Resources", "version.txt");
    /// <summary>
    /// Read once at type initialisation so Reset can restore the resource after VersionResource
    /// overwrites it.
    /// </summary>
    static readonly string ms_strVersion = File.ReadAllText(ms_strVersionFile);
    static readonly CdnServer ms_kCdn;
    static StringWriter ms_kOut = new StringWriter();

    static Scene()
    {
        // Binding port 0 lets the OS choose a free port; the listener is stopped straight away so
        // CdnServer can bind that port.
        TcpListener probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int port = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        ms_kCdn = new CdnServer(Path.Combine(Root, "cdn"), port);
        HttpClient.DefaultProxy = new WebProxy("http://127.0.0.1:" + port, false, new[] { "127.0.0.1" });
        Application.dataPath = Path.Combine(Root, "game.apk");
    }

    public static string Log { get { return ms_kOut.ToString(); } }

    /// <summary>An empty scene, data folder and CDN, the APK's own version resource and an APK.</summary>
    public static void Reset(bool keepData = false)
    {
        Host.Reset();
        // A new writer per reset, so Log shows only the current test's output.
        ms_kOut = new StringWriter();
        // Wrapped in a synchronized writer because frame code and other threads may write
        // concurrently.
        Console.SetOut(TextWriter.Synchronized(ms_kOut));
        // With keepData set, the data and CDN folders from the previous run stay, so a test can
        // relaunch over existing state.
        if (!keepData && Directory.Exists(Data)) Directory.Delete(Data, true);
        if (!keepData && Directory.Exists(Cdn)) Directory.Delete(Cdn, true);
        Directory.CreateDirectory(Data);
        Directory.CreateDirectory(Cdn);
        Application.persistentDataPath = Data;
        GameConfig.isTestMember = false;
        GameConfig.BUGLY_INITED = false;
        BuglyAgent.RegisterLogCallback(null);
        File.WriteAllText(ms_strVersionFile, ms_strVersion);
        // The APK is rebuilt on every reset, with three entries under assets/android/.
        Zip(Application.dataPath, "assets/android/", "maingame.data", "ui.txt", "sound.txt");
    }

    public static void VersionResource(string text) { File.WriteAllText(ms_strVersionFile, text); }

    public static void Remote(string program, string resources, string extra = "")
    {
        // Text in extra is appended after the Logo line, such as a bare true or false line that
        // GameDescription reads.
        File.WriteAllText(Path.Combine(Cdn, "version.cfg"), "Program=" + program + "\nResources=" + resources + "\nAssets=3\nType=dev\nLogo=1\n" + extra);
    }

    /// <summary>A zip of the named entries under prefix; maingame.data holds the stand-in game core.</summary>
    public static void Zip(string path, string prefix, params string[] entries)
    {
        // ZipArchiveMode.Create cannot open an existing file, so any earlier zip is removed first.
        File.Delete(path);
        using (ZipArchive zip = ZipFile.Open(path, ZipArchiveMode.Create))
        {
            foreach (string name in entries)
            {
                using (Stream s = zip.CreateEntry(prefix + name).Open())
                {
                    // Other entries hold text such as "ui.txt of game.apk", so a test can tell
                    // which zip an extracted file came from.
                    byte[] data = name == "maingame.data" ? GameCore : System.Text.Encoding.UTF8.GetBytes(name + " of " + Path.GetFileName(path));
                    s.Write(data, 0, data.Length);
                }
            }
        }
    }

    /// <summary>The scene as Unity loads it: the splash camera and GameStarter, three seconds of frames, then GameDriver.</summary>
    public static GameObject Launch()
    {
        GameObject camera = new GameObject("Main Camera");
        camera.AddComponent<Camera>();
        camera.AddComponent<GameSplash>();
        GameObject starter = new GameObject("GameStarter");
        // Four frames of one second each.
        for (int i = 0; i < 4; i++) Host.Frame(1f);
        return starter;
    }

    public static void RunUntil(Func<bool> done, int ms = 10000)
    {
        DateTime end = DateTime.Now.AddMilliseconds(ms);
        while (!done())
        {
            // A timeout fails the test with the full log attached.
            Assert.True(DateTime.Now < end, "timed out; log:\n" + Log);
            Host.Frame(0.02f);
            // The short sleep gives background work such as downloads time to progress between
            // frames.
            Thread.Sleep(5);
        }
    }

    public static void RunUntilLogged(string text) { RunUntil(() => Log.Contains(text)); }

    /// <summary>
    /// The first UIAlert found, or null when none exists.
    /// </summary>
    public static UIAlert Alert { get { return Object.FindObjectsOfType<UIAlert>().FirstOrDefault(); } }

    public static void RunUntilAlert(string text) { RunUntil(() => Alert != null && Alert.contentText.text.StartsWith(text)); }

    /// <summary>
    /// Invokes the listeners directly rather than simulating a pointer event.
    /// </summary>
    public static void Click(RectTransform button) { button.GetComponent<Button>().onClick.Invoke(); }
}
