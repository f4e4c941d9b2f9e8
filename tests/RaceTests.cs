/*
 * Plays whole races end to end: the menu is driven through Runner calls and taps, objects are
 * spawned relative to the player's lane and z, and the tests check scores, labels, panels, police
 * pressure, pickups, continues and per-mode tuning. The helpers form a fixed order: Start enters a
 * race from the menu, Clear then strips generated content and, if asked, police, and Calm combines
 * the two so a test spawns only what it places. Put, Police and Mob place objects by lane offset
 * from Player.currentTrack and distance ahead, and Crash drives into a barricade and waits for the
 * continue panel.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class RaceTests : GameTest
{
    /// <summary>The x of the lane that many lanes to the player's right.</summary>
    private static float Lane(int offset) { return StraightEndlessGenerator.TrackX(Player.currentTrack + offset); }

    /// <summary>A copy of the prefab in a lane beside the player's, dz ahead of him.</summary>
    private static GameObject Put(GameObject prefab, int lanes, float dz)
    {
        // The copy stands on the ground at y = 0 in the lane's centre.
        return (GameObject)Object.Instantiate(prefab, new Vector3(Lane(lanes), 0, Player.transform.position.z + dz), Quaternion.identity);
    }

    /// <summary>
    /// Spawns a police car beside or ahead of the player, lanes away from his lane, dz ahead.
    /// </summary>
    private static GameObject Police(int lanes, float dz)
    {
        GameObject police = Put(PoliceManager.instance.policePrafabs[0], lanes, dz);
        // Put only sets the position; the police behaviour needs its lane index set to match, or
        // its lane logic would start from the wrong track.
        police.GetComponent<PoliceBehaviour>().currentTrack = Player.currentTrack + lanes;
        return police;
    }

    /// <summary>The road's traffic car that a road piece carries.</summary>
    private static GameObject TrafficCar(StraightEndlessGenerator.Segment piece) { return piece.gameObject.transform.FindChild("TrafficCar").gameObject; }

    /// <summary>A copy of the road's traffic car, pacing the player when moving.</summary>
    private static GameObject Mob(int lanes, float dz, bool moving)
    {
        // Copies the traffic car carried by the first segment prefab of the road.
        GameObject mob = Put(TrafficCar(Runner.Find("Road").GetComponent<StraightEndlessGenerator>().segmentPrefabList[0]), lanes, dz);
        // Clear deactivates the traffic car on every segment prefab, and Instantiate keeps that
        // inactive state, so the copy is switched on here.
        mob.SetActive(true);
        // A moving mob matches the player's speed and so holds its distance; a still one is met
        // head-on.
        mob.rigidbody.velocity = new Vector3(0, 0, moving ? Player.speed : 0);
        return mob;
    }

    /// <summary>
    /// Index into the collectables list; the pickup test shows 0 as a coin, 1 a money pack, 2
    /// nitro, 3 magnet, 4 fuel and 5 double coins.
    /// </summary>
    private static GameObject Prefab(int pickup) { return CollectablesGenerator.instance.collectables[pickup].prefab; }

    private static string Label(string name) { return Runner.Find(name).GetComponent<UILabel>().text; }

    /// <summary>From the menu into a race in the mode of that button, past the tutorial.</summary>
    private static void Start(string mode)
    {
        Ok(Runner.Call("MenuController", "Play"));
        // The half second lets the mode selection screen appear before the mode button is tapped.
        Runner.Wait(0.5f);
        Ok(Runner.Tap(mode));
        Ok(Runner.Call("MenuController", "StartGame"));
        Runner.Frames(2);
        // The tutorial only shows on the first start, so it is closed only when visible.
        if (Shown("Tutorial")) Ok(Runner.Call("InGameMenu", "CloseTutorial"));
    }

    /// <summary>The police wrecked and kept away, no more road content or traffic, nothing ahead; steering free.</summary>
    private static void Clear(bool police = true)
    {
        StraightEndlessGenerator road = Runner.Find("Road").GetComponent<StraightEndlessGenerator>();
        // Switching off every generator stops new pieces from bringing barricades, pickups,
        // crates, passers-by or ramps.
        road.generateBarricades = road.generateCollectables = road.generateObstacles = road.generatePasserby = road.generateRamps = false;
        // Traffic cars come from the segment prefabs, so they are disabled on the prefabs
        // themselves and later pieces carry none.
        foreach (StraightEndlessGenerator.Segment piece in road.segmentPrefabList) TrafficCar(piece).SetActive(false);
        if (police)
        {
            // maxPolice 0 keeps new police from spawning after the current ones are wrecked.
            PoliceManager.instance.maxPolice = 0;
            foreach (GameObject car in PoliceManager.instance.activePolice.ToArray()) car.GetComponent<PoliceBehaviour>().Die();
        }
        foreach (GameObject go in Engine.SceneObjects())
        {
            // Content already spawned is matched by tag or by pickup and obstacle components and
            // destroyed.
            if (go.tag == "PoliceBaricade" || go.tag == "Mob" || go.tag == "Fence" || go.tag == "Passerby" || go.tag == "Ramp"
                || go.GetComponent<CollectableBehaviour>() != null || go.GetComponent<ObstacleBehaviour>() != null) Object.Destroy(go);
        }
        // The wait lets the deferred destroys and the police deaths take effect before a test
        // spawns its own objects.
        Runner.Wait(1.5f);
    }

    private static void Calm(string mode = "ModeNormal")
    {
        Start(mode);
        Clear();
    }

    /// <summary>Into a barricade; the continue panel comes 2 s later.</summary>
    private static void Crash()
    {
        // Lane offset 0 and 8 units ahead puts the barricade straight in the player's path.
        Put(BarricadeGenerator.instance.policePrefab, 0, 8);
        Runner.Wait(2.5f);
    }

    [Fact]
    public void StartPaintsTheChosenCarInTheModeAndShowsTheTutorialOnce()
    {
        GameSettings settings = GameSettings.instance;
        // Pro mode must be unlocked before its button can start a race.
        settings.UnlockMode(GameSettings.GameModes.modePro);
        Ok(Runner.Call("MenuController", "Play"));
        Runner.Wait(0.5f);
        Ok(Runner.Tap("ModePro"));
        // Swiping right on the car screen picks the next car, which is unlocked before starting,
        // so the paint checked below is that car's.
        Runner.Swipe("right");
        Ok(Runner.Call("MenuController", "UnlockCar"));
        Ok(Runner.Call("MenuController", "StartGame"));
        Runner.Frames(2);
        Assert.True(Shown("Tutorial"));
        float z = Player.transform.position.z;
        Runner.Wait(1);
        // While the tutorial shows, time is frozen and the player does not move.
        Assert.Equal(0f, Time.timeScale);
        Assert.Equal(z, Player.transform.position.z);
        Ok(Runner.Call("InGameMenu", "CloseTutorial"));
        Runner.Wait(1);
        Material body = Player.transform.FindChild("Body").renderer.material;
        Assert.Same(settings.materials[settings.selectedMaterial], body);
        Assert.StartsWith("Car1Paint", body.name);
        Assert.InRange(Player.speed, 33.5f, 34.5f);
        Assert.InRange(Player.fuel, 0.7f, 0.8f);
        Assert.True(Shown("Game"));
        // The speed meter fills as speed out of 60 and the fuel meter as fuel out of 0.8.
        Assert.Equal(Player.speed / 60f, Runner.Find("SpeedMeter").GetComponent<UISprite>().fillAmount, 0.01f);
        Assert.Equal(Player.fuel / 0.8f, Runner.Find("FuelMeter").GetComponent<UISprite>().fillAmount, 0.01f);
        Assert.Equal(GameManager.instance.coins.ToString(), Label("CoinsLabel"));
        Ok(Runner.Call("InGameMenu", "Restart"));
        Runner.Frames(2);
        // After a restart the tutorial is not shown again and time runs at normal speed.
        Assert.False(Shown("Tutorial"));
        Assert.Equal(1f, Time.timeScale);
    }

    [Fact]
    public void RoadKeepsComingWithContentAheadAndGoesBehind()
    {
        Race();
        // Police are removed and crash protection turned on so the player survives all 40 seconds
        // of driving.
        PoliceManager.instance.maxPolice = 0;
        foreach (GameObject car in PoliceManager.instance.activePolice.ToArray()) car.GetComponent<PoliceBehaviour>().Die();
        GameManager.instance.crashProtection = true;
        float curve = CurvatureManager.instance.offset.x;
        Transform road = Runner.Find("Road").transform;
        HashSet<string> seen = new HashSet<string>();
        for (int i = 0; i < 40; i++)
        {
            Runner.Wait(1);
            float z = Player.transform.position.z;
            List<float> pieces = road.Cast<Transform>().Select(t => t.position.z).ToList();
            // Every second, road pieces must reach more than 200 units ahead and none may trail
            // more than 200 behind.
            Assert.True(pieces.Max() > z + 200);
            Assert.True(pieces.Min() > z - 200);
            foreach (GameObject go in Engine.SceneObjects().Where(g => g.transform.position.z > z + 50))
            {
                CollectableBehaviour pickup = go.GetComponent<CollectableBehaviour>();
                // Objects more than 50 ahead are recorded by pickup type, "crate" for obstacles,
                // or their tag otherwise.
                seen.Add(pickup != null ? pickup.type.ToString() : go.GetComponent<ObstacleBehaviour>() != null ? "crate" : go.tag);
            }
        }
        // The first set is the superset: each listed kind must have appeared ahead at least once
        // during the run.
        Assert.Subset(seen, new HashSet<string> { "PoliceBaricade", "Fence", "Passerby", "crate", "Ramp", "cash", "nitro", "fuel" });
        Assert.NotEqual(curve, CurvatureManager.instance.offset.x);
        // The asphalt shader's _Dist value follows the curvature manager's distance parameter.
        Assert.Equal(CurvatureManager.instance.Parameters.Distance, road.GetChild(0).FindChild("Asphalt").renderer.material.GetFloat("_Dist"));
        Assert.False(Player.dead);
    }

    [Fact]
    public void SwipesChangeOneLaneEachAfterTheStartAndDownBrakes()
    {
        Race();
        // A swipe right after Race already moves one lane, from the starting lane to lane 2.
        Runner.Swipe("left");
        Assert.Equal(2, Player.currentTrack);
        Clear();
        Runner.Swipe("left");
        Assert.Equal(1, Player.currentTrack);
        Runner.Swipe("right");
        Assert.Equal(2, Player.currentTrack);
        Runner.Swipe("right");
        // Two swipes right from lane 2 end on lane 3, the last of the 4 lanes; the extra swipe is
        // ignored.
        Runner.Swipe("right");
        Assert.Equal(3, Player.currentTrack);
        Runner.Wait(1);
        // After a second the car has steered to within 0.1 of the lane's x.
        Assert.Equal(StraightEndlessGenerator.TrackX(3), Player.transform.position.x, 1);
        Runner.Swipe("down");
        Assert.Equal(3, Player.currentTrack);
        // A downward swipe keeps the lane and brakes below 95% of the mode's base speed.
        Assert.True(Player.speed < 0.95f * GameManager.instance.speed);
    }

    [Fact]
    public void PickupsPayCoinsFuelNitroMagnetAndDoubleCoins()
    {
        Calm();
        GameManager game = GameManager.instance;
        Put(Prefab(0), 0, 8);
        // A coin two lanes away stays out of reach until the magnet pulls it in.
        GameObject side = Put(Prefab(0), -2, 8);
        Runner.Wait(0.5f);
        Assert.Equal(1, game.coins);
        // Unity's bool conversion is true while the object still exists.
        Assert.True(side);
        Put(Prefab(1), 0, 8);
        Runner.Wait(0.5f);
        Assert.Equal(51, game.coins);
        Assert.Equal("Money Pack!\n+50", Label("InfoLabel"));
        Player.fuel = 0.2f;
        Put(Prefab(4), 0, 8);
        Runner.Wait(0.5f);
        // One fuel pickup adds 0.5, so 0.2 becomes 0.7; the second caps at 1.
        Assert.Equal(0.7f, Player.fuel, 0.01f);
        Put(Prefab(4), 0, 8);
        Runner.Wait(0.5f);
        Assert.Equal(1f, Player.fuel, 0.01f);
        Put(Prefab(3), 0, 8);
        Runner.Wait(1);
        Assert.True(Shown("MagnetIcon"));
        // With the magnet on, the side coin is pulled in and destroyed, adding one coin: 51
        // becomes 52.
        Assert.False(side);
        Assert.Equal(52, game.coins);
        Put(Prefab(5), 0, 8);
        Put(Prefab(0), 0, 16);
        Runner.Wait(1);
        Assert.True(Shown("DoubleCoinsIcon"));
        // The coin picked up under double coins pays 2, so 52 becomes 54.
        Assert.Equal(54, game.coins);
        Put(Prefab(2), 0, 8);
        Runner.Wait(0.5f);
        Assert.True(Shown("NitroIcon"));
        // Nitro raises speed to 1.6 times the base speed, compared to whole units.
        Assert.Equal(1.6f * game.speed, Player.speed, 0);
        Runner.Wait(1);
        Assert.True(Camera.main.fieldOfView > 65);
        Runner.Wait(3);
        // Double coins has ended by now, so the last coin pays 1 and gives 55.
        Assert.False(Shown("DoubleCoinsIcon"));
        Put(Prefab(0), 0, 8);
        Runner.Wait(0.5f);
        Assert.Equal(55, game.coins);
    }

    [Fact]
    public void PoliceCarsPaceThePlayerAndBustTheCarBesideThem()
    {
        Start("ModeNormal");
        // Police stay in this test, so Clear(false) only removes content.
        Clear(false);
        GameObject police = PoliceManager.instance.activePolice[0];
        Runner.Wait(5);
        // After 5 s the first police car holds 0.5 to 1.5 units ahead of the player.
        Assert.InRange(police.transform.position.z - Player.transform.position.z, 0.5f, 1.5f);
        Assert.Equal(2, PoliceManager.instance.activePolice.Count);
        // Police beside the player fill the busted meter, here to between 0.5 and 0.9 after 5 s.
        Assert.InRange(Player.bustedProgress, 0.5f, 0.9f);
        Assert.True(Shown("BustedIcon"));
        PoliceManager.instance.maxPolice = 0;
        foreach (GameObject car in PoliceManager.instance.activePolice.ToArray()) car.GetComponent<PoliceBehaviour>().Die();
        Runner.Wait(3);
        // Without police beside him the meter drains back to 0 and the icon hides.
        Assert.Equal(0f, Player.bustedProgress);
        Assert.False(Shown("BustedIcon"));
        // On the edge lane, blocked ahead and in the lane beside, a police car stays where it is.
        PoliceBehaviour edge = Police(-2, 20).GetComponent<PoliceBehaviour>();
        Mob(-2, 27, true);
        Mob(-1, 27, true);
        Runner.Frames(3);
        // Blocked ahead in its own lane and in the only lane beside it, the police car stays on
        // lane 0 and reports itself blocked.
        Assert.Equal((0, true), (edge.currentTrack, edge.blocked));
        edge.Die();
        Police(1, 0);
        // A police car kept beside the player for 9 s fills the meter and ends the run as busted.
        Runner.Wait(9);
        Assert.True(Shown("Continue"));
        Assert.Equal("You are busted!", Label("CrashCause"));
    }

    [Fact]
    public void CrashesScoreWreckAndEndTheRun()
    {
        Calm();
        InGameMenu menu = InGameMenu.instance;
        Put(RampGenerator.instance.rampPrefab, 0, 10);
        Runner.Wait(0.6f);
        // Driving over a ramp lifts the player above 0.5 and pays 20 extra score.
        Assert.True(Player.transform.position.y > 0.5f);
        Assert.Equal("Jump!\n+20", Label("InfoLabel"));
        Assert.Equal(20, menu.playerScore.extraScore);
        Runner.Wait(1.5f);
        Assert.Equal(0f, Player.transform.position.y);
        GameObject walker = Put(PasserbyGenerator.instance.passerbyPrefab.gameObject, 0, 10);
        GameObject crate = Put(ObstacleGenerator.instance.obstaclePrefab, 0, 20);
        GameObject fence = Put(BarricadeGenerator.instance.fencePrefab[0], 0, 30);
        Runner.Wait(1.5f);
        // The passer-by 10 ahead is hit and counted, with 200 shown on the info label.
        Assert.Equal(1, menu.playerScore.pedestrinasKilled);
        Assert.Equal("Pedestrian Down!\n+200", Label("InfoLabel"));
        Assert.True(walker.GetComponent<PasserbyBehaviour>().particle.gameObject.activeSelf);
        // The crate's first child gets pushed into motion by the hit.
        Assert.True(crate.transform.GetChild(0).rigidbody.velocity.magnitude > 0);
        // A fence that is driven through is dropped to y = -0.3.
        Assert.Equal(-0.3f, fence.transform.position.y);
        GameObject police = Police(1, 0);
        Runner.Wait(0.3f);
        // Steering into the police car beside him wrecks it for 500 without killing the player;
        // sparks play on the right.
        Runner.Swipe("right");
        Runner.Wait(0.5f);
        Assert.True(police.GetComponent<PoliceBehaviour>().dead);
        Assert.Equal("Police Down!\n+500", Label("InfoLabel"));
        Assert.True(Player.sparksPrefabRight.particleSystem.isPlaying);
        Assert.False(Player.dead);
        GameObject mob = Mob(-1, 0, true);
        // The same happens to a moving traffic car on the left, worth 200.
        Runner.Swipe("left");
        Runner.Wait(0.5f);
        Assert.True(mob.GetComponent<MobBehaviour>().killed);
        Assert.Equal("Vehicle Wracked!\n+200", Label("InfoLabel"));
        Assert.False(Player.dead);
        // A police car 4.5 ahead in the player's own lane ends the run as a crash.
        Police(0, 4.5f);
        Runner.Wait(2.5f);
        Assert.True(Player.dead);
        Assert.True(Shown("Continue"));
        Assert.Equal("You've crashed!", Label("CrashCause"));
    }

    [Fact]
    public void ContinueSpendsTheModeProtectionThenABoughtOneThenOffersAVideo()
    {
        Calm();
        GameSettings settings = GameSettings.instance;
        // One bought protection is set; the mode adds one of its own, hence the label 2.
        settings.crashProtections = 1;
        Crash();
        Assert.True(Shown("Continue"));
        Assert.Equal("You've crashed!", Label("CrashCause"));
        Assert.Equal("2", Label("CrashProtections"));
        // A crate beside the player is placed to check that Respawn clears objects around him.
        GameObject crate = Put(ObstacleGenerator.instance.obstaclePrefab, 1, 0);
        Ok(Runner.Call("InGameMenu", "Respawn"));
        // The first respawn spends the mode's protection before any bought one.
        Assert.Equal((0, 1), (settings.crashProtectionsFromMode, settings.crashProtections));
        Assert.False(crate);
        Assert.False(Player.dead);
        Assert.True(GameManager.instance.blinking);
        Runner.Wait(0.3f);
        Assert.Equal(1f, Time.timeScale);
        // After respawning the player blinks: the body renderer is switched off part of the time.
        Assert.False(Player.transform.FindChild("Body").renderer.enabled);
        Runner.Wait(2);
        Crash();
        Ok(Runner.Call("InGameMenu", "Respawn"));
        // The second respawn spends the bought protection.
        Assert.Equal((0, 0), (settings.crashProtectionsFromMode, settings.crashProtections));
        Runner.Wait(2);
        Crash();
        Ok(Runner.Call("InGameMenu", "Respawn"));
        // With none left, Respawn offers the buy-or-watch panel and the player stays dead.
        Assert.True(Shown("BuyWatch"));
        Assert.True(Player.dead);
        Ok(Runner.Call("InGameMenu", "watchAD"));
        Assert.True(Shown("Game"));
        Assert.False(Player.dead);
        Runner.Wait(2);
        Crash();
        Ok(Runner.Call("InGameMenu", "Respawn"));
        // With no video available, watching leaves the player dead and shows the no-ads panel,
        // whose close returns to Continue.
        AdColony.noVideo = true;
        Ok(Runner.Call("InGameMenu", "watchAD"));
        Assert.True(Shown("NoAds") && Player.dead);
        Ok(Runner.Call("InGameMenu", "CloseVideoNotAvailable"));
        Assert.True(Shown("Continue"));
        // After the continues, the police come again.
        AdColony.noVideo = false;
        Ok(Runner.Call("InGameMenu", "watchAD"));
        // Police are allowed again and must spawn within 6 s of the video continue.
        PoliceManager.instance.maxPolice = 3;
        Runner.Wait(6);
        Assert.NotEmpty(PoliceManager.instance.activePolice);
    }

    [Fact]
    public void SummaryShowsTheRunBanksTheCoinsAndLeadsOn()
    {
        Calm();
        Crash();
        Ok(Runner.Call("InGameMenu", "Respawn"));
        Runner.Wait(2);
        InGameMenu menu = InGameMenu.instance;
        Put(RampGenerator.instance.rampPrefab, 0, 10);
        Runner.Wait(2);
        Put(PasserbyGenerator.instance.passerbyPrefab.gameObject, 0, 10);
        Put(Prefab(1), 0, 20);
        Police(1, 0);
        Runner.Wait(1);
        Runner.Swipe("right");
        while (GameManager.instance.gameTime < 65) Runner.Frames(1);
        Crash();
        Ok(Runner.Call("InGameMenu", "GameOver"));
        int limbs = menu.playerScore.limbsDetached;
        Assert.InRange(limbs, 1, 3);
        Assert.True(Shown("Summary"));
        Assert.Equal("01:07", Label("SummaryScoreTime"));
        Assert.Equal("1", Label("SummaryScoreWrecked"));
        // Blood is 2 liters per detached limb plus 4.
        Assert.Equal(limbs * 2 + 4 + " liters", Label("SummaryScoreBlood"));
        Assert.Equal(limbs.ToString(), Label("SummaryScoreLimbs"));
        // Extra score 720 is the jump's 20, the pedestrian's 200 and the police car's 500.
        Assert.Equal("720", Label("SummaryScoreExtra"));
        // The total adds 10 per limb and one point per second of the 67 s run.
        Assert.Equal((720 + limbs * 10 + 67).ToString(), Label("SummaryScoreTotal"));
        // The money pack's 50 coins are banked as cash at game over; closing the summary does not
        // bank them again.
        Assert.Equal(50, GameSettings.instance.cash);
        Assert.Equal("50", Label("TotalCash"));
        Ok(Runner.Call("InGameMenu", "CloseModes"));
        Assert.Equal(50, GameSettings.instance.cash);
        // Leaving the summary gives the mode's one protection back.
        Assert.Equal(1, GameSettings.instance.crashProtectionsFromMode);
        Ok(Runner.Call("InGameMenu", "OpenShop"));
        Assert.True(Shown("Shop") && !Shown("Summary"));
        Ok(Runner.Call("InGameMenu", "LeaveShop"));
        Ok(Runner.Call("InGameMenu", "OpenSettings"));
        Assert.True(Shown("Settings") && !Shown("Summary"));
        Ok(Runner.Call("InGameMenu", "CloseSettings"));
        Assert.True(Shown("Summary") && !Shown("Shop") && !Shown("Settings"));
        Ok(Runner.Call("InGameMenu", "Restart"));
        Runner.Frames(2);
        // Restart builds a new menu instance rather than reusing the old one.
        Assert.NotSame(menu, InGameMenu.instance);
        Assert.True(Shown("Game") && !Player.dead);
        Assert.Equal(1f, Time.timeScale);
        Ok(Runner.Call("InGameMenu", "LoadMainMenu"));
        Runner.Frames(1);
        // The main menu is level 1.
        Assert.Equal(1, Engine.loadedLevel);
    }

    [Fact]
    public void PauseFreezesTheRunAndReplaysShowTheLastRecording()
    {
        Calm();
        Put(RampGenerator.instance.rampPrefab, 0, 10);
        GameObject police = Police(1, 0);
        Runner.Wait(2);
        Ok(Runner.Call("InGameMenu", "Pause"));
        float z = Player.transform.position.z, fuel = Player.fuel, busted = Player.bustedProgress;
        // 40 s of waiting while paused must change nothing: position, fuel and busted progress all
        // stay put.
        Runner.Wait(40);
        Assert.Equal(0f, Time.timeScale);
        Assert.Equal((z, fuel, busted), (Player.transform.position.z, Player.fuel, Player.bustedProgress));
        Assert.True(busted > 0 && !Player.dead);
        Assert.True(Shown("Pause") && !Shown("Game"));
        Assert.Equal("00:03", Label("PauseScoreTime"));
        // The pause panel shows the ramp's 20 extra score.
        Assert.Equal("20", Label("PauseScoreExtra"));
        // Pausing also pauses the Everyplay recording.
        Assert.True(Everyplay.IsPaused());
        Ok(Runner.Call("InGameMenu", "LaunchHelp1"));
        Ok(Runner.Call("InGameMenu", "LaunchHelp2"));
        // Opening help 2 from help 1 hides both help 1 and the pause panel.
        Assert.True(Shown("Help2") && !Shown("Help1") && !Shown("Pause"));
        Ok(Runner.Call("InGameMenu", "CloseHelps"));
        Ok(Runner.Call("InGameMenu", "Resume"));
        Runner.Wait(0.5f);
        Assert.True(Player.transform.position.z > z + 10 && Player.fuel < fuel);
        Assert.Equal(1f, AudioSingleton.instance.EngineSound.volume);
        police.GetComponent<PoliceBehaviour>().Die();
        Assert.True(Shown("Game") && !Shown("Pause") && !Shown("Help2"));
        Assert.False(Everyplay.IsPaused());
        // Setting pause directly on the game manager stops fuel use without the pause menu.
        GameManager.instance.pause = true;
        fuel = Player.fuel;
        Runner.Wait(1);
        Assert.Equal(fuel, Player.fuel);
        GameManager.instance.pause = false;
        Crash();
        Ok(Runner.Call("InGameMenu", "GameOver"));
        Ok(Runner.Call("InGameMenu", "WatchReplay"));
        // The replay is the first recording and carries the run's stats: nothing wrecked, no
        // pedestrians, 20 extra.
        const string recording = "recording 1 (Vehicles Wrecked: 0, Pedestrians Killed: 0, Extra Scores: 20)";
        Assert.Equal("Everyplay: playing " + recording, Engine.log.Last());
        Ok(Runner.Call("InGameMenu", "SharingReplay"));
        Assert.Equal("Everyplay: share " + recording, Engine.log.Last());
    }

    [Fact]
    public void AchievementCountersOutliveARestart()
    {
        Calm();
        // Nitro lets the player wreck the police car and the still traffic car head-on, so each of
        // the four achievement counters gets one event.
        Player.UseNitro();
        Police(0, 4.5f);
        Runner.Wait(0.5f);
        Mob(0, 10, false);
        Runner.Wait(0.5f);
        Put(PasserbyGenerator.instance.passerbyPrefab.gameObject, 0, 10);
        Runner.Wait(0.5f);
        Put(RampGenerator.instance.rampPrefab, 0, 10);
        Runner.Wait(2);
        Restart();
        Race();
        InGameMenu menu = InGameMenu.instance;
        // Kills, car crashes, police crashes and jumps all stay at 1 after Restart and a new race.
        Assert.Equal((1, 1, 1, 1), (menu.achiveKills, menu.achiveCarCrashs, menu.achivePoliceCrashs, menu.achiveJumps));
    }

    [Fact]
    public void KeyTKillsEveryPedestrian()
    {
        Race();
        Put(PasserbyGenerator.instance.passerbyPrefab.gameObject, 1, 30);
        Put(PasserbyGenerator.instance.passerbyPrefab.gameObject, -1, 60);
        // Every passer-by in the scene is gathered, generated ones included, so all must be
        // killed.
        PasserbyBehaviour[] walkers = Object.FindObjectsOfType(typeof(PasserbyBehaviour)).Cast<PasserbyBehaviour>().ToArray();
        Assert.True(walkers.Length >= 2);
        Runner.Key(KeyCode.T);
        Assert.All(walkers, w => Assert.True(w.particle.gameObject.activeSelf));
    }

    [Fact]
    public void ModesTuneSpeedFuelNitroAndTheBustedRate()
    {
        string[] modes = { "ModeNormal", "ModeEasy", "ModeFun", "ModePro", "ModeChamp" };
        // Rows match the modes order; columns are start speed, start fuel, nitro time and
        // busted-rate multiplier.
        float[,] tuning = { { 25, 1, 4, 1 }, { 20, 3, 13, 0.5f }, { 22.5f, 2, 7, 0.7f }, { 32.5f, 0.8f, 3, 2 }, { 40, 0.5f, 2, 3 } };
        for (int i = 0; i < modes.Length; i++)
        {
            // The mode index is cast straight to the enum, so this loop depends on the enum
            // following the modes order.
            GameSettings.instance.UnlockMode((GameSettings.GameModes)i);
            Start(modes[i]);
            Assert.InRange(Player.speed, tuning[i, 0], tuning[i, 0] + 0.1f);
            Assert.InRange(Player.fuel, tuning[i, 1] - 0.01f, tuning[i, 1]);
            Clear();
            Police(1, 0);
            Runner.Frames(2);
            float busted = Player.bustedProgress;
            Runner.Frames(10);
            // One police car beside the player adds 0.05 per 10 frames times the mode's
            // multiplier; for Pro, 0.05 × 2 = 0.1.
            Assert.Equal(0.05f * tuning[i, 3], Player.bustedProgress - busted, 0.0001f);
            Player.UseNitro();
            Assert.Equal(tuning[i, 2], Player.nitroTime);
            Ok(Runner.Call("InGameMenu", "LoadMainMenu"));
            // Going back to the main menu resets the scene for the next mode's Start.
            Runner.Frames(2);
        }
    }

    [Fact]
    public void BustedMeterCountsTheCarsBesideAndFuelIsTheFirstCause()
    {
        Calm();
        PoliceBehaviour left = Police(-1, 0).GetComponent<PoliceBehaviour>(), right = Police(1, 0).GetComponent<PoliceBehaviour>();
        Runner.Frames(2);
        float busted = Player.bustedProgress;
        Runner.Frames(10);
        // Two police cars beside the player add 0.05 each per 10 frames, 0.1 in all.
        Assert.Equal(busted + 0.1f, Player.bustedProgress, 0.0001f);
        left.Die();
        Runner.Frames(1);
        busted = Player.bustedProgress;
        Runner.Frames(10);
        Assert.Equal(busted + 0.05f, Player.bustedProgress, 0.0001f);
        right.Die();
        Runner.Frames(1);
        busted = Player.bustedProgress;
        Runner.Frames(10);
        // With no car beside, the meter drains 0.1 per 10 frames and reaches 0 within a second.
        Assert.Equal(busted - 0.1f, Player.bustedProgress, 0.0001f);
        Runner.Wait(1);
        Assert.Equal(0f, Player.bustedProgress);
        Assert.False(Shown("BustedIcon"));
        Police(1, 0);
        Runner.Frames(2);
        Player.bustedProgress = 0.999f;
        // Both the busted meter and fuel are about to run out together; the crash cause reported
        // is fuel.
        Player.fuel = 0.0001f;
        Runner.Wait(2.5f);
        Assert.Equal("Out of fuel", Label("CrashCause"));
    }

    [Fact]
    public void RampsFromTheSideCrashUnlessBlinkingOrOnNitro()
    {
        Calm();
        GameObject ramp = RampGenerator.instance.rampPrefab;
        // Half a unit behind in the next lane, the ramp is reached only from the side by steering
        // into it.
        Put(ramp, 1, -0.5f);
        Runner.Swipe("right");
        Runner.Wait(2.5f);
        Assert.True(Player.dead);
        Assert.Equal("You've crashed!", Label("CrashCause"));
        Ok(Runner.Call("InGameMenu", "Respawn"));
        Runner.Wait(1.45f);
        // During the respawn blink, hitting a ramp from the side lifts the player instead of
        // crashing.
        Assert.True(GameManager.instance.blinking);
        Put(ramp, -1, -0.5f);
        Runner.Swipe("left");
        Runner.Wait(0.2f);
        Assert.True(Player.transform.position.y > 0);
        Runner.Wait(3);
        Player.UseNitro();
        Put(ramp, 1, -0.5f);
        Runner.Swipe("right");
        Runner.Wait(0.2f);
        // Nitro also turns a side hit into a jump.
        Assert.True(Player.transform.position.y > 0);
        Runner.Wait(2);
        Assert.False(Player.dead);
        // Two jumps at 20 each give 40 extra score.
        Assert.Equal(40, InGameMenu.instance.playerScore.extraScore);
    }

    [Fact]
    public void HeadOnHitsWreckOnNitroAndKillWithoutIt()
    {
        Calm();
        InGameMenu menu = InGameMenu.instance;
        Player.UseNitro();
        GameObject mob = Mob(0, 10, false);
        Runner.Wait(0.5f);
        PoliceBehaviour police = Police(0, 4.5f).GetComponent<PoliceBehaviour>();
        Runner.Wait(0.5f);
        GameObject barricade = Put(BarricadeGenerator.instance.policePrefab, 0, 10);
        Runner.Wait(0.5f);
        // On nitro, a still traffic car and a police car ahead are wrecked, and a barricade is
        // knocked down to y = -0.5, all without killing the player.
        Assert.True(mob.GetComponent<MobBehaviour>().killed && police.dead);
        Assert.Equal(-0.5f, barricade.transform.position.y);
        Assert.Equal((1, 1), (menu.playerScore.vehiclesWrecked, menu.playerScore.policeWrecked));
        Assert.False(Player.dead);
        // The 3 s wait outlasts normal mode's 4 s nitro time, so the next head-on hit kills.
        Runner.Wait(3);
        Player.shadow = null;
        Mob(0, 10, false);
        Runner.Wait(2.5f);
        Assert.True(Player.dead);
        Assert.True(Shown("Continue"));
    }

    [Fact]
    public void EasyAndFunModesRespawnWithoutSpendingProtections()
    {
        GameSettings settings = GameSettings.instance;
        settings.crashProtections = 1;
        foreach (string mode in new[] { "ModeEasy", "ModeFun" })
        {
            settings.UnlockMode(mode == "ModeEasy" ? GameSettings.GameModes.modeEasy : GameSettings.GameModes.modeFun);
            Calm(mode);
            settings.crashProtectionsFromMode = 1;
            Crash();
            // In these modes the protection count shows 99.
            Assert.Equal("99", Label("CrashProtections"));
            Ok(Runner.Call("InGameMenu", "Respawn"));
            Assert.False(Player.dead);
            // Respawning here leaves both the mode's and the bought protection counts unchanged.
            Assert.Equal((1, 1), (settings.crashProtectionsFromMode, settings.crashProtections));
            Ok(Runner.Call("InGameMenu", "LoadMainMenu"));
            Runner.Frames(2);
        }
    }
}
