/*
 * Plays the first level, The Lighthouse, from the level select scene and tests the tower game. A
 * tapped word drops onto the tower and the next word appears above it. A miss ends the level and
 * it restarts. Darkness and shadow particles grow with each placed sentence. Completing the level
 * unlocks the next one and reveals the story. The file also covers pause, the menu, the
 * backgrounds stepping down and the size of a word's backdrop. StartFirstLevel gives every test
 * the same opening, so commands and waits, in seconds, continue from a freshly spawned first word.
 */
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class PlayTests
{
    /// <summary>The first level, its first word just spawned and swinging.</summary>
    private static string StartFirstLevel(params string[] commands)
    {
        // The test's own commands follow the opening in the same run, so its output includes them.
        return Play.Start(new[] { "wait 0.1", "click The Lighthouse", "wait 1" }.Concat(commands).ToArray());
    }

    /// <summary>
    /// Play.All returns the words in the order they were made, so index 1 is the second word
    /// spawned.
    /// </summary>
    private static Transform[] Words() { return Play.All<Transform>("Word Block(Clone)"); }

    [Fact]
    public void ATapDropsTheSwingingWordOntoTheTowerAndTheNextWordComesUp()
    {
        StartFirstLevel();
        Transform first = Words().Single();
        Assert.Equal("THE", Play.One<TMP_Text>("Current Word Text").text);
        float x = first.position.x;
        Play.Run("wait 0.1");
        // The word swings: over 0.1 s its x changes while its height stays at 4.
        Assert.NotEqual(x, first.position.x);
        Assert.Equal(4f, first.position.y, 2);

        Play.Run("tap", "wait 1");
        // After the tap the first word rests near 0.3, and the next word, LAMP, spawns above 4.5.
        Assert.Equal(0.3f, first.position.y, 1);
        Assert.Equal("LAMP", Play.One<TMP_Text>("Current Word Text").text);
        Transform second = Words()[1];
        Assert.True(second.position.y > 4.5f);
        float cameraStart = Play.One<Camera>("Main Camera").transform.position.y;

        Play.Run("tap", "wait 2");
        // The second word lands near 0.91, about 0.6 above the first. The third spawns more than 4
        // higher. The main camera has climbed more than 1, and the follow camera sits above it.
        Assert.Equal(0.91f, second.position.y, 1);
        Assert.True(Words()[2].position.y > second.position.y + 4f);
        Assert.True(Play.One<Camera>("Main Camera").transform.position.y > cameraStart + 1f);
        Assert.True(Play.One<Camera>("Follow Camera").transform.position.y > Play.One<Camera>("Main Camera").transform.position.y);
    }

    [Fact]
    public void AWordThatMissesTheTowerEndsTheGameAndTheLevelRestarts()
    {
        // The extra 1.1 s of swinging puts the word where the tap makes it miss the tower and hit
        // the void below.
        string output = StartFirstLevel("wait 1.1", "tap", "wait 1.5");
        Assert.Contains("Word collided with Void! Game Over triggered.", output);
        Assert.Equal("GAME OVER", Play.One<TMP_Text>("Current Word Text").text);
        Assert.True(Words()[0].position.y < -9f);

        // Two seconds after Game Over, SampleScene reloads with the first word back at height 4.
        Play.Run("wait 2");
        Assert.Equal("SampleScene", SceneManager.GetActiveScene().name);
        Assert.Equal("THE", Play.One<TMP_Text>("Current Word Text").text);
        Assert.Equal(4f, Words().Single().position.y, 2);
    }

    [Fact]
    public void TheDarknessRisesWithEachPlacedSentence()
    {
        StartFirstLevel();
        Assert.Equal(0f, Play.One<Image>("Darkness Overlay").color.a);
        Play.Run("tap", "wait 0.6", "tap", "wait 0.6", "tap", "wait 0.6");
        float alpha = Play.One<Image>("Darkness Overlay").color.a;
        Assert.True(alpha > 0f && alpha < 0.85f);
        // The particle rate follows the darkness, scaled so that full darkness 0.85 gives 25. For
        // example, alpha 0.17 gives 0.17 / 0.85 × 25 = 5.
        Assert.Equal(alpha / 0.85f * 25f, Play.One<ParticleSystem>("Shadow Particles").emission.rateOverTime.constant, 3);
    }

    [Fact]
    public void ACompletedLevelUnlocksTheNextRevealsTheStoryAndRestarts()
    {
        // Six drops complete the level. HighestLevelUnlocked becomes 1, opening the second level,
        // and no Restart button shows yet.
        StartFirstLevel("tap", "wait 0.6", "tap", "wait 0.6", "tap", "wait 0.6", "tap", "wait 0.6", "tap", "wait 0.6", "tap", "wait 1");
        Assert.Equal("COMPLETE!", Play.One<TMP_Text>("Current Word Text").text);
        Assert.Equal(1, PlayerPrefs.GetInt("HighestLevelUnlocked"));
        Assert.Empty(Play.All<Button>("Restart"));

        // Six seconds later the story lines and the reveal are shown along with Restart. Clicking
        // Restart starts the level again from THE.
        Play.Run("wait 6");
        Assert.Equal("The lamp died\nA ship came\n\n", Play.One<TMP_Text>("Story Text").text);
        Assert.Equal("The keeper was the lamp.", Play.One<TMP_Text>("Reveal Text").text);
        Assert.Single(Play.All<Button>("Restart"));
        Play.Run("click Restart", "wait 0.1");
        Assert.Equal("THE", Play.One<TMP_Text>("Current Word Text").text);
        Assert.Empty(Play.All<Button>("Restart"));
    }

    [Fact]
    public void PauseSlowsTimeAndResumeRestoresIt()
    {
        StartFirstLevel("click Pause Button");
        // Pause slows time to 0.01 rather than stopping it; Resume puts it back at 1.
        Assert.Equal(0.01f, Time.timeScale);
        Assert.NotEmpty(Play.All<RectTransform>("Pause Panel"));
        Play.Run("click Resume");
        Assert.Equal(1f, Time.timeScale);
        Assert.Empty(Play.All<RectTransform>("Pause Panel"));
    }

    [Fact]
    public void TheMenuButtonLoadsTheLevelListWithAProgressBar()
    {
        StartFirstLevel("click Menu", "wait 0.1");
        // 0.1 s after Menu, the progress bar is already full while the scene is still SampleScene.
        // The level list only appears after a further 0.5 s.
        Assert.Equal(1f, Play.One<Slider>("Progress").value);
        Assert.Equal("SampleScene", SceneManager.GetActiveScene().name);
        Play.Run("wait 0.5");
        Assert.Equal("LevelSelectScene", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void ADropStepsTheBackgroundsDownEvenAfterAnEmptySlot()
    {
        string output = StartFirstLevel("tap", "wait 2");
        Assert.DoesNotContain("Exception", output);
        // One drop steps the background down 100 and the scenery down 2 without any exception
        // being printed.
        Assert.Equal(-100f, Play.One<RectTransform>("Background").anchoredPosition.y, 0);
        Assert.Equal(-2f, Play.One<Transform>("Scenery").position.y, 1);
    }

    [Fact]
    public void AWordsBackdropFollowsItsTextSize()
    {
        StartFirstLevel("wait 0.1");
        TextMeshPro text = Play.One<TextMeshPro>("Text");
        // The backdrop is 10 % larger than the rendered text on each axis. For example, text 2 × 1
        // gives a backdrop of 2.2 × 1.1.
        Assert.Equal(text.GetRenderedValues(false).x * 1.1f, Play.One<SpriteRenderer>("Backdrop").size.x, 3);
        Assert.Equal(text.GetRenderedValues(false).y * 1.1f, Play.One<SpriteRenderer>("Backdrop").size.y, 3);
    }
}
