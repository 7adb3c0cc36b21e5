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

        PlayerPrefs.SetInt("PlayerTotalScore", 999);
        Assert.Equal(0, SecureScoreManager.GetScore());
        Assert.Equal(0, PlayerPrefs.GetInt("PlayerTotalScore"));
        Assert.Equal(0, SecureScoreManager.GetScore());
    }
}
