/*
 * Each frame sets the animator's IsVisible flag from main-camera visibility; Bark plays a bark
 * sound.
 */
using UnityEngine;

public class DogCharacterScript : MonoBehaviour {
	void Start () {
	}
	
	void Update () {
		GetComponent<Animator>().SetBool("IsVisible", transform.GetComponent<Renderer>().IsVisibleFrom(Camera.main));
	}

	void Bark() {
		SFXControllerScript.instance.PlaySound(ESound.Bark);
	}
}
