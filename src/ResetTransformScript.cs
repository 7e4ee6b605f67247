/*
 * Records the local position, rotation and scale at Awake so Reset can restore them later.
 */
using UnityEngine;

public class ResetTransformScript : MonoBehaviour {
	Vector3 savedPosition;
	Quaternion savedRotation;
	Vector3 savedScale;

	void Awake () {
		savedPosition = transform.localPosition;
		savedRotation = transform.localRotation;
		savedScale = transform.localScale;
	}

	void Update () {
	
	}

	public void Reset(){
		transform.localPosition = savedPosition;
		transform.localRotation = savedRotation;
		transform.localScale = savedScale;
	}
}
