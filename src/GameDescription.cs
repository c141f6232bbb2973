/*
 * Parses a version description with a fixed line order: program version, resource version, asset
 * count and version type as key=value lines, then an optional logo line and a patch test line.
 */
using System;
using System.IO;

public class GameDescription
{
    public GameVersion programVersion;
    public GameVersion resourceVersion;
    public int totalAssetCount; // 客户端本地包含的资源数量
    public string versionType; // 服务器地址等类型，是正式服/审核服/内部调试
    public bool showLogo;   // 是否要显示图标
    public bool patchTestMode;  // 资源更新是否处于测试状态，资源还没生效

    public GameDescription(String fileContent)
    {
        StringReader sr = new StringReader(fileContent);
        programVersion = GameVersion.Create(sr.ReadLine().Split('=')[1]);
        resourceVersion = GameVersion.Create(sr.ReadLine().Split('=')[1]);
        totalAssetCount = int.Parse(sr.ReadLine().Split('=')[1]);
        versionType = sr.ReadLine().Split('=')[1];
        String showLogoStr = sr.ReadLine();
        showLogo = true;
        if (!String.IsNullOrEmpty(showLogoStr))
        {
            showLogo = showLogoStr.Split('=')[1] == "1";
        }
        // This compares the whole line, so only a line that reads exactly true turns test mode on.
        patchTestMode = sr.ReadLine() == "true";
    }
}
