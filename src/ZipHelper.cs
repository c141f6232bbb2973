/*
 * Extracts every entry of a zip stream into a folder, overwriting existing files and leaving the
 * stream open for the caller.
 */
using System.IO;
using System.IO.Compression;

/// <summary>
/// 资源包解压
/// </summary>
public class ZipHelper
{
    // 解压全部条目（包括目录）到目标目录，已有文件被覆盖
    public static void UnZip(Stream stream, string destFolder)
    {
        using (ZipArchive zip = new ZipArchive(stream, ZipArchiveMode.Read, true))
        {
            zip.ExtractToDirectory(destFolder, true);
        }
    }
}
