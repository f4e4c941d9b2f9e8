using UnityEngine;

/// <summary>
/// Shows full-screen ads and banners at the named placements, and none once ads are bought away.
/// </summary>
public class AdsController : SingletonBehaviour<AdsController> {
	public const string main_menu = "main_menu";
	public const string main_menu_banner = "main_menu_banner";
	public const string game_over = "game_over";
	public const string game_over_banner = "game_over_banner";
	public const string pause_menu = "pause_menu";

	public bool adsRemoved {
		get { return PlayerPrefsX.GetBool("AdsRemoved", false); }
		set { PlayerPrefsX.SetBool("AdsRemoved", value); }
	}

	public void ShowAd(string placement) {
		if (!adsRemoved) {
			Prime31.AdMob.showInterstitial(placement);
		}
	}

	public void ShowBanner(string placement) {
		if (!adsRemoved) {
			Prime31.AdMob.createBanner(placement);
		}
	}
}
