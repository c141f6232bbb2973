/*
 * Runs the launcher end to end through Scene and Host. Each test starts from Scene.Reset and
 * arranges the APK and CDN versions and files. It then launches the starter object and steps
 * frames until an expected log line or alert text appears, answering alerts by clicking their
 * buttons. Packs writes the update list and zip packs for the chain 1.0.0 to 1.0.1 to 1.0.2, which
 * several update tests share. Application.internetReachability and Application.isQuitting are
 * static, so a test sets reachability before Launch and reads isQuitting after the click that
 * should end the app.
 */
using System.IO;
using UnityEngine;
using UnityEngine.UI;
using Xunit;
using Object = UnityEngine.Object;

public class LauncherTests
{
    /// <summary>
    /// Each line names one from-to pack step and, after the slash, its size. 0.5 + 0.25 gives the
    /// 0.75mb total that the carrier-network alert in AlertsWhoseOkQuits expects.
    /// </summary>
    const string Updates = "1.0.0-1.0.1/0.5\n1.0.1-1.0.2/0.25\n";

    /// <summary>
    /// With second false, the 1.0.1_1.0.2 pack is missing, so that download fails;
    /// CarrierConfirmAndFailedPackRetry calls this again before retrying.
    /// </summary>
    static void Packs(bool second = true)
    {
        File.WriteAllText(Path.Combine(Scene.Cdn, "updates.cfg"), Updates);
        // Both packs carry ui.txt, so the later pack's copy must win after unpacking. map/a.txt
        // exists only in the first pack and maingame.data only in the second.
        Scene.Zip(Path.Combine(Scene.Cdn, "1.0.0_1.0.1.zip"), "Game/", "ui.txt", "map/a.txt");
        if (second) Scene.Zip(Path.Combine(Scene.Cdn, "1.0.1_1.0.2.zip"), "Game/", "ui.txt", "maingame.data");
    }

    [Fact]
    public void SplashAfterThreeSecondsGivesWayToGameDriver()
    {
        Scene.Reset();
        GameObject camera = new GameObject("Main Camera");
        camera.AddComponent<Camera>();
        camera.AddComponent<GameSplash>();
        GameObject starter = new GameObject("GameStarter");
        // The splash hands over only after three one-second frames. After two frames the starter
        // has no GameDriver; after the third it has one and the splash camera object is destroyed.
        Host.Frame(1f);
        Host.Frame(1f);
        Assert.Null(starter.GetComponent<GameDriver>());
        Host.Frame(1f);
        Assert.NotNull(starter.GetComponent<GameDriver>());
        // camera == null uses the engine's overloaded equality, which is true for a destroyed
        // object that is still referenced here.
        Assert.True(camera == null);
    }

    [Fact]
    public void SplashWithoutGameStarterLogsItsError()
    {
        Scene.Reset();
        new GameObject("Main Camera").AddComponent<Camera>().gameObject.AddComponent<GameSplash>();
        // Four one-second frames get past the three-second wait. With no object named GameStarter,
        // the splash logs the error text checked below.
        for (int i = 0; i < 4; i++) Host.Frame(1f);
        Assert.Contains("Can not find stater game object.", Scene.Log);
    }

    [Fact]
    public void StartUpHooksBuglySdkAndBaseUI()
    {
        Scene.Reset();
        GameObject starter = Scene.Launch();
        Assert.NotNull(starter.GetComponent<FNSdkCallbackUnity>());
        Debug.LogError("engine failure");
        // Split yields one more piece than there are occurrences, so the expected 2 means the
        // error text reaches Scene.Log twice once the launcher has started.
        Assert.Equal(2, Scene.Log.Split("Error: engine failure").Length - 1);
        // GameUI.Alert goes to the alert view the launch created, so its content is readable
        // through Scene.Alert.
        GameUI.Alert("shown", "title", UIAlert.OK, null);
        Assert.Equal("shown", Scene.Alert.contentText.text);
    }

    [Fact]
    public void NoNetworkAlertRetriesTheCheck()
    {
        Scene.Reset();
        Scene.Remote("1.0.0", "1.0.0");
        // With no network the check must stop at the alert without loading the remote version.
        // Reachability is restored before OK is clicked so the retry can succeed.
        Application.internetReachability = NetworkReachability.NotReachable;
        Scene.Launch();
        Scene.RunUntilAlert("无法连接网络，请检查网络设置");
        Assert.DoesNotContain("远程版本文件加载完成", Scene.Log);
        Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        Scene.Click(Scene.Alert.okButton);
        Scene.RunUntilLogged("远程版本文件加载完成");
    }

    [Fact]
    public void VersionCheckReadsTheApkVersionAndTheCdnVersion()
    {
        Scene.Reset();
        Scene.Remote("1.0.0", "1.0.0");
        Scene.Launch();
        // Both versions are 1.0.0 from Scene.Remote. The log line puts the APK (local) and CDN
        // (remote) resource versions side by side.
        Scene.RunUntilLogged("local Res ver : 1.0.0 romote Res ver : 1.0.0");
        // The path ends in a t= query whose value is not checked, so only the prefix is compared.
        Assert.StartsWith("http://cdntest.example/dev/android_cn//version.cfg?t=", GameConfig.REMOTE_VERSION_PATH);
    }

    [Fact]
    public void StableUsesTheReleaseHostAndPatchTestUpdatesOnlyTestMembers()
    {
        Scene.Reset();
        // Type=stable must switch CDN_RES_PATH to the stable host. The test waits on GameConfig
        // state rather than on a log line.
        Scene.VersionResource("Program=1.0.0\nResources=1.0.0\nAssets=3\nType=stable\nLogo=1\n");
        Scene.Launch();
        Scene.RunUntil(() => GameConfig.inited && GameConfig.CDN_RES_PATH.Contains("stable"));
        Assert.Equal("http://cdnres.example/stable/android_cn/", GameConfig.CDN_RES_PATH);

        Scene.Reset();
        // With the extra "true\n" content and no admin.txt, the newer 1.0.1 resources are not
        // fetched. The run reaches HiBootstrap with the core loaded from the APK.
        Scene.Remote("1.0.0", "1.0.1", "true\n");
        Scene.Launch();
        Scene.RunUntilLogged("HiBootstrap started");
        Assert.Contains("准备加载gamecore文件", Scene.Log);

        Scene.Reset();
        Scene.Remote("1.0.0", "1.0.1", "true\n");
        // An admin.txt in the data folder, even an empty one, makes this run a test member, so the
        // same remote setup now logs the resource update.
        File.WriteAllText(Path.Combine(Scene.Data, "admin.txt"), "");
        Scene.Launch();
        Scene.RunUntilLogged("本地APK目录下的资源版本比最新资源版本低更新资源包");
        Assert.True(GameConfig.isTestMember);
    }

    [Fact]
    public void VersionFetchErrorsAlertAndRetry()
    {
        Scene.Reset();
        // Without Scene.Remote the version fetch fails with 404. The CDN version is supplied only
        // before OK is clicked, and the retry then completes.
        Scene.Launch();
        Scene.RunUntilAlert("加载版本文件失败[[404]]");
        Scene.Remote("1.0.0", "1.0.0");
        Scene.Click(Scene.Alert.okButton);
        Scene.RunUntilLogged("远程版本文件加载完成");

        Scene.Reset();
        // A version.cfg that does not parse gives the update-check error alert instead; its
        // bracketed detail is not compared.
        File.WriteAllText(Path.Combine(Scene.Cdn, "version.cfg"), "not a version file");
        Scene.Launch();
        Scene.RunUntilAlert("资源更新检测出现错误[");
    }

    [Fact]
    public void NewerProgramCopiesTheApkAssetsIntoTheCache()
    {
        Scene.Reset();
        // Program 1.0.1 on the CDN with resources 1.0.0 copies the APK's assets into Data/Game. It
        // writes a version.cfg there with Program=1.0.0, then reads the core from that cache.
        Scene.Remote("1.0.1", "1.0.0");
        Scene.Launch();
        Scene.RunUntilLogged("HiBootstrap started");
        foreach (string name in new[] { "maingame.data", "ui.txt", "sound.txt" })
        {
            Assert.True(File.Exists(Path.Combine(Scene.Data, "Game", name)), name);
        }
        Assert.Contains("使用本地缓存gamecore", Scene.Log);
        Assert.StartsWith("Program=1.0.0", File.ReadAllText(Path.Combine(Scene.Data, "Game", "version.cfg")));
    }

    [Fact]
    public void CacheOlderThanTheApkIsDeletedAndOneThisApkWroteIsKept()
    {
        Scene.Reset();
        // The APK carries resources 1.0.1 and the cache already holds 1.0.2 written under Program
        // 1.0.0. The cache is newer, so it is kept untouched and no preparation step runs.
        Scene.VersionResource("Program=1.0.0\nResources=1.0.1\nAssets=3\nType=dev\nLogo=1\n");
        Scene.Remote("1.0.1", "1.0.2");
        Directory.CreateDirectory(Path.Combine(Scene.Data, "Game"));
        File.WriteAllText(Path.Combine(Scene.Data, "Game", "version.cfg"), "Program=1.0.0\nResources=1.0.2\n");
        Scene.Launch();
        Scene.RunUntilLogged("HiBootstrap started");
        Assert.DoesNotContain("正在准备游戏资源", Scene.Log);
        Assert.Equal("Program=1.0.0\nResources=1.0.2\n", File.ReadAllText(Path.Combine(Scene.Data, "Game", "version.cfg")));

        Scene.Reset();
        Scene.Remote("1.0.0", "1.0.0");
        Directory.CreateDirectory(Path.Combine(Scene.Data, "Game"));
        // A cache at 0.9.0 is older than the APK's 1.0.0 resources. The Game folder is deleted,
        // taking maingame.data with it, and the core loads from the APK.
        File.WriteAllText(Path.Combine(Scene.Data, "Game", "version.cfg"), "Program=1.0.0\nResources=0.9.0\n");
        File.WriteAllText(Path.Combine(Scene.Data, "Game", "maingame.data"), "old");
        Scene.Launch();
        Scene.RunUntilLogged("HiBootstrap started");
        Assert.Contains("删除本地缓存的资源目录", Scene.Log);
        Assert.Contains("准备加载gamecore文件", Scene.Log);
        Assert.False(File.Exists(Path.Combine(Scene.Data, "Game", "maingame.data")));
    }

    [Fact]
    public void AlertsWhoseOkQuits()
    {
        Scene.Reset();
        // Resources=0.0.0 with Assets=0 leads to the missing-resources alert, whose OK quits.
        Scene.VersionResource("Program=1.0.0\nResources=0.0.0\nAssets=0\nType=dev\nLogo=1\n");
        Scene.Remote("1.0.0", "1.0.0");
        Scene.Launch();
        Scene.RunUntilAlert("游戏缺失运行所需要的资源");
        Scene.Click(Scene.Alert.okButton);
        Assert.True(Application.isQuitting);

        Scene.Reset();
        // SendMessage delivers FnSdkInitFailed to the starter's components, and the reason string
        // appears inside the alert text.
        Scene.Launch().SendMessage("FnSdkInitFailed", "no channel");
        Scene.RunUntilAlert("SDK初始化失败：no channel");
        Scene.Click(Scene.Alert.okButton);
        Assert.True(Application.isQuitting);

        Scene.Reset();
        Scene.Remote("1.0.0", "1.0.2");
        Packs();
        // On a carrier network the update asks before downloading the 0.75mb, and cancelling
        // quits.
        Application.internetReachability = NetworkReachability.ReachableViaCarrierDataNetwork;
        Scene.Launch();
        Scene.RunUntilAlert("当前非Wifi环境，是否继续更新（0.75mb）？");
        Scene.Click(Scene.Alert.cancelButton);
        Assert.True(Application.isQuitting);
    }

    [Fact]
    public void SdkFindsNoNewerApk()
    {
        Scene.Reset();
        Scene.Remote("1.0.0", "1.0.0");
        Scene.Launch();
        Scene.RunUntilLogged("FNSdk: no newer version");
    }

    [Fact]
    public void UpdateDownloadsAndUnzipsThePackChainThenStartsFromTheCache()
    {
        Scene.Reset();
        // Going from 1.0.0 to 1.0.2 needs both packs, applied in order. ui.txt must hold the
        // second pack's content and map/a.txt survives from the first. No zip may remain in the
        // data folder, and version.cfg records 1.0.2.
        Scene.Remote("1.0.0", "1.0.2");
        Packs();
        Scene.Launch();
        Scene.RunUntilLogged("HiBootstrap started");
        Assert.Equal("ui.txt of 1.0.1_1.0.2.zip", File.ReadAllText(Path.Combine(Scene.Data, "Game", "ui.txt")));
        Assert.True(File.Exists(Path.Combine(Scene.Data, "Game", "map", "a.txt")));
        Assert.Empty(Directory.GetFiles(Scene.Data, "*.zip"));
        // Removing carriage returns makes the comparison hold whatever line ending the writer
        // used.
        Assert.Equal("Program=1.0.0\nResources=1.0.2\n", File.ReadAllText(Path.Combine(Scene.Data, "Game", "version.cfg")).Replace("\r", ""));

        // This second launch must start from the cache the first run left, and must never mention
        // a zip.
        Scene.Reset(true);
        Scene.Launch();
        Scene.RunUntilLogged("HiBootstrap started");
        Assert.Contains("使用本地缓存gamecore", Scene.Log);
        Assert.DoesNotContain(".zip", Scene.Log);
    }

    [Fact]
    public void CarrierConfirmAndFailedPackRetry()
    {
        Scene.Reset();
        Scene.Remote("1.0.0", "1.0.2");
        // Only the first pack exists, so the second download fails after OK on the carrier prompt.
        // Writing both packs before OK on the failure alert lets the retry finish.
        Packs(false);
        Application.internetReachability = NetworkReachability.ReachableViaCarrierDataNetwork;
        Scene.Launch();
        Scene.RunUntilAlert("当前非Wifi环境");
        Scene.Click(Scene.Alert.okButton);
        Scene.RunUntilAlert("资源包更新失败");
        Packs();
        Scene.Click(Scene.Alert.okButton);
        Scene.RunUntilLogged("HiBootstrap started");
    }

    [Fact]
    public void BrokenUpdateListOrPackStopsTheUpdateAndRetries()
    {
        Scene.Reset();
        Scene.Remote("1.0.0", "1.0.2");
        // An update line without its /size part makes list processing fail. Next a corrupt first
        // zip makes the pack step fail, and no version.cfg may be written for that partial update.
        File.WriteAllText(Path.Combine(Scene.Cdn, "updates.cfg"), "1.0.0-1.0.1\n");
        Scene.Launch();
        Scene.RunUntilAlert("资源更新列表处理出错");
        Packs();
        File.WriteAllText(Path.Combine(Scene.Cdn, "1.0.0_1.0.1.zip"), "not a zip");
        Scene.Click(Scene.Alert.okButton);
        Scene.RunUntilAlert("资源包更新失败");
        Assert.False(File.Exists(Path.Combine(Scene.Data, "Game", "version.cfg")));
        Packs();
        Scene.Click(Scene.Alert.okButton);
        Scene.RunUntilLogged("HiBootstrap started");
        Assert.True(File.Exists(Path.Combine(Scene.Data, "Game", "map", "a.txt")));
    }

    [Fact]
    public void GameCoreLoadsFromTheApkAndHidesTheLoadingView()
    {
        Scene.Reset();
        Scene.Remote("1.0.0", "1.0.0");
        Scene.Launch();
        Scene.RunUntilLogged("HiBootstrap started");
        Assert.Contains("准备加载gamecore文件", Scene.Log);
        // No UIGameLoading object is left once the game core has started.
        Assert.Empty(Object.FindObjectsOfType<UIGameLoading>());
    }

    [Fact]
    public void MissingGameCoreIsLogged()
    {
        Scene.Reset();
        Scene.Remote("1.0.0", "1.0.0");
        // Zipping over Application.dataPath leaves only ui.txt under assets/android/.
        // maingame.data is therefore missing and both error lines are expected.
        Scene.Zip(Application.dataPath, "assets/android/", "ui.txt");
        Scene.Launch();
        Scene.RunUntilLogged("maingame.data加载错误");
        Assert.Contains("dllBytes is null", Scene.Log);
    }

    [Fact]
    public void LoadingViewShowsTheTitleWithPercent()
    {
        Scene.Reset();
        Scene.Launch();
        Scene.RunUntilAlert("加载版本文件失败");
        // One short frame after the failure alert shows the loading title with 0%, since the check
        // never progressed.
        Host.Frame(0.02f);
        Assert.Equal("正在检查游戏资源更新0%", Object.FindObjectsOfType<UIGameLoading>()[0].progressLabel.text);
    }

    [Fact]
    public void EscapeOpensTheSdkExitDialog()
    {
        Scene.Reset();
        Scene.Launch();
        // A released Escape key is expected to end the app within a single frame.
        Input.keysUp.Add(KeyCode.Escape);
        Host.Frame(0.02f);
        Assert.True(Application.isQuitting);
    }
}
