// Stand-in for the FN channel SDK of the Android build, not the SDK itself. It copies the APK's
// assets on a worker thread, hands bytes back unchanged from DecryptProcess (no decoder), finds
// no newer APK, and posts its messages the way the SDK does: to the object named by
// SetAndroidCallbackUnityObjectName, delivered on the main thread by FNSdkCallbackUnity.
using System.Collections.Concurrent;
using System.IO;
using System.IO.Compression;
using System.Threading;
using UnityEngine;

public class FNSdk
{
    public static readonly FNSdk Instance = new FNSdk();

    internal readonly ConcurrentQueue<string[]> m_kMessages = new ConcurrentQueue<string[]>();
    internal string m_strCallbackObject;
    private bool m_bDebug;
    private int m_iCopyCount;
    private volatile bool m_bCopying;

    public void SetDebug(string debug)
    {
        m_bDebug = debug == "true";
    }

    public void SetAndroidCallbackUnityObjectName(string name)
    {
        m_strCallbackObject = name;
    }

    public void InitSupportFuncCallBackUnity()
    {
        if (m_bDebug)
        {
            Debug.Log("FNSdk: callbacks go to " + m_strCallbackObject);
        }
    }

    // Free megabytes on the drive that holds persistentDataPath.
    public long GetSDCardFreeSize()
    {
        return new DriveInfo(Path.GetFullPath(Application.persistentDataPath)).AvailableFreeSpace / (1024 * 1024);
    }

    // Copies the files under the APK's assets/<folder>/ into dest, keeping their subfolders.
    public void CopyFile(string folder, string dest)
    {
        string strApk = Application.dataPath;
        string strPrefix = "assets/" + folder + "/";
        m_iCopyCount = 0;
        m_bCopying = true;
        new Thread(() =>
        {
            try
            {
                using (ZipArchive zip = ZipFile.OpenRead(strApk))
                {
                    foreach (ZipArchiveEntry entry in zip.Entries)
                    {
                        if (!entry.FullName.StartsWith(strPrefix) || entry.FullName.EndsWith("/"))
                        {
                            continue;
                        }
                        string strFile = Path.Combine(dest, entry.FullName.Substring(strPrefix.Length));
                        Directory.CreateDirectory(Path.GetDirectoryName(strFile));
                        entry.ExtractToFile(strFile, true);
                        Interlocked.Increment(ref m_iCopyCount);
                    }
                }
            }
            catch (System.Exception ex)
            {
                Debug.LogError("FNSdk: copy failed " + ex.Message);
            }
            m_bCopying = false;
        }).Start();
    }

    public int GetCurrentCopyCount()
    {
        return m_iCopyCount;
    }

    public bool IsCopying()
    {
        return m_bCopying;
    }

    public byte[] DecryptProcess(byte[] data)
    {
        return data;
    }

    public void CheckUpdate()
    {
        m_kMessages.Enqueue(new[] { "FnSdkNotNewVersion", "FNSdk: no newer version" });
    }

    // The user confirms the exit.
    public void ShowExitDialog()
    {
        Application.Quit();
    }
}

/// <summary>
/// The SDK's messages land here and are sent, on the main thread, to the callback object.
/// </summary>
public class FNSdkCallbackUnity : MonoBehaviour
{
    void Update()
    {
        string[] msg;
        while (FNSdk.Instance.m_kMessages.TryDequeue(out msg))
        {
            GameObject target = GameObject.Find(FNSdk.Instance.m_strCallbackObject);
            if (target != null)
            {
                target.SendMessage(msg[0], msg[1]);
            }
        }
    }
}
