/*
 * Runs the in-game UI: it switches panels, keeps the run's score tallies and shows a floating
 * popup for each scoring event. The hit methods raise PlayerScore counts and the persisted
 * achievement counters, then call InfoStuff, which restarts the popup that Update animates for two
 * seconds. Pause, GameOver, Continue and Respawn set Time.timeScale and swap panels. The gameOver
 * flag, set by GameOver, is later read by LeaveShop. Score texts come from PrepareScoreView, which
 * uses the same weights as totalScore, scaled by multip.
 */
using UnityEngine;

public class InGameMenu : SingletonBehaviour<InGameMenu> {
	/// <summary>
	/// One set of score labels per view: Pause fills scores[0] and GameOver fills scores[1].
	/// </summary>
	[System.Serializable]
	public class ScoreSetup {
		public string name;
		public UILabel currentTime;
		public UILabel vehiclesWrecked;
		public UILabel bloodSpilled;
		public UILabel limbsDetached;
		public UILabel extraScore;
		public UILabel totalScore;
	}

	/// <summary>
	/// Tallies for the current run only; Awake creates a fresh instance, so they start at zero on
	/// each scene load.
	/// </summary>
	public class PlayerScore {
		public int vehiclesWrecked = 0;
		public int pedestrinasKilled = 0;
		public int policeWrecked = 0;
		public int limbsDetached = 0;
		public int extraScore = 0;
	}

	public GameObject panelGame;
	public GameObject panelPause;
	public GameObject panelSummary;
	public GameObject panelShop;
	public GameObject panelNoAds;
	public GameObject panelContinue;
	public GameObject panelBuyWatch;
	public GameObject panelSettings;
	public GameObject panelModes;
	public GameObject panelHelp1;
	public GameObject panelHelp2;
	public GameObject panelTutorial;
	public GameObject panelMoreGames;

	public UILabel infoLabel;
	public UILabel totalCash;
	public UILabel crashProtections;
	public UILabel crashCauseLabel;

	/// <summary>
	/// Time.time of the latest popup trigger; Update's 0.6 s, 1 s and 2 s windows are measured from
	/// it.
	/// </summary>
	private float enabledTime;
	private float highScore = 0;

	public ScoreSetup[] scores;
	public PlayerScore playerScore;
	/// <summary>
	/// Set by GameOver; it keeps coins from being banked twice and tells LeaveShop to return to the
	/// summary instead of the pause panel.
	/// </summary>
	private bool gameOver = false;
    

    private int _achiveKills = 0;
    /// <summary>
    /// Each setter writes through to PlayerPrefs, so every ++ in the hit methods is saved at once;
    /// Awake reads the stored values into the backing fields directly.
    /// </summary>
    public int achiveKills
    {
        get
        {
            return _achiveKills;
        }
        set
        {
            _achiveKills = value;
            PlayerPrefs.SetInt("AchiveKills", _achiveKills);
        }
    }
    private int _achiveCarCrashs = 0;
    public int achiveCarCrashs
    {
        get
        {
            return _achiveCarCrashs;
        }
        set
        {
            _achiveCarCrashs = value;
            PlayerPrefs.SetInt("AchiveCarCrashs", _achiveCarCrashs);
        }
    }
    private int _achivePoliceCrashs = 0;
    public int achivePoliceCrashs
    {
        get
        {
            return _achivePoliceCrashs;
        }
        set
        {
            _achivePoliceCrashs = value;
            PlayerPrefs.SetInt("AchivePoliceCrashs", _achivePoliceCrashs);
        }
    }
    private int _achiveJumps = 0;
    public int achiveJumps
    {
        get
        {
            return _achiveJumps;
        }
        set
        {
            _achiveJumps = value;
            PlayerPrefs.SetInt("AchiveJumps", _achiveJumps);
        }
    }

	/// <summary>
	/// Weights: police 500, vehicles and pedestrians 200, limbs 10, plus whole seconds of game
	/// time. Example: 1 police, 2 cars, 1 jump, 30 s, multiplier 2 gives (20+500+400+30)*2 = 1900.
	/// </summary>
	public float totalScore{
		get{
			// The (int) cast drops the fraction before multiplying, so 30.9 s of play counts as
			// 30.
			return (playerScore.extraScore +
			playerScore.policeWrecked * 500 +
			playerScore.vehiclesWrecked * 200 +
			playerScore.pedestrinasKilled * 200 +

			playerScore.limbsDetached * 10 +
			(int)GameManager.instance.gameTime) * multip;
		}
	}

	/// <summary>
	/// Stays 1 unless Awake finds a GameSettings instance and takes its pointMultiplier.
	/// </summary>
	private int multip = 1;

	/// <summary>
	/// Loads the persisted high score and achievement counts, hides the popup label and starts a
	/// new score tally.
	/// </summary>
	private void Awake(){
		highScore = PlayerPrefs.GetFloat ("HighScore", highScore);
        _achiveKills = PlayerPrefs.GetInt("AchiveKills", _achiveKills);
        _achiveCarCrashs = PlayerPrefs.GetInt("AchiveCarCrashs", _achiveCarCrashs);
        _achivePoliceCrashs = PlayerPrefs.GetInt("AchivePoliceCrashs", _achivePoliceCrashs);
        _achiveJumps = PlayerPrefs.GetInt("AchiveJumps", _achiveJumps);
		infoLabel.enabled = false;
		playerScore = new PlayerScore();

		multip = GameSettings.instance != null ? GameSettings.instance.pointMultiplier : 1;
	}

	/// <summary>
	/// Stored as a PlayerPrefsX bool; the false default means the tutorial shows on the first run.
	/// </summary>
	private bool tutorialShown{
		get{
			return PlayerPrefsX.GetBool("TutorialShown", false);
		}
		set{
			PlayerPrefsX.SetBool("TutorialShown", value);
		}
	}

	/// <summary>
	/// On the first run time is frozen and the tutorial opens; the flag is saved before the player
	/// closes it, so it shows only once. CloseTutorial restores timeScale 1.
	/// </summary>
	void Start(){
        GoogleAnalytics.Client.SendScreenHit("GamePlay");
		DisableAllPanels();

		if(!tutorialShown){
			Time.timeScale = 0;
			tutorialShown = true;
			panelTutorial.SetActive(true);
		} else {
			Time.timeScale = 1;
			panelGame.SetActive(true);
		}
	}

	/// <summary>
	/// Hides every panel except panelMoreGames, which only CloseMoreGames turns off.
	/// </summary>
	private void DisableAllPanels(){
		panelGame.SetActive(false);
		panelPause.SetActive(false);
		panelSummary.SetActive(false);
		panelShop.SetActive(false);
		panelNoAds.SetActive(false);
		panelContinue.SetActive(false);
		panelSettings.SetActive(false);
		panelModes.SetActive(false);
		panelBuyWatch.SetActive(false);
		panelHelp1.SetActive(false);
		panelHelp2.SetActive(false);
		panelTutorial.SetActive(false);
	}

	public void CloseTutorial(){
		Time.timeScale = 1;
		panelTutorial.SetActive(false);
		panelGame.SetActive(true);
	}
	
	/// <summary>
	/// Local offset of the popup label; InfoStuff resets it to zero only when the label was hidden.
	/// </summary>
	Vector3 position = Vector3.zero;
	/// <summary>
	/// Popup timeline from enabledTime: for the first 0.6 s it eases toward y = -110, until 1 s it
	/// holds with jitter only, then it eases toward y = 50, and at 2 s it hides. Time.time and
	/// deltaTime stop at timeScale 0, so a popup shown before a pause stays until play resumes.
	/// </summary>
	void Update(){
		if(infoLabel.enabled){
			if(Time.time <= enabledTime + 0.6f){
				position.y = Mathf.Lerp(position.y, -110, Time.deltaTime * 6f);
			}
			if(Time.time >= enabledTime + 1f){
				position.y = Mathf.Lerp(position.y, 50, Time.deltaTime * 6f);
			}

			// The random jitter adds up from frame to frame rather than being reset, so the label
			// wanders by about 1.5 units per frame.
			position += Random.onUnitSphere * 1.5f;
			infoLabel.transform.localPosition = position;

			if(enabledTime + 2f <= Time.time){
				infoLabel.enabled = false;
			}
		}
	}

	private void CheckAchivements(int achiveType){
	}

	/// <summary>
	/// Only shows the popup; it changes neither the score nor cash here.
	/// </summary>
	public void BigCashInfo(){
		infoLabel.text = "Money Pack!\n+50";
		InfoStuff();
	}

	public void PoliceHitInfo(){
		// The popup amount matches this event's weight in totalScore: with multip 2 it reads
		// "+1000".
		int toNotate = 500 * multip;
		infoLabel.text = "Police Down!\n+" + toNotate;	
		playerScore.policeWrecked++;
        achivePoliceCrashs++;
       
        CheckAchivements((int)ACHIVEMENT_KIND.POLICE_WRECKED);
        
		InfoStuff();
	}

	public void PasserbyHitInfo(){
		int toNotate = 200 * multip;
		infoLabel.text = "Pedestrian Down!\n+" + toNotate;
		// Integer Random.Range excludes the maximum, so each pedestrian adds 1 to 3 limbs.
		playerScore.limbsDetached += Random.Range(1, 4);
		playerScore.pedestrinasKilled++;
        achiveKills++;

		CheckAchivements((int)ACHIVEMENT_KIND.PASSERBY_KILLED);

		InfoStuff();
	}

	public void CarHitInfo(){
		int toNotate = 200 * multip;
		infoLabel.text = "Vehicle Wracked!\n+" + toNotate;
        playerScore.vehiclesWrecked++;
        achiveCarCrashs++;

		CheckAchivements((int)ACHIVEMENT_KIND.CAR_WRECKED);

		InfoStuff();
	}

	public void JumpInfo(){
		int toNotate = 20 * multip;
		infoLabel.text = "Jump!\n+" + toNotate;
		// The raw 20 is stored and totalScore applies the multiplier later, so the final
		// contribution equals the 20 * multip shown in the popup.
		playerScore.extraScore += 20;
        achiveJumps++;
        CheckAchivements((int)ACHIVEMENT_KIND.JUMP_COUNT);

		InfoStuff();
	}

	/// <summary>
	/// Each hit resets enabledTime, so rapid hits keep the popup alive. A hit during an active
	/// popup keeps its current position and restarts the drop from there.
	/// </summary>
	private void InfoStuff(){
		enabledTime = Time.time;
		if(!infoLabel.enabled){
			infoLabel.transform.localPosition = position = Vector3.zero;
			infoLabel.enabled = true;
		}
	}

	/// <summary>
	/// In a Nextpeer tournament the score is reported (the float truncated to uint) and scene 1
	/// loads without a summary. Otherwise time freezes and the summary opens.
	/// </summary>
	public void GameOver(){
        GoogleAnalytics.Client.SendScreenHit("GameOver");
        AdsController.instance.ShowAd(AdsController.game_over);
        AdsController.instance.ShowBanner(AdsController.game_over_banner);

        if (NextpeerController.instance.nextpeerGame)
        {
            NextpeerController.instance.PlayerExitsTournament((uint)totalScore);
            Application.LoadLevel(1);
        }
        else
        {
            Time.timeScale = 0f;
            DisableAllPanels();
            // The run's coins are banked once, however often the summary is asked for.
            if (!gameOver)
            {
                GameSettings.instance.AddCash(GameManager.instance.coins);
            }
            totalCash.text = GameSettings.instance.cash.ToString();
            // The flag is set after the deposit, so later calls such as CloseModes skip AddCash.
            gameOver = true;
            PrepareScoreView(scores[1]);
            panelSummary.SetActive(true);

            if (GameSettings.instance.selectedMode == GameSettings.GameModes.normal)
            {
                // Normal mode grants one free crash protection, which Respawn spends before the
                // purchased ones.
                GameSettings.instance.crashProtectionsFromMode = 1;
            }
        }
	}

	/// <summary>
	/// Freezes time, stops the engine sound, fills the pause score view and pauses the Everyplay
	/// recording when Everyplay is in use.
	/// </summary>
	public void Pause(){
        GoogleAnalytics.Client.SendEventHit("Buttons", "Pause", string.Empty, -1);
        GoogleAnalytics.Client.SendScreenHit("Pause");
        AdsController.instance.ShowAd(AdsController.pause_menu);
        AdsController.instance.ShowBanner(AdsController.pause_menu);
		Time.timeScale = 0f;
		AudioSingleton.instance.StopEngineSound();
		PrepareScoreView(scores[0]);
		panelGame.SetActive(false);
		panelPause.SetActive(true);
        if (GameManager.instance.isEverplay)
        {
            Everyplay.PauseRecording();
        }
	}

	public void Resume(){
        GoogleAnalytics.Client.SendEventHit("Buttons", "Resume", string.Empty, -1);
        GoogleAnalytics.Client.SendScreenHit("GamePlay");
		Prime31.AdMob.destroyBanner();
		Time.timeScale = 1f;
		panelPause.SetActive(false);
		panelGame.SetActive(true);
        // Everyplay resumes only if it is actually paused, because Pause pauses it only when
        // isEverplay is set.
        if (GameManager.instance.isEverplay && Everyplay.IsPaused())
        {
            Everyplay.ResumeRecording();
        }
	}

	public void LoadMainMenu(){
		// Time.timeScale is global and survives scene loads, so it is restored before leaving a
		// paused or finished run.
		Time.timeScale = 1f;

        if (NextpeerController.instance.nextpeerGame)
        {
            NextpeerController.instance.PlayerExitsTournament((uint)totalScore);
        }
        Application.LoadLevel(1);
	}

	public void Restart(){
        // Does nothing during a Nextpeer game; otherwise it reloads scene 2.
        if (NextpeerController.instance.nextpeerGame)
            return;

        Application.LoadLevel(2);
	}

    public void RestartWithMultiplayer()
    {
        GoogleAnalytics.Client.SendEventHit("Buttons", "Multyplayer", string.Empty, -1);
        // Forces normal mode before opening the Nextpeer dashboard.
        GameSettings.instance.selectedMode = GameSettings.GameModes.normal;
        Debug.Log("NEXTPEER: LaunchDashboard");
        Nextpeer.LaunchDashboard();
    }

	public void OpenShop(){
        GoogleAnalytics.Client.SendScreenHit("Shop");
		panelSummary.SetActive(false);
		panelPause.SetActive(false);
		panelShop.SetActive(true);
	}

	/// <summary>
	/// Returns to the summary after game over, or to the pause panel during a run.
	/// </summary>
	public void LeaveShop(){
		panelShop.SetActive(false);

		if(gameOver){
			panelSummary.SetActive(true);
		} else {
			panelPause.SetActive(true);
		}
        GoogleAnalytics.Client.SendScreenHit("Pause");
	}

	/// <summary>
	/// Freezes time and opens the continue panel with the cause text; any other cause leaves the
	/// previous text. With no GameSettings, or in easy or fun mode, the count shows "99" because
	/// Respawn spends no protections there.
	/// </summary>
	public void Continue(GameManager.GameOverCause cause){
		Time.timeScale = 0f;
		panelBuyWatch.SetActive(false);

		if(cause == GameManager.GameOverCause.crash){
			crashCauseLabel.text = "You've crashed!";
		} else if(cause == GameManager.GameOverCause.fuel){
			crashCauseLabel.text = "Out of fuel";
		} else if(cause == GameManager.GameOverCause.busted){
			crashCauseLabel.text = "You are busted!";
		}

		if(GameSettings.instance == null || 
		   GameSettings.instance.selectedMode == GameSettings.GameModes.modeEasy || 
		   GameSettings.instance.selectedMode == GameSettings.GameModes.modeFun) {
			crashProtections.text = "99";
		} else {
			// Shows the sum of both protection pools, for example 1 from the mode plus 3 bought
			// shows 4.
			crashProtections.text = (GameSettings.instance.crashProtections + GameSettings.instance.crashProtectionsFromMode).ToString();
		}

		panelGame.SetActive(false);
		panelContinue.SetActive(true);
	}

	/// <summary>
	/// Spends mode protections first, then bought ones. With 1 and 3, the first respawn leaves 0
	/// and 3. When both are zero the buy/watch panel opens and time stays frozen.
	/// </summary>
	public void Respawn(){
		panelContinue.SetActive(false);
		panelBuyWatch.SetActive(false);

		if(GameSettings.instance != null && 
		   GameSettings.instance.selectedMode != GameSettings.GameModes.modeEasy && 
		   GameSettings.instance.selectedMode != GameSettings.GameModes.modeFun) {
			if(GameSettings.instance.crashProtectionsFromMode > 0){
				GameSettings.instance.crashProtectionsFromMode--;
			} else if(GameSettings.instance.crashProtections > 0){
				GameSettings.instance.crashProtections--;
			} else{
				panelBuyWatch.SetActive(true);
				return;
			}
		}

		Time.timeScale = 1f;
		panelGame.SetActive(true);
		GameManager.instance.RespawnWithProtection();
	}

    /// <summary>
    /// Skips the protection check and restores play directly; a false argument does nothing.
    /// </summary>
    public void RespawnForce(bool forceMe)
    {
        if (forceMe)
        {
            Debug.Log("FORCED RESPAWN");
            DisableAllPanels();
            Time.timeScale = 1f;
            panelGame.SetActive(true);
            GameManager.instance.RespawnWithProtection();
        }
    }

	public void watchAD(){
		VideoAdsController.instance.ShowVideoAd();
	}

	public void OpenSettings(){
		panelSummary.SetActive(false);
		panelSettings.SetActive(true);
	}

	public void CloseSettings(){
		panelSettings.SetActive(false);
		panelSummary.SetActive(true);
	}

	/// <summary>
	/// Goes back to the summary by running GameOver again; the gameOver flag stops a second coin
	/// deposit.
	/// </summary>
	public void CloseModes(){
		GameOver();
	}

	public void WatchReplay(){
		GoogleAnalytics.Client.SendEventHit("Buttons", "WatchReplay", string.Empty, -1);

        if(GameManager.instance.isEverplay)
        {
            Everyplay.PlayLastRecording();
        }
	}

	/// <summary>
	/// Fills one score view. Example: 125.7 s shows "02:05"; 3 limbs and 2 wrecks give 3*2 + 2*4 =
	/// 14 liters. The extra score leaves out limbs and time: 1 police, 2 cars and 1 jump at multip
	/// 2 give (20+500+400)*2 = 1840.
	/// </summary>
	private void PrepareScoreView(ScoreSetup scoreView){
		scoreView.currentTime.text = Mathf.Floor(GameManager.instance.gameTime / 60f).ToString("00") + ":" + Mathf.Floor(GameManager.instance.gameTime % 60f).ToString("00");
		// Police and civilian wrecks are shown together as one count.
		scoreView.vehiclesWrecked.text = (playerScore.policeWrecked + playerScore.vehiclesWrecked).ToString();
		scoreView.limbsDetached.text = playerScore.limbsDetached.ToString();
		scoreView.bloodSpilled.text = (playerScore.limbsDetached * 2 + (playerScore.policeWrecked + playerScore.vehiclesWrecked)*4).ToString() + " liters";
        
		scoreView.extraScore.text = ((playerScore.extraScore + playerScore.policeWrecked * 500
			+ playerScore.vehiclesWrecked * 200
			+ playerScore.pedestrinasKilled * 200) * multip).ToString();
        
		scoreView.totalScore.text = totalScore.ToString();

		Debug.Log("Twój multiplier wynosi "+multip);
	}

	/// <summary>
	/// The two help pages replace each other over the pause panel, and CloseHelps brings the pause
	/// panel back.
	/// </summary>
	public void LaunchHelp1(){
		panelHelp2.SetActive(false);
		panelPause.SetActive(false);
		panelHelp1.SetActive(true);
	}

	public void LaunchHelp2(){
		panelHelp1.SetActive(false);
		panelPause.SetActive(false);
		panelHelp2.SetActive(true);
	}

	public void CloseHelps(){
		panelHelp1.SetActive(false);
		panelHelp2.SetActive(false);
		panelPause.SetActive(true);
	}

    public void MoreGames()
    {
        GoogleAnalytics.Client.SendEventHit("Buttons", "MoreGames", string.Empty, -1);
        Application.OpenURL("http://moregames.example/more-apps/index.php?id=android");
    }

    public void CloseMoreGames()
    {
        panelMoreGames.SetActive(false);
    }

    /// <summary>
    /// Replaces the continue and buy panels with the no-ads notice; closing it returns to the
    /// continue panel.
    /// </summary>
    public void ShowVideoNotAvailable()
    {
        panelBuyWatch.SetActive(false);
        panelContinue.SetActive(false);
        panelNoAds.SetActive(true);
    }

    public void CloseVideoNotAvailable()
    {
        panelNoAds.SetActive(false);
        panelContinue.SetActive(true);
    }

    public void SharingReplay()
    {
        Everyplay.ShowSharingModal();
    }
}
