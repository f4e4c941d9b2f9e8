/*
 * Drives the game from outside: Start registers the levels once, resets the engine and loads level
 * 0. Every action then runs fixed frames of 1/30 second through Engine.Frame. Input goes in as a
 * delegate run inside one frame, or as queued touches and keys. After each frame ShowLevel prints
 * a line if the loaded level has changed. Find and Receiver locate objects and methods by name for
 * taps and calls, and State builds a text snapshot from the game's instance singletons.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Text;
using UnityEngine;

/// <summary>
/// Plays the engine's part: starts at the loader, runs frames at a steady 30 a second of game time,
/// and between frames presses, calls, swipes and keys as a player would.
/// </summary>
public static class Runner
{
    public const int FramesPerSecond = 30;
    /// <summary>
    /// Keeps registration to the first Start call, so a restart only resets the engine.
    /// </summary>
    private static bool registered;
    /// <summary>
    /// -1 matches no level, so the first level loaded is always printed.
    /// </summary>
    private static int shownLevel = -1;

    /// <summary>A clean world at the loader, keeping PlayerPrefs in the given file, or the default one.</summary>
    public static void Start(string prefsPath = null)
    {
        if (!registered)
        {
            Levels.Register();
            Engine.KeepStatics(typeof(GameSettings).Assembly, typeof(Everyplay).Assembly);
            registered = true;
        }
        Engine.Reset();
        // The prefs path is set after the reset and before the loader level is loaded.
        if (prefsPath != null) PlayerPrefs.path = prefsPath;
        // Cleared again so a restart prints level 0 even if level 0 was last shown.
        shownLevel = -1;
        Engine.LoadLevel(0);
        ShowLevel();
    }

    private static void ShowLevel()
    {
        if (Engine.loadedLevel == shownLevel) return;
        shownLevel = Engine.loadedLevel;
        Engine.Print("-- level " + shownLevel + " (" + Levels.levelNames[shownLevel] + ")");
    }

    public static void Frames(int count)
    {
        for (int i = 0; i < count; i++) Frame(null);
    }

    /// <summary>One frame, with what the UI delivers in it.</summary>
    private static void Frame(Action ui)
    {
        Engine.Frame(1f / FramesPerSecond, ui);
        ShowLevel();
    }

    /// <summary>
    /// Seconds are rounded to whole frames: 0.5 s runs 15 frames, and anything under 1/60 s runs
    /// none.
    /// </summary>
    public static void Wait(float seconds) { Frames((int)Math.Round(seconds * FramesPerSecond)); }

    /// <summary>The live scene object of that name, an active one first.</summary>
    public static GameObject Find(string name)
    {
        // Among objects that share a name, an active one wins; otherwise the first inactive one is
        // returned, which Tap then rejects.
        List<GameObject> named = Engine.SceneObjects().FindAll(g => g.name == name);
        return named.FirstOrDefault(g => g.activeInHierarchy) ?? named.FirstOrDefault();
    }

    private static MethodInfo Receiver(GameObject go, string method)
    {
        foreach (MonoBehaviour script in go.GetComponents<MonoBehaviour>())
        {
            // The loop walks from the script's type up to MonoBehaviour. DeclaredOnly at each step
            // means private methods of base classes are found too. The first method with that name
            // and at most one parameter is taken.
            for (Type t = script.GetType(); t != typeof(MonoBehaviour); t = t.BaseType)
            {
                MethodInfo m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
                    .FirstOrDefault(x => x.Name == method && x.GetParameters().Length <= 1);
                if (m != null) return m;
            }
        }
        return null;
    }

    /// <summary>A press as the UI kit delivers it: the object is selected, then pressed and released.</summary>
    public static string Tap(string name)
    {
        GameObject go = Find(name);
        if (go == null || !go.activeInHierarchy) return "no object " + name + " on the screen";
        Frame(delegate
        {
            // The selection is set inside the frame. OnPress is sent, true then false, only when
            // some script has a receiver for it.
            UICamera.selectedObject = go;
            if (Receiver(go, "OnPress") != null)
            {
                go.SendMessage("OnPress", true);
                go.SendMessage("OnPress", false);
            }
        });
        return null;
    }

    /// <summary>What a button bound to the method sends; the argument is read as the method's parameter type.</summary>
    public static string Call(string name, string method, string argument = null)
    {
        GameObject go = Find(name);
        if (go == null) return "no object " + name;
        MethodInfo m = Receiver(go, method);
        if (m == null) return name + " has no method " + method;
        object value = null;
        ParameterInfo[] ps = m.GetParameters();
        if (ps.Length == 1)
        {
            // A one-parameter method needs an argument; without one, the method's parameter type
            // is reported instead.
            if (argument == null) return method + " takes a " + ps[0].ParameterType.Name;
            Type type = ps[0].ParameterType;
            // Enum names are matched with case sensitivity. Other types go through
            // invariant-culture conversion, so "1.5" becomes 1.5 for a float. Bad input throws an
            // exception that Program turns into a message.
            value = type.IsEnum ? Enum.Parse(type, argument) : Convert.ChangeType(argument, type, CultureInfo.InvariantCulture);
        }
        // For a method with no parameter, value stays null.
        Frame(delegate { go.SendMessage(method, value); });
        return null;
    }

    /// <summary>One finger over three frames: it goes down mid-screen, moves a quarter screen, and lifts.</summary>
    public static void Swipe(string direction)
    {
        // On an 800 by 600 screen the swipe starts at (400, 300), and "left" moves it by (-200,
        // 0).
        Vector2 start = new Vector2(Screen.width / 2f, Screen.height / 2f);
        Vector2 delta;
        switch (direction)
        {
            case "left": delta = new Vector2(-Screen.width / 4f, 0); break;
            case "right": delta = new Vector2(Screen.width / 4f, 0); break;
            case "up": delta = new Vector2(0, Screen.height / 4f); break;
            // Any word other than the three above counts as down; Program has already rejected
            // other words.
            default: delta = new Vector2(0, -Screen.height / 4f); break;
        }
        // Three touch frames are queued, one for each of the three frames run below: finger down,
        // moved, lifted.
        Engine.touchFrames.Enqueue(new[] { new Touch { fingerId = 0, position = start, phase = TouchPhase.Began } });
        Engine.touchFrames.Enqueue(new[] { new Touch { fingerId = 0, position = start + delta, deltaPosition = delta, phase = TouchPhase.Moved } });
        Engine.touchFrames.Enqueue(new[] { new Touch { fingerId = 0, position = start + delta, phase = TouchPhase.Ended } });
        Frames(3);
    }

    public static void Key(KeyCode key)
    {
        Engine.keysDown.Add(key);
        Frames(1);
    }

    public static string Answer(bool yes)
    {
        // Stays true only if the dialog manager reports an open dialog that took the answer.
        bool open = true;
        Frame(delegate { open = DialogManager.Answer(yes); });
        return open ? null : "no dialog is open";
    }

    /// <summary>
    /// Two decimals with a dot, whatever the machine's culture.
    /// </summary>
    private static string Number(float f) { return f.ToString("0.00", CultureInfo.InvariantCulture); }

    /// <summary>The level's panels on screen, by name.</summary>
    public static string Panels() { return string.Join(", ", Levels.panels.Where(p => p != null && p.activeInHierarchy).Select(p => p.name)); }

    /// <summary>What the screen shows, and the player's car in a race.</summary>
    public static string State()
    {
        StringBuilder s = new StringBuilder();
        int level = Engine.loadedLevel;
        s.AppendLine("level " + level + " (" + Levels.levelNames[level] + "), time " + Number(Time.time) + " s, timeScale " + Time.timeScale);
        s.AppendLine("panels: " + Panels());
        List<GameObject> scene = Engine.SceneObjects().FindAll(g => g.activeInHierarchy);
        // Only enabled labels on active objects are listed. Newlines show as " / ", and a colour
        // is printed only when it is not white.
        s.AppendLine("labels: " + string.Join(" | ", scene.Select(g => g.GetComponent<UILabel>()).Where(l => l != null && l.enabled)
            .Select(l => l.name + " \"" + l.text.Replace("\n", " / ") + "\"" + (l.color == Color.white ? "" : " (" + l.color + ")"))));
        s.AppendLine("sprites: " + string.Join(", ", scene.Select(g => g.GetComponent<UISprite>()).Where(u => u != null && u.enabled)
            .Select(u => u.name + " " + Number(u.fillAmount))));
        Camera camera = Camera.main;
        if (camera != null) s.AppendLine("camera: " + camera.transform.position + ", fov " + Number(camera.fieldOfView) + ", aspect " + Number(camera.aspect));
        GameSettings settings = GameSettings.instance;
        if (settings != null)
        {
            s.AppendLine("settings: car " + settings.selectedCar + ", mode " + settings.selectedMode + ", cash " + settings.cash
                + ", protections " + settings.crashProtections + " bought + " + settings.crashProtectionsFromMode + " from the mode, music "
                + (settings.muteMusic ? "muted" : "on") + " (volume " + settings.GetComponent<AudioSource>().volume + "), sound " + (settings.muteSFX ? "muted" : "on"));
        }
        MenuController menu = MenuController.instance;
        if (menu != null)
        {
            // The car row is looked up in the menu's cars by GameSettings' selected car, and
            // reports the Body child's current material name.
            CarsSetup car = menu.cars[settings.selectedCar];
            s.AppendLine("car: " + car.name + ", " + (car.isLocked ? "locked" : "unlocked") + ", paint " + car.materialIdx + ", body " + car.car.FindChild("Body").renderer.material.name
                + ", lock " + (menu.lockCar.activeSelf ? "shown" : "hidden") + ", play button " + (menu.buttonPlayLabel.transform.parent.gameObject.activeSelf ? "shown" : "hidden"));
        }
        GameManager game = GameManager.instance;
        if (game != null && game.playerCarBehaviour != null)
        {
            CarBehaviour p = game.playerCarBehaviour;
            s.AppendLine("player: lane " + p.currentTrack + ", x " + Number(p.transform.position.x) + ", y " + Number(p.transform.position.y) + ", z " + Number(p.transform.position.z)
                + ", speed " + Number(p.speed) + ", fuel " + Number(p.fuel) + ", nitro " + Number(p.nitroLeft) + ", magnet " + Number(p.magnetLeft)
                + ", busted " + Number(p.bustedProgress) + ", dead " + (p.dead ? "yes" : "no") + (game.blinking ? ", blinking" : ""));
            // The race line reads the game manager, menu, police, road, curvature and audio
            // singletons.
            s.AppendLine("race: coins " + game.coins + " (x" + game.coinMultiplayer + "), score " + InGameMenu.instance.totalScore + ", police " + PoliceManager.instance.activePolice.Count
                + ", road ahead to z " + Number(StraightEndlessGenerator.currentNodePosition) + ", curve " + Number(CurvatureManager.instance.offset.x)
                + ", engine sound " + (AudioSingleton.instance.EngineSound.isPlaying ? "playing" : "stopped") + " at volume " + AudioSingleton.instance.EngineSound.volume);
        }
        // TrimEnd drops the last line break.
        return s.ToString().TrimEnd();
    }
}
