using UnityEngine;

public class PickupScript : MonoBehaviour {
	public EPickup pickupType;
	public GameObject effectOnCollection;

	public ObjectPoolScript fromPool;
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}

	/// <summary>
	/// fromPool must be set before this is called. The effect is spawned unparented, so it outlives
	/// the pickup's release back to the pool.
	/// </summary>
	public void Collected(){
		SFXControllerScript.instance.PlaySound (ESound.Pickup);
		if (effectOnCollection != null) {
			Instantiate(effectOnCollection,transform.position, Quaternion.identity);
		}
		fromPool.ReleaseObject (gameObject);
	}
}
