// Stand-in for the Unity engine, not Unity itself: host and device state (application, time,
// input, log), Resources.Load over the Resources folder beside the program, and WWW over files
// and entries of the APK zip. The host (the start or a test) sets the device state.
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;

namespace UnityEngine
{
    public enum NetworkReachability { NotReachable, ReachableViaCarrierDataNetwork, ReachableViaLocalAreaNetwork }

    public enum LogType { Error, Assert, Warning, Log, Exception }

    public enum KeyCode { None = 0, Escape = 27 }

    public enum TouchPhase { Began, Moved, Stationary, Ended, Canceled }

    public struct Touch
    {
        public int fingerId;
        public TouchPhase phase;
    }

    public static class Application
    {
        public delegate void LogCallback(string condition, string stackTrace, LogType type);

        // Set by the host before the game runs: the APK (a zip) and the writable data folder.
        public static string dataPath = "";
        public static string persistentDataPath = "";
        public static NetworkReachability internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        public static bool isPlaying = true;
        // Read by the host: Quit asks it to stop turning frames.
        public static bool isQuitting;

        public static event LogCallback logMessageReceived;

        public static void Quit() { isQuitting = true; }

        internal static void RaiseLog(string condition, string stackTrace, LogType type)
        {
            if (logMessageReceived != null) logMessageReceived(condition, stackTrace, type);
        }
    }

    public static class Time
    {
        public static float deltaTime;
    }

    public static class Input
    {
        // Device state that the host sets for the coming frame; keysUp is cleared after it.
        public static List<KeyCode> keysUp = new List<KeyCode>();
        public static bool[] mouseButtons = new bool[3];
        public static List<Touch> touches = new List<Touch>();

        public static bool GetKeyUp(KeyCode key) { return keysUp.Contains(key); }
        public static bool GetMouseButton(int button) { return mouseButtons[button]; }
        public static int touchCount { get { return touches.Count; } }
        public static Touch GetTouch(int index) { return touches[index]; }
    }

    public static class Debug
    {
        static bool ms_bInHandler;

        public static void Log(object message) { Write(LogType.Log, message); }
        public static void LogWarning(object message) { Write(LogType.Warning, message); }
        public static void LogError(object message) { Write(LogType.Error, message); }

        // Printed, then handed to Application.logMessageReceived; a line logged by a handler is
        // printed only, so a handler never re-enters itself.
        internal static void Write(LogType type, object message)
        {
            string strText = message == null ? "Null" : message.ToString();
            Console.WriteLine(type == LogType.Log ? strText : type + ": " + strText);
            if (ms_bInHandler)
            {
                return;
            }
            ms_bInHandler = true;
            try
            {
                Application.RaiseLog(strText, type == LogType.Log ? "" : new System.Diagnostics.StackTrace(2, false).ToString(), type);
            }
            finally
            {
                ms_bInHandler = false;
            }
        }
    }

    public class TextAsset : Object
    {
        public string text;
    }

    public static class Resources
    {
        // Resources/<path>.view is a view that Instantiate builds; any other file is a TextAsset.
        public static Object Load(string path)
        {
            string strDir = Path.Combine(AppContext.BaseDirectory, "Resources", Path.GetDirectoryName(path));
            if (!Directory.Exists(strDir))
            {
                return null;
            }
            string[] arrFiles = Directory.GetFiles(strDir, Path.GetFileName(path) + ".*");
            if (arrFiles.Length == 0)
            {
                return null;
            }
            if (arrFiles[0].EndsWith(".view"))
            {
                return new Prefab { name = path, m_arrLines = File.ReadAllLines(arrFiles[0]) };
            }
            return new TextAsset { name = path, text = File.ReadAllText(arrFiles[0]) };
        }
    }

    /// <summary>
    /// A view, as Resources/*.view holds it. Its format: one line a node,
    ///   path | components | field=path field=path ...
    /// path names the node from the root with '/' ("UIAlert/OK/Label"), a parent before its
    /// children; components are type names, added in order (RectTransform replaces the
    /// Transform); each field is a public field of one of the node's components, set to the node
    /// at that path (its GameObject, its Transform, or its component of the field's type).
    /// Blank lines and lines starting with '#' are skipped.
    /// </summary>
    internal sealed class Prefab : Object
    {
        internal string[] m_arrLines;

        internal GameObject Build()
        {
            Dictionary<string, GameObject> mapNodes = new Dictionary<string, GameObject>();
            List<string[]> listFields = new List<string[]>();
            GameObject root = null;
            foreach (string strLine in m_arrLines)
            {
                if (strLine.Trim().Length == 0 || strLine.StartsWith("#"))
                {
                    continue;
                }
                string[] arrParts = (strLine + "||").Split('|');
                string strPath = arrParts[0].Trim();
                int iSlash = strPath.LastIndexOf('/');
                GameObject go = new GameObject(strPath.Substring(iSlash + 1));
                if (root == null)
                {
                    root = go;
                    go.SetActive(false);
                }
                else
                {
                    go.transform.parent = mapNodes[strPath.Substring(0, iSlash)].transform;
                }
                mapNodes[strPath] = go;
                foreach (string strType in arrParts[1].Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    go.AddComponent(FindType(strType));
                }
                foreach (string strField in arrParts[2].Split(new[] { ' ' }, StringSplitOptions.RemoveEmptyEntries))
                {
                    listFields.Add(new[] { strPath, strField });
                }
            }
            foreach (string[] arrField in listFields)
            {
                string[] arrKV = arrField[1].Split('=');
                GameObject target = mapNodes[arrKV[1]];
                foreach (Component c in mapNodes[arrField[0]].m_listComp)
                {
                    System.Reflection.FieldInfo fi = c.GetType().GetField(arrKV[0]);
                    if (fi == null)
                    {
                        continue;
                    }
                    object value = fi.FieldType == typeof(GameObject) ? target : typeof(Transform).IsAssignableFrom(fi.FieldType) ? target.transform : (object)target.GetComponent(fi.FieldType);
                    fi.SetValue(c, value);
                }
            }
            root.SetActive(true);
            return root;
        }

        static Type FindType(string strName)
        {
            foreach (System.Reflection.Assembly asm in AppDomain.CurrentDomain.GetAssemblies())
            {
                foreach (string strNs in new[] { "", "UnityEngine.", "UnityEngine.UI.", "UnityEngine.EventSystems." })
                {
                    Type t = asm.GetType(strNs + strName);
                    if (t != null && typeof(Component).IsAssignableFrom(t))
                    {
                        return t;
                    }
                }
            }
            throw new ArgumentException("No component type " + strName);
        }
    }

    /// <summary>
    /// Reads file://path and jar:file://apk!/entry (an entry of the APK zip) at once; a coroutine
    /// that yields it goes on in the next frame.
    /// </summary>
    public class WWW
    {
        public byte[] bytes;
        public string error;

        public WWW(string url)
        {
            try
            {
                if (url.StartsWith("jar:file://"))
                {
                    string strPath = url.Substring("jar:file://".Length);
                    int iSep = strPath.IndexOf("!/");
                    using (ZipArchive zip = ZipFile.OpenRead(strPath.Substring(0, iSep)))
                    {
                        ZipArchiveEntry entry = zip.GetEntry(strPath.Substring(iSep + 2));
                        if (entry == null)
                        {
                            throw new FileNotFoundException(url);
                        }
                        using (Stream s = entry.Open())
                        using (MemoryStream ms = new MemoryStream())
                        {
                            s.CopyTo(ms);
                            bytes = ms.ToArray();
                        }
                    }
                }
                else if (url.StartsWith("file://"))
                {
                    bytes = File.ReadAllBytes(url.Substring("file://".Length));
                }
                else
                {
                    throw new NotSupportedException(url);
                }
            }
            catch (Exception ex)
            {
                error = ex.GetType().Name + ": " + ex.Message;
                bytes = new byte[0];
            }
        }
    }

    public static class LayerMask
    {
        static readonly string[] ms_arrBuiltin = { "Default", "TransparentFX", "Ignore Raycast", "", "Water", "UI" };

        // User layers, from 8 on, are read from ProjectSettings/Layers.txt beside the program.
        public static int NameToLayer(string layerName)
        {
            int i = Array.IndexOf(ms_arrBuiltin, layerName);
            if (i >= 0)
            {
                return i;
            }
            string strFile = Path.Combine(AppContext.BaseDirectory, "ProjectSettings", "Layers.txt");
            i = File.Exists(strFile) ? Array.IndexOf(File.ReadAllLines(strFile), layerName) : -1;
            return i < 0 ? -1 : 8 + i;
        }
    }
}
