/*
 * Toggles the music or sound-effects mute flag in GameSettings on press, and shows the button's
 * sprite only while the chosen sound is not muted.
 */
using UnityEngine;

public class SettingButtons : MonoBehaviour {
	public enum SettingsButtonTypes {
		music,
		sfx
	};
	
	public SettingsButtonTypes button;
	public UISprite buttonSprite;
	
	/// <summary>
	/// Refreshed only in play mode and once GameSettings exists; otherwise the sprite keeps its
	/// current state.
	/// </summary>
	private void OnEnable() {
		if (Application.isPlaying && GameSettings.instance != null) {
			UpdateButtonSprite();
		}
	}
	
	private void UpdateButtonSprite() {
		switch(button) {
			case SettingsButtonTypes.music:
				if (GameSettings.instance.muteMusic){
				    buttonSprite.enabled = false;
				}else{
				    buttonSprite.enabled = true;
				}
				break;
			case SettingsButtonTypes.sfx:
				if (GameSettings.instance.muteSFX){
				    buttonSprite.enabled = false;
				}else{
				    buttonSprite.enabled = true;
				}
				break;
		}
	}
	
	private void OnPress(bool pressed) {
		if (pressed) {
			switch(button) {
				case SettingsButtonTypes.music:
					Music();
					break;
				case SettingsButtonTypes.sfx:
					Sfx();
					break;
			}
		}
	}
	
	/// <summary>
	/// Music also calls UpdateMusicState after flipping the flag, while Sfx only flips muteSFX and
	/// redraws the sprite.
	/// </summary>
	private void Music() {
		GameSettings.instance.muteMusic  = !GameSettings.instance.muteMusic;
		GameSettings.instance.UpdateMusicState();
		UpdateButtonSprite();
	}
	
	private void Sfx() {
		GameSettings.instance.muteSFX  = !GameSettings.instance.muteSFX;
		UpdateButtonSprite();
	}
}
