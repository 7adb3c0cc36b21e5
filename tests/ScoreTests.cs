/*
 * Tests SecureScoreManager. Added scores sum up, and a total edited in PlayerPrefs without its
 * hash reads as zero, which is also written back. In play, each dropped word adds one point.
 */
using UnityEngine;
using Xunit;

public class ScoreTests
{
    [Fact]
    public void ScoreAddsUpAndAnEditBehindItsHashReadsAsZero()
    {
        Play.Start();
        SecureScoreManager.AddScore(2);
        SecureScoreManager.AddScore(3);
        Assert.Equal(5, SecureScoreManager.GetScore());

        // Writing 999 directly leaves the hash stale, so GetScore returns 0 and stores 0 in place
        // of the edited value.
        PlayerPrefs.SetInt("PlayerTotalScore", 999);
        Assert.Equal(0, SecureScoreManager.GetScore());
        Assert.Equal(0, PlayerPrefs.GetInt("PlayerTotalScore"));
        Assert.Equal(0, SecureScoreManager.GetScore());
    }

    [Fact]
    public void EachDroppedWordScoresOne()
    {
        Play.Start("wait 0.1", "click The Lighthouse", "wait 1", "tap", "wait 0.6", "tap", "wait 0.6", "tap", "wait 0.6");
        Assert.Equal(3, SecureScoreManager.GetScore());
    }
}
