/*
 * Unit tests for version parsing and comparison: GameDescription reads key=value lines plus an
 * optional bare true/false line, and GameVersion compares dotted versions part by part.
 */
using Xunit;

public class VersionTests
{
    [Fact]
    public void GameDescriptionReadsEveryLine()
    {
        // Logo=0 turns showLogo off, and the bare final "true" line sets patchTestMode.
        GameDescription des = new GameDescription("Program=1.2.0\nResources=1.2.3\nAssets=42\nType=beta\nLogo=0\ntrue\n");
        Assert.Equal("1.2.0", des.programVersion.ToString());
        Assert.Equal("1.2.3", des.resourceVersion.ToString());
        Assert.Equal(42, des.totalAssetCount);
        Assert.Equal("beta", des.versionType);
        Assert.False(des.showLogo);
        Assert.True(des.patchTestMode);
    }

    [Fact]
    public void GameDescriptionWithoutLogoOrPatchLinesShowsLogoAndIsNoPatchTest()
    {
        // Without Logo or trailing lines, showLogo defaults to true and patchTestMode to false.
        GameDescription des = new GameDescription("Program=1.0.0\nResources=1.0.0\nAssets=3\nType=dev\n");
        Assert.True(des.showLogo);
        Assert.False(des.patchTestMode);
        Assert.False(new GameDescription("Program=1.0.0\nResources=1.0.0\nAssets=3\nType=dev\nLogo=1\nfalse").patchTestMode);
    }

    [Fact]
    public void GameVersionComparesPartByPartAndWithNull()
    {
        GameVersion v102 = GameVersion.Create("1.0.2");
        GameVersion v1010 = GameVersion.Create("1.0.10");
        // Parts compare as numbers, so 2 < 10 even though "1.0.10" sorts before "1.0.2" as text.
        Assert.True(v102 < v1010);
        Assert.True(v1010 > v102);
        Assert.False(v102 > GameVersion.Create("1.0.2"));
        // A missing part counts as zero, so 1.0 equals 1.0.0.
        Assert.True(GameVersion.Create("1.0") == GameVersion.Create("1.0.0"));
        Assert.True(v102 != v1010);
        // The operators accept null on either side without throwing.
        Assert.True(v102 != null);
        Assert.False(null == v102);
        GameVersion none = null;
        Assert.True(none == null);
        Assert.True(GameVersion.Create("0.0.0").IsZero());
        Assert.False(GameVersion.Create("0.0.1").IsZero());
    }
}
