/*
 * Static helpers for the launcher's local files, built on System.IO: existence checks, whole-file
 * reads, text writes that first create the parent folder, and deletes that do nothing when the
 * target is absent.
 */
using System.IO;

/// <summary>
/// 本地文件读写
/// </summary>
public class FileTools
{
    public static bool IsExistFile(string path)
    {
        return File.Exists(path);
    }

    public static string FileToString(string path)
    {
        return File.ReadAllText(path);
    }

    public static byte[] FileToBytes(string path)
    {
        return File.ReadAllBytes(path);
    }

    // 写入文本，目录不存在时先创建
    public static void WriteText(string path, string content)
    {
        CreateDirectory(Path.GetDirectoryName(path));
        File.WriteAllText(path, content);
    }

    /// <summary>
    /// Directory.CreateDirectory does nothing when the folder already exists, so WriteText can call
    /// it before every write.
    /// </summary>
    public static void CreateDirectory(string path)
    {
        Directory.CreateDirectory(path);
    }

    // 连同子目录一起删除
    public static void DeleteDirectory(string path)
    {
        if (Directory.Exists(path))
        {
            Directory.Delete(path, true);
        }
    }

    public static void DeleteFile(string path)
    {
        if (File.Exists(path))
        {
            File.Delete(path);
        }
    }
}
