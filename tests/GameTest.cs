using System;
using System.IO;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>
/// Each test starts a clean world at the loader with its own PlayerPrefs file, through the start's
/// own builders, and drives it as the program does.
/// </summary>
public abstract class GameTest : IDisposable
{
    protected readonly string prefs = Path.Combine(Path.GetTempPath(), "prefs-" + Guid.NewGuid().ToString("N"));

    protected GameTest()
    {
        Runner.Start(prefs);
        UnityEngine.Random.seed = 7;
        GnatMisc.random = new System.Random(7);
        Runner.Frames(2);
    }

    public void Dispose()
    {
        Assert.Empty(Engine.errors);
        File.Delete(prefs);
    }

    /// <summary>Restarts the program on the same PlayerPrefs file.</summary>
    protected void Restart()
    {
        Runner.Start(prefs);
        Runner.Frames(2);
    }

    protected static void Ok(string error) { Assert.Null(error); }

    protected static bool Shown(string name) { GameObject go = Runner.Find(name); return go != null && go.activeInHierarchy; }

    /// <summary>From the menu, normal mode, the selected car, into a race past the tutorial.</summary>
    protected static void Race()
    {
        Ok(Runner.Call("MenuController", "Play"));
        Runner.Wait(0.5f);
        Ok(Runner.Tap("ModeNormal"));
        Ok(Runner.Call("MenuController", "StartGame"));
        Runner.Frames(2);
        if (Shown("Tutorial")) Ok(Runner.Call("InGameMenu", "CloseTutorial"));
    }

    protected static CarBehaviour Player { get { return GameManager.instance.playerCarBehaviour; } }
}
