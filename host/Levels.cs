/*
 * Builds each of the game's three levels in code and binds it to a level index, so loading that
 * index runs its builder. Register must run before any level loads: it names the layers and binds
 * indices 0, 1 and 2 to BuildLoader, BuildMenu and BuildRace. Each builder clears the shared
 * panels list, then makes scene objects and prefabs through the small helpers below and sets the
 * game scripts' fields to them. The race builder makes its prefabs first and then hands them to
 * the manager, menu and generators.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The three levels that the scripts load by index, built as a scene would be: named objects, the
/// game's components with their fields set, and blank placeholder art (plain materials, silent
/// clips, box colliders). Prefabs are built the same way and kept out of the scene.
/// </summary>
public static class Levels
{
    /// <summary>
    /// Layer numbers: the road pieces go on Ground; traffic, barricades, fences and crates go on
    /// Obstacles; the police car goes on Police. Register gives each one its name.
    /// </summary>
    public const int Ground = 8, Obstacles = 11, Police = 12;

    /// <summary>
    /// Indexed by level number, so entry 2 names the level BuildRace makes. Runner looks names up
    /// here by the loaded level, so it needs one entry per registered level.
    /// </summary>
    public static readonly string[] levelNames = { "loader", "menu", "race" };

    /// <summary>The panels of the level last built, for the state printout.</summary>
    public static readonly List<GameObject> panels = new List<GameObject>();

    /// <summary>
    /// Parallel arrays indexed by car: entry i is car i's name and cost, and car 0 costs nothing.
    /// Both builders size their car arrays by carNames.Length and read carCosts at the same index,
    /// so the two arrays must stay the same length.
    /// </summary>
    public static readonly string[] carNames = { "Rookie", "Cruiser", "Muscle", "Interceptor" };
    public static readonly int[] carCosts = { 0, 300, 1000, 2500 };

    /// <summary>
    /// Runner calls this once, behind its own flag. The layer names are set before the builders are
    /// bound, so they are in place before any level is built.
    /// </summary>
    public static void Register()
    {
        LayerMask.names[0] = "Default";
        LayerMask.names[Ground] = "Ground";
        LayerMask.names[Obstacles] = "Obstacles";
        LayerMask.names[Police] = "Police";
        Engine.RegisterLevel(0, BuildLoader);
        Engine.RegisterLevel(1, BuildMenu);
        Engine.RegisterLevel(2, BuildRace);
    }

    // ---- helpers ----

    private static GameObject Make(string name, Transform parent = null, bool active = true)
    {
        GameObject go = new GameObject(name);
        if (parent != null) go.transform.parent = parent;
        go.SetActive(active);
        return go;
    }

    /// <summary>
    /// A Make whose object is also recorded in panels, so Runner.Panels can list the panels that
    /// are on screen. Every builder clears the list first, so it only ever holds the current
    /// level's panels.
    /// </summary>
    private static GameObject Panel(string name, Transform parent)
    {
        GameObject go = Make(name, parent);
        panels.Add(go);
        return go;
    }

    private static UILabel Label(string name, Transform parent, string text = "")
    {
        UILabel label = Make(name, parent).AddComponent<UILabel>();
        label.text = text;
        return label;
    }

    private static UISprite Sprite(string name, Transform parent)
    {
        return Make(name, parent).AddComponent<UISprite>();
    }

    /// <summary>
    /// The box's centre sits centerY above the object's origin. For example, a box 1.2 high with
    /// centerY 0.6 spans y 0 to 1.2, so it rests on the ground. Trigger boxes are used for pickups,
    /// the crate, the ramp and the sensor.
    /// </summary>
    private static Collider Box(GameObject go, Vector3 size, float centerY, bool trigger = false)
    {
        Collider box = go.AddComponent<Collider>();
        box.size = size;
        box.center = new Vector3(0, centerY, 0);
        box.isTrigger = trigger;
        return box;
    }

    /// <summary>
    /// Each call makes a new material, named as given, on the shader looked up by name. The shader
    /// is Diffuse unless another one is asked for.
    /// </summary>
    private static Material Paint(string name, string shader = "Diffuse")
    {
        return new Material(Shader.Find(shader)) { name = name };
    }

    private static MeshRenderer Mesh(string name, Transform parent, Material material)
    {
        MeshRenderer mesh = Make(name, parent).AddComponent<MeshRenderer>();
        mesh.material = material;
        return mesh;
    }

    /// <summary>
    /// A silent mono clip at 44100 samples a second, so its sample count is seconds times 44100.
    /// For example, 180 seconds gives 7,938,000 samples and 0.2 seconds gives 8820.
    /// </summary>
    private static AudioClip Clip(string name, float seconds = 1f)
    {
        return AudioClip.Create(name, (int)(seconds * 44100), 1, 44100, false);
    }

    /// <summary>
    /// The clips are named with their index appended, so Clips("Crash", 3) gives Crash0, Crash1 and
    /// Crash2.
    /// </summary>
    private static AudioClip[] Clips(string name, int count)
    {
        AudioClip[] clips = new AudioClip[count];
        for (int i = 0; i < count; i++) clips[i] = Clip(name + i);
        return clips;
    }

    /// <summary>
    /// The body has no gravity, no rotation and a fixed height, so it moves only across the road
    /// plane. Callers overwrite constraints where they need more freedom: the player car keeps its
    /// height free, and the crate pieces and the pedestrian have no constraints at all.
    /// </summary>
    private static Rigidbody Body(GameObject go, bool kinematic = false)
    {
        Rigidbody body = go.AddComponent<Rigidbody>();
        body.useGravity = false;
        body.isKinematic = kinematic;
        body.constraints = RigidbodyConstraints.FreezeRotation | RigidbodyConstraints.FreezePositionY;
        return body;
    }

    /// <summary>
    /// Prefabs come from Engine.CreatePrefab rather than Make. They then get the tag and layer used
    /// to tell them apart; the defaults are Untagged and layer 0.
    /// </summary>
    private static GameObject Prefab(string name, string tag = "Untagged", int layer = 0)
    {
        GameObject go = Engine.CreatePrefab(name);
        go.tag = tag;
        go.layer = layer;
        return go;
    }

    /// <summary>
    /// Eight paint materials per car, named by car and index, for example Car2Paint5 on the
    /// Custom/bend spec shader. The menu builds eight paint slots to match.
    /// </summary>
    private static Material[] CarPaints(int car)
    {
        Material[] materials = new Material[8];
        for (int i = 0; i < 8; i++) materials[i] = Paint("Car" + car + "Paint" + i, "Custom/bend spec");
        return materials;
    }

    // ---- level 0: the loader ----

    private static void BuildLoader()
    {
        // Level 0 holds a splash object whose Loader is pointed at its GUITexture. Alongside it,
        // one GameSettings object carries KeepMeAlive, a 180-second music source and the game-wide
        // controllers. Runner.State reads this AudioSource's volume through GameSettings.instance.
        panels.Clear();
        GameObject splash = Make("Splash");
        GUITexture texture = splash.AddComponent<GUITexture>();
        splash.AddComponent<Loader>().splashScreen = texture;

        GameObject settings = Make("GameSettings");
        settings.AddComponent<KeepMeAlive>();
        settings.AddComponent<AudioSource>().clip = Clip("Music", 180f);
        settings.AddComponent<GameSettings>();
        settings.AddComponent<AdsController>();
        settings.AddComponent<VideoAdsController>();
        settings.AddComponent<ShopController>();
        settings.AddComponent<NextpeerController>();
    }

    // ---- level 1: the menu ----

    private static void BuildMenu()
    {
        panels.Clear();
        // The menu camera sits 1.4 above the origin. The showroom cars are placed further along x,
        // as set below.
        GameObject cameraObject = Make("Main Camera");
        cameraObject.tag = "MainCamera";
        cameraObject.transform.position = new Vector3(0, 1.4f, 0);
        cameraObject.AddComponent<Camera>();
        MenuCamera menuCamera = cameraObject.AddComponent<MenuCamera>();

        Transform ui = Make("UI Root").transform;
        Transform top = Make("TopBar", ui).transform;
        // The cash label lives in a top bar outside every panel, so it is not listed among the
        // panels.
        UILabel cash = Label("CashLabel", top);

        GameObject intro = Panel("Intro", ui);
        GameObject cars = Panel("Cars", ui);
        Transform select = Make("CarSelect", cars.transform).transform;
        // Both car-info labels live in CarSelect, the group that CarPaintManager is later given to
        // disable.
        menuCamera.carName = Label("CarName", select);
        menuCamera.carMultiplayer = Label("CarMultiplier", select);
        GameObject lockCar = Make("Lock", select);
        Sprite("LockIcon", lockCar.transform);
        // The play label is nested under PlayButton, which is nested under CarSelect. Runner.State
        // checks the label's parent to report whether the play button is shown.
        GameObject playButton = Make("PlayButton", select);
        UILabel playLabel = Label("PlayLabel", playButton.transform, "PLAY");
        // Paints is a panel nested inside Cars and starts inactive. It holds eight Paint slots,
        // one for each material CarPaints makes, and each slot has a lock sprite.
        GameObject paints = Panel("Paints", cars.transform);
        paints.SetActive(false);
        for (int i = 0; i < 8; i++)
        {
            GameObject paint = Make("Paint" + i, paints.transform);
            Sprite("lock", paint.transform);
        }

        GameObject modes = Panel("Modes", ui);
        // Button i is given mode (GameModes)i, so this order must follow the enum's order:
        // ModeNormal is 0 and ModeChamp is 4.
        string[] modeNames = { "ModeNormal", "ModeEasy", "ModeFun", "ModePro", "ModeChamp" };
        for (int i = 0; i < modeNames.Length; i++)
        {
            Make(modeNames[i], modes.transform).AddComponent<SelectModeButton>().mode = (GameSettings.GameModes)i;
        }

        GameObject shop = Panel("Shop", ui);
        // One button per ShopItems value, named Shop_ plus that value's name, so adding a value to
        // the enum adds a button here.
        foreach (PluginsConfiguration.ShopItems item in Enum.GetValues(typeof(PluginsConfiguration.ShopItems)))
        {
            Make("Shop_" + item, shop.transform).AddComponent<ShopButtons>().product = item;
        }
        // The layout switch is built inside Shop, which is then deactivated. Its two size fields
        // get one child layout each, wide and tablet.
        GameObject layouts = Make("AspectSwitch", shop.transform);
        shop.SetActive(false);
        AspectSwitch aspect = layouts.AddComponent<AspectSwitch>();
        aspect.iPhoneSize = Make("WideLayout", layouts.transform);
        aspect.iPadSize = Make("TabletLayout", layouts.transform);

        GameObject options = Panel("Options", ui);
        string[] settingNames = { "MusicButton", "SoundButton" };
        // Button i gets (SettingsButtonTypes)i: the music button gets 0 and the sound button gets
        // 1, so the names must follow the enum's order. Each button's icon sprite is handed to it
        // as buttonSprite.
        for (int i = 0; i < 2; i++)
        {
            GameObject button = Make(settingNames[i], options.transform);
            SettingButtons setting = button.AddComponent<SettingButtons>();
            setting.button = (SettingButtons.SettingsButtonTypes)i;
            setting.buttonSprite = Sprite(settingNames[i] + "Icon", button.transform);
        }

        // AdNotAvailable and BuyCar are left active here, while MoreGames starts off.
        GameObject adNotAvailable = Panel("AdNotAvailable", ui);
        GameObject buyCar = Panel("BuyCar", ui);
        GameObject moreGames = Panel("MoreGames", ui);
        moreGames.SetActive(false);

        // One showroom setup per car name. Car i stands at x 20 + 8i, so the four cars are at 20,
        // 28, 36 and 44. Its multiplier is i + 1, so Rookie is x1 and Interceptor x4, and it gets
        // its cost and eight paints. The body mesh starts with no material.
        CarsSetup[] setups = new CarsSetup[carNames.Length];
        for (int i = 0; i < setups.Length; i++)
        {
            GameObject car = Make("ShowroomCar" + i);
            car.transform.position = new Vector3(20 + 8 * i, 0, 0);
            Mesh("Body", car.transform, null);
            setups[i] = new CarsSetup { name = carNames[i], multiplier = i + 1, cost = carCosts[i], materials = CarPaints(i), car = car.transform };
        }

        // The menu road only shows scenery. Every generate flag is turned off, and it is given the
        // road pieces without traffic.
        GameObject road = Make("Road");
        StraightEndlessGenerator generator = road.AddComponent<StraightEndlessGenerator>();
        generator.isStartingGenerator = true;
        // Chained assignment: all three flags are set to false together.
        generator.generateCollectables = generator.generateBarricades = generator.generateRamps = false;
        generator.generateObstacles = generator.generatePasserby = false;
        generator.segmentPrefabList = RoadPieces();

        GameObject menu = Make("MenuController");
        MenuController controller = menu.AddComponent<MenuController>();
        controller.panelIntro = intro;
        controller.panelCars = cars;
        controller.panelShop = shop;
        controller.panelOptions = options;
        controller.panelModes = modes;
        controller.panelAdNotAvailable = adNotAvailable;
        controller.panelBuyCar = buyCar;
        controller.panelMoreGames = moreGames;
        controller.menuCamera = menuCamera;
        controller.paints = paints.transform;
        controller.cars = setups;
        controller.cashLabel = cash;
        controller.buttonPlayLabel = playLabel;
        controller.lockCar = lockCar;
        // The three buy-panel labels are created inside BuyCar, so they show only while that panel
        // is active.
        controller.carCostLabel = Label("CarCost", buyCar.transform);
        controller.carBuyNameLabel = Label("CarBuyName", buyCar.transform);
        controller.carBuyMultiplierLabel = Label("CarBuyMultiplier", buyCar.transform);

        Make("AppstoreTestScene").AddComponent<AppstoreTestScene>();

        // The paint manager is given the same CarSelect group and Paints panel that the controller
        // holds.
        CarPaintManager paintManager = Make("CarPaintManager").AddComponent<CarPaintManager>();
        paintManager.stuffToDisable = new[] { select.gameObject };
        paintManager.paints = paints;
    }

    /// <summary>
    /// The road pieces; in a race each carries a vehicle of the road's traffic, mid-piece in a lane
    /// other than the player's starting one, so it comes and goes with its piece; on the obstacle
    /// layer, so the police steer round it and a respawn clears it.
    /// </summary>
    private static StraightEndlessGenerator.Segment[] RoadPieces(bool traffic = false)
    {
        // Piece i uses shaders[i] and trafficLanes[i], so these arrays must stay as long as
        // pieces. With traffic on, the street piece carries its car in lane 0, the town piece in
        // lane 3 and the bridge in lane 1.
        string[] pieces = { "RoadStraight", "RoadTown", "RoadBridge" };
        string[] shaders = { "Custom/Curved lightmapped", "Custom/bend lm spec", "Custom/bend unlit" };
        int[] trafficLanes = { 0, 3, 1 };
        StraightEndlessGenerator.Segment[] segments = new StraightEndlessGenerator.Segment[pieces.Length];
        for (int i = 0; i < pieces.Length; i++)
        {
            GameObject piece = Prefab(pieces[i], "Untagged", Ground);
            Mesh("Asphalt", piece.transform, Paint(pieces[i] + "Asphalt", shaders[i]));
            // Box centres the collider at z 0; moving the centre to z 50 makes the 12 by 1 by 100
            // box run from z 0 to z 100. Its top is at y 0, and the 100 matches the length passed
            // to Segment.
            Collider ground = Box(piece, new Vector3(12, 1, 100), -0.5f);
            ground.center = new Vector3(0, -0.5f, 50);
            if (traffic)
            {
                // The traffic car stands at z 50, the middle of its piece, at the x that TrackX
                // gives for its lane. It is tagged Mob, sits on the Obstacles layer, and gets a
                // gravity-free body with a fixed height.
                GameObject car = Make("TrafficCar", piece.transform);
                car.tag = "Mob";
                car.layer = Obstacles;
                car.transform.localPosition = new Vector3(StraightEndlessGenerator.TrackX(trafficLanes[i]), 0, 50);
                Body(car);
                Box(car, new Vector3(1.8f, 1.2f, 4f), 0.6f);
                Mesh("Body", car.transform, Paint("Traffic"));
                car.AddComponent<MobBehaviour>();
            }
            segments[i] = new StraightEndlessGenerator.Segment(piece, 100);
        }
        return segments;
    }

    // ---- level 2: the race ----

    private static GameObject CarPrefab(int index)
    {
        // The player car is tagged Player and keeps its height free, so it can move up and down;
        // only its rotation is frozen.
        GameObject car = Prefab("Car" + index, "Player");
        Body(car).constraints = RigidbodyConstraints.FreezeRotation;
        Box(car, new Vector3(1.8f, 1.2f, 4f), 0.6f);
        car.AddComponent<AudioSource>();
        Mesh("Body", car.transform, Paint("Car" + index + "Default"));
        // The shadow sits 0.01 above the car's base and is handed to CarBehaviour as its shadow
        // transform.
        MeshRenderer shadow = Mesh("Shadow", car.transform, Paint("Shadow"));
        shadow.transform.localPosition = new Vector3(0, 0.01f, 0);
        for (int i = 0; i < 4; i++)
        {
            GameObject wheel = Make("Wheel" + i, car.transform);
            // Even-numbered wheels go on the left and odd ones on the right; wheels 0 and 1 are at
            // the front, 2 and 3 at the back. For example, wheel 3 sits at (0.8, 0.35, -1.3).
            wheel.transform.localPosition = new Vector3(i % 2 == 0 ? -0.8f : 0.8f, 0.35f, i < 2 ? 1.3f : -1.3f);
            wheel.AddComponent<WheelBehaviour>();
        }
        CarBehaviour behaviour = car.AddComponent<CarBehaviour>();
        behaviour.shadow = shadow.transform;
        return car;
    }

    private static GameObject Particles(string name)
    {
        GameObject go = Prefab(name);
        go.AddComponent<ParticleSystem>();
        return go;
    }

    private static GameObject Pickup(string name, CollectableBehaviour.PowerUpType type)
    {
        // A pickup is a 1-unit trigger box with a mesh painted after its name and a
        // CollectableBehaviour of the given type.
        GameObject pickup = Prefab(name);
        Box(pickup, new Vector3(1, 1, 1), 0f, true);
        Mesh("Mesh", pickup.transform, Paint(name));
        pickup.AddComponent<CollectableBehaviour>().type = type;
        return pickup;
    }

    private static Collectable Spawned(GameObject prefab, float probability, int min, int max, bool inRow = false)
    {
        // Collectable is created through Activator with nonPublic set to true, so this works even
        // though its parameterless constructor is not public. It is named after its prefab.
        Collectable c = (Collectable)Activator.CreateInstance(typeof(Collectable), true);
        c.prefab = prefab;
        c.name = prefab.name;
        c.probability = probability;
        c.minOnChunk = min;
        c.maxOnChunk = max;
        c.inRow = inRow;
        return c;
    }

    private static InGameMenu.ScoreSetup ScoreView(string name, Transform parent)
    {
        // Six score labels in one named group, each named after the group plus its field, for
        // example PauseScoreTime. The pause and summary panels both use this.
        Transform view = Make(name, parent).transform;
        return new InGameMenu.ScoreSetup
        {
            name = name,
            currentTime = Label(name + "Time", view),
            vehiclesWrecked = Label(name + "Wrecked", view),
            bloodSpilled = Label(name + "Blood", view),
            limbsDetached = Label(name + "Limbs", view),
            extraScore = Label(name + "Extra", view),
            totalScore = Label(name + "Total", view)
        };
    }

    private static GameObject PowerUpIcon(string name, Transform parent, float y)
    {
        // The icon is placed at height y inside its parent and has a fill sprite child. The four
        // power-up icons sit 60 apart, from 106 down to -74.
        GameObject icon = Make(name, parent);
        icon.transform.localPosition = new Vector3(0, y, 0);
        Sprite(name + "Fill", icon.transform);
        return icon;
    }

    private static void BuildRace()
    {
        panels.Clear();
        GameObject cameraObject = Make("Main Camera");
        cameraObject.tag = "MainCamera";
        cameraObject.AddComponent<Camera>();
        cameraObject.AddComponent<StraightEndlessCamera>();

        // Prefabs.
        GameObject[] cars = new GameObject[carNames.Length];
        // One player-car prefab per car name. GameManager receives the array in the same order as
        // the menu's cars.
        for (int i = 0; i < cars.Length; i++) cars[i] = CarPrefab(i);
        // The sensor is a 1 by 1 by 4 trigger box that GameManager receives as carSensor.
        GameObject sensor = Prefab("Sensor");
        Box(sensor, new Vector3(1f, 1f, 4f), 0f, true);
        sensor.AddComponent<Sensor>();

        GameObject police = Prefab("PoliceCar", "Police", Police);
        Body(police);
        Box(police, new Vector3(1.8f, 1.2f, 4f), 0.6f);
        Mesh("Body", police.transform, Paint("Police"));
        police.AddComponent<PoliceBehaviour>();

        // Unlike the police car, the barricade car has no rigidbody, only a solid box on the
        // Obstacles layer.
        GameObject barricade = Prefab("BarricadeCar", "PoliceBaricade", Obstacles);
        Box(barricade, new Vector3(1.8f, 1.2f, 4f), 0.6f);
        Mesh("Body", barricade.transform, Paint("Police"));

        GameObject[] fences = new GameObject[2];
        for (int i = 0; i < 2; i++)
        {
            fences[i] = Prefab("Fence" + i, "Fence", Obstacles);
            Body(fences[i]);
            Box(fences[i], new Vector3(2f, 1.5f, 0.3f), 0.75f);
            Mesh("Mesh", fences[i].transform, Paint("Fence" + i));
            fences[i].AddComponent<FenceBehaviour>();
        }

        GameObject pedestrian = Prefab("Pedestrian", "Passerby");
        // The pedestrian's body is kinematic with every constraint lifted.
        Body(pedestrian, true).constraints = RigidbodyConstraints.None;
        Box(pedestrian, new Vector3(0.6f, 1.8f, 0.6f), 0.9f);
        pedestrian.AddComponent<Animation>();
        pedestrian.AddComponent<AudioSource>();
        Mesh("Mesh", pedestrian.transform, null);
        // The blood object is created inactive under the pedestrian, and its ParticleSystem
        // becomes the pedestrian's particle.
        GameObject blood = Make("Blood", pedestrian.transform, false);
        PasserbyBehaviour passerby = pedestrian.AddComponent<PasserbyBehaviour>();
        passerby.particle = blood.AddComponent<ParticleSystem>();

        GameObject crate = Prefab("Crate", "Untagged", Obstacles);
        Box(crate, new Vector3(1.5f, 1.5f, 1.5f), 0.75f, true);
        // Four pieces with unconstrained bodies fill the crate. They sit at x -0.4 or 0.4 by
        // parity, and at y 0.4 for pieces 0 and 1 or 1.1 for pieces 2 and 3, by integer division i
        // / 2.
        for (int i = 0; i < 4; i++)
        {
            GameObject piece = Make("Piece" + i, crate.transform);
            piece.transform.localPosition = new Vector3(i % 2 == 0 ? -0.4f : 0.4f, 0.4f + (i / 2) * 0.7f, 0);
            Body(piece).constraints = RigidbodyConstraints.None;
            Mesh("Mesh", piece.transform, Paint("Wood"));
        }
        crate.AddComponent<ObstacleBehaviour>();

        GameObject ramp = Prefab("Ramp", "Ramp");
        Box(ramp, new Vector3(2f, 1f, 3f), 0.5f, true);
        Mesh("Mesh", ramp.transform, Paint("Ramp"));

        GameObject cash = Pickup("Coin", CollectableBehaviour.PowerUpType.cash);
        GameObject bigCash = Pickup("MoneyPack", CollectableBehaviour.PowerUpType.bigCash);
        GameObject nitro = Pickup("Nitro", CollectableBehaviour.PowerUpType.nitro);
        GameObject magnet = Pickup("Magnet", CollectableBehaviour.PowerUpType.magnet);
        GameObject fuel = Pickup("Fuel", CollectableBehaviour.PowerUpType.fuel);
        GameObject doubleCoins = Pickup("DoubleCoins", CollectableBehaviour.PowerUpType.doubleCoins);

        // The HUD.
        Transform ui = Make("UI Root").transform;
        // The HUD's meters, coin and info labels and power-up icons all live under the Game panel.
        GameObject game = Panel("Game", ui);
        UISprite speedMeter = Sprite("SpeedMeter", game.transform);
        Transform speedArrow = Make("SpeedArrow", game.transform).transform;
        UISprite fuelMeter = Sprite("FuelMeter", game.transform);
        UILabel coins = Label("CoinsLabel", game.transform);
        UILabel info = Label("InfoLabel", game.transform);
        GameObject powerUps = Make("PowerUps", game.transform);
        PowerUpTable table = powerUps.AddComponent<PowerUpTable>();
        table.nitro = PowerUpIcon("NitroIcon", powerUps.transform, 106);
        table.magnet = PowerUpIcon("MagnetIcon", powerUps.transform, 46);
        table.multi = PowerUpIcon("DoubleCoinsIcon", powerUps.transform, -14);
        table.busted = PowerUpIcon("BustedIcon", powerUps.transform, -74);

        // The nitro particles are a scene object, while Sparks and Explosion below are prefabs.
        GameObject nitroParticles = Make("NitroParticles");
        nitroParticles.AddComponent<ParticleSystem>();

        GameObject pause = Panel("Pause", ui);
        GameObject summary = Panel("Summary", ui);
        InGameMenu.ScoreSetup pauseView = ScoreView("PauseScore", pause.transform);
        InGameMenu.ScoreSetup summaryView = ScoreView("SummaryScore", summary.transform);
        UILabel totalCash = Label("TotalCash", summary.transform);

        // Each crash, side-hit and scream sound is an array of three clips. Nitro and engine clips
        // last 3 seconds; the cash clip lasts 0.2.
        GameObject audio = Make("Audio");
        AudioSingleton sounds = audio.AddComponent<AudioSingleton>();
        sounds.EngineSound = audio.AddComponent<AudioSource>();
        sounds.sfx_Crash_Array = Clips("Crash", 3);
        sounds.sfx_SideHitCrash_Array = Clips("SideHit", 3);
        sounds.sfx_Scream_Array = Clips("Scream", 3);
        sounds.sfx_Big_Cash = Clip("BigCash");
        sounds.sfx_Cash = Clip("Cash", 0.2f);
        sounds.sfx_Jump = Clip("Jump");
        sounds.sfx_PowerUp = Clip("PowerUp");
        sounds.sfx_CrashCrate = Clip("CrashCrate");
        sounds.NitroClip = Clip("Nitro", 3f);
        sounds.EngineClip = Clip("Engine", 3f);

        GameObject manager = Make("GameManager");
        manager.AddComponent<AudioSource>();
        GameManager gm = manager.AddComponent<GameManager>();
        gm.speedOMeter = speedMeter;
        gm.speedArrowPivot = speedArrow;
        gm.nitroParticles = nitroParticles;
        gm.sparkParticles = Particles("Sparks");
        gm.explosionParticles = Particles("Explosion");
        gm.carPrefabs = cars;
        gm.carSensor = sensor;
        gm.coinsLabel = coins;
        gm.fuelMeter = fuelMeter;

        GameObject menuObject = Make("InGameMenu");
        InGameMenu menu = menuObject.AddComponent<InGameMenu>();
        menu.panelGame = game;
        menu.panelPause = pause;
        menu.panelSummary = summary;
        // These panels are created here and handed straight to the menu; only MoreGames starts
        // inactive.
        menu.panelShop = Panel("Shop", ui);
        menu.panelNoAds = Panel("NoAds", ui);
        menu.panelContinue = Panel("Continue", ui);
        menu.panelBuyWatch = Panel("BuyWatch", ui);
        menu.panelSettings = Panel("Settings", ui);
        menu.panelModes = Panel("Modes", ui);
        menu.panelHelp1 = Panel("Help1", ui);
        menu.panelHelp2 = Panel("Help2", ui);
        menu.panelTutorial = Panel("Tutorial", ui);
        menu.panelMoreGames = Panel("MoreGames", ui);
        menu.panelMoreGames.SetActive(false);
        menu.infoLabel = info;
        menu.totalCash = totalCash;
        menu.crashProtections = Label("CrashProtections", menu.panelContinue.transform);
        menu.crashCauseLabel = Label("CrashCause", menu.panelContinue.transform);
        // The pause view comes first and the summary view second.
        menu.scores = new[] { pauseView, summaryView };

        Make("PlayerInput").AddComponent<PlayerInput>();
        PoliceManager policeManager = Make("PoliceManager").AddComponent<PoliceManager>();
        policeManager.policePrafabs = new[] { police };
        CurvatureManager curvature = Make("CurvatureManager").AddComponent<CurvatureManager>();
        // The curvature manager gets a default-constructed CurveParameters.
        curvature.Parameters = new CurvatureManager.CurveParameters();

        Transform generators = Make("Generators").transform;
        BarricadeGenerator barricades = Make("BarricadeGenerator", generators).AddComponent<BarricadeGenerator>();
        barricades.policePrefab = barricade;
        barricades.fencePrefab = fences;
        PasserbyGenerator pedestrians = Make("PasserbyGenerator", generators).AddComponent<PasserbyGenerator>();
        // The generator receives the PasserbyBehaviour component, not the pedestrian object
        // itself. The three shirt materials are handed over as fatGuyMaterials.
        pedestrians.passerbyPrefab = passerby;
        pedestrians.fatGuyMaterials = new[] { Paint("Shirt0"), Paint("Shirt1"), Paint("Shirt2") };
        Make("ObstacleGenerator", generators).AddComponent<ObstacleGenerator>().obstaclePrefab = crate;
        Make("RampGenerator", generators).AddComponent<RampGenerator>().rampPrefab = ramp;
        CollectablesGenerator collectables = Make("CollectablesGenerator", generators).AddComponent<CollectablesGenerator>();
        // Each pickup has a spawn probability and a minimum and maximum count per chunk. Coins
        // come at 0.8, 4 to 12 of them in a row; every other pickup comes 0 or 1 at a time.
        collectables.collectables = new List<Collectable>
        {
            Spawned(cash, 0.8f, 4, 12, true),
            Spawned(bigCash, 0.1f, 0, 1),
            Spawned(nitro, 0.15f, 0, 1),
            Spawned(magnet, 0.1f, 0, 1),
            Spawned(fuel, 0.3f, 0, 1),
            Spawned(doubleCoins, 0.1f, 0, 1)
        };
        BlueprintGenerator blueprints = Make("BlueprintGenerator", generators).AddComponent<BlueprintGenerator>();
        // The blueprint generator gets the ramp, pickups, pedestrian, barricade and crate prefabs
        // in one list.
        blueprints.objPrefabs = new[] { ramp, cash, bigCash, fuel, nitro, doubleCoins, magnet, pedestrian, barricade, crate };

        // The road comes after the generators that fill it, so they are awake when it lays the first pieces.
        StraightEndlessGenerator road = Make("Road").AddComponent<StraightEndlessGenerator>();
        // In the race, the road's pieces each carry a traffic car.
        road.isStartingGenerator = true;
        road.segmentPrefabList = RoadPieces(traffic: true);
    }
}
