/*
 * Boots the program again and checks the loader: the splash fills the screen, the menu loads as
 * level 1 with the settings and menu up, and starting a game loads level 2 with the same settings
 * object.
 */
using UnityEngine;
using Xunit;

public class LoaderTests : GameTest
{
    [Fact]
    public void BootKeepsTheSettingsAndOpensTheMenu()
    {
        // The constructor has already run two frames, so starting again lets the splash be read
        // before any further frame.
        Runner.Start(prefs);
        Rect splash = Runner.Find("Splash").GetComponent<GUITexture>().pixelInset;
        Assert.Equal((Screen.width, Screen.height), ((int)splash.width, (int)splash.height));
        Runner.Frames(1);
        Assert.Equal(1, Engine.loadedLevel);
        Assert.Equal(SleepTimeout.NeverSleep, Screen.sleepTimeout);
        GameSettings settings = GameSettings.instance;
        Assert.NotNull(settings);
        Assert.NotNull(MenuController.instance);
        Ok(Runner.Call("MenuController", "StartGame"));
        Runner.Frames(1);
        Assert.Equal(2, Engine.loadedLevel);
        Assert.Same(settings, GameSettings.instance);
        Assert.NotNull(NextpeerController.instance);
    }
}
