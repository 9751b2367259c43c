/*
 * Drives the Leaderboard scene against a local LeaderboardServer that is started fresh for each
 * test, and reads the board back as "place name score" strings. The constructor picks a free
 * loopback port, starts the server on it and points Host.leaderboardUrl at it. This replaces the
 * unreachable address that the PlayTest base constructor sets just before. Dispose stops the
 * server. Submit stores a high score in PlayerPrefs and then fills and sends the submit form
 * through Host.Run commands, so each test checks both what the scene shows and what the server
 * returns.
 */
using System;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using TMPro;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class LeaderboardTests : PlayTest, IDisposable
{
    readonly LeaderboardServer server;

    public LeaderboardTests()
    {
        // Binding port 0 lets the OS pick an unused port; the listener is stopped at once so the
        // server can bind that port itself.
        var probe = new TcpListener(IPAddress.Loopback, 0);
        probe.Start();
        int freePort = ((IPEndPoint)probe.LocalEndpoint).Port;
        probe.Stop();
        server = new LeaderboardServer(freePort);
        Host.leaderboardUrl = server.Url;
    }

    public void Dispose() => server.Stop();

    /// <summary>
    /// Each child of the Content transform is one row, and the texts of its PlaceText, NameText and
    /// ScoreText children are joined with spaces, so alice in first place with 50 reads "1 alice
    /// 50".
    /// </summary>
    static string[] Rows() => Find<Transform>("Content").Cast<Transform>()
        .Select(row => string.Join(" ", new[] { "PlaceText", "NameText", "ScoreText" }.Select(c => row.Find(c).GetComponent<TMP_Text>().text)))
        .ToArray();

    static void Submit(int highScore, string name, string password)
    {
        // The submitted score is read from the HighScore pref, so it is set before the form is
        // filled and sent.
        PlayerPrefs.SetInt("HighScore", highScore);
        foreach (string command in new[] { "click OpenSubmit", "set SubmitName " + name, "set SubmitPassword " + password, "click Submit" })
            Host.Run(command);
    }

    [Fact]
    public void AnEmptyBoardShowsOneRowAndBackLoadsTheMenu()
    {
        Host.Load("Leaderboard");
        Assert.Equal(new[] { "- No scores yet -" }, Rows());

        Host.Run("click Back");
        Assert.Equal("MainMenu", SceneManager.GetActiveScene().name);
    }

    [Fact]
    public void SubmittedHighScoresAreListedBestFirstAndTheBoardRefreshes()
    {
        Host.Load("Leaderboard");
        Submit(50, "alice", "secret1");
        Assert.Equal(new[] { "1 alice 50" }, Rows());
        Submit(80, "bob_2", "pass-word");
        Assert.Equal(new[] { "1 bob_2 80", "2 alice 50" }, Rows());

        // Carol is posted straight to the server without going through the scene, so she only
        // appears if the board refreshes by itself during the wait.
        using var client = new HttpClient();
        var carol = new StringContent("{\"name\":\"carol\",\"password\":\"secret3\",\"score\":60}");
        client.Send(new HttpRequestMessage(HttpMethod.Post, server.Url + "/scores") { Content = carol }).EnsureSuccessStatusCode();
        Host.Run("wait 20");
        Assert.Equal(new[] { "1 bob_2 80", "2 carol 60", "3 alice 50" }, Rows());
    }

    [Fact]
    public void AnInvalidNameOrPasswordGivesFeedbackAndPostsNothing()
    {
        Host.Load("Leaderboard");
        Submit(50, "a", "secret1");
        Assert.Equal("Invalid name: letters, numbers, _ and - only. Min 2 chars.", Text("SubmitFeedback"));
        foreach (string password in new[] { "short", "has space" })
        {
            Submit(50, "alice", password);
            Assert.Equal("Invalid password: min 6 chars, no spaces.", Text("SubmitFeedback"));
        }

        Host.Run("click Refresh");
        Assert.Equal(new[] { "- No scores yet -" }, Rows());
    }

    [Fact]
    public void MyScoreLoadsTheServersScoreOrSaysTheLoginIsWrong()
    {
        Host.Load("Leaderboard");
        Submit(70, "alice", "secret1");
        // HighScore is cleared so that the final 70 can only have come back from the server, not
        // stayed from the submit.
        PlayerPrefs.SetInt("HighScore", 0);

        foreach (string command in new[] { "click OpenMyScore", "set MyScoreName alice", "set MyScorePassword wrong-1", "click GetMyScore" })
            Host.Run(command);
        // A wrong password leaves HighScore at 0 as well as showing the message.
        Assert.Equal(("Wrong name or password.", 0), (Text("MyScoreFeedback"), PlayerPrefs.GetInt("HighScore")));

        Host.Run("set MyScorePassword secret1");
        Host.Run("click GetMyScore");
        Assert.Equal(70, PlayerPrefs.GetInt("HighScore"));
    }
}
