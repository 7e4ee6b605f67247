/*
 * Plays a named state on every child Animator, optionally showing the children's renderers and
 * switching to a dedicated camera only while it plays. Play records the camera to restore, hides
 * the renderers of hideObjects and starts the animators. Update polls them each frame and, once
 * all are done, reverses those steps.
 */
using UnityEngine;

public class PlayChildAnimationScript : MonoBehaviour {
	private string playingAnimState;
	private bool playing;
	private Camera previousCamera;

	public bool hideWhenNotPlaying = true;
	public Camera useCamera;
	public GameObject[] hideObjects;

	void Start () {
		if (hideWhenNotPlaying) {
			Visible(false);
		}
		if (useCamera) {
			useCamera.enabled = false;
		}
		playing = false;
	}
	
	// Update is called once per frame
	void Update () {
		if (playing) {
			// Fetched every frame, so the finished check covers whichever child animators exist at
			// that moment.
			Animator[] animators = GetComponentsInChildren<Animator>();
			bool finished = true;
			for (int i = 0; i < animators.Length; i++){
				AnimatorStateInfo stateInfo = animators[i].GetCurrentAnimatorStateInfo(0);
				// Playback counts as finished only when no child animator is in a transition and
				// none is still in the named state before normalizedTime 1.
				if (animators[i].IsInTransition(0) || (stateInfo.IsName (playingAnimState) && stateInfo.normalizedTime<1)){
					finished = false;
				}
			}
			if (finished) {
				if (hideWhenNotPlaying) {
					Visible(false);
				}
				SetVisibility(hideObjects,true);
				if (useCamera) {
					useCamera.enabled = false;
					previousCamera.enabled = true;
				}
				playing = false;
			}
		}
	}

	public void Play(string animState){
		if (!playing) {
			// Captured only on a fresh start, so calling Play again mid-playback keeps the camera
			// to restore.
			previousCamera = Camera.main;
		}
		playingAnimState = animState;
		playing = true;
		if (hideWhenNotPlaying) {
			Visible(true);
		}
		SetVisibility(hideObjects,false);
		if (useCamera) {
			useCamera.enabled = true;
			previousCamera.enabled = false;
		}
		Animator[] animators = GetComponentsInChildren<Animator>();
		foreach (Animator anim in animators) {
			anim.Play(animState);
		}
	}

	public bool IsPlaying(){
		return playing;
	}

	private void Visible(bool isVisible){
		foreach (Renderer r in GetComponentsInChildren<Renderer>()){
			r.enabled = isVisible;
		}
	}

	private void SetVisibility(GameObject[] objects, bool visible){
		foreach (GameObject g in objects) {
			// GetComponents touches only renderers on each listed object itself, not on its
			// children.
			Renderer[] renderers = g.GetComponents<Renderer> ();
			foreach (Renderer r in renderers) {
				r.enabled = visible;
			}
		}
	}
}
