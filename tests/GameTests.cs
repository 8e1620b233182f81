using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

// Each test starts the example's scene and plays it with the example's own steps.
public class GameTests
{
    /// <summary>
    /// A 162-pixel drag to the right from red's side. The tests expect it to fire a bomb leftward,
    /// away from the finger.
    /// </summary>
    const string RedShot = "drag:1608,540:1770,540";
    /// <summary>
    /// xUnit builds a new instance for each test, so each test's log starts empty.
    /// </summary>
    readonly StringWriter output = new StringWriter();
    static Game game => Game.instance;
    static Tower red => game.turnManager.redTower;
    static Tower blue => game.turnManager.blueTower;
    static float shake => game.vcam.noise.m_AmplitudeGain;

    public GameTests()
    {
        Console.SetOut(output);
        Host.Start();
    }

    /// <summary>
    /// Any step for which Host.Step returns false fails the test.
    /// </summary>
    static void Run(params string[] steps) => Assert.All(steps, step => Assert.True(Host.Step(step)));

    /// <summary>
    /// Brings the game to red's first usable turn; the first test checks the same sequence.
    /// </summary>
    static void RedTurn() => Run("wait:1.2", "close", "wait:3");

    /// <summary>
    /// Counts 0.02 per frame, so 0.5 seconds allows about 25 frames. The condition is checked once
    /// more at the end and that result is returned, so a test can also assert that something did
    /// not happen in time.
    /// </summary>
    static bool Until(Func<bool> condition, float seconds = 5)
    {
        for (float t = 0; t < seconds && !condition(); t += 0.02f)
        {
            Engine.Frame();
        }
        return condition();
    }

    /// <summary>
    /// Only active objects match, and null comes back when none do.
    /// </summary>
    static GameObject Find(string name) => GameObject.all.FirstOrDefault(go => go.name == name && go.activeInHierarchy);

    static void Touch(int finger, TouchPhase phase, float x)
    {
        // Replaces the whole touch list, so any other finger is absent in that frame. Every touch
        // sits at y 540.
        Input.touches = new[] { new Touch { fingerId = finger, phase = phase, position = new Vector2(x, 540) } };
        Engine.Frame();
    }

    [Fact]
    public void StartShowsTutorialThenRedTurnAfterClose()
    {
        Run("wait:2");
        // After two seconds the tutorial panel is fully shown and neither tower can be used.
        Assert.Equal(1, game.tutorialPanel.GetComponent<CanvasGroup>().alpha);
        Assert.False(red.canUse || blue.canUse);
        Run("close", "wait:3");
        // An exact match, so nothing besides these three clips may be logged up to red's turn.
        Assert.Equal("♪ idle-music\n♪ click\n♪ turn-change\n", output.ToString());
        Assert.True(TurnManager.isRedTurn && red.canUse && !blue.canUse);
    }

    [Fact]
    public void AimFollowsItsOwnFingerAndLockedTowerIgnoresTouch()
    {
        RedTurn();
        Touch(0, TouchPhase.Began, 1608);
        // Finger 0 lands on red's side and finger 1 on blue's, which is locked during red's turn.
        Touch(1, TouchPhase.Began, 312);
        Assert.True(red.shootTip.gameObject.activeSelf && red.cannon.particle.isPlaying);
        Assert.False(blue.shootTip.gameObject.activeSelf);
        Touch(0, TouchPhase.Moved, 1716);
        Touch(1, TouchPhase.Moved, 1716);
        Touch(0, TouchPhase.Stationary, 1716);
        // Red's finger moved 108 pixels right and the tower points left (up.x = -1). Blue still
        // points straight up despite its finger moving.
        Assert.Equal((-1, 1), (Math.Round(red.transform.up.x, 3), blue.transform.up.y));
        // Expected value 1 - (e^(1/6) - 1) ≈ 0.819.
        Assert.Equal(1 - (Math.Exp(1 / 6.0) - 1), red.cannon.transform.localScale.y, 3);
        var line = red.shootTip.GetComponent<LineRenderer>();
        Assert.Equal(3, line.GetPosition(1).x, 3);
        Touch(0, TouchPhase.Moved, 1824);
        Touch(0, TouchPhase.Moved, 1824);
        // Doubling the drag to 216 pixels shortens the aim line's end from 3 to 0.5.
        Assert.Equal(0.5f, line.GetPosition(1).x, 3);
    }

    [Fact]
    public void ReleaseFiresBombAwayFromFingerAndLocksTower()
    {
        RedTurn();
        // Finger 1 stays down through the scripted drag and is released last.
        Touch(1, TouchPhase.Began, 1608);
        Run(RedShot);
        Touch(1, TouchPhase.Ended, 1770);
        Rigidbody2D bomb = red.bulletParent.transform.children.Single().GetComponent<Rigidbody2D>();
        Assert.True(bomb.velocity.x < -20 && !red.canUse);
        Assert.Contains("♪ shoot\n♪ fuse\n", output.ToString());
        float speed = bomb.velocity.magnitude;
        Run("wait:0.2");
        // Within 0.2 s the bomb has turned, slowed, and raised its drag above 0.5.
        Assert.True(bomb.transform.up.y < 1 && bomb.velocity.magnitude < speed && bomb.drag > 0.5f);
        // The music is stopped, with its volume restored to 1.
        Assert.True(!game.globalBGMSource.isPlaying && game.globalBGMSource.volume == 1);
    }

    [Fact]
    public void ShortDragFiresNothing()
    {
        RedTurn();
        // Only 92 pixels, below RedShot's 162, so no bomb is fired and the tower stays usable.
        Run("drag:1608,540:1700,540", "wait:1");
        Assert.True(red.canUse && red.bulletParent.transform.children.Count == 0);
        Assert.DoesNotContain("shoot", output.ToString());
    }

    [Fact]
    public void BombExplodesOnTouchingBallAndPushesIt()
    {
        RedTurn();
        Run(RedShot);
        Transform bomb = red.bulletParent.transform.children.Single();
        Assert.True(Until(() => !bomb, 0.5f));
        Vector2 away = ((Vector2)(game.ball.transform.position - bomb.position)).normalized;
        // The ball's new velocity is 15 along the direction from the bomb to the ball.
        Assert.Equal(0, Vector2.Distance(game.ball.GetComponent<Rigidbody2D>().velocity, away * 15), 3);
        Assert.True(Find("explosion") && game.turnInProgress && game.globalSoundEffectSource.isPlaying);
        Assert.Contains("♪ explosion", output.ToString());
        // Shake reaches amplitude 2 within 0.1 s and falls back to 0 within the next 0.5 s.
        Assert.True(Until(() => shake == 2, 0.1f) && Until(() => shake == 0, 0.5f));
    }

    [Fact]
    public void BallHitSpawnsFadingEffectAndBrakesToZero()
    {
        RedTurn();
        // Ends 20 pixels lower than RedShot, so the bomb hits the ball without exploding.
        Run("drag:1608,540:1770,560");
        Assert.True(Until(() => Find("Hit Effect")));
        Transform effect = Find("Hit Effect").transform;
        // The effect holds five pieces. They fade within 0.2 s, and the effect is gone by 0.4 s.
        Assert.Equal(5, effect.children.Count);
        Run("wait:0.2");
        Assert.True(effect.children[0].GetComponent<SpriteRenderer>().color.a < 1);
        Run("wait:0.2");
        Assert.False(effect);
        Assert.Contains("♪ hit", output.ToString());
        Assert.True(Until(() => game.ball.Speed == 0));
        Assert.InRange(game.ball.transform.position.y, 5, 20);
    }

    [Fact]
    public void FuseEndsTurnAndOtherSideStartsAfterPause()
    {
        RedTurn();
        Run("drag:1608,540:1608,400");
        // The log text after the first "explosion", or null before any explosion.
        Func<string> afterBlast = () => output.ToString().Split("explosion").ElementAtOrDefault(1);
        Assert.False(Until(() => afterBlast() != null, 1.45f));
        // No blast in the first 1.45 s but one within the next 0.1 s, which places the fuse
        // between about 1.45 and 1.55 s.
        Assert.True(Until(() => afterBlast() != null, 0.1f));
        Assert.Equal(0, game.ball.Speed);
        Run("wait:0.7");
        Assert.DoesNotContain("idle-music", afterBlast());
        Run("wait:0.2", "wait:2.4");
        // Idle music returns between 0.7 and 3.3 s after the blast, and then it is blue's turn.
        Assert.Contains("idle-music", afterBlast());
        Assert.True(!TurnManager.isRedTurn && blue.canUse && !red.canUse);
    }

    [Fact]
    public void GoalScoresAndConcedingSideGetsTurn()
    {
        RedTurn();
        Run(RedShot);
        // RedShot drives the ball past x = -7, where it stops within one second.
        Assert.True(Until(() => game.ball.Speed == 0 && game.ball.transform.position.x < -7, 1));
        Run("wait:0.3");
        Assert.NotEqual(1, Find("Left Goal").transform.up.y);
        Assert.Contains("♪ score", output.ToString());
        Run("wait:4.5");
        // Red scores, the winner panel stays hidden, the ball is reset to the origin, and blue,
        // the side that conceded, plays next.
        Assert.Equal(("0", "1", 0f), (game.blueScore.text, game.redScore.text, game.winnerPanel.GetComponent<CanvasGroup>().alpha));
        Assert.Equal(Vector3.zero, game.ball.transform.position);
        Assert.True(!TurnManager.isRedTurn && blue.canUse && game.touchManager.enabled);
    }

    [Fact]
    public void WinAtWinScoreShowsWinnerAndKeepsTouchOff()
    {
        // Set before the turn begins, so one goal ends the match.
        game.winScore = 1;
        RedTurn();
        Run(RedShot, "wait:4");
        Assert.Equal((1, "红方胜利"), (game.winnerPanel.GetComponent<CanvasGroup>().alpha, game.winnerPanel.text.text));
        Assert.Equal(Color.red, game.winnerPanel.GetComponent<UnityEngine.UI.Image>().color);
        Assert.EndsWith("♪ victory\n", output.ToString());
        Run("wait:3");
        // Three seconds after the win, touch and both towers are still off.
        Assert.False(game.touchManager.enabled || red.canUse || blue.canUse);
    }

    [Fact]
    public void RestartReloadsSceneAndLoserStarts()
    {
        game.winScore = 1;
        RedTurn();
        Game first = game;
        Run(RedShot, "wait:4", "restart", "wait:0.6");
        // The restart creates a new Game, which the static game property now returns.
        Assert.NotSame(first, game);
        Assert.Equal(("0", "0"), (game.blueScore.text, game.redScore.text));
        Run("wait:1.5", "close", "wait:3");
        // Blue lost the match and opens the new one.
        Assert.True(!TurnManager.isRedTurn && blue.canUse);
        Assert.Contains("♪ victory\n♪ click\n♪ idle-music\n♪ click\n♪ turn-change", output.ToString());
    }

    [Fact]
    public void SoundEffectPlaysAVariantAndBgmFadesInAndOut()
    {
        AudioSource source = new GameObject("Speaker").AddComponent<AudioSource>();
        var effect = new SoundEffect { effectVariants = new[] { "a", "b" }.Select(n => new AudioClip { name = n }).ToList() };
        effect.Play(source);
        // The clip played is one of the listed variants.
        Assert.Contains(source.clip, effect.effectVariants);
        Assert.EndsWith($"music\n♪ {source.clip.name}\n", output.ToString());
        var music = new BGM { bgm = new AudioClip { name = "theme" } };
        music.Play(source);
        // Music starts silent and looping. It fades in, reaching full volume within 2.1 s.
        Assert.Equal((0f, true), (source.volume, source.loop));
        Run("wait:0.1");
        Assert.InRange(source.volume, 0.1f, 0.99f);
        Run("wait:2");
        Assert.True(source.isPlaying && source.volume == 1);
        music.Stop(source);
        Run("wait:0.1");
        // Stop fades out over about 0.2 s, then halts the source and restores its volume to 1.
        Assert.True(source.isPlaying && source.volume < 1);
        Run("wait:0.12");
        Assert.True(!source.isPlaying && source.volume == 1);
    }

    [Fact]
    public void BgmStopLeavesOtherTrackAndEmptyEffectPlaysNothing()
    {
        AudioSource source = new GameObject("Speaker").AddComponent<AudioSource>();
        new BGM { bgm = new AudioClip { name = "other" } }.Play(source);
        Run("wait:0.3");
        // Stopping a different track leaves the playing one untouched.
        new BGM { bgm = new AudioClip { name = "theme" } }.Stop(source);
        Run("wait:0.3");
        Assert.True(source.isPlaying && source.volume == 1);
        var empty = new SoundEffect { effectVariants = new() };
        empty.Play(source);
        empty.PlayOneShot(source);
        // An empty variant list only logs a message, both for Play and PlayOneShot, and keeps the
        // old clip.
        Assert.EndsWith("♪ other\nNo sound effect to play.\nNo sound effect to play.\n", output.ToString());
        Assert.Equal("other", source.clip.name);
    }

    [Fact]
    public void CameraShakeKeepsLargerAmplitudeAndAddsDurations()
    {
        game.ShakeCamera(2, 0.1f);
        Run("wait:0.02");
        // A weaker shake arriving 0.02 s later.
        game.ShakeCamera(1, 0.1f);
        Run("wait:0.16");
        // At 0.18 s each 0.1 s shake alone would be over, but the combined 0.2 s duration keeps
        // the larger amplitude of 2.
        Assert.Equal(2, shake);
        Run("wait:0.14");
        Assert.InRange(shake, 0.1f, 1.9f);
        Run("wait:0.2");
        Assert.Equal(0, shake);
    }
}
