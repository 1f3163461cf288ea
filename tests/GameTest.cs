using System;
using System.IO;
using System.Linq;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test loads the start's scene from empty PlayerPrefs and drives it through the engine
/// stand-in's frames, touches and buttons; what the stand-ins log is kept in log.
/// </summary>
public abstract class GameTest : IDisposable
{
    protected readonly string prefs = Path.GetTempFileName();
    protected readonly StringWriter log = new StringWriter();
    protected GameManager game { get { return GameManager.Instance; } }
    protected UIManager ui { get { return UIManager.Instance; } }

    protected GameTest()
    {
        Console.SetOut(log);
        UnityEngine.Random.InitState(7);
        Host.errors.Clear();
    }

    protected void Load(bool tutorialDone = true, int coins = 0, bool demo = false, int highscore = 0, int unlockedSkyline = 0)
    {
        Host.Reset(prefs);
        if (tutorialDone) PlayerPrefs.SetInt("tutorial_done", 1);
        if (coins > 0) PlayerPrefs.SetInt("coins", coins);
        if (highscore > 0) PlayerPrefs.SetInt("highscore", highscore);
        if (unlockedSkyline > 0) PlayerPrefs.SetInt("skyline_unlocked_" + unlockedSkyline, 1);
        Scene.Load(demo);
        Host.Wait(1.5f);
        Assert.Equal(GameState.Menu, GameManager.Instance.currentState);
    }

    protected void StartGame()
    {
        Assert.True(Host.Press("start"));
        Host.Wait(0.2f);
    }

    /// <summary>Only single fireworks of the given type launch, so a tap finds the one it aims at.</summary>
    protected static void OnlySingle(FireworkType type = FireworkType.Normal)
    {
        foreach (DifficultyLevel level in FireworksManager.Instance.levels)
            level.patterns = new[] { new CustomizedFireworkPattern { pattern = FireworkPattern.Random, numberOfFireworks = 1, fireworkOrder = { type } } };
    }

    protected static Firework[] InFlight()
    {
        return UnityEngine.Object.FindObjectsOfType<Firework>().Where(f => f.GetComponent<Rigidbody2D>().bodyType == RigidbodyType2D.Dynamic).ToArray();
    }

    protected static void Until(Func<bool> condition, float seconds = 20f)
    {
        for (float t = 0f; !condition(); t += Host.FrameTime)
        {
            Assert.True(t < seconds, "timed out");
            Host.Step();
        }
    }

    /// <summary>Waits until the firework's vertical speed falls to the given one, then taps it.</summary>
    protected static void TapAt(Firework firework, float speed = 0.3f)
    {
        Rigidbody2D body = firework.GetComponent<Rigidbody2D>();
        Until(() => body.bodyType == RigidbodyType2D.Dynamic && body.velocity.y <= speed);
        Host.Tap(firework.transform.position);
    }

    protected static string LastLabel()
    {
        return FireworksManager.Instance.labelPool.activePool.Last().GetComponent<UnityEngine.UI.Text>().text;
    }

    public void Dispose()
    {
        File.Delete(prefs);
        Console.SetOut(new StreamWriter(Console.OpenStandardOutput()) { AutoFlush = true });
        Assert.Empty(Host.errors);
    }
}
