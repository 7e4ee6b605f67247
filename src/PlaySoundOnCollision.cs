/*
 * Plays an AudioSource when a 2D collision's relative speed exceeds minVelocity, optionally
 * scaling volume and pitch with that speed.
 */
using UnityEngine;

public class PlaySoundOnCollision : MonoBehaviour {
	public AudioSource soundToPlay;
	public bool allowInterrupt = true;
	public bool modulateVolume = true;
	public bool modulatePitch = true;
	public float minVelocity = 1f;
	public float maxVelocity = 5f;
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	void OnCollisionEnter2D(Collision2D collision){
		if (!allowInterrupt && soundToPlay.isPlaying) {
			return;
		}

		float velocity = Mathf.Clamp(collision.relativeVelocity.magnitude,0f,maxVelocity);
		if (velocity > minVelocity) {
			if (modulateVolume) {
				// Speed is clamped to maxVelocity, so volume runs 0 to 1; with min 1, max 5 and
				// speed 3, volume is 0.5 and pitch 1.5.
				soundToPlay.volume = (velocity-minVelocity)/(maxVelocity-minVelocity);	
				if(modulatePitch){
					soundToPlay.pitch = 1f + soundToPlay.volume;
				}
			}
			soundToPlay.Play ();
		}
	}
}
