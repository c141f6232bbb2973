/*
 * Drives startup, from the network check to launching the game code. It reads the bundled version
 * description, downloads the remote one, and compares program and resource versions of the bundle,
 * the cache and the server to pick a path: copy bundled assets into the cache, download and unzip
 * a chain of resource patches, or start directly. Each step continues from a request callback, an
 * alert button or Update polling the asset copy. The version fields are therefore shared state,
 * and a null cache resource version means there is no usable cache. The final step loads a
 * decrypted assembly and adds its HiBootstrap type as a component.
 */
using System;
using System.IO;
using System.Text;
using System.Collections;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;
using Object = UnityEngine.Object;

// 游戏初始化
public class GameDriver : MonoBehaviour
{
    /// <summary>
    /// Added in Start and used for every remote request. Its FileData, Progress and LocalFilePath
    /// are read in the callbacks of the request that just ran. It is destroyed before the game
    /// assembly starts.
    /// </summary>
    private HttpRequestLoader requestLoader;
    private string remoteVersionText;
    /// <summary>
    /// Kept as raw text so that, once the bundled assets are copied, it can be written unchanged as
    /// the cache version file.
    /// </summary>
    private string localVersionText;
    // 资源更新列表
    private Dictionary<string, string> updateInfos;
    // 资源包大小 k= fromversion-toversion v=size/mb
    private Dictionary<string, float> zipSizeList;
    /// <summary>
    /// Sum of the listed sizes of every pack in the chosen chain, shown in the mobile-data prompt.
    /// </summary>
    private float updateTotalSize = 0f;
    // 服务器最新程序版本
    private GameVersion remoteProgramVersion;
    // 服务器最新资源版本
    private GameVersion remoteResourceVersion;
    // 本地安装App版本
    private GameVersion localProgramVersion;
    // 本地安装App最新资源版本
    private GameVersion localResourceVersion;
    // 缓存最新下载的资源版本
    private GameVersion cacheProgramVersion;
    /// <summary>
    /// Read from the cache version file. cacheResourceVersion is set ahead of time when a copy
    /// starts or when all packs finish, so later steps treat the cache as holding that version.
    /// </summary>
    private GameVersion cacheResourceVersion;

    /// <summary>
    /// Set once the game component is added; after that, Update stops driving the loading screen
    /// and the Escape dialog.
    /// </summary>
    private bool isInitGameSetup = false;
    private string mainTitle = "正在检查资源更新";
    private string subTitle;
    /// <summary>
    /// Progress fraction that Update shows whenever the request loader is idle.
    /// </summary>
    private float percent = 1;
    /// <summary>
    /// Asset count from the bundled description, used by Update as the denominator of copy
    /// progress.
    /// </summary>
    private int localAssetsCount = 0;

    /// <summary>
    /// Set when the asset copy starts; Update polls the copy and clears this flag when the copy
    /// ends.
    /// </summary>
    private bool isAssetsCopying = false;

    private int totalResPackCount = 0;
    private int resPackLoadedCount = 0;
    private List<string> downLoadResPacks;

    /// <summary>
    /// Minimum free space required before copying assets; the alert reports it in M.
    /// </summary>
    private const uint sdcard_freesize = 50;

    /// <summary>
    /// Crash reporting and SDK setup run before Start, so errors raised while checking versions
    /// already reach the log hook.
    /// </summary>
    private void Awake()
    {
        Logger.Log("<<启动游戏>>");
        InitBugly();
        InitFnSDK();
        GameUI.InitBaseUI();
    }

    //bugly插入-设置自定义LOG上报-会将Unity打印的Error上报
    private void OnBuglyLogHook(string condition, string stackTrace, LogType type)
    {
        // Only exceptions, errors and asserts are forwarded, each as two error log calls: the
        // message, then the stack trace.
        if (type == LogType.Exception || type == LogType.Error || type == LogType.Assert)
        {
            Logger.LogError(condition,true,false); //自定义LOG函数-Error上报Bugly
            Logger.LogError(stackTrace,true,false); //自定义LOG函数-Error上报Bugly
        }
    }

    private void InitBugly()
    {
        // The static flag stops a second GameDriver instance from registering the callback and
        // initializing again.
        if (GameConfig.BUGLY_INITED)
        {
            return;
        }

        Logger.Log("InitBugly...");
	    BuglyAgent.ConfigDebugMode(false);  //打包测试版时要改为ture
        BuglyAgent.RegisterLogCallback(OnBuglyLogHook);
        BuglyAgent.InitWithAppId("YOUR_BUGLY_APP_ID"); //渠道包都用同一个ID-AppID会随Application.identifier（包名）的不同而不同
        BuglyAgent.EnableExceptionHandler();
        GameConfig.BUGLY_INITED = true;
    }

    private void Start()
    {
        // The loader must exist before InitGame, because the version request goes through it.
        requestLoader = gameObject.AddComponent<HttpRequestLoader>();

        InitGame();
    }

    private void InitFnSDK()
    {
        Logger.Log("InitFnSDK...");
        gameObject.AddComponent<FNSdkCallbackUnity>();
        FNSdk.Instance.SetDebug("false");
        FNSdk.Instance.SetAndroidCallbackUnityObjectName(gameObject.name);
        FNSdk.Instance.InitSupportFuncCallBackUnity();
    }

    // 初始化游戏，检查硬件环境，视需求和硬件环境提示用户先排除
    private void InitGame()
    {
        Logger.Log("<<检查游戏运行所需要硬件和软件环境>>");

        // 无法连接上网络
        if(Application.internetReachability == NetworkReachability.NotReachable)
        {
            // The retry button calls InitGame again, so the check repeats until a network is
            // reachable.
            GameUI.Alert("无法连接网络，请检查网络设置", "网络提示", UIAlert.OK, (flag, args) =>
            {
                InitGame();
            }, "重新尝试");
        }
        else
        {
            LoadGameVersion();
        }
    }

    public void FnSdkInitFailed(string msg)
    {
        // The only button quits the application.
        GameUI.Alert("SDK初始化失败："+msg, "错误提示", UIAlert.OK, OnExitGame);
    }

    // 检测更新
    private void LoadGameVersion()
    {
        Logger.Log("<<初始化版本配置>>");

        // 读取本地安装App版本和资源版本
        SetLoading("正在获取游戏配置信息", string.Empty, 0f);
        // A missing or malformed bundled description is only logged; InitConfig and the remote
        // check still run with whatever fields were set.
        try
        {
            var txt = Resources.Load(GameConfig.LOCAL_VERSION_PATH) as TextAsset;
            localVersionText = txt.text;
            GameDescription gameDes = new GameDescription(localVersionText);
            localProgramVersion = gameDes.programVersion;
            localResourceVersion = gameDes.resourceVersion;
            localAssetsCount = gameDes.totalAssetCount;
            GameConfig.versionType = gameDes.versionType;
            GameConfig.showIcon = gameDes.showLogo;
        }
        catch (Exception ex)
        {
            Logger.LogError("解析本地配置信息出错：", ex);
        }
        GameConfig.InitConfig();

        GetGameVersions();
    }

    // 获取最新游戏版本
    private void GetGameVersions()
    {
        Logger.Log("<<获取游戏当前最新程序版本和资源版本>>");
        SetLoading("正在检查游戏资源更新{0}%", string.Empty, 0f);

        // 加载游戏服务器上的最新程序版本和资源版本
        requestLoader.Request(GameConfig.REMOTE_VERSION_PATH, delegate
        {
            try
            {
                Logger.Log("远程版本文件加载完成");
                // The remote text must follow the same line layout as the bundled description; any
                // parse error falls to the catch below, which offers a retry.
                remoteVersionText = Encoding.Default.GetString(requestLoader.FileData);
                GameDescription gameDes = new GameDescription(remoteVersionText);
                remoteProgramVersion = gameDes.programVersion;
                remoteResourceVersion = gameDes.resourceVersion;
                GameConfig.patchTestMode = gameDes.patchTestMode;
                //资源更新测试时判断是否是内部号。版本更新超过关键更新不受影响
                if (GameConfig.patchTestMode)
                {
                    Logger.Log("判断是否存在" + Application.persistentDataPath + "/admin.txt");
                    // A file named admin.txt in persistent data marks this device as a test
                    // member, which lets UpdateGameRes apply patches while test mode holds them
                    // back from others.
                    if (FileTools.IsExistFile(Application.persistentDataPath + "/admin.txt"))
                    {
                        GameConfig.isTestMember = true;
                        Logger.Log("isTestMember is true");
                    }
                }
                Logger.Log("资源更新测试模式:" + GameConfig.patchTestMode);
                GameConfig.SetProgramVersion(remoteProgramVersion.ToString());

                // 读取本地缓存中的游戏版本
                if (FileTools.IsExistFile(GameConfig.CACHE_VERSION_PATH))
                {
                    // If the cache file is absent, both cache versions stay null, which
                    // CheckGameHasCacheRes reads as no cache.
                    String cacheText = FileTools.FileToString(GameConfig.CACHE_VERSION_PATH);
                    ParseVersion(cacheText, out cacheProgramVersion, out cacheResourceVersion);
                }

                CheckGameHasCacheRes();
            }
            catch (Exception ex)
            {
                Logger.LogError(GameConfig.REMOTE_VERSION_PATH + "解析出错" + ex.Message+"\n"+ex.StackTrace,true,false);
                GameUI.Alert("资源更新检测出现错误[" + ex.Message + "]", "错误提示", UIAlert.OK, TryLoadRemoteVersion, "重新尝试");
            }
        }, null, delegate
        {
            // Status 200 yields an empty code; any other status appears inside brackets.
            string statusCode = requestLoader.statusCode == 200 ? string.Empty : "[" + requestLoader.statusCode + "]";
            GameUI.Alert("加载版本文件失败[" + statusCode + "]", "错误提示", UIAlert.OK, TryLoadRemoteVersion, "重新尝试");
        });
    }

    /// <summary>
    /// Matches the alert callback signature; retrying restarts the whole remote version request.
    /// </summary>
    protected void TryLoadRemoteVersion(int flag, object args)
    {
        GetGameVersions();
    }

    // 检查能走到缓存资源或者客户端资源
    private void CheckGameHasCacheRes()
    {
        Logger.Log("<<检查程序是否是第一次运行游戏，本地是否有缓存资源>>");

        // 如果存在缓存文件
        if(cacheResourceVersion != null)
        {
            // Case one: the app carries newer resources than the cache. The cache is deleted, and
            // the nulls route flow into the no-cache branch below.
            if(localResourceVersion>cacheResourceVersion)
            {
                Logger.Log("本地APK下的资源版本比缓存的版本高，删除本地缓存的资源目录");
                // 本地App资源版本高于缓存资源，删除缓存资源
                SetLoading("正在移除低版本游戏资源");
                FileTools.DeleteDirectory(GameConfig.CACHE_PATH);
                cacheProgramVersion = null;
                cacheResourceVersion = null;
            }
            else if(!localResourceVersion.IsZero() && CheckCopyAssets())
            {
                CopyAssetsToCache();
                return;
            }
        }

        if (cacheResourceVersion == null)
        {
            // With no cache and a zero bundled resource version there is nothing to run, so the
            // only option offered is to quit.
            if (localResourceVersion.IsZero())
            {
                // 如果客户端本地资源信息读取不到，并且没有缓存，直接提示玩家需要下载完整游戏包
                GameUI.Alert("游戏缺失运行所需要的资源，请到官网下载最新完整安装包！", "错误提示", UIAlert.OK, OnExitGame);
                return;
            }
            else if (CheckCopyAssets())
            {
                CopyAssetsToCache();
                return;
            }
        }

        // 先更新apk安装包
        UpdateGameApk();
    }

    protected void CopyAssetsToCache()
    {
        // Free space is checked on each call; the button reruns this method, so the alert repeats
        // until enough space is free.
        if (FNSdk.Instance.GetSDCardFreeSize() < sdcard_freesize)
        {
            GameUI.Alert("储存空间不足" + sdcard_freesize + "M，请释放空间后，再进行游戏！", "游戏提示", UIAlert.OK, delegate (int flag, object args)
    {
        CopyAssetsToCache();
    },"已经清理");
        }
        else
        {
            // 如果存在，清除缓存资源
            FileTools.CreateDirectory(GameConfig.CACHE_PATH);
            Logger.Log("正在准备游戏资源");
            // 将Android下的资源目录拷贝到缓存资源目录
            SetLoading("正在初始化游戏资源{0}%");
            // Update watches this flag. When the copy stops, it writes the version file and
            // resumes with UpdateGameApk.
            isAssetsCopying = true;
            FNSdk.Instance.CopyFile("android", GameConfig.CACHE_PATH);
            // Set before the copy finishes, so later comparisons treat the cache as holding the
            // bundled resource version.
            cacheResourceVersion = localResourceVersion;
        }
    }

    private bool CheckHasApkUpdate()
    {
        Logger.Log("localPro ver:" + localProgramVersion + " remotePro ver:" + remoteProgramVersion);
        // Uses the GameVersion ordering operator; equal versions mean no program update.
        if(localProgramVersion < remoteProgramVersion)
        {
            Logger.Log("need update program");
            return true;
        }
        return false;
    }
    /// <summary>
    /// Returns true only when the cache was not recorded for this program version and the server
    /// also has a newer program. For example, a missing cache with an older local program gives
    /// true, while an up-to-date program gives false whatever the cache holds.
    /// </summary>
    private bool CheckCopyAssets()
    {
        bool needUpdateProgram = CheckHasApkUpdate();
        if (cacheProgramVersion == null || cacheProgramVersion != localProgramVersion)
        {
            Logger.Log("判断是否已经拷贝了资源 cachever:" + cacheProgramVersion);
            return needUpdateProgram;
        }
        return false;
    }

    // 更新apk安装包
    private void UpdateGameApk()
    {
        // The result of CheckUpdate is not waited for; the flow continues at once.
        Logger.Log("<<检查程序更新>>");
        // 检查更新
        FNSdk.Instance.CheckUpdate();

        // 不管有没有版本更新，都要更改资源常量
        UpdateGameResAndStartGame();
    }

    /// <summary>
    /// Updates the game res.
    /// 资源在缓存中，反射启动器
    /// 资源在安装目录，反射启动器
    /// </summary>
    private void UpdateGameRes()
    {
        Logger.Log("<<检查资源更新>>");
        // Patches apply when test mode is off, or when it is on and this device is a test member;
        // everyone else starts with the current resources.
        if ((!GameConfig.patchTestMode) ||//不处于资源更新测试模式
            (GameConfig.patchTestMode && GameConfig.isTestMember))//处于测试模式并且属于内玩家
        {
            Logger.Log("<<进入更新逻辑判断>>");
            if (cacheResourceVersion != null)
            {
                Logger.Log("cache Res ver : " + cacheResourceVersion + " romote Res ver : " + remoteResourceVersion);
                // Compared with the cache when one exists, otherwise with the bundled version
                // below. Either way, an older version fetches the update list and returns.
                if (cacheResourceVersion < remoteResourceVersion)
                {
                    Logger.Log("本地缓存目录下的资源版本比最新资源版本低更新资源包");
                    FileTools.CreateDirectory(GameConfig.CACHE_PATH);
                    SetLoading("正在获取资源更新列表{0}%", string.Empty, 0f);
                    LoadRemoteUpdateFile();
                    return;
                }
            }
            //没有发现缓存资源
            else
            {
                Logger.Log("local Res ver : " + localResourceVersion + " romote Res ver : " + remoteResourceVersion);
                if (localResourceVersion < remoteResourceVersion)
                {
                    Logger.Log("本地APK目录下的资源版本比最新资源版本低更新资源包");
                    LoadRemoteUpdateFile();
                    return;
                }
            }
        }
        StartCoroutine(StartGameDriver());
    }

	/// <summary>
	/// Default parameters let this method double as an alert callback, so the retry button reruns
	/// the request.
	/// </summary>
	void LoadRemoteUpdateFile(int flag=0, object args=null)
	{
		// 没有缓存资源，但是程序更新直接从安装包拷贝到缓存目录下
		SetLoading("正在获取资源更新列表{0}%", string.Empty, 0f);
		requestLoader.Request(GameConfig.REMOTE_UPDATES_PATH, OnLoadUpdatesFileComplete, null, delegate {
			GameUI.Alert("下载更新文件失败？", "游戏提示", UIAlert.OK, LoadRemoteUpdateFile, "重新尝试");
		});
	}

    IEnumerator StartGameDriver()
    {
        SetLoading("正在初始化游戏配置", string.Empty, 0f);
        byte[] dllBytes = null;
        // The program version is always the bundled one; only the resource version depends on
        // which copy of the game code is loaded.
        GameConfig.curentProgramVersion = localProgramVersion;
        //本地应用已缓存最新资源 在外部缓存目录里
        if (FileTools.IsExistFile(GameConfig.MAINGAME_PATH))
        {
            Logger.Log("使用本地缓存gamecore");
            // A cached game core takes precedence. Its version file is rewritten in the two-line
            // Program=/Resources= form that ParseVersion reads.
            GameConfig.curentResVersion = cacheResourceVersion;
            StringBuilder content = new StringBuilder();
            content.AppendLine("Program=" + GameConfig.curentProgramVersion.ToString());
            content.AppendLine("Resources=" + GameConfig.curentResVersion.ToString());
            FileTools.WriteText(GameConfig.CACHE_VERSION_PATH, content.ToString());
            Logger.Log("资源包下载完成后，更新version.txt文件");
            dllBytes = FileTools.FileToBytes(GameConfig.MAINGAME_PATH);
            dllBytes = FNSdk.Instance.DecryptProcess(dllBytes);

        }
        //使用安装目录自带的资源
        else
        {
            Logger.Log("准备加载gamecore文件");
            GameConfig.curentResVersion = localResourceVersion;
            WWW www = new WWW(GameConfig.LOCAL_MAINGAME_PATH);
            // The coroutine waits for the WWW load before checking its error.
            yield return www;
            if (www.error == null)
            {
                dllBytes = www.bytes;
                Logger.Log("解密gamecore文件" + dllBytes.Length);
                dllBytes = FNSdk.Instance.DecryptProcess(dllBytes);
                Logger.Log("解密gamecore文件完成" + dllBytes.Length);
            }
            else
            {
                // On a load error dllBytes stays null, and the block below logs that instead of
                // starting.
                Logger.LogError(GameConfig.LOCAL_MAINGAME_PATH + "加载错误" + www.error,true,false);
             }
        }

        try
        {
            // The loader is destroyed before the assembly loads, whether or not the start
            // succeeds.
            Object.Destroy(requestLoader);
            if (dllBytes != null)
            {
                //通过assembly来找到脚本的入口执行。
                Logger.Log("反射获取gamestarter");
                Assembly assembly = Assembly.Load(dllBytes);
                if (assembly == null)
                {
                    Logger.LogError("ass is null!", true, false);
                    yield break;
                }
                // Passing true makes a missing type throw, which the catch below logs.
                var gameStart = assembly.GetType("HiBootstrap", true);
                if (gameStart == null)
                {
                    Logger.LogError("无法取到启动类！", true, false);
                    yield break;
                }
                // Adding the type as a component hands control to it; the flag then stops Update
                // from drawing the loading screen.
                gameObject.AddComponent(gameStart);
                Logger.Log("添加gamestarter完成="+gameStart);
                isInitGameSetup = true;
                GameUI.HideGameLoading();
            }
            else
            {
                Logger.LogError("dllBytes is null", true, false);
            }
        }
        catch (System.Exception ex)
        {
            Logger.LogError("初始化启动器报错" + ex.Message+"\n"+ex.StackTrace,true,false);
        }
    }

    private void Update()
    {
        if (!isInitGameSetup)
        {
            if (isAssetsCopying)
            {
                // Copy progress is a fraction of the bundled asset count; for example, 150 copied
                // of 600 gives 0.25. The float count keeps the division fractional.
                float currentCopyCount = FNSdk.Instance.GetCurrentCopyCount();
                percent = currentCopyCount / localAssetsCount;
                if(!FNSdk.Instance.IsCopying())
                {
                    // Android下资源拷贝操作是一次性的，拷贝完成立刻反馈，不够及时，需要写入到缓存目录
                    isAssetsCopying = false;
                    // The full bundled description becomes the cache version file; ParseVersion
                    // later reads its first two lines.
                    FileTools.WriteText(GameConfig.CACHE_VERSION_PATH, localVersionText);
                    UpdateGameApk();
                }
            }
            // While a request runs, its own progress is shown; otherwise the percent from
            // SetLoading or the copy is shown.
            if(requestLoader.IsLoading)
            {
                GameUI.ShowGameLoading(mainTitle);
                GameUI.SetLoadingProgress(requestLoader.Progress);
            }
            else
            {
                GameUI.ShowGameLoading(mainTitle);
                GameUI.SetLoadingProgress(percent);
            }

            // Escape, which is the Android back key, opens the exit dialog only while startup is
            // still running.
            if (Input.GetKeyUp(KeyCode.Escape))
            {
                FNSdk.Instance.ShowExitDialog();
            }
        }
    }

    /// <summary>
    /// Matches the alert callback signature; both arguments are ignored.
    /// </summary>
    void OnExitGame(int flag, object args)
    {
        Application.Quit();
    }

    /// <summary>
    /// Only stores the values; Update reads mainTitle and percent on the next frame.
    /// </summary>
    void SetLoading(string pMainTitle,string pSubTitle="",float pPercent=1)
    {
        mainTitle = pMainTitle;
        subTitle = pSubTitle;
        percent = pPercent;
    }

    /// <summary>
    /// 解析版本信息
    /// </summary>
    /// <param name="content">游戏版本内容</param>
    /// <param name="programVersion">Program version.</param>
    /// <param name="resourceVersion">Resource version</param>
    private void ParseVersion(string content, out GameVersion programVersion, out GameVersion resourceVersion)
    {
        // Reads only the first two lines and takes the segment after the first equals sign, so
        // both the full description and the two-line file written by StartGameDriver fit.
        StringReader sr = new StringReader(content);
        programVersion = GameVersion.Create(sr.ReadLine().Split('=')[1]);
        resourceVersion = GameVersion.Create(sr.ReadLine().Split('=')[1]);
    }

    /// <summary>
    /// 获取指定版本信息列表
    /// </summary>
    /// <returns>.</returns>
    /// <param name="fromVersion">客户端版本</param>
    /// <param name="endVersion">目标版本</param>
    private void GetDownLoadResPacks(string fromVersion, string endVersion, List<string> downloadList)
    {
        // Follows the update map hop by hop, adding one zip URL per hop and that hop's size under
        // its from-to key. With a→b and b→c mapped, a walk from a to c adds a_b.zip, then b_c.zip,
        // plus the sizes of a-b and b-c. It stops at endVersion or when the current version has no
        // entry.
        if (updateInfos != null)
        {
            string next_version = null;
            updateInfos.TryGetValue(fromVersion, out next_version);
            if(next_version != null)
            {
                string key = fromVersion + "-" + next_version;
                downloadList.Add(GameConfig.CDN_RES_PATH + fromVersion + "_" + next_version + ".zip");
                if(zipSizeList.ContainsKey(key))
                {
                    updateTotalSize += zipSizeList[key];
                }
                if (next_version != endVersion)
                {
                    GetDownLoadResPacks(next_version, endVersion,downloadList);
                }
            }
        }
    }

    // 加载远程资源更新文件
    void OnLoadUpdatesFileComplete()
    {
        try
        {
            // 处理远程资源更新清单
            updateInfos = new Dictionary<string, string>();
            zipSizeList = new Dictionary<string, float>();
            StringReader sr = new StringReader(Encoding.Default.GetString(requestLoader.FileData));
            string update;
            // Each line has the form from-to/size; for example, a-b/12.5 maps a to b and stores
            // 12.5 under a-b. A line whose left part is not exactly two versions is skipped, and a
            // later line with the same from version replaces the earlier one.
            while ((update = sr.ReadLine()) != null)
            {
                string[] lineInfo = update.Split('/');
                string[] versions = lineInfo[0].Split('-');
                if (versions.Length == 2)
                {
                    updateInfos[versions[0]] = versions[1];
                    zipSizeList[lineInfo[0]] = float.Parse(lineInfo[1]);
                }
            }
            // The chain starts from the cache version when one exists, otherwise from the bundled
            // version.
            string startVersion = cacheResourceVersion != null ? cacheResourceVersion.ToString() : localResourceVersion.ToString();
            string endVersion = remoteResourceVersion.ToString();
            downLoadResPacks = new List<string>();
            // Reset before the walk, because GetDownLoadResPacks only adds to it.
            updateTotalSize = 0f;
            GetDownLoadResPacks(startVersion, endVersion,downLoadResPacks);

            // On mobile data the player confirms the total size first; declining quits the
            // application.
            if(Application.internetReachability == NetworkReachability.ReachableViaCarrierDataNetwork)
            {
                SetLoading(string.Empty, string.Empty, 0f);
                GameUI.Alert("当前非Wifi环境，是否继续更新（" + updateTotalSize + "mb）？", "更新提示", UIAlert.OK | UIAlert.CANCEL, (flag, args) =>
            {
                if (flag == UIAlert.OK)
                {
                    Logger.Log("开始加载更新资源包startversion："+startVersion+" endversion："+endVersion);
                    BeginUpdateResourcePack();
                }
                else
                {
                    Application.Quit();
                }
            }, "继续更新", "稍后更新");
            }
            else
            {
                Logger.Log("开始加载更新资源包startversion：" + startVersion + " endversion：" + endVersion);
                BeginUpdateResourcePack();
            }
        }
        catch (Exception ex)
        {
            Logger.LogError("updates.txt处理出错" + ex.Message,true,false);
            // Any parse error, such as a two-version line without a size, offers to reload the
            // list.
            GameUI.Alert("资源更新列表处理出错[" + ex.Message + "]", "错误提示", UIAlert.OK, LoadRemoteUpdateFile, "重新尝试");
        }
    }

    void BeginUpdateResourcePack()
    {
        totalResPackCount = downLoadResPacks.Count; //有多少个资源包要下载
        resPackLoadedCount = 1;     //下载中包含当前是第几个
        SetLoading("正在更新游戏资源{0}%" + "(" + resPackLoadedCount + "/" + totalResPackCount + ")", string.Empty, 0f);
        // Hands the whole list to the loader with per-pack, all-done and error callbacks; a retry
        // calls this method again and restarts the count.
        requestLoader.Request(downLoadResPacks, OnLoadAllPackResComplete, OnPerPackResLoadComplete, OnLoadPackResError, 10000, true);
    }

    /// <summary>
    /// 所有资源包下载更新完成
    /// </summary>
    void OnLoadAllPackResComplete()
    {
        resPackLoadedCount = 0;
        totalResPackCount = 0;
        // Recording the remote version here makes StartGameDriver write it into the cache version
        // file when the cached game core exists.
        cacheResourceVersion = remoteResourceVersion;
        StartCoroutine(StartGameDriver());
    }

    /// <summary>
    /// 单个资源包下载完成
    /// </summary>
    void OnPerPackResLoadComplete()
    {
        try
        {
            // Incremented before unzipping, so the title shows the number of the next pack.
            resPackLoadedCount++;
            SetLoading("正在解压资源包", string.Empty, 0f);
            using (FileStream fs = File.OpenRead(requestLoader.LocalFilePath))
            {
                // Every Game/ segment is removed from the cache path, so archives unpack into its
                // parent folder.
                string destFolder = GameConfig.CACHE_PATH.Replace("Game/","");
                Logger.Log("解压到路径"+destFolder);
                ZipHelper.UnZip(fs, destFolder);
                // The downloaded zip is deleted only after a successful unzip.
                FileTools.DeleteFile(requestLoader.LocalFilePath);
            }
            SetLoading("正在更新游戏资源(" + resPackLoadedCount + "/" + totalResPackCount + ")");
        }
        catch (Exception ex)
        {
            Logger.LogError("单个资源包文件处理出错[" + requestLoader.CurrentUrl + "]" + ex.Message, true, false);
            // 交给下载器按下载失败处理：停止更新并提示重试
            throw;
        }
    }

    /// <summary>
    /// 处理单个资源包下载或解压失败
    /// </summary>
    void OnLoadPackResError()
    {
        // The callback ignores which button was pressed and restarts the whole pack list.
        GameUI.Alert("资源包更新失败", "错误提示", UIAlert.OK, (flag, args) =>
        {
            BeginUpdateResourcePack();
        },"重试尝试", "稍后尝试");
    }

    //fn SDK 回调函数目前没有定义处理
    public void FnSdkNotNewVersion(string info)
    {
        Logger.Log(info);
    }

    void UpdateGameResAndStartGame()
    {
        Logger.Log("更新资源并加载启动器");
        //如果Apk包比服务器上的资源包旧，那么启动器会调用FnSDKCheckUpdate
        //如果玩家没有选择升级APP而开始下方的流程，这是时的version号是错的，强行更新resource到这个程序版本中会出问题
        if (localProgramVersion < remoteProgramVersion)
        {
            Logger.Log("但是版本号比服务器号版本小");
            //客户端有更新，不管资源有没有更新再继续
            StartCoroutine(StartGameDriver());
        }
        else
        {
            UpdateGameRes();
        }
    }

}
