/*
 * Clones a prefab, moves each renderer-bearing object in it directly under this object at
 * forceScale and inactive, discards the clone, and sorts the pieces by world height for
 * GetLevelCubes.
 */
using UnityEngine;
using System.Collections.Generic;

public class ReplicateAndFlattenObjectScript : MonoBehaviour {
	public GameObject objectToReplicate;
	public Vector3 forceScale = new Vector3(0.5f, 0.5f, 0.5f);
	private GameObject newObject;
	private List<GameObject> cubes = new List<GameObject>();

	void Awake () {
		newObject = Instantiate (objectToReplicate);
		newObject.transform.parent = transform;
		Renderer[] children = newObject.GetComponentsInChildren<Renderer> (true);
		foreach (Renderer r in children){
			cubes.Add(r.gameObject);
			r.gameObject.transform.parent = transform;
			r.gameObject.transform.localScale = forceScale;
			r.gameObject.SetActive (false);
		}
		// The reparented pieces are no longer its children, so they survive this.
		Destroy (newObject);
		cubes.Sort (delegate(GameObject x, GameObject y) {
			return x.transform.position.y.CompareTo(y.transform.position.y);
		});
	}
	
	void Update () {
	
	}

	public GameObject[] GetLevelCubes(int index){
		GameObject[] cubesArray = new GameObject[3];
		// Pieces come in groups of three; index 1 returns the fourth to sixth lowest.
		cubesArray [0] = cubes [index * 3];
		cubesArray [1] = cubes [index * 3 +1];
		cubesArray [2] = cubes [index * 3 +2];
		return cubesArray;
	}
}
