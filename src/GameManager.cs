/*
 * Runs one driving session. Awake reads the chosen car and game mode from GameSettings, tunes
 * power-up durations, fuel capacity and base speed from a per-mode table, spawns the player car
 * and points the camera at it. Each frame, Update drives the speedometer, needle and fuel gauge
 * from the car, counts down the coin-doubling timer and steps the post-respawn blink, while
 * FixedUpdate raises speed a little every physics step. A crash ends the run through GameOver,
 * which passes the cause to the in-game menu after a delay. RespawnWithProtection instead rebuilds
 * the car in place and starts the blink sequence. Sound effects share one AudioSource and are
 * silenced by the mute setting.
 */
using System.Collections;
using UnityEngine;

public class GameManager : SingletonBehaviour<GameManager>
{
	public enum GameOverCause
	{
		crash,
		fuel,
		busted,
		same
	}

	/// <summary>
	/// Awake replaces playerCarBehaviour and playerTransform with the spawned car, so any value set
	/// in the inspector is overwritten.
	/// </summary>
	public CarBehaviour playerCarBehaviour;

	public Transform playerTransform;

	public UISprite speedOMeter;

	public Transform speedArrowPivot;

	public GameObject nitroParticles;

	public GameObject sparkParticles;

	public GameObject explosionParticles;

	/// <summary>
	/// Base speed; when GameSettings exists, Awake overwrites it per mode, then adds carIndex, and
	/// FixedUpdate keeps raising it.
	/// </summary>
	public float speed = 40f;

	public float speedMultiplier = 1f;

	public float maxNitroTime = 3f;

	public float maxMagnetTime = 3f;

	public float maxMultiTime = 3f;

	public float maxFuelCapacity = 1f;

	public float uberBustedMultiplier = 1f;

	public float acceleration = 0.01f;

	private float multiplierTime;

	public float cleanWorldBehindCarInDistance = 20f;

	public GameObject[] carPrefabs;

	public GameObject carSensor;

	public bool pause;

	public UILabel coinsLabel;

	private int coins_;

	/// <summary>
	/// Seconds left of coin doubling; DoubleCoins starts it and Update counts it down.
	/// </summary>
	private float multiTime;

	public int carIndex;

	public float distance;

	public UISprite fuelMeter;

	public bool crashProtection;

	private Collider[] colliders;

	/// <summary>
	/// Coin multiplier: 2 while doubling is active, reset to 1 by Update once multiTime runs out.
	/// </summary>
	public int coinMultiplayer = 1;

	/// <summary>
	/// Mesh renderers of the current player car, refreshed by GetFreshChildren and toggled by
	/// BlinkBlink.
	/// </summary>
	public MeshRenderer[] bunchOfChildren;

	public bool blinking;

	/// <summary>
	/// Blink steps taken since the last respawn; the sequence stops after the sixth.
	/// </summary>
	private int blinkCount;

	/// <summary>
	/// Gate that lets Update start the next blink step; it is cleared while a step waits in
	/// BlinkBlinkCorutine and set again by BlinkBlink.
	/// </summary>
	public bool changeBlink = true;

	public float gameTime;

	public bool isEverplay;

	private AudioSource ExtraAudioS;

	/// <summary>
	/// Car speed scaled so that 60 maps to 1; Update uses it both as the speedometer fill and for
	/// the needle angle.
	/// </summary>
	public float playerSpeed => playerCarBehaviour.speed / 60f;

	public int coins
	{
		get
		{
			return coins_;
		}
		set
		{
			coins_ = value;
			// Setting coins also refreshes the label, so coinsLabel must be assigned before the
			// first set in Start.
			coinsLabel.text = coins_.ToString();
		}
	}

	/// <summary>
	/// Fraction of coin-doubling time left; for example, maxMultiTime 5 with multiTime 2.5 gives
	/// 0.5, and a negative leftover reports 0.
	/// </summary>
	public float multiLeft => multiTime > 0f ? multiTime / maxMultiTime : 0f;

	private void Awake()
	{
		// Without GameSettings, the inspector defaults stay and car 0 is used.
		if (GameSettings.instance != null)
		{
			if (Everyplay.IsSupported() && Everyplay.IsRecordingSupported())
			{
				isEverplay = true;
			}
			carIndex = GameSettings.instance.selectedCar;
			// Modes trade longer power-ups and bigger tanks for lower speed; for example, modeEasy
			// gives 13 s of nitro, triple fuel and speed 20, while modeChamp gives 2 s and speed
			// 40.
			switch (GameSettings.instance.selectedMode)
			{
			case GameSettings.GameModes.normal:
				maxNitroTime = 4f;
				maxMagnetTime = 5f;
				maxMultiTime = 5f;
				maxFuelCapacity = 1f;
				uberBustedMultiplier = 1f;
				speed = 25f;
				break;
			case GameSettings.GameModes.modeEasy:
				maxNitroTime = 13f;
				maxMagnetTime = 20f;
				maxMultiTime = 20f;
				maxFuelCapacity = 3f;
				uberBustedMultiplier = 0.5f;
				speed = 20f;
				break;
			case GameSettings.GameModes.modeFun:
				maxNitroTime = 7f;
				maxMagnetTime = 12f;
				maxMultiTime = 12f;
				maxFuelCapacity = 2f;
				uberBustedMultiplier = 0.7f;
				speed = 22.5f;
				break;
			case GameSettings.GameModes.modePro:
				maxNitroTime = 3f;
				maxMagnetTime = 4f;
				maxMultiTime = 4f;
				maxFuelCapacity = 0.8f;
				uberBustedMultiplier = 2f;
				speed = 32.5f;
				break;
			case GameSettings.GameModes.modeChamp:
				maxNitroTime = 2f;
				maxMagnetTime = 2f;
				maxMultiTime = 2f;
				maxFuelCapacity = 0.5f;
				uberBustedMultiplier = 3f;
				speed = 40f;
				break;
			}
			Debug.Log("GAMEMODE: " + GameSettings.instance.selectedMode);
		}
		else
		{
			carIndex = 0;
		}
		// The car spawns at z = -4950; a respawn later moves it back to the z of the crash.
		GameObject car = Instantiate(carPrefabs[carIndex], Vector3.back * 4950f, Quaternion.identity) as GameObject;
		car.name = "player";
		playerCarBehaviour = car.GetComponent<CarBehaviour>();
		playerTransform = car.transform;
		gameTime = 0f;
		if (GameSettings.instance != null)
		{
			// Paints the body with the material chosen in the menu, which MenuController.StartGame
			// stored in GameSettings.
			car.transform.FindChild("Body").renderer.material = GameSettings.instance.materials[GameSettings.instance.selectedMaterial];
		}
		StraightEndlessCamera.instance.target = car.rigidbody;
		// Each car index adds one unit of base speed; for example, car 2 in normal mode starts at
		// 27.
		speed += carIndex;
		blinking = false;
		changeBlink = true;
		// Any recording already running is stopped so that each session gets its own recording.
		if (isEverplay)
		{
			if (Everyplay.IsRecording())
			{
				Everyplay.StopRecording();
			}
			Everyplay.StartRecording();
		}
	}

	private void Start()
	{
		coins = 0;
		ExtraAudioS = GetComponent<AudioSource>();
	}

	public void DoubleCoins()
	{
		coinMultiplayer = 2;
		// Calling this again while doubling is active restarts the full duration rather than
		// adding to it.
		multiTime = maxMultiTime;
	}

	public void PlayBigCashSound()
	{
		if (GameSettings.instance != null && !GameSettings.instance.muteSFX)
		{
			ExtraAudioS.clip = AudioSingleton.instance.sfx_Big_Cash;
			ExtraAudioS.Play();
		}
	}

	public void PlayCashSound()
	{
		// Uses PlayOneShot and skips when the source is busy, so repeated coin pickups never cut
		// off another clip; the other Play methods replace the clip and restart it.
		if (GameSettings.instance != null && !GameSettings.instance.muteSFX && !ExtraAudioS.isPlaying)
		{
			ExtraAudioS.PlayOneShot(AudioSingleton.instance.sfx_Cash);
		}
	}

	public void PlayJump()
	{
		if (GameSettings.instance != null && !GameSettings.instance.muteSFX)
		{
			ExtraAudioS.clip = AudioSingleton.instance.sfx_Jump;
			ExtraAudioS.Play();
		}
	}

	public void PlayCrashCrate()
	{
		if (GameSettings.instance != null && !GameSettings.instance.muteSFX)
		{
			ExtraAudioS.clip = AudioSingleton.instance.sfx_CrashCrate;
			ExtraAudioS.Play();
		}
	}

	public void PlayPowerUp()
	{
		if (GameSettings.instance != null && !GameSettings.instance.muteSFX)
		{
			ExtraAudioS.clip = AudioSingleton.instance.sfx_PowerUp;
			ExtraAudioS.Play();
		}
	}

	private void Update()
	{
		speedOMeter.fillAmount = playerSpeed;
		// The needle angle runs from -90° at rest to +90° at speed 60; for example, speed 30 gives
		// 0.5 and an angle of 0°.
		speedArrowPivot.rotation = Quaternion.Euler(0f, 180f, playerSpeed * 180f - 90f);
		// The gauge fill is fuel relative to the mode's tank, so in modeEasy a fuel value of 1.5
		// shows half full.
		fuelMeter.fillAmount = playerCarBehaviour.fuel / maxFuelCapacity;
		if (multiTime > 0f)
		{
			multiTime -= Time.deltaTime;
		}
		else
		{
			coinMultiplayer = 1;
		}
		if (playerCarBehaviour.nitroLeft > 0f)
		{
			nitroParticles.SetActive(true);
		}
		else
		{
			nitroParticles.SetActive(false);
		}
		// For each blink step, Update starts one coroutine, which toggles the renderers after 0.22
		// s and reopens changeBlink. Steps 1–6 toggle; on the seventh the car is forced visible
		// and blinking ends.
		if (blinking && changeBlink)
		{
			blinkCount++;
			if (blinkCount > 6)
			{
				blinking = false;
				BlinkBlink(true);
			}
			else
			{
				changeBlink = false;
				StartCoroutine(BlinkBlinkCorutine());
			}
		}
		gameTime += Time.deltaTime;
	}

	public void GameOver(GameOverCause cause)
	{
		// The 2 s wait in DelayedGameOver delays the menu after the crash.
		StartCoroutine(DelayedGameOver(cause));
	}

	public void RespawnWithProtection()
	{
		Vector3 position = playerTransform.position;
		Destroy(playerTransform.gameObject);
		// Destroys every object matching layer mask 2048 within 40 units of the crash point before
		// the new car is spawned.
		colliders = Physics.OverlapSphere(position, 40f, 2048);
		foreach (Collider collider in colliders)
		{
			Destroy(collider.gameObject);
		}
		// Re-running Awake spawns a fresh car, re-applies the mode settings and restarts
		// recording. GetFreshChildren must follow, because the renderer list still refers to the
		// destroyed car.
		Awake();
		GetFreshChildren();
		blinking = true;
		changeBlink = true;
		blinkCount = 0;
		// Keeps the new car's x and y but moves it to the z where the old car was destroyed.
		playerTransform.position = new Vector3(playerTransform.position.x, playerTransform.position.y, position.z);
	}

	public void GetFreshChildren()
	{
		bunchOfChildren = null;
		bunchOfChildren = playerTransform.GetComponentsInChildren<MeshRenderer>();
	}

	public void BlinkBlink(bool setTrue = false)
	{
		foreach (MeshRenderer meshRenderer in bunchOfChildren)
		{
			if (!setTrue)
			{
				meshRenderer.enabled = !meshRenderer.enabled;
			}
			else
			{
				meshRenderer.enabled = true;
			}
		}
		// After a toggle, changeBlink becomes true so Update can start the next step; after
		// forcing the car visible it becomes false until RespawnWithProtection resets it.
		changeBlink = !setTrue;
	}

	private IEnumerator DelayedGameOver(GameOverCause cause)
	{
		yield return new WaitForSeconds(2f);
		InGameMenu.instance.Continue(cause);
		if (isEverplay)
		{
			// Once the menu has the cause, the session's score counts are attached to the
			// recording before it stops.
			Everyplay.SetMetadata("Vehicles Wrecked", InGameMenu.instance.playerScore.vehiclesWrecked);
			Everyplay.SetMetadata("Pedestrians Killed", InGameMenu.instance.playerScore.pedestrinasKilled);
			Everyplay.SetMetadata("Extra Scores", InGameMenu.instance.playerScore.extraScore);
			Everyplay.StopRecording();
		}
	}

	private IEnumerator BlinkBlinkCorutine()
	{
		yield return new WaitForSeconds(0.22f);
		BlinkBlink();
	}

	private void FixedUpdate()
	{
		// Speed grows by acceleration every physics step, so the rate per second depends on the
		// fixed timestep.
		speed += acceleration;
	}

	public void MusicOff()
	{
	}

	public void MusicOn()
	{
	}
}
