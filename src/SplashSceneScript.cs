using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Plays the splash, fades out, then loads CommonScene. startedLevelLoad makes sure the scene is
/// requested only once.
/// </summary>
public class SplashSceneScript : MonoBehaviour {

	public UI2DSpriteAnimation dogAnimation;
	public FadePanelScript fadePanel;

	bool playedAnimation = false;
	bool startedLevelLoad = false;

	// Use this for initialization
	void Start () {
	
		this.fadePanel.SetState(FadePanelScript.EState.Off);
	}

	// Update is called once per frame
	void Update () {

		AudioSource s = this.GetComponent<AudioSource>();

		// Play the dog after the first second of the track
		if (!this.playedAnimation && s.time >= 1) {
			this.dogAnimation.Play();
			this.playedAnimation = true;
		}

		// Wait until the animation and the audio has finished
		if (!s.isPlaying && !this.dogAnimation.isPlaying && !this.startedLevelLoad && this.fadePanel.state == FadePanelScript.EState.Off) {
			this.fadePanel.SetState(FadePanelScript.EState.FadeOn);
		}

		if (this.fadePanel.state == FadePanelScript.EState.On && !this.startedLevelLoad) {
			SceneManager.LoadSceneAsync("CommonScene");

			this.startedLevelLoad = true;
		}
	}
}
