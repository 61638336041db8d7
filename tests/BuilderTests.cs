/*
 * Checks the level builder using a layout of a ball, a score object and a wall. Space sets every
 * object moving along its path. Touching the score object or the bottom frame stops the ball.
 * Serialize writes a level file that the game loads back with the same values. Each test rebuilds
 * the scene through Host, so no state carries from one test to the next.
 */
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

public class BuilderTests
{
    /// <summary>
    /// One line per object. The serialize test confirms part of each line: Player at (0, -2) with
    /// scale 0.5, velocity (1, 3) and click force 6; ScoreObject at scale 0.6; Wall turned about 20
    /// degrees.
    /// </summary>
    const string Layout = "Player 0 -2 0.5 1 3 6\nScoreObject 0 2 0.6 0.05 | 1.5 2 1 0.05\nWall -1 0 1 0.02 20 | -1 -1 1 0.02\n";

    [Fact]
    public void SpaceStartsEveryObjectAlongItsPathAndABallThatTakesEveryScoreObjectPasses()
    {
        Host.Builder(Layout);
        Vector3 leftDown = Camera.main.ScreenToWorldPoint(new Vector3(0, 0, 0));
        // In the builder the left frame sits 0.05 outside the screen's left edge, while the game
        // puts it 0.31 outside.
        Assert.Equal(leftDown.x - 0.05f, Host.Find("FrameLeft").transform.position.x, 4);

        Host.Run("key Space", "frames 60");
        Transform score = Host.Find("ScoreObject").transform;
        // After 60 frames each object lies between its two positions: the ScoreObject between x 0
        // and 1.5, and the Wall between y 0 and -1.
        Assert.InRange(score.position.x, 0.5f, 1.5f);
        Assert.Equal(new[] { "s1", "s2", "s3" }, Enumerable.Range(0, score.childCount).Select(i => score.GetChild(i).name));
        Assert.InRange(Host.Find("Wall").transform.position.y, -1f, -0.3f);
        Rigidbody2D ball = Host.Get<Rigidbody2D>("Player");
        Assert.Equal(new Vector2(1, 3), ball.velocity);

        Assert.Contains("Level Passed!", Host.Run("trigger Player ScoreObject"));
        Assert.False(ball.simulated);
    }

    [Fact]
    public void AFallenBallStopsWithGameOver()
    {
        Host.Builder(Layout);
        Assert.Contains("Game Over!", Host.Run("key Space", "frames 40", "trigger Player ColliderFrameBottom"));
        Assert.False(Host.Get<Rigidbody2D>("Player").simulated);
    }

    [Fact]
    public void SerializeWritesALevelFileThatTheGameLoadsBack()
    {
        Host.Builder(Layout);
        // The level is saved as number 9 and stored level 9 is loaded from it, so the game reads
        // back the file the builder just wrote.
        Host.Run("send GeneratorController Serialize 9");
        Host.Game();
        Host.Level = 9;
        Host.Run("send GameController PlayButtonInput", "frames 31");
        // The file is removed once the level has loaded, so it does not stay in the game's level
        // folder.
        File.Delete("Assets/CHN Games/Bouncy Jump/Resources/Levels/Level9.bytes");

        Assert.Equal(new[] { "Player", "ScoreObject", "Wall" }, Host.Tags("LevelObjects"));
        Transform player = Host.Find("Player(Clone)").transform, score = Host.Find("ScoreObject(Clone)").transform, wall = Host.Find("Wall(Clone)").transform;
        Assert.Equal(new Vector2(0, -2), (Vector2)player.position);
        Assert.Equal(0.5f, player.localScale.x);
        Assert.Equal(new Vector2(1, 3), player.GetComponent<Rigidbody2D>().velocity);
        Assert.Equal(6, player.GetComponent<PlayerControl>().clickForceScale);
        Assert.Equal(0.6f, score.localScale.x, 4);
        Assert.InRange(wall.eulerAngles.z, 19f, 21f);

        Host.Run("frames 20");
        Assert.InRange(score.position.x, 0.5f, 1.5f);
        Assert.InRange(wall.position.y, -1f, -0.2f);
    }
}
