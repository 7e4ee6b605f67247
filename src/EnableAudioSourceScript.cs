using UnityEngine;

public class EnableAudioSourceScript : MonoBehaviour {
    void Awake() {
        // Reads the sound setting once, so later toggles don't reach this source.
        GetComponent<AudioSource>().enabled = SFXControllerScript.instance.SFXEnabled();
    }

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}
}
