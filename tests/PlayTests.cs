using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class PlayTests
{
    /// <summary>The first level, its first word just spawned and swinging.</summary>
    private static string StartFirstLevel(params string[] commands)
    {
        return Play.Start(new[] { "wait 0.1", "click The Lighthouse", "wait 1" }.Concat(commands).ToArray());
    }

    private static Transform[] Words() { return Play.All<Transform>("Word Block(Clone)"); }

    [Fact]
    public void ATapDropsTheSwingingWordOntoTheTowerAndTheNextWordComesUp()
    {
        StartFirstLevel();
        Transform first = Words().Single();
        Assert.Equal("THE", Play.One<TMP_Text>("Current Word Text").text);
        float x = first.position.x;
        Play.Run("wait 0.1");
        Assert.NotEqual(x, first.position.x);
        Assert.Equal(4f, first.position.y, 2);

        Play.Run("tap", "wait 1");
        Assert.Equal(0.3f, first.position.y, 1);
        Assert.Equal("LAMP", Play.One<TMP_Text>("Current Word Text").text);
        Transform second = Words()[1];
        Assert.True(second.position.y > 4.5f);
        float cameraStart = Play.One<Camera>("Main Camera").transform.position.y;

        Play.Run("tap", "wait 2");
        Assert.Equal(0.91f, second.position.y, 1);
        Assert.True(Words()[2].position.y > second.position.y + 4f);
        Assert.True(Play.One<Camera>("Main Camera").transform.position.y > cameraStart + 1f);
        Assert.True(Play.One<Camera>("Follow Camera").transform.position.y > Play.One<Camera>("Main Camera").transform.position.y);
    }

    [Fact]
    public void AWordThatMissesTheTowerEndsTheGameAndTheLevelRestarts()
    {
        string output = StartFirstLevel("wait 1.1", "tap", "wait 1.5");
        Assert.Contains("Word collided with Void! Game Over triggered.", output);
        Assert.Equal("GAME OVER", Play.One<TMP_Text>("Current Word Text").text);
        Assert.True(Words()[0].position.y < -9f);

        Play.Run("wait 2");
        Assert.Equal("SampleScene", SceneManager.GetActiveScene().name);
        Assert.Equal("THE", Play.One<TMP_Text>("Current Word Text").text);
        Assert.Equal(4f, Words().Single().position.y, 2);
    }
}
