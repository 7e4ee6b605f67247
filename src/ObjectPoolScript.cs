/*
 * Keeps a fixed-size pool of prefab copies. Start instantiates size copies under this object, all
 * inactive. GetFreeObject activates the first free slot and adds it to a live list; releasing
 * deactivates the object, removes it from that list and reparents it to the pool.
 */
using UnityEngine;
using System.Collections.Generic;

public class ObjectPoolScript : MonoBehaviour
{
	public GameObject objectPrefab;
	public int size;
	private GameObject[] pool;
	private bool[] inUse;
	private bool hasCreatedPool;
	private List<GameObject> allActiveObjects;
	
	void Awake() {
				// Created in Awake so the list exists before any Start runs.
				allActiveObjects = new List<GameObject> (size);
		}

	void Start()
	{
		CreatePool ();
	}

	private void Update()
	{
	}

	void CreatePool()
	{
		pool = new GameObject[size];
		inUse = new bool[size];

		for (int i = 0; i < size; ++i) {
			pool[i] = Instantiate(objectPrefab);
			pool[i].transform.parent = transform;
			pool[i].SetActive(false);
		}

		hasCreatedPool = true;
	}

	// Returns NULL if no space is available
	public GameObject GetFreeObject()
	{
		for (int i = 0; i < size; ++i) {
			if(!inUse[i]) {
				inUse[i] = true;
				pool[i].SetActive(true);
				allActiveObjects.Add(pool[i]);
				return pool[i];
			}
		}

		return null;
	}

	public void ReleaseObject(GameObject myObject)
	{
		for (int i = 0; i < size; ++i) {
			// Objects not from this pool, or already free, are ignored.
			if(pool[i] == myObject && inUse[i]) {
				inUse[i] = false;
				pool[i].SetActive(false);
				// Reparenting undoes any parent a user gave the object while it was taken.
				pool[i].transform.parent = transform;
				allActiveObjects.Remove(pool[i]);
				return;
			}
		}
	}

	public void ReleaseAllObjects()
	{
		if (!hasCreatedPool)
						return;

		for (int i = 0; i < size; ++i) {
			inUse[i] = false;
			// The null test skips entries that have already been destroyed.
			if(pool[i] != null) {
				pool[i].SetActive(false);
				pool[i].transform.parent = transform;
				allActiveObjects.Remove(pool[i]);
			}
		}
	}

	public int NumberInUse()
	{
		int count = 0;
		for (int i = 0; i < size; ++i) {
			if(inUse[i])
				count++;
		}
		
		return count;
	}

	public GameObject[] GetAllActiveObjects()
	{
		return GetAllActiveObjectsList ().ToArray ();
	}

	public List<GameObject> GetAllActiveObjectsList()
	{
		// Returns the pool's own list, which changes as objects are taken and released;
		// GetAllActiveObjects returns a copy instead.
		return allActiveObjects;
	}
}
