/*
 * Drives the main menu end to end through Runner, using calls on MenuController and
 * CarPaintManager, taps on named buttons, swipes, yes or no answers and waits of game time. It
 * then checks which panels show, the label texts, GameSettings and the log. Runner reports an
 * error text, which Ok requires to be null. Each test starts at the intro through GameTest's
 * constructor, and ToCars, Paint and Buy repeat the menu's own sequences. Purchase and video
 * outcomes are chosen through the flags IAP.paid and AdColony.noVideo.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using Xunit;

public class MenuTests : GameTest
{
    private static MenuController Menu { get { return MenuController.instance; } }

    private static GameSettings Settings { get { return GameSettings.instance; } }

    /// <summary>
    /// Index into the menu's car list; in these tests 0 is Rookie and 1 is Cruiser.
    /// </summary>
    private static CarsSetup Car(int i) { return Menu.cars[i]; }

    private static string Text(string label) { return Runner.Find(label).GetComponent<UILabel>().text; }

    /// <summary>
    /// The paint tests expect this name as Car, the car index, Paint and the paint index, e.g.
    /// Car0Paint1.
    /// </summary>
    private static string Body(int car) { return Car(car).car.FindChild("Body").renderer.material.name; }

    /// <summary>
    /// A paint counts as locked while its button's lock sprite is enabled.
    /// </summary>
    private static bool Locked(string paint) { return Runner.Find(paint).transform.FindChild("lock").GetComponent<UISprite>().enabled; }

    /// <summary>
    /// Matches any log line by substring, so a line only has to contain the text.
    /// </summary>
    private static bool Logged(string line) { return Engine.log.Any(l => l.Contains(line)); }

    /// <summary>The camera's place in front of a car, as MenuCamera sets it.</summary>
    private static Vector3 CarView(int car) { return Car(car).car.position + new Vector3(-3, 1, -2.9f); }

    /// <summary>
    /// Play opens the modes after a half-second move, and the normal mode then leads on to the
    /// cars.
    /// </summary>
    private static void ToCars()
    {
        Ok(Runner.Call("MenuController", "Play"));
        Runner.Wait(0.5f);
        Ok(Runner.Tap("ModeNormal"));
    }

    /// <summary>Taps a paint and changes to it, as its button does.</summary>
    private static void Paint(string paint)
    {
        // The tap picks the paint and ChangeColor acts on it; any dialog this raises is left for
        // the caller to answer.
        Ok(Runner.Tap(paint));
        Ok(Runner.Call("MenuController", "ChangeColor"));
    }

    private static void Buy(string button)
    {
        Ok(Runner.Tap(button));
        Ok(Runner.Answer(true));
    }

    [Fact]
    public void IntroDrivesTheCameraAlongTheEndlessRoad()
    {
        Transform camera = Camera.main.transform;
        Transform road = Runner.Find("Road").transform;
        float z = camera.position.z;
        List<string> before = road.Cast<Transform>().Select(t => t.name).ToList();
        // Ten seconds should move the camera 30 units, 3 per second, while road pieces are added
        // ahead and dropped behind.
        Runner.Wait(10);
        List<string> after = road.Cast<Transform>().Select(t => t.name).ToList();
        // Precision 0 compares both values rounded to whole units.
        Assert.Equal(z + 30, camera.position.z, 0);
        // One name appears only after and one only before, so the road both spawned and removed
        // pieces.
        Assert.Contains(after, p => !before.Contains(p));
        Assert.Contains(before, p => !after.Contains(p));
        Assert.True(road.Cast<Transform>().Max(t => t.position.z) > camera.position.z + 100);
    }

    [Fact]
    public void PlayShowsTheModesAtTheSelectedCarAndLeaveModesReturnsToTheIntro()
    {
        Transform camera = Camera.main.transform;
        float intro = camera.position.z;
        ToCars();
        // Car 1 is selected before going back, so the return to the modes can be checked against
        // that car's view.
        Runner.Swipe("right");
        Runner.Wait(2);
        Ok(Runner.Call("MenuController", "EnterModes"));
        Ok(Runner.Call("MenuController", "LeaveModes"));
        Runner.Wait(0.5f);
        Assert.True(Shown("Intro"));
        Assert.False(Shown("Modes"));
        Assert.False(Shown("Cars"));
        float z = camera.position.z;
        // The camera is back within 5 units of its intro start and goes on at 3 units a second,
        // checked to one decimal.
        Assert.InRange(z, intro, intro + 5);
        Runner.Wait(1);
        Assert.Equal(z + 3, camera.position.z, 1);

        // Play hides the intro at once; after the half-second move the camera sits at car 1's view
        // within 0.01, so the selection survived the trip back.
        Ok(Runner.Call("MenuController", "Play"));
        Assert.False(Shown("Intro"));
        Runner.Wait(0.5f);
        Assert.True(Shown("Modes"));
        Assert.False(Shown("Cars"));
        Assert.True((CarView(1) - camera.position).magnitude < 0.01f);
        Assert.Equal("Cruiser", Text("CarName"));
    }

    [Fact]
    public void NormalModeGrantsAProtectionAndALockedModeStaysLockedUnpaid()
    {
        // Yes to unlocking the easy mode without payment leaves it locked and the modes panel in
        // place.
        Ok(Runner.Call("MenuController", "Play"));
        Runner.Wait(0.5f);
        Ok(Runner.Tap("ModeEasy"));
        Assert.True(Logged("Dialog: Would you like to unlock Mode Easy?"));
        Ok(Runner.Answer(true));
        Assert.False(Settings.IsModeUnlocked(GameSettings.GameModes.modeEasy));
        Assert.True(Shown("Modes"));
        Assert.False(Shown("Cars"));

        // The normal mode is free, grants one crash protection and moves on to the cars.
        Ok(Runner.Tap("ModeNormal"));
        Assert.Equal(GameSettings.GameModes.normal, Settings.selectedMode);
        Assert.Equal(1, Settings.crashProtectionsFromMode);
        Assert.True(Shown("Cars"));
        Assert.False(Shown("Modes"));
    }

    [Fact]
    public void SwipesStepThroughTheCarsAndALockedCarHidesPlay()
    {
        ToCars();
        // Swiping left at car 0 stays at 0 with no wrap to the last car.
        Runner.Swipe("left");
        Assert.Equal(0, Settings.selectedCar);
        Runner.Swipe("right");
        Assert.Equal(1, Settings.selectedCar);
        Assert.Equal("Cruiser", Text("CarName"));
        // This label writes the multiplier as x 2 with a space, unlike the buy panel's x2.
        Assert.Equal("Multiplier x 2", Text("CarMultiplier"));
        Assert.True(Shown("Lock"));
        Assert.False(Shown("PlayButton"));
        Runner.Swipe("left");
        Assert.Equal("Rookie", Text("CarName"));
        Assert.Equal("Multiplier x 1", Text("CarMultiplier"));
        Assert.False(Shown("Lock"));
        Assert.True(Shown("PlayButton"));
    }

    [Fact]
    public void BuyingACarWithCashNeedsTheWholeCostAndKeepsTheCar()
    {
        ToCars();
        Runner.Swipe("right");
        // Cruiser costs 300, so 299 is one short: the cost shows gray and the cash purchase
        // changes neither cash, lock nor panel.
        Settings.AddCash(299);
        Ok(Runner.Call("MenuController", "OpenBuyCar"));
        Assert.True(Shown("BuyCar"));
        Assert.False(Shown("Cars"));
        Assert.Equal("Buy for 300", Text("CarCost"));
        Assert.Equal(Color.gray, Runner.Find("CarCost").GetComponent<UILabel>().color);
        Assert.Equal("Cruiser", Text("CarBuyName"));
        Assert.Equal("Multiplier x2", Text("CarBuyMultiplier"));
        Ok(Runner.Call("MenuController", "UnlockCarCash"));
        Assert.Equal(299, Settings.cash);
        Assert.True(Car(1).isLocked);
        Assert.True(Shown("BuyCar"));

        Settings.AddCash(1);
        Ok(Runner.Call("MenuController", "CloseBuyCar"));
        Ok(Runner.Call("MenuController", "OpenBuyCar"));
        Assert.Equal(Color.white, Runner.Find("CarCost").GetComponent<UILabel>().color);
        // At exactly 300 the cost shows white and buying takes the whole 300, leaving 0, and
        // returns to the cars with Play shown.
        Ok(Runner.Call("MenuController", "UnlockCarCash"));
        Assert.Equal(0, Settings.cash);
        Assert.Equal("0", Text("CashLabel"));
        Assert.False(Car(1).isLocked);
        Assert.True(Shown("Cars"));
        Assert.False(Shown("Lock"));
        Assert.True(Shown("PlayButton"));
    }

    [Fact]
    public void AVideoUnlocksTheCarAndWithoutOneTheNotAvailablePanelReturnsToBuying()
    {
        ToCars();
        Runner.Swipe("right");
        Ok(Runner.Call("MenuController", "OpenBuyCar"));
        // Without a video the not-available panel replaces the buy panel and the car stays locked;
        // closing it returns to buying.
        AdColony.noVideo = true;
        Ok(Runner.Call("MenuController", "UnlockCarAd"));
        Assert.True(Shown("AdNotAvailable"));
        Assert.False(Shown("BuyCar"));
        Assert.True(Car(1).isLocked);
        Ok(Runner.Call("MenuController", "CloseVideoNotAvailable"));
        Assert.True(Shown("BuyCar"));
        Assert.False(Shown("AdNotAvailable"));

        // With a video the car unlocks both in the menu and in GameSettings.carsLocked.
        AdColony.noVideo = false;
        Ok(Runner.Call("MenuController", "UnlockCarAd"));
        Assert.False(Car(1).isLocked);
        Assert.False(Settings.carsLocked[1]);
        Assert.True(Shown("Cars"));
        Assert.False(Shown("BuyCar"));
        Assert.True(Shown("PlayButton"));
    }

    [Fact]
    public void AFreePaintChangesTheBodyAndAYesToTheReviewUnlocksEveryPaint()
    {
        ToCars();
        Ok(Runner.Call("CarPaintManager", "EnterPaints"));
        Assert.True(Shown("Paints"));
        Assert.False(Shown("CarSelect"));
        Assert.False(Locked("Paint1"));
        Assert.True(Locked("Paint5"));
        Paint("Paint1");
        // The first paint raises a review question; yes opens the store page, applies the paint as
        // index 1 and unlocks all eight paints, 0 to 7.
        Ok(Runner.Answer(true));
        Assert.True(Logged("/store/apps/details?id="));
        Assert.Equal("Car0Paint1", Body(0));
        Assert.Equal(1, Car(0).materialIdx);
        Assert.DoesNotContain(Enumerable.Range(0, 8), i => Locked("Paint" + i));
        Paint("Paint5");
        Assert.Equal("Car0Paint5", Body(0));

        Ok(Runner.Call("CarPaintManager", "LeavePaints"));
        Assert.False(Shown("Paints"));
        Assert.True(Shown("CarSelect"));
    }

    [Fact]
    public void TheReviewIsAskedOnceAndALockedPaintIsUnlockedByAVideo()
    {
        ToCars();
        Ok(Runner.Call("CarPaintManager", "EnterPaints"));
        Paint("Paint1");
        // Refusing the review still applies the paint and opens no address.
        Ok(Runner.Answer(false));
        Assert.Equal("Car0Paint1", Body(0));
        Assert.False(Logged("OpenURL"));

        Paint("Paint5");
        // Answer is expected to fail, as the review is not asked again; the locked paint 5 is
        // unlocked but not applied until it is tapped a second time.
        Assert.NotNull(Runner.Answer(true));
        Assert.False(Locked("Paint5"));
        Assert.Equal("Car0Paint1", Body(0));
        Paint("Paint5");
        Assert.Equal("Car0Paint5", Body(0));

        // Without a video paint 6 opens the not-available panel; closing it leaves paint 6 locked
        // and paintToUnlock back at -1.
        AdColony.noVideo = true;
        Paint("Paint6");
        Assert.True(Shown("AdNotAvailable"));
        Assert.False(Shown("Cars"));
        Ok(Runner.Call("MenuController", "CloseVideoNotAvailable"));
        Assert.True(Shown("Paint6"));
        Assert.True(Locked("Paint6"));
        Assert.Equal(-1, VideoAdsController.instance.paintToUnlock);
        // After a restart paint 5 stays unlocked, paint 6 locked, and a new paint asks no review,
        // so the refusal was kept.
        Restart();
        ToCars();
        Ok(Runner.Call("CarPaintManager", "EnterPaints"));
        Assert.False(Locked("Paint5"));
        Assert.True(Locked("Paint6"));
        Paint("Paint2");
        Assert.NotNull(Runner.Answer(true));
    }

    [Fact]
    public void TheShopAsksAndBuysNothingUnpaid()
    {
        Ok(Runner.Call("MenuController", "OpenShop"));
        Assert.True(Shown("Shop"));
        Assert.False(Shown("Intro"));
        // Unpaid, the purchase is logged as not paid and grants no protection; restoring finds 0
        // products.
        Ok(Runner.Tap("Shop_protection"));
        Assert.True(Logged("Dialog: Would you like to unlock Protection?"));
        Ok(Runner.Answer(true));
        Assert.True(Logged("IAP: buy protection: not paid"));
        Assert.Equal(0, Settings.crashProtections);
        Ok(Runner.Call("MenuController", "RestorePurchases"));
        Assert.True(Logged("IAP: restore 0 products"));
        Ok(Runner.Call("MenuController", "BackFromShop"));
        Assert.True(Shown("Intro"));
        Assert.False(Shown("Shop"));
        // From the modes panel, then from the cars panel, each shown alone and back.
        Ok(Runner.Call("MenuController", "Play"));
        Runner.Wait(0.5f);
        foreach (string from in new[] { "Modes", "Cars" })
        {
            if (from == "Cars") Ok(Runner.Tap("ModeNormal"));
            Ok(Runner.Call("MenuController", "OpenShop"));
            // Panels must name the shop alone, so it hides the panel it was opened from.
            Assert.Equal("Shop", Runner.Panels());
            Ok(Runner.Call("MenuController", "BackFromShop"));
            Ok(Runner.Call("MenuController", "EnterOptions"));
            Assert.Equal("Options", Runner.Panels());
            Ok(Runner.Call("MenuController", "LeaveOptions"));
            // Leaving the options returns to the panel this round began from, modes or cars.
            Assert.Equal(from, Runner.Panels());
        }
    }

    [Fact]
    public void OptionsToggleMusicAndSound()
    {
        AudioSource music = Settings.GetComponent<AudioSource>();
        Ok(Runner.Call("MenuController", "EnterOptions"));
        Assert.True(Shown("Options"));
        Assert.False(Shown("Intro"));
        // Muting music sets the GameSettings audio volume to 0 and hides the icon; unmuting
        // restores 1.
        Ok(Runner.Tap("MusicButton"));
        Assert.True(Settings.muteMusic);
        Assert.Equal(0f, music.volume);
        Assert.False(Runner.Find("MusicButtonIcon").GetComponent<UISprite>().enabled);
        Ok(Runner.Tap("SoundButton"));
        Assert.True(Settings.muteSFX);
        Assert.False(Runner.Find("SoundButtonIcon").GetComponent<UISprite>().enabled);
        Ok(Runner.Tap("MusicButton"));
        Assert.False(Settings.muteMusic);
        Assert.Equal(1f, music.volume);
        Assert.True(Runner.Find("MusicButtonIcon").GetComponent<UISprite>().enabled);
        Ok(Runner.Call("MenuController", "LeaveOptions"));
        Assert.True(Shown("Intro"));
        Assert.False(Shown("Options"));
        // In the race the engine sound still plays with sound muted, only at volume 0.
        Race();
        Runner.Wait(2);
        Assert.True(AudioSingleton.instance.EngineSound.isPlaying);
        Assert.Equal(0f, AudioSingleton.instance.EngineSound.volume);
    }

    [Fact]
    public void StartGameTakesAnUnlockedCarIntoTheRace()
    {
        ToCars();
        Runner.Swipe("right");
        Ok(Runner.Call("MenuController", "StartGame"));
        Assert.Equal(1, Engine.loadedLevel);

        Settings.AddCash(300);
        Ok(Runner.Call("MenuController", "OpenBuyCar"));
        Ok(Runner.Call("MenuController", "UnlockCarCash"));
        int paint = Car(1).materialIdx;
        Ok(Runner.Call("MenuController", "StartGame"));
        // Levels load at the end of a frame, so one frame runs before the race level 2 shows.
        Runner.Frames(1);
        Assert.Equal(2, Engine.loadedLevel);
        // Cruiser's multiplier 2 carries into the race, and its paint index picks the material
        // named Car1Paint plus that index, in the settings list and on the player's body.
        Assert.Equal(2, Settings.pointMultiplier);
        Assert.Equal(paint, Settings.selectedMaterial);
        Assert.Equal("Car1Paint" + paint, Settings.materials[Settings.selectedMaterial].name);
        Assert.Equal("Car1Paint" + paint, Player.transform.FindChild("Body").renderer.material.name);
    }

    [Fact]
    public void ATournamentRacesInNormalModeAndReportsItsScore()
    {
        // Multiplayer skips the modes and opens the cars with a tournament play label.
        Ok(Runner.Call("MenuController", "SelectMultiplayer"));
        Runner.Wait(0.5f);
        Assert.True(Shown("Cars"));
        Assert.False(Shown("Modes"));
        Assert.Equal("Start Tournament", Text("PlayLabel"));
        Ok(Runner.Call("MenuController", "StartGame"));
        Runner.Frames(1);
        Assert.Equal(2, Engine.loadedLevel);
        Assert.True(NextpeerController.instance.nextpeerGame);
        Assert.Equal(GameSettings.GameModes.normal, Settings.selectedMode);
        if (Shown("Tutorial")) Ok(Runner.Call("InGameMenu", "CloseTutorial"));
        Runner.Wait(3);
        float score = InGameMenu.instance.totalScore;
        Assert.True(score > 0);
        Ok(Runner.Call("InGameMenu", "GameOver"));
        // The score is reported as a whole number; the range lets it be cut or rounded, e.g. 57.6
        // gives 57 or 58.
        Assert.InRange(Nextpeer.lastScore, (uint)score, (uint)score + 1);
        Runner.Frames(1);
        // Game over returns to the intro on level 1 and clears the tournament flag.
        Assert.Equal(1, Engine.loadedLevel);
        Assert.True(Shown("Intro"));
        Assert.False(NextpeerController.instance.nextpeerGame);

        // Leaving a paused tournament race through the main-menu button reports and returns too.
        Ok(Runner.Call("MenuController", "SelectMultiplayer"));
        Runner.Wait(0.5f);
        Ok(Runner.Call("MenuController", "StartGame"));
        Runner.Wait(1);
        Ok(Runner.Call("InGameMenu", "Pause"));
        Ok(Runner.Call("InGameMenu", "LoadMainMenu"));
        Runner.Frames(1);
        Assert.Equal(1, Engine.loadedLevel);
        Assert.False(NextpeerController.instance.nextpeerGame);
    }

    [Fact]
    public void WatchReplaysShowsTheRecordingsAndMoreGamesOpensItsAddress()
    {
        Ok(Runner.Call("MenuController", "WatchReplays"));
        Assert.True(Logged("Everyplay: 0 recordings"));
        // The more-games address goes through Application.OpenURL, which the engine logs.
        Ok(Runner.Call("MenuController", "MoreGames"));
        Assert.True(Logged("OpenURL http://weltenex.com/more-apps/"));
    }

    [Fact]
    public void TheShopLayoutFollowsTheScreensAspect()
    {
        // Aspects are about 1.78, 1.5 and 1.33; only the first gets the wide layout, so the shop
        // switches between 1.5 and 1.78 and picks again on each opening.
        foreach ((int w, int h, bool wide) in new[] { (1920, 1080, true), (1440, 960, false), (1024, 768, false) })
        {
            Screen.SetResolution(w, h, true);
            Ok(Runner.Call("MenuController", "OpenShop"));
            Assert.Equal(wide, Shown("WideLayout"));
            Assert.Equal(!wide, Shown("TabletLayout"));
            Ok(Runner.Call("MenuController", "BackFromShop"));
        }
    }

    [Fact]
    public void PaidPurchasesApplyTheirProduct()
    {
        IAP.paid = true;
        Ok(Runner.Call("MenuController", "Play"));
        Runner.Wait(0.5f);
        Ok(Runner.Tap("ModeFun"));
        // No to the unlock question leaves the mode locked; Buy then unlocks it and a further tap
        // selects it.
        Ok(Runner.Answer(false));
        Assert.False(Settings.IsModeUnlocked(GameSettings.GameModes.modeFun));
        Buy("ModeFun");
        Assert.True(Settings.IsModeUnlocked(GameSettings.GameModes.modeFun));
        Ok(Runner.Tap("ModeFun"));
        Assert.Equal(GameSettings.GameModes.modeFun, Settings.selectedMode);
        Assert.True(Shown("Cars"));

        Ok(Runner.Call("MenuController", "OpenShop"));
        Buy("Shop_protection");
        Buy("Shop_protection");
        Ok(Runner.Tap("Shop_protection"));
        Ok(Runner.Answer(false));
        // Two paid protections give 2; the third question, answered no, adds nothing.
        Assert.Equal(2, Settings.crashProtections);
        Buy("Shop_removeAds");
        Assert.True(AdsController.instance.adsRemoved);
        Restart();
        // After the restart no AdMob line is logged, and only the bought fun mode is unlocked, not
        // the champ mode.
        Assert.False(Logged("AdMob"));
        Assert.True(Settings.IsModeUnlocked(GameSettings.GameModes.modeFun));
        Assert.False(Settings.IsModeUnlocked(GameSettings.GameModes.modeChamp));

        IAP.paid = true;
        Ok(Runner.Call("MenuController", "OpenShop"));
        // The all-modes product unlocks the easy and champ modes too.
        Buy("Shop_modeAll");
        Assert.True(Settings.IsModeUnlocked(GameSettings.GameModes.modeEasy));
        Assert.True(Settings.IsModeUnlocked(GameSettings.GameModes.modeChamp));
    }

    [Fact]
    public void PlayerPrefsKeepCashCarsPaintsAndMuteAcrossARestart()
    {
        ToCars();
        Runner.Swipe("right");
        // Car 1 takes 300 of the 500, leaving 200; paint 2 goes on car 1, and music and sound are
        // both muted.
        Settings.AddCash(500);
        Ok(Runner.Call("MenuController", "OpenBuyCar"));
        Ok(Runner.Call("MenuController", "UnlockCarCash"));
        Ok(Runner.Call("CarPaintManager", "EnterPaints"));
        Paint("Paint2");
        Ok(Runner.Answer(false));
        Ok(Runner.Call("CarPaintManager", "LeavePaints"));
        Ok(Runner.Call("MenuController", "EnterOptions"));
        Ok(Runner.Tap("MusicButton"));
        Ok(Runner.Tap("SoundButton"));

        Restart();
        // After the restart all of it is read back: cash and its label, car 1 open and car 2
        // locked, car 1's paint and the muted music and icons.
        Assert.Equal(200, Settings.cash);
        Assert.Equal("200", Text("CashLabel"));
        Assert.False(Car(1).isLocked);
        Assert.True(Car(2).isLocked);
        Assert.Equal("Car1Paint2", Body(1));
        Assert.Equal(0f, Settings.GetComponent<AudioSource>().volume);
        Ok(Runner.Call("MenuController", "EnterOptions"));
        Assert.False(Runner.Find("MusicButtonIcon").GetComponent<UISprite>().enabled);
        Assert.False(Runner.Find("SoundButtonIcon").GetComponent<UISprite>().enabled);
    }
}
