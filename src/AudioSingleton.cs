/*
 * Holds the sound clips plus one shared engine audio source. Engine methods swap that source's
 * clip between nitro and engine and start it if it is idle. The volume calls act as mute and
 * unmute, following the SFX mute setting.
 */
using UnityEngine;

public class AudioSingleton : SingletonBehaviour<AudioSingleton> {
	
	public AudioClip[] sfx_Crash_Array;
	public AudioClip[] sfx_SideHitCrash_Array;
	public AudioClip[] sfx_Scream_Array;
	public AudioClip sfx_Big_Cash;
	public AudioClip sfx_Cash;
	public AudioClip sfx_Jump;
	public AudioClip sfx_PowerUp;
	public AudioClip sfx_CrashCrate;
	public AudioSource EngineSound;
	public AudioClip NitroClip;
	public AudioClip EngineClip;
	
	public void PlayEngineSound() {
	    // Only sets the volume, so the source must already be playing through PlayNitroClip or
	    // PlayEngineClip to be heard.
	    EngineSound.volume = GameSettings.instance.muteSFX ? 0f : 1f;
	}
	
	public void StopEngineSound() {
		EngineSound.volume = 0f;
	}
	
	public void PlayNitroClip() {
	  EngineSound.clip = NitroClip;
		if (!EngineSound.isPlaying) {
			EngineSound.Play();
		}
	}
	
	public void PlayEngineClip() {
		EngineSound.clip = EngineClip;
        if (!EngineSound.isPlaying) {
			EngineSound.Play();
        }
	}
}
