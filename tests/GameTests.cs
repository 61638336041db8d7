/*
 * Plays the game scene through the Host command strings and checks the whole menu-to-level cycle.
 * That cycle covers the stored level, growing and moving level objects, ball physics, passing and
 * dying, ad rules, and the share capture. It also checks the settings and sound buttons, the
 * social links, and the menu animations. The Play, Collect and Die constants are the command
 * sequences most tests reuse. Each test starts from Host.Game, and tests run one at a time because
 * they share the engine and preferences.
 */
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
        // A first run stores level 1 and a death count of zero.
        Assert.Equal(0, CAntiPrefs.GetInt("deadCounter"));
        Assert.Equal("1", Text("LevelCounter"));
        Vector3 leftDown = Camera.main.ScreenToWorldPoint(new Vector3(0, 0, 0));
        Assert.Equal(leftDown.x - 0.31f, Host.Find("FrameLeft").transform.position.x, 4);
        Assert.Equal(leftDown.y - 0.31f, Host.Find("ColliderFrameBottom").transform.position.y, 4);

        Host.Level = 4;
        // With firstRun false the preferences are kept, so the level set just before is shown
        // instead of being reset to 1.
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
        // Level objects appear small after one frame and reach full scale later: 0.6 for this
        // ScoreObject by frame 91.
        Assert.InRange(score.localScale.x, 0.01f, 0.1f);
        Assert.Equal(new Vector2(0, 2), (Vector2)score.position);

        Host.Run("frames 90");
        Assert.Equal(0.6f, score.localScale.x, 4);
        Assert.InRange(score.position.x, 0.5f, 1.5f);
        // Once the menu has slid away, the first offset is expected between 0.5 and 0.6; Back
        // returns every offset to 3.1.
        Assert.InRange(Host.Get<GameController>("GameController").offsets[0], 0.5f, 0.6f);
    }

    [Fact]
    public void BoughtAdsShowThePlainSkipHideTheBuyButtonAndNoInterstitial()
    {
        Host.Game();
        // Even with the interstitial count already at five, this "ads" value makes the game show
        // the plain Skip button and no interstitial, and hide the buy button.
        PlayerPrefs.SetInt("ads", 4);
        PlayerPrefs.SetInt("adamount", 5);
        Host.Run(Play, "frames 60");
        Assert.True(Active("Skip"));
        Assert.False(Active("SkipAD"));

        Assert.DoesNotContain("Interstitial", Host.Run(Collect));
        Assert.True(Active("NextPanel"));
        Assert.False(Active("BuyButton"));
    }

    [Fact]
    public void TheBallGrowsTakesItsImpulseJumpsOnTapsAndBouncesOffWalls()
    {
        Host.Game();
        Host.Run(Play, "frames 10");
        Rigidbody2D body = Host.Get<Rigidbody2D>("Player(Clone)");
        Assert.False(body.simulated);
        // For the first frames the ball is not simulated, so it cannot fall while it grows from a
        // small scale to its layout scale of 0.5.
        Assert.InRange(body.transform.localScale.x, 0.1f, 0.2f);

        Host.Run("frames 30");
        Assert.Equal(0.5f, body.transform.localScale.x);
        Assert.True(body.simulated);
        // The impulse from the level file is applied only once the ball is simulated.
        Assert.Equal(new Vector2(1.5f, 4), body.velocity);

        // A tap replaces the vertical speed with 6 however fast the ball falls, and keeps the
        // horizontal speed of 1.5.
        body.velocity = new Vector2(1.5f, -15);
        Host.Run("tap", "frames 1");
        Assert.Equal(new Vector2(1.5f, 6), body.velocity);

        // Worked example: from (30, -30), hitting the left frame gives (-20, -20). The horizontal
        // speed reverses, and the test expects both parts limited to 20.
        body.velocity = new Vector2(30, -30);
        Host.Run("frames 1", "collide Player(Clone) ColliderFrameLeft");
        Assert.Equal(new Vector2(-20, -20), body.velocity);
        Assert.Contains("PlayOneShot bounce", Host.Run("collide Player(Clone) Wall(Clone)"));
    }

    [Fact]
    public void CollectingEveryScoreObjectPassesTheLevel()
    {
        Host.Game();
        Assert.Contains("PlayOneShot rain", Host.Run(Play, "frames 60", Collect));
        Assert.Equal(2, Host.Level);
        Assert.True(Active("NextPanel"));
        Assert.False(Active("TopPanel"));
        // Passing moves the three level objects under OldLevelObjects; they are gone 35 frames
        // later.
        Assert.Equal(0, Host.Children("LevelObjects"));
        Assert.Equal(3, Host.Children("OldLevelObjects"));

        Host.Run("frames 35");
        Assert.Equal(0, Host.Children("OldLevelObjects"));
    }

    [Fact]
    public void NextLoadsTheNextLevelAndAnInterstitialShowsOnceTheCountReachesFive()
    {
        Host.Game();
        Host.Run(Play, "frames 60", Collect);
        // The count starts at four. The first PlayNextLevel shows no interstitial, the second
        // shows one, and the count reads 1 afterwards.
        PlayerPrefs.SetInt("adamount", 4);
        Assert.DoesNotContain("Interstitial", Host.Run("send GameController PlayNextLevel false", "frames 30"));
        // Level 2 holds two score objects, four objects in all.
        Assert.Equal(2, Host.Tags("LevelObjects").Count(t => t == "ScoreObject"));
        Assert.Equal(4, Host.Children("LevelObjects"));
        Assert.Equal("2", Text("LevelText"));
        Assert.True(Active("TopPanel"));
        Assert.False(Active("NextPanel"));

        Assert.Contains("Interstitial ad shown", Host.Run("send GameController PlayNextLevel false"));
        Assert.Equal(1, PlayerPrefs.GetInt("adamount"));
    }

    [Fact]
    public void DeathRestartsTheLevelAndTheShareCaptureShowsTheDeaths()
    {
        Host.Game();
        // Two deaths, with 40 frames between them, leave the level at 1. The dead counter reaches
        // 2, and the level objects are loaded again after each death.
        string output = Host.Run(Play, "frames 60", Die, "frames 40", Die);
        Assert.Contains("PlayOneShot death", output);
        Assert.Equal(2, CAntiPrefs.GetInt("deadCounter"));
        Assert.Equal(1, Host.Level);
        Assert.Equal(new[] { "Player", "ScoreObject", "Wall" }, Host.Tags("LevelObjects"));

        string[] badges = { "LevelLarge", "LevelMiddle", "LevelSmall" };
        // PreRendering fills the share view with the death count and level. It makes the three
        // badges opaque and turns at least one of them; PostRendering makes them transparent
        // again.
        Host.Run("send ShareMenu PreRendering");
        Assert.Equal("2 DEAD", Text("DeadCounter"));
        Assert.Equal("1", Host.Get<TextMesh>("ShareLevelText").text);
        Assert.All(badges, b => Assert.Equal(1, Host.Get<SpriteRenderer>(b).color.a));
        Assert.Contains(badges, b => Host.Find(b).transform.eulerAngles.z != 0);
        Host.Run("send ShareMenu PostRendering");
        Assert.All(badges, b => Assert.Equal(0, Host.Get<SpriteRenderer>(b).color.a));
    }

    [Fact]
    public void PastTheLastLevelThePassedScreenShowsAndItsButtonLoadsTheLastLevel()
    {
        Host.Game();
        // Stored level 3 lies past the last level. The game shows the passed screen and stores
        // level 2, and the button then loads that level's four objects.
        Host.Level = 3;
        Host.Run(Play, "frames 1");
        Assert.True(Active("PassedLastLevel"));
        Assert.Equal(2, Host.Level);
        Assert.Equal(0, Host.Children("LevelObjects"));

        Host.Run("send GameController PassedLastLevelButtonInput");
        Assert.Equal(4, Host.Children("LevelObjects"));
    }

    [Fact]
    public void AWatchedRewardedVideoSkipsTheLevelAndTheNextShowsNoInterstitial()
    {
        Host.Game();
        Host.Run(Play, "frames 60");
        // A watched rewarded video advances the level without an interstitial. The next
        // PlayNextLevel also shows none, although the count is set to five both times.
        PlayerPrefs.SetInt("adamount", 5);
        string shown = Host.Run("send GameController AdSkip");
        Assert.Contains("Rewarded video shown", shown);
        Assert.DoesNotContain("Interstitial", shown);
        Assert.Equal(2, Host.Level);
        Assert.True(Active("NextPanel"));

        PlayerPrefs.SetInt("adamount", 5);
        Assert.DoesNotContain("Interstitial", Host.Run("send GameController PlayNextLevel false"));
        Assert.Equal(4, Host.Children("LevelObjects"));
    }

    [Fact]
    public void BackReturnsToTheMenuAndClearsTheLevel()
    {
        Host.Game();
        Host.Run(Play, "frames 60");
        Host.Level = 2;
        Host.Run("send GameController BackButtonInput", "frames 40");
        Assert.True(Active("MainPanel"));
        Assert.False(Active("TopPanel"));
        Assert.Equal("2", Text("LevelCounter"));
        // Back resets every menu offset to 3.1 and clears both the current and the old level
        // objects.
        Assert.All(Host.Get<GameController>("GameController").offsets, o => Assert.Equal(3.1f, o));
        Assert.Equal(0, Host.Children("LevelObjects") + Host.Children("OldLevelObjects"));
    }

    [Fact]
    public void ResetGoesBackToLevelOne()
    {
        Host.Game();
        Host.Level = 3;
        Host.Run("send GameController ResetGame");
        Assert.Equal(1, Host.Level);
        Assert.Equal("1", Text("LevelCounter"));
    }

    [Fact]
    public void TheSettingsPanelTurnsOnAndOff()
    {
        Host.Game();
        // The method name is spelled SetiingOnOff in the commands.
        Host.Run("send GameController SetiingOnOff true");
        Assert.True(Active("SettingsPanel"));
        Host.Run("send GameController SetiingOnOff false");
        Assert.False(Active("SettingsPanel"));
    }

    [Fact]
    public void TheSoundButtonShowsItsStateAndSoundsStaySilentWhileOff()
    {
        Host.Game();
        Host.Run("send GameController SetiingOnOff true", "frames 1");
        Assert.Equal("soundON", Host.Get<Image>("SoundButton").sprite.name);

        Host.Run("send SoundButton SoundSet", "frames 1");
        Assert.Equal("soundOFF", Host.Get<Image>("SoundButton").sprite.name);
        // With sound off, neither a death nor a wall collision plays any sound.
        Assert.DoesNotContain("PlayOneShot", Host.Run(Play, "frames 60", Die, "collide Player(Clone)#2 Wall(Clone)#2"));

        Host.Run("send SoundButton SoundSet", "frames 1");
        Assert.Equal("soundON", Host.Get<Image>("SoundButton").sprite.name);
    }

    [Fact]
    public void SocialLinksTryTheAppThenTheWebPageUnlessTheAppOpened()
    {
        Host.Game();
        // Each social link first tries the app link. The web page opens only if the app has not
        // opened within a wait longer than 30 frames, and the 31 frames run next are enough to
        // reach it.
        string output = Host.Run("send Social Facebook", "frames 30");
        Assert.Contains("OpenURL fb://", output);
        Assert.DoesNotContain("OpenURL https://www.facebook.com", output);
        Assert.Contains("OpenURL https://www.facebook.com", Host.Run("frames 31"));

        // A pause event signals that the app opened, so no web fallback follows even after 61
        // frames.
        output = Host.Run("send Social Twitter", "send Social OnApplicationPause true", "frames 61");
        Assert.Contains("OpenURL twitter:", output);
        Assert.DoesNotContain("www.twitter.com", output);
        // Rate opens the store page directly, with no app attempt.
        Assert.Contains("OpenURL https://play.google.com/store/apps/details", Host.Run("send Social Rate"));
    }

    [Fact]
    public void TheSparklesLightOneByOneThenAllGoOut()
    {
        Host.Game();
        Host.Run(Play);
        Transform score = Host.Find("ScoreObject(Clone)").transform;
        var seen = new System.Collections.Generic.List<string>();
        // The test records the lit pattern of the score object's three sparkles each time it
        // changes. For example, "110" means the first two are lit. The lights come on one by one,
        // then all go out, and this cycle repeats.
        for (int i = 0; i < 110; i++)
        {
            Engine.Frame();
            string lit = string.Concat(Enumerable.Range(0, 3).Select(j => score.GetChild(j).gameObject.activeSelf ? 1 : 0));
            if (seen.Count == 0 || seen[^1] != lit)
                seen.Add(lit);
        }
        Assert.Equal(new[] { "000", "100", "110", "111", "000", "100", "110", "111", "000" }, seen.Take(9));
    }

    [Fact]
    public void TheMenuDecorationTurnsAndSwingsBetweenItsEnds()
    {
        Host.Game();
        Transform decoration = Host.Find("Decoration").transform;
        Engine.Frame();
        Assert.InRange(decoration.position.y, 1.95f, 2f);
        float lowest = 2;
        // The decoration swings from y near 2 down to near 0 and is back near 2 by frame 189,
        // turned to between 155 and 160 degrees.
        for (int i = 1; i < 189; i++)
        {
            Engine.Frame();
            lowest = Math.Min(lowest, decoration.position.y);
        }
        Assert.InRange(lowest, 0f, 0.05f);
        Assert.InRange(decoration.position.y, 1.95f, 2f);
        Assert.InRange(decoration.eulerAngles.z, 155f, 160f);
    }
}
