/*
 * Downloads URLs one after another. LoadCurrent starts a background task for the current URL, and
 * Update, run each frame on the main thread, takes the finished task, saves the bytes if asked,
 * calls back and starts the next URL. The task writes statusCode, FileData and the progress
 * counters, and Update reads the status and data only once the task is complete. A failed download
 * or an exception from onEachComplete stops the sequence with onError, and onComplete runs after
 * the last URL.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net.Http;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;

/// <summary>
/// HTTP下载：按顺序下载一个或多个地址，下载在后台进行，回调在主线程的Update里执行
/// </summary>
public class HttpRequestLoader : MonoBehaviour
{
    /// <summary>
    /// One client serves all loaders and has its own timeout turned off; each download gets a
    /// cancellation token with the per-request timeout instead.
    /// </summary>
    private static readonly HttpClient mClient = new HttpClient { Timeout = Timeout.InfiniteTimeSpan };

    private List<string> mUrls;
    private int mIndex;
    private Action mOnComplete;
    private Action mOnEachComplete;
    private Action mOnError;
    private int mTimeout;
    private bool mSaveToFile;
    private Task mTask;
    private long mReceived;
    private long mTotal;

    public byte[] FileData { get; private set; }
    public int statusCode { get; private set; }
    public string CurrentUrl { get; private set; }
    // 最近一次保存到本地的文件
    public string LocalFilePath { get; private set; }

    public bool IsLoading
    {
        get { return mTask != null; }
    }

    // 当前文件的下载进度 0~1
    public float Progress
    {
        // Without a Content-Length header, mTotal stays 0 and so does Progress; as an example,
        // 8192 of 16384 bytes gives 0.5.
        get { return mTotal > 0 ? (float)Interlocked.Read(ref mReceived) / mTotal : 0f; }
    }

    public void Request(string url, Action onComplete, Action onEachComplete, Action onError, int timeout = 10000, bool saveToFile = false)
    {
        Request(new List<string> { url }, onComplete, onEachComplete, onError, timeout, saveToFile);
    }

    public void Request(List<string> urls, Action onComplete, Action onEachComplete, Action onError, int timeout = 10000, bool saveToFile = false)
    {
        mUrls = urls;
        mIndex = 0;
        mOnComplete = onComplete;
        mOnEachComplete = onEachComplete;
        mOnError = onError;
        mTimeout = timeout;
        mSaveToFile = saveToFile;
        LoadCurrent();
    }

    private void LoadCurrent()
    {
        CurrentUrl = mUrls[mIndex];
        FileData = null;
        statusCode = 0;
        mReceived = 0;
        mTotal = 0;
        string url = CurrentUrl;
        mTask = Task.Run(() => Download(url));
    }

    private async Task Download(string url)
    {
        using (CancellationTokenSource cts = new CancellationTokenSource(mTimeout))
        using (HttpResponseMessage response = await mClient.GetAsync(url, HttpCompletionOption.ResponseHeadersRead, cts.Token))
        {
            statusCode = (int)response.StatusCode;
            if (statusCode != 200)
            {
                // A non-200 reply ends the task normally with no data, which is why Update checks
                // statusCode as well as the task status.
                return;
            }
            mTotal = response.Content.Headers.ContentLength ?? 0;
            // 超时只限制等待：等响应头，以及每一段收不到数据的时间
            cts.CancelAfter(mTimeout);
            using (Stream stream = await response.Content.ReadAsStreamAsync(cts.Token))
            using (MemoryStream data = new MemoryStream())
            {
                byte[] buffer = new byte[16384];
                int read;
                while ((read = await stream.ReadAsync(buffer, 0, buffer.Length, cts.Token)) > 0)
                {
                    data.Write(buffer, 0, read);
                    Interlocked.Add(ref mReceived, read);
                    cts.CancelAfter(mTimeout);
                }
                FileData = data.ToArray();
            }
        }
    }

    void Update()
    {
        if (mTask == null || !mTask.IsCompleted)
        {
            return;
        }
        Task task = mTask;
        mTask = null;
        // This covers an exception, a timeout (the task is then canceled) and a finished task with
        // a status other than 200; statusCode is still 0 when no response arrived.
        if (task.Status != TaskStatus.RanToCompletion || statusCode != 200)
        {
            Logger.LogWarn("下载失败[" + statusCode + "]" + CurrentUrl + (task.IsCanceled ? " 超时" : task.Exception != null ? " " + task.Exception.GetBaseException().Message : string.Empty));
            if (mOnError != null)
            {
                mOnError();
            }
            return;
        }
        if (mSaveToFile)
        {
            // The name is the last segment of the URL path without the query, so a URL ending in
            // /a/b.zip?v=2 writes persistentDataPath/b.zip and replaces any earlier file of that
            // name.
            LocalFilePath = Application.persistentDataPath + "/" + Path.GetFileName(new Uri(CurrentUrl).AbsolutePath);
            File.WriteAllBytes(LocalFilePath, FileData);
        }
        // mIndex advances first, but CurrentUrl and FileData still hold the file just finished
        // while onEachComplete runs.
        mIndex++;
        if (mOnEachComplete != null)
        {
            try
            {
                mOnEachComplete();
            }
            catch (Exception)
            {
                // 单个文件处理出错和下载失败一样：不再继续，回调onError
                if (mOnError != null)
                {
                    mOnError();
                }
                return;
            }
        }
        if (mIndex < mUrls.Count)
        {
            LoadCurrent();
        }
        else if (mOnComplete != null)
        {
            mOnComplete();
        }
    }
}
