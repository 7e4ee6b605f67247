using UnityEngine;

public class PlaySoundEventScript : MonoBehaviour {
	private AudioSource audioSource;
	// Use this for initialization
	void Start () {
		// The source is created in Start, so SoundEvent needs Start to have run first. It is fully
		// 3D, with Doppler shift off.
		audioSource = gameObject.AddComponent<AudioSource>();
		audioSource.reverbZoneMix = 0;
		audioSource.spatialBlend = 1f;
		audioSource.playOnAwake = false;
		audioSource.dopplerLevel = 0;
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	/// <summary>
	/// Called from animation events. It honours the global sound setting.
	/// </summary>
	public void SoundEvent(AudioClip clip){
		if (SFXControllerScript.instance.SFXEnabled ()) {
			audioSource.PlayOneShot (clip);
		}
	}
}
