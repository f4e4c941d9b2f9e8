/*
 * Drives the main menu. Awake restores each car's saved paint and unlocked paints from
 * PlayerPrefs, copies lock states from GameSettings and hides every panel; Start then shows the
 * intro. Buttons move between the intro, mode, car, shop and options panels, and currentPanel
 * records which panel the shop and options screens should restore. The car screen lets the player
 * buy a locked car with cash or a video ad and pick a paint; locked paints are unlocked by an ad
 * or a one-time prompt. StartGame copies the chosen car's materials, paint index and point
 * multiplier into GameSettings, then loads the race scene or opens the multiplayer dashboard.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class MenuController : SingletonBehaviour<MenuController>
{
	public GameObject panelIntro;

	public GameObject panelCars;

	public GameObject panelShop;

	public GameObject panelOptions;

	public GameObject panelModes;

	public GameObject panelAdNotAvailable;

	public GameObject panelBuyCar;

	public GameObject panelMoreGames;

	public MenuCamera menuCamera;

	public Transform paints;

	/// <summary>
	/// Per-car menu data, indexed like GameSettings.selectedCar and carsLocked: model transform,
	/// paint materials, chosen paint index, cost, multiplier and lock state.
	/// </summary>
	[SerializeField]
	public CarsSetup[] cars;

	public UILabel cashLabel;

	public UILabel buttonPlayLabel;

	public GameObject lockCar;

	public UILabel carCostLabel;

	public UILabel carBuyNameLabel;

	public UILabel carBuyMultiplierLabel;

	private GameObject currentPanel;

	/// <summary>
	/// Saved paint index per car, where -1 means none chosen yet; SavePaints writes it back.
	/// </summary>
	public int[] carPaints;

	/// <summary>
	/// Paint buttons and their lock sprites are both sorted by name in Awake, so the same index
	/// names the same paint and its matching material.
	/// </summary>
	private List<Transform> paintsMenu = new List<Transform>();

	private List<UISprite> paintLocksSprites = new List<UISprite>();

	/// <summary>
	/// unlockedPaints[car][paint] is 1 when that paint is available; each car's row is stored under
	/// its own key.
	/// </summary>
	private int[][] unlockedPaints;

	private bool multiplayerGame;

	private void Awake()
	{
		// Restores normal time in case the previous scene left it changed.
		Time.timeScale = 1f;
		carPaints = PlayerPrefsX.GetIntArray("Paints", -1, 8);
		unlockedPaints = new int[cars.Length][];
		for (int i = 0; i < cars.Length; i++)
		{
			unlockedPaints[i] = PlayerPrefsX.GetIntArray("UnlockedPaintsCar" + i, 0, 8);
		}
		// The first three paints of every car are free. They are forced unlocked here in memory
		// and only saved when UnlockPaint writes that car's row.
		for (int i = 0; i < unlockedPaints.Length; i++)
		{
			for (int j = 0; j < 3; j++)
			{
				unlockedPaints[i][j] = 1;
			}
		}
		bool paintChosen = false;
		for (int i = 0; i < cars.Length; i++)
		{
			if (carPaints[i] == -1)
			{
				// A car with no saved paint gets one of the three free paints, since the integer
				// Range excludes 3. The choice is saved once, after the loop.
				int paintIdx = UnityEngine.Random.Range(0, 3);
				cars[i].car.FindChild("Body").renderer.material = cars[i].materials[paintIdx];
				cars[i].materialIdx = paintIdx;
				paintChosen = true;
			}
			else
			{
				cars[i].car.FindChild("Body").renderer.material = cars[i].materials[carPaints[i]];
				cars[i].materialIdx = carPaints[i];
			}
		}
		if (paintChosen)
		{
			SavePaints();
		}
		foreach (Transform paint in paints)
		{
			paintLocksSprites.Add(paint.FindChild("lock").GetComponent<UISprite>());
		}
		paintLocksSprites.Sort((x, y) => string.Compare(x.transform.parent.name, y.transform.parent.name));
		for (int i = 0; i < cars.Length; i++)
		{
			cars[i].isLocked = GameSettings.instance.carsLocked[i];
		}
		// The first car is always playable, whatever its saved lock state.
		cars[0].isLocked = false;
		foreach (Transform paint in paints)
		{
			paintsMenu.Add(paint);
		}
		paintsMenu.Sort((x, y) => string.Compare(x.gameObject.name, y.gameObject.name));
		DisableAllPanels();
	}

	private void Start()
	{
		GoogleAnalytics.Client.SendScreenHit("Main");
		panelIntro.SetActive(true);
		cashLabel.text = GameSettings.instance.cash.ToString();
		currentPanel = panelIntro;
		HideLock();
		AdsController.instance.ShowAd(AdsController.main_menu);
		AdsController.instance.ShowBanner(AdsController.main_menu_banner);
	}

	private void DisableAllPanels()
	{
		panelIntro.SetActive(false);
		panelCars.SetActive(false);
		panelShop.SetActive(false);
		panelOptions.SetActive(false);
		panelModes.SetActive(false);
		panelAdNotAvailable.SetActive(false);
		panelBuyCar.SetActive(false);
	}

	public void Play()
	{
		GoogleAnalytics.Client.SendEventHit("Buttons", "MainPlay", string.Empty, -1);
		StartCoroutine(OnPlay());
	}

	/// <summary>
	/// Fades to white, swaps panels while the screen is hidden, moves the camera to the selected
	/// car and fades back. Multiplayer forces normal mode and skips the mode screen.
	/// </summary>
	private IEnumerator OnPlay()
	{
		CameraFade.StartAlphaFade(Color.white, false, 0.5f, 0f);
		panelIntro.SetActive(false);
		yield return new WaitForSeconds(0.3f);
		if (multiplayerGame)
		{
			GameSettings.instance.selectedMode = GameSettings.GameModes.normal;
			buttonPlayLabel.text = "Start Tournament";
			panelCars.SetActive(true);
		}
		else
		{
			buttonPlayLabel.text = "PLAY";
			panelModes.SetActive(true);
		}
		// currentPanel is the panel on screen, which shop and options hide and show again.
		currentPanel = multiplayerGame ? panelCars : panelModes;
		menuCamera.intro = false;
		menuCamera.SaveIntroPosition();
		menuCamera.SetRelativePosition(GameSettings.instance.selectedCar, instantly: true);
		CameraFade.StartAlphaFade(Color.white, true, 0.5f, 0f);
	}

	public void SelectMultiplayer()
	{
		GoogleAnalytics.Client.SendScreenHit("CarSelect");
		GoogleAnalytics.Client.SendEventHit("Buttons", "Multyplayer Clicked", string.Empty, -1);
		multiplayerGame = true;
		Play();
	}

	public void Intro()
	{
		GoogleAnalytics.Client.SendScreenHit("Main");
		// Returning to the intro ends multiplayer selection, so the next Play goes to the mode
		// screen.
		if (multiplayerGame)
		{
			multiplayerGame = false;
		}
		StartCoroutine(OnIntro());
		AdsController.instance.ShowAd(AdsController.main_menu);
		AdsController.instance.ShowBanner(AdsController.main_menu_banner);
	}

	private IEnumerator OnIntro()
	{
		CameraFade.StartAlphaFade(Color.white, false, 0.5f, 0f);
		panelCars.SetActive(false);
		yield return new WaitForSeconds(0.3f);
		panelIntro.SetActive(true);
		currentPanel = panelIntro;
		menuCamera.SwitchToIntro();
		CameraFade.StartAlphaFade(Color.white, true, 0.5f, 0f);
	}

	public void ChooseCars()
	{
		GoogleAnalytics.Client.SendScreenHit("CarSelect");
		panelModes.SetActive(false);
		panelCars.SetActive(true);
		currentPanel = panelCars;
	}

	public void UnlockCar()
	{
		// The local entry is marked unlocked before GameSettings records it, so CloseBuyCar hides
		// the lock.
		cars[GameSettings.instance.selectedCar].isLocked = false;
		GameSettings.instance.UnlockCar();
		CloseBuyCar();
	}

	public void VideoNotAvailable()
	{
		panelBuyCar.SetActive(false);
		panelCars.SetActive(false);
		panelAdNotAvailable.SetActive(true);
	}

	public void CloseVideoNotAvailable()
	{
		panelAdNotAvailable.SetActive(false);
		// paintToUnlock is -1 when the ad was for a car, so the buy panel comes back; otherwise
		// the ad was for a paint, and the marker is cleared.
		if (VideoAdsController.instance.paintToUnlock == -1)
		{
			panelBuyCar.SetActive(true);
			return;
		}
		panelCars.SetActive(true);
		VideoAdsController.instance.paintToUnlock = -1;
	}

	public void ShowLock()
	{
		lockCar.SetActive(true);
		buttonPlayLabel.transform.parent.gameObject.SetActive(false);
	}

	public void HideLock()
	{
		lockCar.SetActive(false);
		buttonPlayLabel.transform.parent.gameObject.SetActive(true);
	}

	public void OpenBuyCar()
	{
		panelCars.SetActive(false);
		carCostLabel.text = "Buy for " + cars[GameSettings.instance.selectedCar].cost;
		// The price is greyed out when cash falls short; UnlockCarCash checks the same condition
		// before charging.
		carCostLabel.color = GameSettings.instance.cash < cars[GameSettings.instance.selectedCar].cost ? Color.gray : Color.white;
		carBuyNameLabel.text = cars[GameSettings.instance.selectedCar].name;
		carBuyMultiplierLabel.text = "Multiplier x" + cars[GameSettings.instance.selectedCar].multiplier;
		panelBuyCar.SetActive(true);
	}

	public void CloseBuyCar()
	{
		panelBuyCar.SetActive(false);
		if (cars[GameSettings.instance.selectedCar].isLocked)
		{
			ShowLock();
		}
		else
		{
			HideLock();
		}
		panelCars.SetActive(true);
	}

	public void UnlockCarCash()
	{
		if (GameSettings.instance.cash >= cars[GameSettings.instance.selectedCar].cost)
		{
			// Charges by adding a negative amount, then refreshes the cash label before unlocking.
			GameSettings.instance.AddCash(-cars[GameSettings.instance.selectedCar].cost);
			cashLabel.text = GameSettings.instance.cash.ToString();
			UnlockCar();
		}
	}

	public void UnlockCarAd()
	{
		VideoAdsController.instance.ShowVideoAd();
	}

	public void StartGame()
	{
		GoogleAnalytics.Client.SendEventHit("Buttons", "PlayGame", string.Empty, -1);
		// A locked car cannot start. Otherwise its materials, paint index and multiplier go into
		// GameSettings, where GameManager.Awake reads the material.
		if (!cars[GameSettings.instance.selectedCar].isLocked)
		{
			GameSettings.instance.materials = cars[GameSettings.instance.selectedCar].materials;
			GameSettings.instance.selectedMaterial = cars[GameSettings.instance.selectedCar].materialIdx;
			GameSettings.instance.pointMultiplier = cars[GameSettings.instance.selectedCar].multiplier;
			if (multiplayerGame)
			{
				Debug.Log("NEXTPEER: LaunchDashboard");
				Nextpeer.LaunchDashboard();
			}
			else
			{
				// Scene index 2 is loaded for single player.
				Application.LoadLevel(2);
			}
		}
	}

	public void OpenShop()
	{
		GoogleAnalytics.Client.SendEventHit("Buttons", "Store", string.Empty, -1);
		// The shop and options screens hide whichever panel currentPanel holds and bring it back
		// when closed.
		currentPanel.SetActive(false);
		panelShop.SetActive(true);
	}

	public void BackFromShop()
	{
		panelShop.SetActive(false);
		currentPanel.SetActive(true);
	}

	public void EnterOptions()
	{
		GoogleAnalytics.Client.SendEventHit("Buttons", "Settings", string.Empty, -1);
		currentPanel.SetActive(false);
		panelOptions.SetActive(true);
	}

	public void LeaveOptions()
	{
		currentPanel.SetActive(true);
		panelOptions.SetActive(false);
	}

	private void SavePaints()
	{
		for (int i = 0; i < cars.Length; i++)
		{
			carPaints[i] = cars[i].materialIdx;
		}
		PlayerPrefsX.SetIntArray("Paints", carPaints);
	}

	public void PreparePaints()
	{
		for (int i = 0; i < unlockedPaints[GameSettings.instance.selectedCar].Length; i++)
		{
			// A lock sprite shows only when the paint is locked and the stored unlock-all flag is
			// not set; paintLocksSprites needs at least as many entries as the row.
			if (unlockedPaints[GameSettings.instance.selectedCar][i] == 1 || PlayerPrefs.GetInt("Reviewed") == 1)
			{
				paintLocksSprites[i].enabled = false;
			}
			else
			{
				paintLocksSprites[i].enabled = true;
			}
		}
	}

	public void UnlockPaint(int paintIdx)
	{
		unlockedPaints[GameSettings.instance.selectedCar][paintIdx] = 1;
		PlayerPrefsX.SetIntArray("UnlockedPaintsCar" + GameSettings.instance.selectedCar, unlockedPaints[GameSettings.instance.selectedCar]);
		PreparePaints();
	}

	public void ChangeColor()
	{
		// The dialog is shown only once, because the asked flag is stored before it opens; either
		// answer then goes on to apply the selected paint.
		if (PlayerPrefs.GetInt("Reviewed") == 0 && PlayerPrefs.GetInt("AskedForReviewed", 0) == 0)
		{
			PlayerPrefs.SetInt("AskedForReviewed", 1);
			GoogleAnalytics.Client.SendEventHit("Buttons", "ReviewPopup", string.Empty, -1);
			DialogManager.Instance.SetLabel("Sure! Nice game!", "No, Thanks!", "CLOSE");
			DialogManager.Instance.ShowSelectDialog("Get Free Car Paint", "Hi, My name is Alex and I develop the game. Please help my game and review it. In return I will unlock all the colours for you!", delegate(bool result)
			{
				if (result)
				{
					GoogleAnalytics.Client.SendEventHit("Buttons", "ReviewPopupYes", string.Empty, -1);
					Application.OpenURL("https://play.google.com/store/apps/details?id=com.zaltario.trafficgetaway");
					// Setting this flag makes PreparePaints and DoChangeColor treat every paint as
					// unlocked.
					PlayerPrefs.SetInt("Reviewed", 1);
					PreparePaints();
					DoChangeColor();
				}
				else
				{
					GoogleAnalytics.Client.SendEventHit("Buttons", "ReviewPopupNo", string.Empty, -1);
					DoChangeColor();
				}
			});
		}
		else
		{
			DoChangeColor();
		}
	}

	private void DoChangeColor()
	{
		GoogleAnalytics.Client.SendEventHit("Buttons", "ColorButton", string.Empty, -1);
		// The pressed button's position in the sorted paintsMenu is both the paint index and the
		// material index.
		int paintIdx = paintsMenu.IndexOf(UICamera.selectedObject.transform);
		if (unlockedPaints[GameSettings.instance.selectedCar][paintIdx] == 1 || PlayerPrefs.GetInt("Reviewed") == 1)
		{
			cars[GameSettings.instance.selectedCar].materialIdx = paintIdx;
			cars[GameSettings.instance.selectedCar].car.FindChild("Body").renderer.material = cars[GameSettings.instance.selectedCar].materials[paintIdx];
			SavePaints();
		}
		else
		{
			// For a locked paint, the index is remembered so that CloseVideoNotAvailable knows a
			// paint, not a car, was pending.
			VideoAdsController.instance.paintToUnlock = paintIdx;
			VideoAdsController.instance.ShowVideoAd();
		}
	}

	public void EnterModes()
	{
		panelCars.SetActive(false);
		panelModes.SetActive(true);
		currentPanel = panelModes;
	}

	public void LeaveModes()
	{
		GoogleAnalytics.Client.SendEventHit("Buttons", "Leave Modes", string.Empty, -1);
		GoogleAnalytics.Client.SendScreenHit("Main");
		panelModes.SetActive(false);
		// Intro handles the fade, camera move and ads.
		Intro();
	}

	public void MoreGames()
	{
		GoogleAnalytics.Client.SendEventHit("Buttons", "MoreGames", string.Empty, -1);
		Application.OpenURL("http://weltenex.com/more-apps/index.php?id=android");
	}

	public void CloseMoreGames()
	{
		panelMoreGames.SetActive(false);
	}

	public void RestorePurchases()
	{
		ShopController.instance.RestorePurchases();
	}

	public void WatchReplays()
	{
		GoogleAnalytics.Client.SendEventHit("Buttons", "Watch Replays", string.Empty, -1);
		// Replays open only where the recording library reports support.
		if (Everyplay.IsSupported())
		{
			Everyplay.Show();
		}
	}
}
