using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// Lays tiles from the pool along tileOffset ahead of the camera. When the pool runs dry, the
/// oldest tile is moved to the front.
/// </summary>
public class TileObjectScript : MonoBehaviour {

	public bool tileObjectInX;
	public ObjectPoolScript objectPool;
	public Vector3 tileOffset;

	List<GameObject> tiledObjects = new List<GameObject>();
	Vector3 nextPosition;

	// Use this for initialization
	void Start () {
	
		this.nextPosition = this.transform.position + this.tileOffset;
	}

	// Update is called once per frame
	void Update () {
	
		if (this.tileObjectInX) {

			// Test if the camera can see the next tiled object
			if(this.tiledObjects.Count == 0 || this.tiledObjects[this.tiledObjects.Count - 1].GetComponentInChildren<Renderer>().IsVisibleFrom(Camera.main)) {

				// Add another tiled object so we are covered, hopefully the camera doesn't move off the tiles, if it does we need to tile better around the full window.
				GameObject newTile = this.objectPool.GetFreeObject();
				
				// Get rid of the back tile if we have no more tiled objects
				if(newTile == null) {
					// Recycling the oldest tile needs at least one tile in the list.
					this.objectPool.ReleaseObject(this.tiledObjects[0]);
					this.tiledObjects.RemoveAt(0);

					// Now we have another tile free
					newTile = this.objectPool.GetFreeObject();
				}

				this.tiledObjects.Add(newTile);

				// Move it into place
				newTile.transform.position = this.nextPosition;

				// Move it ready for new tile
				this.nextPosition += this.tileOffset;
			}
		}
	}

	public void Reset() {
		
		// Iterating backwards keeps RemoveAt from skipping entries.
		for (int i = this.tiledObjects.Count - 1; i >= 0; i--) {

			this.objectPool.ReleaseObject(this.tiledObjects[i]);
			this.tiledObjects.RemoveAt(i);
		}

		// The next tile starts one offset from this object again.
		this.nextPosition = this.transform.position + this.tileOffset;
	}
}
