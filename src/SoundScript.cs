using UnityEngine;
using System;

/// <summary>
/// The rider's sounds, on the player's child "Sounds": one-shots (0 jump, 1 land), the looping
/// slide sound on rails and the looping wheel click.
/// </summary>
[Serializable]
public class SoundScript : MonoBehaviour {
	public AudioClip[] Clips = new AudioClip[2];
	public AudioSource OneShotSource, SlideSource, ClickSource;

	public virtual void OneSound (int clip) {
		OneShotSource.PlayOneShot(Clips[clip]);
	}

	public virtual void SlideLoop (bool on) {
		Loop(SlideSource, on);
	}

	public virtual void SlideSoundVol (float vol) {
		SlideSource.volume = vol;
	}

	public virtual void ClickLoop (bool on) {
		Loop(ClickSource, on);
	}

	public virtual void ClickSoundVol (float vol) {
		ClickSource.volume = vol;
	}

	// Starts a looping source unless it already plays, so the loop doesn't restart every frame.
	static void Loop (AudioSource source, bool on) {
		source.loop = true;
		if (!on)
			source.Stop();
		else if (!source.isPlaying)
			source.Play();
	}
}
