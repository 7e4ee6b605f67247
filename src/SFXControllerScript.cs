/*
 * Persistent singleton that plays sound effects through one AudioSource and follows the camera
 * each frame. The first instance survives scene loads and later copies destroy themselves.
 * PlaySound maps an ESound to a configured clip and either layers it with PlayOneShot or, when
 * exclusive, plays it as the source's single clip. Every playback path is gated by the SFX flag in
 * SaveDataScript.
 */
using UnityEngine;

public class SFXControllerScript : MonoBehaviour {
	public static SFXControllerScript instance {get; private set;}

	public AudioClip pickup;
	public AudioClip bark;
	public AudioClip click;
	public AudioClip panelSlide;
	public AudioClip[] cube;
	public AudioClip[] cubeFinish;
	public AudioClip bomb;
	public AudioClip bombPulse;
	public AudioClip balldozer;
	public AudioClip ballDozerExplode;
	public AudioClip match;
	public AudioClip levelComplete;
	public AudioClip colourFirst;
	public AudioClip colourCountdown;
	public AudioClip colourExplode;
	public AudioClip stripeExplode;
	public AudioClip fail;

	private AudioSource audioSource;
	
	void Awake () {
		
		//if instance is not a reference, we make it our reference. 
		if (instance != null) {
			// A duplicate removes its whole GameObject, leaving instance on the first one.
			Destroy(this.gameObject);
		} else {
			instance = this;
			DontDestroyOnLoad(this.gameObject);
			audioSource = GetComponent<AudioSource>();
		}
	}
	
	void Start () {
	}
	
	void Update () {
		if (Camera.main != null) {
			if (IslandCameraScript.instance != null) {
				// With an island camera present, the listener-side position centres on its focal
				// point rather than on the camera itself.
				transform.position = IslandCameraScript.instance.GetFocalPoint ();
			} else {
				transform.position = Camera.main.transform.position;
			}
			transform.rotation = Camera.main.transform.rotation;
		}
	}

	public void PlaySound(ESound sound, float volumeScale = 1f, bool exclusive = false, bool interrupt = false){
		if (!SFXEnabled ()) {
			return;
		}
		AudioClip soundClip = null;
		switch (sound) {
		case ESound.Pickup:
			soundClip = pickup;
			break;
		case ESound.Click:
			soundClip = click;
			break;
		case ESound.Bark:
			soundClip = bark;
			break;
		case ESound.PanelSlide:
			// PanelSlide maps to null, so requesting it plays nothing.
			soundClip = null;
			break;
		case ESound.Cube:
			// The integer Random.Range excludes its upper bound, so every index of cube can be
			// picked.
			soundClip = cube[Random.Range(0,cube.Length)];
			break;
		case ESound.CubeFinish1:
			soundClip = cubeFinish[0];
			break;
		case ESound.CubeFinish2:
			soundClip = cubeFinish[1];
			break;
		case ESound.CubeFinish3:
			soundClip = cubeFinish[2];
			break;
		case ESound.Cube1:
			soundClip = cube[0];
			break;
		case ESound.Cube2:
			soundClip = cube[1];
			break;
		case ESound.Cube3:
			soundClip = cube[2];
			break;
		case ESound.Bomb:
			soundClip = bomb;
			break;
		case ESound.BombPulse:
			soundClip = bombPulse;
			break;
		case ESound.BallDozer:
			soundClip = balldozer;
			break;
		case ESound.BallDozerExplode:
			soundClip = ballDozerExplode;
			break;
		case ESound.Match:
			soundClip = match;
			break;
		case ESound.LevelComplete:
			soundClip = levelComplete;
			break;
		case ESound.ColourFirst:
			soundClip = colourFirst;
			break;
		case ESound.ColourCountdown:
			soundClip = colourCountdown;
			break;
		case ESound.ColourExplode:
			soundClip = colourExplode;
			break;
		case ESound.StripeExplode:
			soundClip = stripeExplode;
			break;
		case ESound.Fail:
			soundClip = fail;
			break;
		}
		// Any ESound without a case leaves soundClip null and plays nothing.
		if (soundClip!= null) {
			if (!exclusive) {
				audioSource.PlayOneShot (soundClip, volumeScale);
			} else {
				// Without interrupt, an exclusive sound is skipped while the source is already
				// playing.
				if (!interrupt && audioSource.isPlaying)
					return;
				audioSource.Stop ();
				audioSource.clip = soundClip;
				audioSource.Play ();
			}
		}
	}

	public bool IsAudioPlaying(){
		return audioSource.isPlaying;
	}

	public void PlaySound(AudioClip soundClip, float volumeScale = 1f){
		if (SFXEnabled ()) {
			audioSource.PlayOneShot (soundClip, volumeScale);
		}
	}

	public bool SFXEnabled(){
		// Read on each call, so a change through SetSFXEnabled applies to the next sound.
		return SaveDataScript.instance.SFXEnabled ();
	}

	public void SetSFXEnabled(bool enabled){
		SaveDataScript.instance.SetSFXEnabled (enabled);
	}
}
