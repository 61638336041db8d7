using System;
using System.Linq;
using PelreVan.CryptedPlayerPrefs;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

public class GameTests
{
    const string Play = "send GameController PlayButtonInput";
    const string Collect = "trigger Player(Clone) ScoreObject(Clone)";
    const string Die = "trigger Player(Clone) ColliderFrameBottom";

    static bool Active(string name) { return Host.Find(name).activeSelf; }
    static string Text(string name) { return Host.Get<Text>(name).text; }

    [Fact]
    public void StartStoresLevelOneAndFitsTheFramesThenKeepsTheStoredLevel()
    {
        Host.Game();
        Assert.Equal(1, Host.Level);
        Assert.Equal(0, CAntiPrefs.GetInt("deadCounter"));
        Assert.Equal("1", Text("LevelCounter"));
        Vector3 leftDown = Camera.main.ScreenToWorldPoint(new Vector3(0, 0, 0));
        Assert.Equal(leftDown.x - 0.31f, Host.Find("FrameLeft").transform.position.x, 4);
        Assert.Equal(leftDown.y - 0.31f, Host.Find("ColliderFrameBottom").transform.position.y, 4);

        Host.Level = 4;
        Host.Game(firstRun: false);
        Assert.Equal(4, Host.Level);
        Assert.Equal("4", Text("LevelCounter"));
    }

    [Fact]
    public void PlayLoadsTheStoredLevelWhoseObjectsGrowThenFollowTheirPaths()
    {
        Host.Game();
        Host.Run(Play, "frames 1");
        Assert.False(Active("MainPanel"));
        Assert.True(Active("TopPanel") && Active("SkipAD"));
        Assert.False(Active("Skip"));
        Assert.Equal(new[] { "Player", "ScoreObject", "Wall" }, Host.Tags("LevelObjects"));
        Transform score = Host.Find("ScoreObject(Clone)").transform;
        Assert.InRange(score.localScale.x, 0.01f, 0.1f);
        Assert.Equal(new Vector2(0, 2), (Vector2)score.position);

        Host.Run("frames 90");
        Assert.Equal(0.6f, score.localScale.x, 4);
        Assert.InRange(score.position.x, 0.5f, 1.5f);
        Assert.InRange(Host.Get<GameController>("GameController").offsets[0], 0.5f, 0.6f);
    }

    [Fact]
    public void DeathRestartsTheLevelAndTheShareCaptureShowsTheDeaths()
    {
        Host.Game();
        string output = Host.Run(Play, "frames 60", Die, "frames 40", Die);
        Assert.Contains("PlayOneShot death", output);
        Assert.Equal(2, CAntiPrefs.GetInt("deadCounter"));
        Assert.Equal(1, Host.Level);
        Assert.Equal(new[] { "Player", "ScoreObject", "Wall" }, Host.Tags("LevelObjects"));

        string[] badges = { "LevelLarge", "LevelMiddle", "LevelSmall" };
        Host.Run("send ShareMenu PreRendering");
        Assert.Equal("2 DEAD", Text("DeadCounter"));
        Assert.Equal("1", Host.Get<TextMesh>("ShareLevelText").text);
        Assert.All(badges, b => Assert.Equal(1, Host.Get<SpriteRenderer>(b).color.a));
        Assert.Contains(badges, b => Host.Find(b).transform.eulerAngles.z != 0);
        Host.Run("send ShareMenu PostRendering");
        Assert.All(badges, b => Assert.Equal(0, Host.Get<SpriteRenderer>(b).color.a));
    }
}
