using UnityEngine;

public class DestroyOnAnimCompleteScript : MonoBehaviour {
    // Use this for initialization
    void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}

    /// <summary>
    /// Destroys the whole GameObject this script sits on, not just the component.
    /// </summary>
    void DestroyOnAnimComplete() {
        Destroy(gameObject);
    }
}
