/*
 * Walks a directory tree depth first and calls the callback with the full path of each file. A
 * null path, a missing path or a path that names a file gives no calls.
 */
using System.IO;

public class IxFile
{
    public delegate void ON_WALK_FILE(string strFilePath);

    public static void EnumFile(string strPath, ON_WALK_FILE fnWalk)
    {
        if (strPath == null)
        {
            return;
        }

        DirectoryInfo dir = new DirectoryInfo(strPath);

        ForEnumFile(dir, fnWalk);
    }

    static void ForEnumFile(FileSystemInfo info, ON_WALK_FILE fnWalk)
    {
        if (info.Exists == false)
        {
            return;
        }

        DirectoryInfo dir = info as DirectoryInfo;

        // not a directory 
        if (dir == null)
        {
            return;
        }

        FileSystemInfo[] fiArr = dir.GetFileSystemInfos();

        for (int i = 0; i < fiArr.Length; i++)
        {
            FileInfo file = fiArr[i] as FileInfo;
            if (file != null)
            {
                // A null callback still walks the whole tree without reporting anything.
                if (fnWalk != null)
                {
                    fnWalk(file.FullName);
                }
            }
            else
            {
                // Entries that are not files are treated as directories and are walked
                // recursively.
                ForEnumFile(fiArr[i], fnWalk);
            }
        }
    }
}
