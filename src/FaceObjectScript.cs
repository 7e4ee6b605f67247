using UnityEngine;

public class FaceObjectScript : MonoBehaviour {
	public GameObject faceObject;

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
		// Turns the forward axis toward faceObject every frame, keeping world up as up.
		transform.rotation = Quaternion.LookRotation(faceObject.transform.position - transform.position);
	}
}
