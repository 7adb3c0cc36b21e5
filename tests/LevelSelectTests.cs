/*
 * Tests the level select scene. It checks that each story gets one button, that levels above
 * HighestLevelUnlocked stay locked, and that an open level loads through a fade. It also checks
 * that the list snaps back after a drag, that a removed button is closed up, and that the Link and
 * Quit buttons work. Most tests drive the run through Play. The last test feeds the same commands
 * to Program.Main through the console.
 */
using System;
using System.IO;
using System.Linq;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class LevelSelectTests
{
    [Fact]
    public void EachStoryHasAButtonAndLevelsAboveTheHighestUnlockedAreLocked()
    {
        Play.Start("wait 0.1");
        Button[] buttons = Play.All<Button>("Level Button(Clone)");
        Assert.Equal(new[] { "The Lighthouse", "The Well", "The Last Train" }, buttons.Select(b => b.GetComponentInChildren<TMP_Text>().text));
        // With no saved progress, only the first level is open, and each of the two locked levels
        // shows a Lock.
        Assert.Equal(new[] { true, false, false }, buttons.Select(b => b.interactable));
        Assert.Equal(2, Play.All<RectTransform>("Lock").Length);

        // Indices run from zero and the limit is inclusive: with 1, levels 0 and 1 open while
        // level 2 stays locked.
        PlayerPrefs.SetInt("HighestLevelUnlocked", 1);
        SceneManager.LoadScene("LevelSelectScene");
        Play.Run("wait 0.1");
        Assert.Equal(new[] { true, true, false }, Play.All<Button>("Level Button(Clone)").Select(b => b.interactable));
    }

    [Fact]
    public void WithoutAStoriesFileThereAreNoButtons()
    {
        string file = Path.Combine(Application.streamingAssetsPath, "stories.json");
        File.Move(file, file + ".away");
        try
        {
            string output = Play.Start("wait 0.1");
            Assert.Contains("Warning: No stories found to populate level buttons.", output);
            Assert.Empty(Play.All<Button>("Level Button(Clone)"));
        }
        finally
        {
            // The stories file is moved back in finally, so later tests still find it even if an
            // assertion fails.
            File.Move(file + ".away", file);
        }
    }

    [Fact]
    public void AnOpenLevelLoadsTheGameAndALockedOneDoesNothing()
    {
        // The Well is locked, so clicking it neither changes the scene nor stores a LevelToLoad
        // key.
        Play.Start("wait 0.1", "click The Well", "wait 1");
        Assert.Equal("LevelSelectScene", SceneManager.GetActiveScene().name);
        Assert.False(PlayerPrefs.HasKey("LevelToLoad"));

        Play.Run("click The Lighthouse", "wait 0.3");
        Assert.Equal("LevelSelectScene", SceneManager.GetActiveScene().name);
        // 0.3 s after the click the fade is past half opacity but the scene has not changed yet.
        // One more second loads SampleScene with LevelToLoad set to 0, the index of The
        // Lighthouse.
        Assert.True(Play.One<Image>("Fade").color.a > 0.5f);
        Play.Run("wait 1");
        Assert.Equal("SampleScene", SceneManager.GetActiveScene().name);
        Assert.Equal(0, PlayerPrefs.GetInt("LevelToLoad", -1));
        Assert.Equal("The Lighthouse", Play.One<TMP_Text>("Level Text").text);
    }

    [Fact]
    public void AfterADragTheListSnapsToTheNearestLevelAndTheFadeClears()
    {
        Play.Start("wait 0.1", "drag LevelList 200", "wait 1");
        // The drag of 200 does not stay at 200. After a second the content has settled at 245, to
        // one decimal place.
        Assert.Equal(245f, Play.One<ScrollRect>("LevelList").content.anchoredPosition.y, 1);
        Play.Run("wait 1");
        Assert.Equal(0f, Play.One<Image>("Fade").color.a);

        RectTransform[] buttons = Play.All<RectTransform>("Level Button(Clone)");
        float firstY = buttons[0].anchoredPosition.y;
        float height = Play.One<ScrollRect>("LevelList").content.sizeDelta.y;
        // Removing the first button moves the second one into its place and shortens the content.
        Play.One<WavyVerticalLayoutGroup>("LevelList").RemoveChild(buttons[0].gameObject);
        Play.Run("wait 0.1");
        Assert.Equal(firstY, buttons[1].anchoredPosition.y);
        Assert.True(Play.One<ScrollRect>("LevelList").content.sizeDelta.y < height);
    }

    [Fact]
    public void TheLinkPrintsTheGamesPageAndQuitEndsTheRun()
    {
        TextWriter console = Console.Out;
        var output = new StringWriter();
        Console.SetIn(new StringReader("wait 0.1\nclick Link\nclick Quit\nshow\n"));
        // Swapping the console input and output lets Program.Main read these commands and lets the
        // test capture what it prints. The output is restored in finally.
        Console.SetOut(output);
        try
        {
            Program.Main();
        }
        finally
        {
            Console.SetOut(console);
        }
        Assert.Contains("OpenURL: https://tower-game.example", output.ToString());
        // The final show command would print a scene line. Since none appears, Quit ended the run
        // before show was reached.
        Assert.DoesNotContain("scene:", output.ToString());
    }
}
