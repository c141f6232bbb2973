/*
 * Parses dotted version strings into integer parts and orders them part by part. A missing
 * trailing part counts as 0, so 1.2 equals 1.2.0 and 1.10 is above 1.9. The operators, Equals and
 * GetHashCode all follow this rule.
 */
using System;

/// <summary>
/// 游戏版本号，如 1.0.2，逐段比较
/// </summary>
public class GameVersion
{
    private int[] mParts;

    public static GameVersion Create(string version)
    {
        string[] parts = version.Split('.');
        GameVersion ver = new GameVersion();
        ver.mParts = new int[parts.Length];
        for (int i = 0; i < parts.Length; i++)
        {
            // A part that is not an integer, as in 1.a, makes int.Parse throw FormatException.
            ver.mParts[i] = int.Parse(parts[i]);
        }
        return ver;
    }

    /// <summary>
    /// 每一段都是0，表示读取不到版本
    /// </summary>
    public bool IsZero()
    {
        foreach (int part in mParts)
        {
            if (part != 0)
            {
                return false;
            }
        }
        return true;
    }

    public override string ToString()
    {
        return string.Join(".", mParts);
    }

    // 缺少的段按0比较，null比任何版本都小
    private static int Compare(GameVersion a, GameVersion b)
    {
        if (ReferenceEquals(a, null) || ReferenceEquals(b, null))
        {
            // Worked case: with a null and b set, this gives 0 - 1 = -1, so null sorts below any
            // version; with both null it gives 0, so null == null is true.
            return (ReferenceEquals(a, null) ? 0 : 1) - (ReferenceEquals(b, null) ? 0 : 1);
        }
        for (int i = 0; i < Math.Max(a.mParts.Length, b.mParts.Length); i++)
        {
            int pa = i < a.mParts.Length ? a.mParts[i] : 0;
            int pb = i < b.mParts.Length ? b.mParts[i] : 0;
            if (pa != pb)
            {
                return pa.CompareTo(pb);
            }
        }
        return 0;
    }

    public static bool operator <(GameVersion a, GameVersion b) { return Compare(a, b) < 0; }
    public static bool operator >(GameVersion a, GameVersion b) { return Compare(a, b) > 0; }
    public static bool operator ==(GameVersion a, GameVersion b) { return Compare(a, b) == 0; }
    public static bool operator !=(GameVersion a, GameVersion b) { return Compare(a, b) != 0; }

    public override bool Equals(object obj) { return obj is GameVersion && this == (GameVersion)obj; }
    /// <summary>
    /// Trailing zeros and dots are trimmed, so 1.2.0 and 1.2 both hash as "1.2" and versions that
    /// Compare finds equal hash alike.
    /// </summary>
    public override int GetHashCode() { return ToString().TrimEnd('0', '.').GetHashCode(); }
}
