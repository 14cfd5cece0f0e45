/*
 * Checks the language table loader on a table registered in memory: keys become their texts, and a
 * missing language or key gives back the key.
 */
using UnityEngine;
using Xunit;

public class LocalisationTests
{
    public LocalisationTests()
    {
        EngineHost.Reset();
    }

    [Fact]
    public void LanguageTableTurnsKeysIntoText()
    {
        // Keys and texts alternate line by line, and GetTextEx puts the #POINTS entry's text, 120,
        // into the score line.
        EngineHost.RegisterResource("Languages/English", new TextAsset(
            "-- menu texts\n\nPLAY\nPlay now\nSCORE\nScore: #POINTS points\n#POINTS\n120\n"));

        Assert.True(LocMgr.LoadLanguage("English"));
        Assert.Equal("Play now", LocMgr.GetText("PLAY"));
        Assert.Equal("Score: 120 points", LocMgr.GetTextEx("SCORE"));
    }

    [Fact]
    public void MissingLanguageOrKeyLeavesTheKey()
    {
        Assert.False(LocMgr.LoadLanguage("Klingon"));
        Assert.Equal("NO_SUCH_KEY", LocMgr.GetText("NO_SUCH_KEY"));
    }
}
