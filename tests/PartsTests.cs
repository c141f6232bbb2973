/*
 * Tests smaller launcher parts one at a time, each on objects it builds itself. These are the HTTP
 * loader against local sockets, the debug console, the alert and loading views loaded from
 * Resources, image animation, the tree and file walkers, the line splitter, the collide listener
 * and the curve singletons. Node finds a named descendant with IxNodeTraveler and takes one of its
 * components, which is how tests reach the inner widgets of a view. Timed behaviour is driven
 * through Host.Frame with chosen frame times, or by Scene.RunUntil stepping until a callback has
 * fired.
 */
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Threading;
using System.Threading.Tasks;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

public class PartsTests
{
    /// <summary>
    /// The named node must exist; FindFirstNodeByName returns null for an unknown name.
    /// </summary>
    static T Node<T>(Component root, string name) { return IxNodeTraveler.FindFirstNodeByName(root.transform, name).GetComponent<T>(); }

    [Fact]
    public void LoaderTimeoutBoundsSilenceNotALongTransfer()
    {
        Scene.Reset();
        // A server that takes the connection and never answers. It also warms the client up.
        TcpListener silent = new TcpListener(IPAddress.Loopback, 0);
        silent.Start();
        // The accept runs on a pool thread so the connection is taken while the loader waits; the
        // socket is never read or written.
        Task.Run(() => silent.AcceptSocket());
        string silentUrl = "http://127.0.0.1:" + ((IPEndPoint)silent.LocalEndpoint).Port + "/pack.zip";
        HttpRequestLoader loader = new GameObject("loader").AddComponent<HttpRequestLoader>();
        string done = null;
        // The 1000 limit passes with no bytes, so the error callback fires. The log names the URL
        // with status 0 and the timeout.
        loader.Request(silentUrl, () => done = "complete", null, () => done = "error", 1000);
        Scene.RunUntil(() => done != null);
        Assert.Equal("error", done);
        Assert.Contains("下载失败[0]" + silentUrl + " 超时", Scene.Log);

        TcpListener server = new TcpListener(IPAddress.Loopback, 0);
        server.Start();
        // Five bytes 300 ms apart take about 1.5 s in all, longer than the 1000 limit, yet no gap
        // reaches it. The request must therefore complete, which shows the limit bounds silence,
        // not total time.
        Task.Run(() =>
        {
            using (Socket s = server.AcceptSocket())
            {
                // NoDelay sends each single byte at once instead of holding it back to gather
                // more.
                s.NoDelay = true;
                // Content-Length 5 tells the client the body ends after the fifth byte.
                s.Send(System.Text.Encoding.ASCII.GetBytes("HTTP/1.1 200 OK\r\nConnection: close\r\nContent-Length: 5\r\n\r\n"));
                for (byte i = 0; i < 5; i++) { Thread.Sleep(300); s.Send(new[] { i }); }
            }
        });
        done = null;
        // With the trailing true the loader also writes the body to pack.zip in the data folder,
        // checked below.
        loader.Request("http://127.0.0.1:" + ((IPEndPoint)server.LocalEndpoint).Port + "/pack.zip", () => done = "complete", null, () => done = "error", 1000, true);
        Scene.RunUntil(() => done != null);
        // Passing Scene.Log as the message shows the loader's log lines when the run fails.
        Assert.True(done == "complete", Scene.Log);
        Assert.Equal(new byte[] { 0, 1, 2, 3, 4 }, loader.FileData);
        Assert.Equal(loader.FileData, File.ReadAllBytes(Path.Combine(Scene.Data, "pack.zip")));
    }

    [Fact]
    public void DebugConsoleShowsLoggerLinesInTheirColours()
    {
        Scene.Reset();
        IxDebugConsole.Initialize();
        Logger.Log("hello");
        Logger.LogWarn("careful");
        // LogWarn adds nothing while WARNING_ENABLE is off, so the text holds only the white and
        // red lines.
        Logger.LogError("bad", true, false);
        Assert.StartsWith("<color=#FFFFFF>hello</color>\n<color=#FF0000>bad</color>\n", Node<Text>(IxDebugConsole.ms_kSig, "InfoText").text);
    }

    [Fact]
    public void DebugConsoleChannelsTrimSwitchAndScroll()
    {
        Scene.Reset();
        IxDebugConsole.Initialize();
        IxDebugConsole console = IxDebugConsole.ms_kSig;
        Text info = Node<Text>(console, "InfoText");
        // WARNING_ENABLE is static, so it is switched back off right after the one warning.
        IxDebugConsole.WARNING_ENABLE = true;
        Logger.LogWarn("careful");
        IxDebugConsole.WARNING_ENABLE = false;
        Assert.Equal("<color=#FFFF00>careful</color>\n", info.text);
        // Each line is 125 or 126 characters with its colour tags, about 7,550 for all 60. The
        // text is trimmed to 4,800 to 5,000, begins at a line boundary and ends with the newest
        // line.
        for (int i = 0; i < 60; i++) console.TextOutSys(i + new string('x', 100));
        Assert.InRange(info.text.Length, 4800, 5000);
        Assert.StartsWith("<color=#10FF40>", info.text);
        Assert.EndsWith("59" + new string('x', 100) + "</color>\n", info.text);

        GameObject wnd = IxNodeTraveler.FindFirstNodeByName(console.transform, "InfoWnd").gameObject;
        GameObject single = IxNodeTraveler.FindFirstNodeByName(console.transform, "st_bk").gameObject;
        Button sw = Node<Button>(console, "Switch");
        List<string> states = new List<string>();
        // Each click moves to the next of three states: the full window, then the single-line box,
        // then neither.
        for (int i = 0; i < 3; i++)
        {
            sw.onClick.Invoke();
            states.Add(wnd.activeSelf + "/" + single.activeSelf);
        }
        Assert.Equal(new[] { "True/False", "False/True", "False/False" }, states);
        // Single-line output replaces the text, so only the latest call shows.
        console.TextOutSingle("one");
        console.TextOutSingle("two");
        Assert.Equal("two", single.transform.GetChild(0).GetComponent<Text>().text);

        Scrollbar bar = Node<Scrollbar>(console, "Scrollbar");
        IxForDebugConsoleScrollbar pointer = bar.GetComponent<IxForDebugConsoleScrollbar>();
        bar.value = 1f;
        // While the pointer is in, new lines leave the bar where the reader put it.
        pointer.OnPointerEnter(new PointerEventData());
        Logger.Log("while reading");
        Assert.Equal(1f, bar.value);
        // After the pointer is released or leaves, the next line resets the bar value to 0.
        pointer.OnPointerUp(new PointerEventData());
        Logger.Log("released");
        Assert.Equal(0f, bar.value);
        bar.value = 1f;
        pointer.OnPointerEnter(new PointerEventData());
        pointer.OnPointerExit(new PointerEventData());
        Logger.Log("left");
        Assert.Equal(0f, bar.value);
    }

    [Fact]
    public void AlertShowsPlacesAndClosesBeforeItsHandler()
    {
        Scene.Reset();
        // The prefab copy starts inactive until Alert shows it.
        UIAlert alert = (Object.Instantiate(Resources.Load("UIAlert")) as GameObject).GetComponent<UIAlert>();
        Assert.False(alert.gameObject.activeSelf);
        string seen = null;
        // With both buttons they sit at -100 and 100. The handler records activeSelf, and False
        // shows the alert was hidden before the handler ran; the 7 comes back as args.
        alert.Alert("text", "title", UIAlert.OK | UIAlert.CANCEL, (flag, args) => seen = flag + "/" + args + "/" + alert.gameObject.activeSelf, "Yes", "No", 7);
        Assert.True(alert.gameObject.activeSelf);
        Assert.Equal("title/text", alert.titleText.text + "/" + alert.contentText.text);
        Assert.Equal("Yes/No", alert.okButton.GetComponentInChildren<Text>().text + "/" + alert.cancelButton.GetComponentInChildren<Text>().text);
        Assert.Equal(-100f, alert.okButton.anchoredPosition.x);
        Assert.Equal(100f, alert.cancelButton.anchoredPosition.x);
        Scene.Click(alert.cancelButton);
        Assert.Equal(UIAlert.CANCEL + "/7/False", seen);

        // With only OK, that button centres at 0 and cancel is hidden. No args are passed, so
        // nothing follows the slash.
        alert.Alert("ok only", "t", UIAlert.OK, (flag, args) => seen = flag + "/" + args);
        Assert.Equal(0f, alert.okButton.anchoredPosition.x);
        Assert.False(alert.cancelButton.gameObject.activeSelf);
        Scene.Click(alert.okButton);
        Assert.Equal(UIAlert.OK + "/", seen);

        // With only CANCEL the layout mirrors the OK-only case.
        alert.Alert("cancel only", "t", UIAlert.CANCEL, null);
        Assert.False(alert.okButton.gameObject.activeSelf);
        Assert.True(alert.cancelButton.gameObject.activeSelf);
        Assert.Equal(0f, alert.cancelButton.anchoredPosition.x);
    }

    [Fact]
    public void LoadingViewShowsTheFlooredPercent()
    {
        Scene.Reset();
        UIGameLoading loading = (Object.Instantiate(Resources.Load("UIGameLoading")) as GameObject).GetComponent<UIGameLoading>();
        loading.loadingText = "载入{0}%";
        // 0.456 is 45.6 percent, floored to 45 and put in the {0} slot. Setting progress alone
        // updates the label.
        loading.progress = 0.456f;
        Assert.Equal("载入45%", loading.progressLabel.text);
    }

    [Fact]
    public void ImageAnimationAdvancesStopsAndResets()
    {
        Scene.Reset();
        UIImageAnimation anim = new GameObject("anim").AddComponent<UIImageAnimation>();
        Image image = anim.GetComponent<Image>();
        Sprite[] sprites = { new Sprite(), new Sprite(), new Sprite() };
        anim.mSpriteNames.AddRange(sprites);
        // At 10 frames per second each sprite lasts 0.1 s. After 0.05 the image stays empty; 0.05
        // + 0.06 = 0.11 passes a step and shows index 1. Two more 0.11 frames reach index 2, the
        // last, where a non-looping animation stops.
        anim.framesPerSecond = 10;
        anim.loop = false;
        Host.Frame(0.05f);
        Assert.Null(image.sprite);
        Host.Frame(0.06f);
        Assert.Same(sprites[1], image.sprite);
        Host.Frame(0.11f);
        Host.Frame(0.11f);
        Assert.Same(sprites[2], image.sprite);
        Assert.False(anim.isPlaying);
        // Reset shows the first sprite again and restarts playback.
        anim.Reset();
        Assert.Same(sprites[0], image.sprite);
        Assert.True(anim.isPlaying);
    }

    [Fact]
    public void NodeTravelerStopsPrunesAndFinds()
    {
        Scene.Reset();
        Transform root = new GameObject("root").transform;
        // The tree is root with children a and b, and a with children a1 and a2.
        foreach (string path in new[] { "a", "a/a1", "a/a2", "b" })
        {
            GameObject go = new GameObject(path.Substring(path.LastIndexOf('/') + 1));
            go.transform.parent = path.Contains("/") ? IxNodeTraveler.FindFirstNodeByName(root, "a") : root;
        }
        List<string> seen = new List<string>();
        // The walk is depth first and gives up entirely when the callback returns false, so b is
        // never seen and the result is false.
        Assert.False(IxNodeTraveler.TravelNodeFirstStop(root, t => { seen.Add(t.name); return t.name != "a"; }));
        Assert.Equal("root a", string.Join(" ", seen));
        seen.Clear();
        // Here false only skips that node's children; the walk goes on to b and returns true.
        Assert.True(IxNodeTraveler.TravelNodeStep(root, t => { seen.Add(t.name); return t.name != "a"; }));
        Assert.Equal("root a b", string.Join(" ", seen));
        Assert.Equal("a", IxNodeTraveler.FindFirstNodeByName(root, "a2").parent.name);
        Assert.Null(IxNodeTraveler.FindFirstNodeByName(root, "c"));
    }

    [Fact]
    public void EnumFileWalksSubfoldersAndNothingElse()
    {
        // No Scene.Reset: the test only needs a folder under Scene.Root.
        string dir = Path.Combine(Scene.Root, "enum");
        Directory.CreateDirectory(Path.Combine(dir, "sub"));
        File.WriteAllText(Path.Combine(dir, "a.txt"), "");
        File.WriteAllText(Path.Combine(dir, "sub", "b.txt"), "");
        List<string> files = new List<string>();
        IxFile.EnumFile(dir, files.Add);
        // Sorting removes any dependence on the order the file system lists entries.
        files.Sort();
        Assert.Equal(new[] { Path.Combine(dir, "a.txt"), Path.Combine(dir, "sub", "b.txt") }, files);
        files.Clear();
        // A null path, a missing folder and a path to a file all produce no callbacks.
        IxFile.EnumFile(null, files.Add);
        IxFile.EnumFile(Path.Combine(dir, "missing"), files.Add);
        IxFile.EnumFile(Path.Combine(dir, "a.txt"), files.Add);
        Assert.Empty(files);
    }

    [Fact]
    public void LineRenderSpliterSpreadsPointsAndUpdatesOnlyWhenAsked()
    {
        Scene.Reset();
        GameObject go = new GameObject("line");
        LineRenderer line = go.AddComponent<LineRenderer>();
        IxLineRenderSpliter spliter = go.AddComponent<IxLineRenderSpliter>();
        // Five points from the origin to (8,0,0) are 8/4 = 2 apart, so point 1 is (2,0,0) and
        // point 4 is the end.
        spliter._SplitNum = 5;
        spliter._EndPos = new Vector3(8, 0, 0);
        // A frame alone sets no points; Refresh does.
        Host.Frame(0.02f);
        Assert.Equal(0, line.positionCount);
        spliter.Refresh();
        Assert.Equal(5, line.positionCount);
        Assert.True(line.GetPosition(1) == new Vector3(2, 0, 0) && line.GetPosition(4) == new Vector3(8, 0, 0));
        // Without _UpdateFrame frames ignore a changed end point; with it a frame rebuilds the
        // line.
        spliter._EndPos = new Vector3(0, 4, 0);
        Host.Frame(0.02f);
        Assert.True(line.GetPosition(4) == new Vector3(8, 0, 0));
        spliter._UpdateFrame = true;
        Host.Frame(0.02f);
        Assert.True(line.GetPosition(4) == new Vector3(0, 4, 0));
    }

    /// <summary>
    /// Records each callback with the other collider's name so the forwarding order can be
    /// compared.
    /// </summary>
    class Responder : IxCollider
    {
        public List<string> calls = new List<string>();
        public void OnTriggerEnter(Collider kOther) { calls.Add("enter " + kOther.name); }
        public void OnTriggerExit(Collider kOther) { calls.Add("exit " + kOther.name); }
        public void OnTriggerStay(Collider kOther) { calls.Add("stay " + kOther.name); }
        public void OnCollisionEnter(Collision kCol) { calls.Add("collision"); }
    }

    [Fact]
    public void CollideListenerForwardsToItsResponderOnly()
    {
        Scene.Reset();
        IxOnCollideListener listener = new GameObject("me").AddComponent<IxOnCollideListener>();
        Collider other = new GameObject("other").AddComponent<BoxCollider>();
        // With no responder set this call must not throw, and nothing records it.
        listener.OnTriggerEnter(other);
        Responder responder = new Responder();
        listener.SetHitResponder(responder);
        listener.OnTriggerEnter(other);
        listener.OnTriggerStay(other);
        listener.OnTriggerExit(other);
        listener.OnCollisionEnter(new Collision());
        Assert.Equal(new[] { "enter other", "stay other", "exit other", "collision" }, responder.calls);
    }

    [Fact]
    public void CurveHoldersBuildOnFirstUseAndStaySingle()
    {
        Scene.Reset();
        IxFloatPrecastCurve curves = new GameObject("curves").AddComponent<IxFloatPrecastCurve>();
        // The fields are set before the first GetCurve call. Curve 2's holder returns
        // _HeightCurve2 itself and curve 1's carries the point (1,2).
        curves._HeightCurve2 = new AnimationCurve();
        curves._FloatPoint1 = new Vector2(1, 2);
        Assert.Same(curves._HeightCurve2, curves.GetCurve(2)._HeightCurve);
        Assert.Equal(2f, curves.GetCurve(1)._FloatPoint.y);
        // There is no holder for index 3. Extra curves give null while the array is unset or the
        // index is past its end.
        Assert.Null(curves.GetCurve(3));
        Assert.Null(curves.GetExtCurve(0));
        curves._ExtCurves = new[] { new AnimationCurve() };
        Assert.Same(curves._ExtCurves[0], curves.GetExtCurve(0));
        Assert.Null(curves.GetExtCurve(1));
        Assert.Same(curves, IxFloatPrecastCurve.ms_kSig);
        // A second instance leaves ms_kSig on the first and logs that it is a singleton.
        new GameObject("second").AddComponent<IxFloatPrecastCurve>();
        Assert.Same(curves, IxFloatPrecastCurve.ms_kSig);
        Assert.Contains("This is a singlon: second (IxFloatPrecastCurve)", Scene.Log);

        IxCurveHold hold = new GameObject("hold").AddComponent<IxCurveHold>();
        // IxCurveHold keeps its first instance the same way.
        new GameObject("hold2").AddComponent<IxCurveHold>();
        Assert.Same(hold, IxCurveHold.ms_kSig);
    }
}
