using UnityEngine;

/// <summary>
/// Settings and progress that every level reads: the chosen car, paint and mode, cash, locked cars,
/// unlocked modes, protections and the mute flags. It lives on the loader's object that
/// KeepMeAlive keeps; progress is kept in PlayerPrefs.
/// </summary>
public class GameSettings : SingletonBehaviour<GameSettings> {
	/// <summary>
	/// Numbered as PluginsConfiguration.ShopItems, so (ShopItems)mode is the product that unlocks
	/// the mode.
	/// </summary>
	public enum GameModes {
		normal,
		modeEasy,
		modeFun,
		modePro,
		modeChamp
	}

	public int selectedCar = 0;
	public GameModes selectedMode = GameModes.normal;
	public Material[] materials;
	public int selectedMaterial = 0;
	public int pointMultiplier = 1;
	public int crashProtectionsFromMode = 0;
	public bool[] carsLocked;

	private AudioSource music;

	/// <summary>Locked cars are kept as 1, eight entries as for the paints.</summary>
	private void Awake() {
		music = GetComponent<AudioSource>();
		int[] locked = PlayerPrefsX.GetIntArray("CarsLocked", 1, 8);
		carsLocked = new bool[locked.Length];
		for (int i = 0; i < locked.Length; i++) {
			carsLocked[i] = locked[i] == 1;
		}
	}

	private void Start() {
		UpdateMusicState();
	}

	public int cash {
		get { return PlayerPrefs.GetInt("Cash", 0); }
	}

	/// <summary>Bought protections; the mode's are crashProtectionsFromMode.</summary>
	public int crashProtections {
		get { return PlayerPrefs.GetInt("CrashProtections", 0); }
		set { PlayerPrefs.SetInt("CrashProtections", value); }
	}

	public bool muteMusic {
		get { return PlayerPrefsX.GetBool("MuteMusic", false); }
		set { PlayerPrefsX.SetBool("MuteMusic", value); }
	}

	public bool muteSFX {
		get { return PlayerPrefsX.GetBool("MuteSFX", false); }
		set { PlayerPrefsX.SetBool("MuteSFX", value); }
	}

	public void AddCash(int amount) {
		PlayerPrefs.SetInt("Cash", cash + amount);
	}

	public void UnlockCar() {
		carsLocked[selectedCar] = false;
		int[] locked = new int[carsLocked.Length];
		for (int i = 0; i < carsLocked.Length; i++) {
			locked[i] = carsLocked[i] ? 1 : 0;
		}
		PlayerPrefsX.SetIntArray("CarsLocked", locked);
	}

	/// <summary>Normal mode is always open; the others once bought.</summary>
	public bool IsModeUnlocked(GameModes mode) {
		return mode == GameModes.normal || PlayerPrefs.GetInt("ModeUnlocked" + mode, 0) == 1;
	}

	public void UnlockMode(GameModes mode) {
		PlayerPrefs.SetInt("ModeUnlocked" + mode, 1);
	}

	/// <summary>The music plays, silent while muted.</summary>
	public void UpdateMusicState() {
		music.volume = muteMusic ? 0f : 1f;
		if (!music.isPlaying) {
			music.Play();
		}
	}
}
