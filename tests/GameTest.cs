using System;
using System.IO;
using WellaZo;
using UnityEngine;
using Xunit;
using Object = UnityEngine.Object;

// The engine stand-in and the game keep static state, as Unity does: one test at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts as a fresh install: empty PlayerPrefs, no game ended yet, the ad flag set, and
/// the main scene built by the example's own builder. Engine output is captured; a script
/// exception fails the test.
/// </summary>
public abstract class GameTest : IDisposable
{
    private readonly TextWriter stdout = Console.Out;
    protected readonly StringWriter Output = new StringWriter();

    protected GameTest()
    {
        PlayerPrefs.DeleteAll();
        SDK.show = true;
        Engine.Errors.Clear();
        typeof(GameManager).GetProperty("GameCount").SetValue(null, 0);
        Console.SetOut(Output);
    }

    protected static PlayerController Player => Object.FindObjectOfType<PlayerController>();

    protected static UIManager UI => Object.FindObjectOfType<UIManager>();

    protected static void Launch(bool tutorialDone = true)
    {
        if (tutorialDone)
            PlayerPrefs.SetInt("isTeaching", 1);
        Host.Launch();
    }

    /// <summary>Launches past the tutorial, presses play and waits out the first half second.</summary>
    protected static void Play()
    {
        Launch();
        Run("click UIManager.StartGame", "wait 0.6");
    }

    protected static void Run(params string[] lines)
    {
        foreach (string line in lines)
            Host.Run(line);
    }

    public void Dispose()
    {
        Console.SetOut(stdout);
        Assert.Empty(Engine.Errors);
    }
}
