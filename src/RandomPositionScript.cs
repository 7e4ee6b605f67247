using UnityEngine;

public class RandomPositionScript : MonoBehaviour {
	public Vector2 randomOffsetRange = new Vector2(0,0);
	// Use this for initialization
	void Start () {
		transform.position = new Vector2 (transform.position.x + Random.Range (-randomOffsetRange.x, randomOffsetRange.x), transform.position.y + Random.Range (-randomOffsetRange.y, randomOffsetRange.y));
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
