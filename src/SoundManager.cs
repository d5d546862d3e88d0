/*
 * Plays clips on a pool of 16 AudioSource channels on one persistent object, which is created on
 * first use if no SoundManager object exists. Each channel keeps a start volume, target volume,
 * start time and duration. Update lerps between these each frame and stops a channel whose fade
 * has reached zero. PlayClip picks the first idle channel and returns its index, which StopChannel
 * and the per-channel SetVolume accept. PlaySound and PlayMusic add the GameManager sound and
 * music switches.
 */
using UnityEngine;
using System;

public class SoundManager : MonoBehaviour {
	
	private static SoundManager instance;
	private AudioSource[] sources;
	private float[] oldVolume, newVolume, transitionStart, transitionTime;
	private int musicChan = -1;
	private int musicChoice = (int)(UnityEngine.Random.value * int.MaxValue);

	static SoundManager() {
		GameObject soundManager = GameObject.Find("SoundManager");
		
		if (soundManager == null) {
			soundManager = new GameObject("SoundManager", typeof(SoundManager));
			soundManager.AddComponent(typeof(AudioListener));
		}
		
		instance = soundManager.GetComponent<SoundManager>();
	}
	
	public static SoundManager Instance {
		get {
			return instance;
		}
	}
	
	void Awake() {
		DontDestroyOnLoad(gameObject);
		sources = new AudioSource[16];
		for (int i = 0; i < sources.Length; i++) {
			sources[i] = base.gameObject.AddComponent(typeof(AudioSource)) as AudioSource;
		}
		oldVolume = new float[sources.Length];
		newVolume = new float[sources.Length];
		transitionStart = new float[sources.Length];
		transitionTime = new float[sources.Length];
		for (int i = 0; i < sources.Length; i++) {
			oldVolume[i] = 1.0f;
			newVolume[i] = 1.0f;
			transitionStart[i] = 0.0f;
			// A near-zero duration makes Update reach the target at once while avoiding a division
			// by zero.
			transitionTime[i] = 0.00001f;
		}
	}
	
	void Update() {
		for (int i = 0; i < sources.Length; i++) {
			// Example: a fade from 1 to 0 over 2 seconds gives 0.5 one second after it starts, and
			// stays at 0 once the ratio passes 1.
			sources[i].volume = Mathf.Lerp(oldVolume[i], newVolume[i], Mathf.Min(1.0f, (Time.time - transitionStart[i]) / transitionTime[i]));
			if (newVolume[i] <= 0.0f && sources[i].volume <= 0.0f && sources[i].isPlaying) {
				sources[i].Stop();
			}
		}
	}

	void OnLevelWasLoaded(int level) {
	}

	/// <summary>
	/// Sets the volume at once by making start and target equal, which also cancels any running
	/// fade.
	/// </summary>
	public void SetVolume(int i, float newVol) {
		oldVolume[i] = newVol;
		newVolume[i] = newVol;
		sources[i].volume = newVol;
	}
	
	/// <summary>
	/// Fades from the channel's current volume; a target of 0 makes Update stop the channel when
	/// the fade ends.
	/// </summary>
	public void SetVolume(int i, float newVol, float time) {
		oldVolume[i] = sources[i].volume;
		newVolume[i] = newVol;
		transitionStart[i] = Time.time;
		transitionTime[i] = time;
	}
	
	public void SetVolumeAll(float newVol) {
		for (int i = 0; i < sources.Length; i++) {
			AudioSource source = sources[i];
			oldVolume[i] = newVol;
			newVolume[i] = newVol;
			source.volume = newVol;
		}
	}
	
	public void SetVolume(AudioClip c, float newVol) {
		for (int i = 0; i < sources.Length; i++) {
			AudioSource source = sources[i];
			if (source.clip == c) {
				oldVolume[i] = newVol;
				newVolume[i] = newVol;
				source.volume = newVol;
			}
		}
	}
	
	public void SetVolume(AudioClip c, float newVol, float time) {
		for (int i = 0; i < sources.Length; i++) {
			AudioSource source = sources[i];
			if (source.clip == c) {
				oldVolume[i] = source.volume;
				newVolume[i] = newVol;
				transitionStart[i] = Time.time;
				transitionTime[i] = time;
			}
		}
	}
	
	/// <summary>
	/// Returns -1 when all 16 channels are busy; the volume is applied right after Play.
	/// </summary>
	public int PlayClip(AudioClip c, bool loop, float volume) {
		for (int i = 0; i < sources.Length; i++) {
			AudioSource source = sources[i];
			if (!source.isPlaying) {
				source.clip = c;
				source.loop = loop;
				source.Play();
				SetVolume(i, volume);
				return i;
			}
		}
		return -1;
	}
	
	public int PlayClip(AudioClip c, bool loop) {
		return PlayClip(c, loop, 1f);
	}
	
	public int PlayClip(AudioClip c, int mask, bool loop) {
		for (int i = 0; i < sources.Length; i++) {
			// Bit i of mask allows channel i, so mask 6 (binary 110) tries only channels 1 and 2.
			if (((mask & (1 << i)) > 0) && !sources[i].isPlaying) {
				sources[i].clip = c;
				sources[i].loop = loop;
				sources[i].Play();
				SetVolume(i, 1f);
				return i;
			}
		}
		return -1;
	}
	
	public int PlaySound(AudioClip c, bool loop, float volume) {
		if (GameManager.Instance.IsSoundOn) {
			return PlayClip(c, loop, volume);
		} else {
			return -1;
		}
	}
	
	public int PlayMusic(AudioClip c, bool loop, float volume) {
		if (GameManager.Instance.IsMusicOn) {
			return PlayClip(c, loop, volume);
		} else {
			return -1;
		}
	}
	
	public void StopClip(AudioClip c) {
		foreach (AudioSource source in sources) {
			if (source.clip == c && source.isPlaying) {
				source.Stop();
			}
		}
	}
	
	public void StopChannel(int i) {
		// Negative indexes are ignored, so a -1 from PlayClip can be passed straight in.
		if (i >= 0) {
			sources[i].Stop();
		}
	}
	
	public void StopAll() {
		foreach (AudioSource source in sources) {
			source.Stop();
		}
	}
	
	public bool IsClipSounding(AudioClip clip) {
		bool result = false;
		foreach (AudioSource source in sources) {
			if ((source.clip != null) && source.clip.Equals(clip) && source.isPlaying) {
				result = true;
			}
		}
		return result;
	}
	
	public void ShuffleMusic() {
	}
	
}
