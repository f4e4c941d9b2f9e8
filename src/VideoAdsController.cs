using UnityEngine;

/// <summary>
/// Rewarded videos: in the menu a watched video unlocks the selected car, or the paint waiting in
/// paintToUnlock; in a race it respawns the player.
/// </summary>
public class VideoAdsController : SingletonBehaviour<VideoAdsController> {
	public ADCVideoZone zone = new ADCVideoZone("vz_rewarded", ADCVideoZoneType.Rewarded);

	/// <summary>
	/// The paint that the video is for, or -1 when it is for the selected car.
	/// </summary>
	public int paintToUnlock = -1;

	private void Awake() {
		AdColony.OnVideoFinished = VideoFinished;
	}

	public void ShowVideoAd() {
		if (AdColony.IsVideoAvailable(zone.zoneId)) {
			AdColony.ShowVideoAd(zone.zoneId);
		} else if (MenuController.instance != null) {
			MenuController.instance.VideoNotAvailable();
		} else {
			InGameMenu.instance.ShowVideoNotAvailable();
		}
	}

	private void VideoFinished(bool watched) {
		if (!watched) return;
		if (MenuController.instance != null) {
			if (paintToUnlock == -1) {
				MenuController.instance.UnlockCar();
			} else {
				MenuController.instance.UnlockPaint(paintToUnlock);
				paintToUnlock = -1;
			}
		} else {
			InGameMenu.instance.RespawnForce(true);
		}
	}
}
