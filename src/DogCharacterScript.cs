using UnityEngine;

public class DogCharacterScript : MonoBehaviour {
	void Start () {
	}
	
	void Update () {
		Animator thisAnimator = GetComponent<Animator>();
		// Re-checked every frame, against the main camera only.
		thisAnimator.SetBool("IsVisible", transform.GetComponent<Renderer>().IsVisibleFrom(Camera.main));
	}

	void Bark() {
		SFXControllerScript.instance.PlaySound(ESound.Bark);
	}
}
