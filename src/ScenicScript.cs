/*
 * Drives the attached Animator: Reset replays Default then fires Open, and a moving CubeScript
 * staying inside the trigger fires Wobble.
 */
using UnityEngine;

public class ScenicScript : MonoBehaviour {
	private Animator animator;
	private void Awake(){
		animator = GetComponent<Animator>();
	}
	void Start () {
		Reset();
	}

	void Update () {
	}

	public void Reset(){
		animator.Play("Default");
		animator.SetTrigger("Open");
	}

	/// <summary>
	/// Runs each physics step while a collider stays inside, so Wobble re-triggers as long as the
	/// cube keeps moving.
	/// </summary>
	void OnTriggerStay(Collider other) {

		CubeScript cube = other.GetComponent<CubeScript>();
		if (cube != null) {
			if (cube.IsMoving()) {
				animator.SetTrigger("Wobble");
			}
		}

	}
}
