/*
 * Tests the leaderboard flow of the level select scene: checking the name, submitting the score,
 * listing entries, network failures and the width of the list. Each test starts a new run with
 * Play.Start, drives it with command strings and reads objects by name, along with values saved in
 * PlayerPrefs. SecureScoreManager sets the score. Scenes.ServerUrl points either at a port where
 * nothing listens or at a temporary folder that holds a file named get.
 */
using System.IO;
using System.Net;
using System.Net.Sockets;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using Xunit;

public class LeaderboardTests
{
    /// <summary>
    /// One uses Single, so this throws unless exactly one active object is named Status.
    /// </summary>
    private static string Status() { return Play.One<TMP_Text>("Status").text; }

    [Fact]
    public void AShortNameIsRefusedAndAGoodOneShowsTheList()
    {
        // "Al" has two characters, one short of the three required, so the name is refused and no
        // PlayerName key is written.
        Play.Start("wait 0.1", "type NameInput Al", "click Save Name", "wait 0.1");
        Assert.Equal("Name must be at least 3 characters.", Play.One<TMP_Text>("Name Error").text);
        Assert.False(PlayerPrefs.HasKey("PlayerName"));

        // The typed text has spaces on both sides, but the stored name is plain "Alice", so the
        // surrounding spaces are dropped before saving.
        Play.Run("type NameInput  Alice ", "click Save Name", "wait 0.1");
        Assert.Equal("Alice", PlayerPrefs.GetString("PlayerName"));
        Assert.Empty(Play.All<RectTransform>("Name Panel"));
        Assert.Equal("Leaderboard is empty. Be the first!", Status());
    }

    [Fact]
    public void AnImprovedScoreIsSubmittedAndListedAndAnUnimprovedOneIsNot()
    {
        Play.Start("wait 0.1");
        SecureScoreManager.SetScore(3);
        Play.Run("type NameInput Alice", "click Save Name", "wait 0.1", "click Submit Score", "wait 2.1");
        Assert.Equal("1.  Alice  -  3", Play.One<TMP_Text>("Text").text);
        Assert.False(Play.One<Button>("Submit Score").interactable);

        SecureScoreManager.SetScore(5);
        Play.Run("click Refresh", "wait 0.1");
        // Writing the total straight into PlayerPrefs leaves its hash stale, so the score reads as
        // 0 (see ScoreTests). 0 is not above the 3 already submitted, so the submission is refused
        // and the list still shows 3.
        PlayerPrefs.SetInt("PlayerTotalScore", 9);
        Play.Run("click Submit Score", "wait 2.1");
        Assert.Equal("Your score hasn't improved. Nothing to submit.", Status());
        Play.Run("click Refresh", "wait 0.1");
        Assert.Equal("1.  Alice  -  3", Play.One<TMP_Text>("Text").text);
    }

    [Fact]
    public void AnUnreachableServerOpensTheErrorPanelWhichClosesBackToTheList()
    {
        Play.Start();
        // Binding port 0 makes the system pick a free port. Stopping the listener at once leaves a
        // port where nothing answers, so the request fails with a network error.
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        Scenes.ServerUrl = "http://127.0.0.1:" + ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        // The scene is reloaded after the address changes, so its list loads again from the new
        // address.
        SceneManager.LoadScene("LevelSelectScene");
        Play.Run("wait 0.1", "type NameInput Alice", "click Save Name", "wait 0.1");
        Assert.StartsWith("Network Error:", Play.One<TMP_Text>("Error Text").text);
        // While the error panel is open, the leaderboard panel is gone; Close brings it back.
        Assert.Empty(Play.All<RectTransform>("Leaderboard Panel"));

        Play.Run("click Close");
        Assert.Empty(Play.All<RectTransform>("Error Panel"));
        Assert.Single(Play.All<RectTransform>("Leaderboard Panel"));

        string server = Directory.CreateTempSubdirectory().FullName;
        // Here the server address is a folder whose get file holds an HTML body instead of scores.
        // That ends in "Failed to load scores." with Refresh usable again.
        File.WriteAllText(Path.Combine(server, "get"), "<html>Bad Gateway</html>");
        Scenes.ServerUrl = server;
        SceneManager.LoadScene("LevelSelectScene");
        Play.Run("wait 0.1", "click Close");
        Assert.Equal("Failed to load scores.", Status());
        Assert.True(Play.One<Button>("Refresh").interactable);
        // The second argument deletes the folder together with its file.
        Directory.Delete(server, true);
    }

    [Fact]
    public void TheEntryListIsAsWideAsItsColumns()
    {
        Play.Start("wait 0.1");
        SecureScoreManager.SetScore(3);
        Play.Run("type NameInput Alice", "click Save Name", "wait 0.1", "click Submit Score", "wait 2.1");
        RectTransform list = Play.One<RectTransform>("Entry List");
        Assert.Equal(320f, list.sizeDelta.x);

        PlayerPrefs.SetString("PlayerName", "Bob");
        // A last submitted score of -1 lets Bob's score of 3 count as an improvement, so a second
        // entry is added and the list widens.
        PlayerPrefs.SetInt("LastSubmittedScore", -1);
        Play.Run("click Refresh", "wait 0.1", "click Submit Score", "wait 2.1");
        Assert.Equal(2, Play.All<RectTransform>("Entry(Clone)").Length);
        Assert.Equal(630f, list.sizeDelta.x);
    }
}
