/*
 * Shows a floating score number that grows, rises and fades over displayTime seconds, then
 * deactivates itself. Awake records the resting position, the raised target and the scale, and
 * starts the text invisible; DisplayScore restarts the animation and Update drives it from elapsed
 * time.
 */
using UnityEngine;
using UnityEngine.UI;

public class ScoreTextScript : MonoBehaviour {

	public Text scoreText;
	public float movement;
	public float displayTime = 1.0f;
	public float startFadeOutTime = 0.50f;
	public float scaleUpTime = 0.50f;
	
	Vector3 initialPosition;
	Vector3 destPosition;
	Vector3 initialScale;
	float time;
	private Color colour;
	private bool hasInitialised = false;

	// Use this for initialization
	void Awake () {

		this.initialPosition = this.transform.localPosition;
		this.destPosition = this.transform.localPosition + new Vector3(0, this.movement, 0);

		this.initialScale = this.transform.localScale;

		this.colour = this.scoreText.color;

		this.transform.localScale = Vector3.zero;
		this.colour.a = 0;
		this.scoreText.color = this.colour;

		this.hasInitialised = true;
	}

	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
		this.scoreText.transform.rotation = Quaternion.LookRotation (this.transform.position - Camera.main.transform.position, Vector3.up);

		this.time += Time.deltaTime;

		// Time is clamped and the object deactivated, but the lines below still run this frame and
		// draw the final state.
		if (this.time >= this.displayTime) {
			this.time = this.displayTime;
			this.gameObject.SetActive (false);
		}

		this.transform.localPosition = Vector3.Lerp (this.initialPosition, this.destPosition, Mathf.SmoothStep (0, 1, Mathf.Clamp (time / displayTime, 0, 1)));
		// Alpha stays 1 until startFadeOutTime, then falls linearly to 0 at displayTime; with the
		// defaults, alpha at 0.75 s is 0.5.
		this.colour.a = 1 - Mathf.Clamp ((time - startFadeOutTime) / (displayTime - startFadeOutTime), 0, 1);
		this.scoreText.color = this.colour;

		// Full scale is reached at scaleUpTime, 0.5 s by default.
		this.transform.localScale = Vector3.Lerp (Vector3.zero, this.initialScale, Mathf.Clamp (time / scaleUpTime, 0, 1));
	}

	public void Reset() {
		this.gameObject.SetActive (false);
	}

	public void DisplayScore(int score) {
	
		// Skipped before Awake has run, since Awake sets the same starting state.
		if (this.hasInitialised) {
			this.transform.localScale = Vector3.zero;
			this.colour.a = 0;
			this.scoreText.color = this.colour;
			this.transform.localPosition = this.initialPosition;
		}

		this.gameObject.SetActive(true);
		this.scoreText.text = score.ToString();
		this.time = 0;
	}

}
