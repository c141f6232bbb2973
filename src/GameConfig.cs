using UnityEngine;

/// <summary>
/// 静态配置数据
/// </summary>
public class GameConfig
{
    /// <summary>
    /// Only VERSION_STABLE selects the release CDN host. Any other versionType value, including
    /// beta, uses the test host.
    /// </summary>
    public const string VERSION_DEV = "dev";
    public const string VERSION_BETA = "beta";
    public const string VERSION_STABLE = "stable";

    /// <summary>
    /// 服务器存放的版本信息文件
    /// </summary>
    public static string REMOTE_VERSION_PATH;

    /// <summary>
    /// 本地缓存的版本信息文件
    /// </summary>
    public static string CACHE_VERSION_PATH;

    /// <summary>
    /// 服务器存放的更新文件
    /// </summary>
    public static string REMOTE_UPDATES_PATH;

    /// <summary>
    /// 本地缓存的maingame.data 文件
    /// </summary>
    public static string MAINGAME_PATH;

    /// <summary>
    /// 本地android asset下 maingame.data文件
    /// </summary>
    public static string LOCAL_MAINGAME_PATH;

    /// <summary>
    /// 本地缓存目录
    /// </summary>
    public static string CACHE_PATH;

    /// <summary>
    /// 本地缓存版本文件名
    /// </summary>
    public static string LOCAL_VERSION_PATH = "version";

    /// <summary>
    /// cdn资源存放目录
    /// </summary>
    public static string CDN_RES_PATH = string.Empty;

    /// <summary>
    /// 当前包名版本：dev,beta,stable 3个版本
    /// </summary>
    public static string versionType = "dev";

    /// <summary>
    /// 配置数据是否初始化
    /// </summary>
    public static bool inited = false;

    /// <summary>
    /// 启动界面是否关闭
    /// </summary>
    public static bool showIcon = true;

    /// <summary>
    /// 是否是补丁测试模式
    /// </summary>
    public static bool patchTestMode = false;

    /// <summary>
    /// 是否是测试会员账号,只用于测试该标记
    /// </summary>
    public static bool isTestMember = false;

    /// <summary>
    /// 是否是测试账户登录，只用于测试该标记
    /// </summary>
    public static bool isTestLogin = false;

    /// <summary>
    /// Bugly 数据上报初始化标志
    /// </summary>
    public static bool BUGLY_INITED = false;

    /// <summary>
    /// android应用包的路径
    /// </summary>
    public static readonly string LocalBundlePath = Application.dataPath + "!/assets/android/";

    /// <summary>
    /// Together with LocalBundlePath this forms a jar URL. The "!/" separator points at an entry
    /// inside the Android package rather than a plain file.
    /// </summary>
    public static readonly string FILE_SYMBOL = "jar:file://";

    /// <summary>
    /// 初始化配置
    /// </summary>
    public static void InitConfig()
    {
        // versionType must be set before this call. All derived paths are built only here, so
        // changing versionType later leaves them stale.
        inited = true;

        LOCAL_MAINGAME_PATH = FILE_SYMBOL + LocalBundlePath + "maingame.data";
        CACHE_PATH = Application.persistentDataPath + "/Game/";
        Logger.Log("CACHE_PATH:" + CACHE_PATH);

        if (versionType == VERSION_STABLE)
        {
            CDN_RES_PATH = string.Format("http://cdnres.example/{0}/android_cn/", versionType);
        }
        else
        {
            CDN_RES_PATH = string.Format("http://cdntest.example/{0}/android_cn/", versionType);
        }

        // The t query holds the current time as file-time ticks, so the URL differs from any
        // earlier one and HTTP caches cannot serve an old copy. The value is fixed when InitConfig
        // runs.
        REMOTE_VERSION_PATH = CDN_RES_PATH + "/version.cfg?t=" + System.DateTime.Now.ToFileTimeUtc(); //防止本地缓存
        CACHE_VERSION_PATH = CACHE_PATH + "/version.cfg";
        // Uses the same cache-busting timestamp scheme as REMOTE_VERSION_PATH.
        REMOTE_UPDATES_PATH = CDN_RES_PATH + "/updates.cfg?t=" + System.DateTime.Now.ToFileTimeUtc(); //防止本地缓存
        MAINGAME_PATH = CACHE_PATH + "/maingame.data";
    }

    /// <summary>
    /// 手机当前资源版本
    /// </summary>
    public static GameVersion curentResVersion;

    /// <summary>
    /// 手机当前程序版本
    /// </summary>
    public static GameVersion curentProgramVersion;

    public static string programVer;

    public static void SetProgramVersion(string ver) {
        programVer = ver;
    }
}
