/*
 * Drives one world's island on the map through a state machine: SetState does the entry work for
 * each state, and UpdateState decides each frame when to move on. Presenting a level flies up to
 * three cubes from its cluster one after another, a quarter second each, and stops at the star
 * count saved for presentLevel. Other states wait for the clusters' physics to settle, for the
 * world to unlock, or for the character and bridge animations to reach named states.
 */
using UnityEngine;
using System;

public class CharacterIslandScript : MonoBehaviour 
{
	#region Constants

	/// <summary>
	/// Each cube flight lasts 0.25 s and arcs up to 4 units high at its midpoint.
	/// </summary>
	private const float 			cubeMoveTime 			= 0.25F;
	private const float 			cubeMoveHeight 			= 4.0F;

	#endregion
	
	public enum EState
	{
		None,
		Inactive,
		Drop,
		Normal,
		StartPresent,
		MoveCube1,
		MoveCube2,
		MoveCube3,
		CharacterMove,
		BridgeDrop,
		BridgeDropped,
	}

	public int 								worldNumber;
	public GameObject 						character;
	public ReplicateAndFlattenObjectScript 	cubeSource;
	public int 								firstLevel;
	public int 								presentLevel;
	public GameObject 						bridge;
	public GameObject 						unlockEffect;
	
	/// <summary>
	/// Renderers under character, gathered in Awake and searched by name in FindCube.
	/// </summary>
	private Renderer[] 						characterCubes 			= null;
	private LevelClusterScript 				currentLevelCluster		= null;
	private float 							timer;
	private Vector3 						startPos;
	private GameObject 						endPosObject			= null;
	private LevelClusterScript[]			allLevelClusters		= null;
	/// <summary>
	/// Cached once in Awake from saved stars; Update reads only this cached value.
	/// </summary>
	private bool							isIslandComplete		= false;

	public EState							state					{ get; private set; }

	private void Awake()
	{
		characterCubes = character.GetComponentsInChildren<Renderer>();
		allLevelClusters = GetComponentsInChildren<LevelClusterScript>();
		if (this.unlockEffect != null)
			this.unlockEffect.SetActive(false);
		if (this.bridge != null)
			bridge.SetActive(false);
		isIslandComplete = IsIslandComplete();
	}
	
	// Use this for initialization
	private void Start () 
	{
	}
	
	// Update is called once per frame
	private void Update () 
	{
		if (isIslandComplete && character.activeSelf)
		{
			character.GetComponent<Animator>().SetBool("WorldComplete", true);
		}

		UpdateState();
	}
	
	public void SetState(EState newState)
	{
		switch (newState)
		{
		case EState.Inactive:
		{
			foreach (LevelClusterScript cluster in allLevelClusters)
			{
				cluster.gameObject.SetActive(false);
			}
			character.SetActive(false);
			if (this.bridge != null)
				this.bridge.SetActive(false);
			break;
		}
		case EState.Drop:
			{
				foreach (LevelClusterScript cluster in allLevelClusters)
				{
					cluster.gameObject.SetActive(true);
					cluster.Drop ();
				}
				character.SetActive(true);
				break;
			}
		case EState.Normal:
		{
			foreach (LevelClusterScript cluster in allLevelClusters)
			{
				cluster.gameObject.SetActive(true);
			}
			character.SetActive(true);
			// The bridge appears only when the next world is unlocked, and jumps straight to idle
			// with no blend.
			if (this.bridge != null && SaveDataScript.instance.IsWorldUnlocked(worldNumber + 1))
			{
				this.bridge.SetActive(true);
				this.bridge.GetComponent<Animator>().CrossFade("idle", 0.0f);
			}
				break;
		}
		case EState.StartPresent:
		{
			timer = 0.0f;
			foreach (LevelClusterScript cluster in allLevelClusters)
			{
				cluster.gameObject.SetActive(true);
			}
			character.SetActive(true);
			// Null when no child cluster matches presentLevel.
			currentLevelCluster = GetLevelClusterFromLevel(presentLevel);
			break;
		}
		case EState.MoveCube1:
		{
			timer = 0.0f;
			// Each MoveCube state records where its cube starts and the original cube it flies to,
			// and resets timer so the flight begins at interp 0.
			startPos = currentLevelCluster.cubes[0].transform.position;
			endPosObject = currentLevelCluster.originalCubes[0];
			break;
		}
		case EState.MoveCube2:
		{
			timer = 0.0f;
			startPos = currentLevelCluster.cubes[1].transform.position;
			endPosObject = currentLevelCluster.originalCubes[1];
			break;
		}
		case EState.MoveCube3:
		{
			timer = 0.0f;
			startPos = currentLevelCluster.cubes[2].transform.position;
			endPosObject = currentLevelCluster.originalCubes[2];
			break;
		}
		case EState.CharacterMove:
		{
			character.GetComponent<Animator>().SetTrigger("Unlock");
			GameObject.Instantiate(CharacterWorldScript.instance.awakenEffectPrefab, character.transform.position, Quaternion.identity);
			break;
		}
		case EState.BridgeDrop:
			{
				if (this.bridge != null)
				{
					this.bridge.SetActive(true);
				}
				break;
			}
		}
		state = newState;
	}
	
	private void UpdateState()
	{
		// Timer runs in every state and interp is clamped to 0..1; only StartPresent and the cube
		// flights read them.
		timer += Time.deltaTime;
		float interp = Mathf.Clamp01(timer / cubeMoveTime);
		switch (state)
		{
		case EState.Inactive:
		{
			// Waits until the world map is Normal and this world is unlocked, then shows the
			// island and puts the previous island's bridge straight into idle.
			if (CharacterWorldScript.instance != null && CharacterWorldScript.instance.state == CharacterWorldScript.EState.Normal && 
				SaveDataScript.instance.IsWorldUnlocked(worldNumber))
			{
				SetState (EState.Normal);
				CharacterIslandScript prevIsland = CharacterWorldScript.instance.GetIsland(worldNumber - 1);
				if (prevIsland != null && prevIsland.bridge != null)
				{
					prevIsland.bridge.SetActive(true);
					prevIsland.bridge.GetComponent<Animator>().CrossFade("idle", 0.0f);
				}
			}
			break;
		}
		case EState.StartPresent:
		{
			if (timer >= cubeMoveTime)
			{
				SetState (EState.MoveCube1);
			}
			break;
		}
		case EState.MoveCube1:
		{
			currentLevelCluster.SetCubesToDisplay(0);

			// Sine arc is 0 at both ends and peaks at 4 units when interp is 0.5; at 0.25 it is
			// sin(π/4) × 4 ≈ 2.83.
			Vector3 liftOff = new Vector3(0.0f, Mathf.Sin(interp * Mathf.PI) * cubeMoveHeight, 0.0f);

			currentLevelCluster.cubes[0].transform.position = Vector3.Lerp (startPos, endPosObject.transform.position, interp)
				+ liftOff;
			if (timer >= cubeMoveTime)
			{
				SFXControllerScript.instance.PlaySound(ESound.Cube2);
				// One star ends the sequence after the first cube, two after the second, and three
				// runs all flights; each exit shows the saved star count.
				if (SaveDataScript.instance.GetStarsForLevel(presentLevel) > 1)
				{
					SetState (EState.MoveCube2);
				}
				else
				{
					currentLevelCluster.SetCubesToDisplay (SaveDataScript.instance.GetStarsForLevel(presentLevel));
					SetState (EState.Normal);
				}
			}
			break;
		}
		case EState.MoveCube2:
		{
			currentLevelCluster.SetCubesToDisplay(1);

			Vector3 liftOff = new Vector3(0.0f, Mathf.Sin(interp * Mathf.PI) * cubeMoveHeight, 0.0f);
			
			currentLevelCluster.cubes[1].transform.position = Vector3.Lerp (startPos, endPosObject.transform.position, interp)
				+ liftOff;
			if (timer >= cubeMoveTime)
			{
				SFXControllerScript.instance.PlaySound(ESound.Cube1);
				if (SaveDataScript.instance.GetStarsForLevel(presentLevel) > 2)
				{
					SetState (EState.MoveCube3);
				}
				else
				{
					currentLevelCluster.SetCubesToDisplay (SaveDataScript.instance.GetStarsForLevel(presentLevel));
					SetState (EState.Normal);
				}
			}
			break;
		}
		case EState.MoveCube3:
		{
			currentLevelCluster.SetCubesToDisplay(2);

			Vector3 liftOff = new Vector3(0.0f, Mathf.Sin(interp * Mathf.PI) * cubeMoveHeight, 0.0f);
			
			currentLevelCluster.cubes[2].transform.position = Vector3.Lerp (startPos, endPosObject.transform.position, interp)
				+ liftOff;
			if (timer >= cubeMoveTime)
			{
				SFXControllerScript.instance.PlaySound(ESound.Cube3);
				currentLevelCluster.SetCubesToDisplay (SaveDataScript.instance.GetStarsForLevel(presentLevel));
				SetState (EState.Normal);
			}
			break;
		}
		case EState.CharacterMove:
		{
			// Waits for the character's animator to enter unlockworld after the Unlock trigger,
			// then shows the unlock effect and starts the bridge.
			if (character.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("Base Layer.unlockworld"))
			{
				if (this.unlockEffect != null)
				{
					this.unlockEffect.SetActive(true);
				}
				SetState (EState.BridgeDrop);
			}
			break;
		}
		case EState.BridgeDrop:
			{
				// The bridge is done when its clip has played through (normalizedTime ≥ 1) and is
				// not blending out.
				if (bridge.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("Base Layer.Take 001"))
				{
					if (bridge.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).normalizedTime >= 1.0f && 
					    !bridge.GetComponent<Animator>().IsInTransition(0))
					{
						if (this.unlockEffect != null)
						{
							this.unlockEffect.SetActive(false);
						}
						SetState (EState.BridgeDropped);
					}
				}
				break;
			}
		case EState.Drop:
		{
			// The drop ends once every cluster's Rigidbody sleeps, and at once if there are no
			// clusters.
			if (AllLevelClustersSleeping())
			{
				SetState (EState.Normal);
			}
			break;
		}
		}
	}
	
	public bool IsPresenting()
	{
		return state == EState.MoveCube1 || state == EState.MoveCube2 || state == EState.MoveCube3 || state == EState.StartPresent;
	}
	
	private bool AllLevelClustersSleeping()
	{
		foreach (LevelClusterScript cluster in allLevelClusters)
		{
			if (cluster.GetComponent<Rigidbody>().IsSleeping() == false)
				return false;
		}
		return true;
	}
	
	public LevelClusterScript GetLevelClusterFromLevel(int level)
	{
		LevelClusterScript[] clusters = GetComponentsInChildren<LevelClusterScript>();
		foreach (LevelClusterScript cluster in clusters)
		{
			// Cluster indices are relative to firstLevel: level 23 with firstLevel 20 matches
			// levelIndex 3.
			if (cluster.levelIndex == level - firstLevel)
				return cluster;
		}
		return null;
	}

	public GameObject FindCube(string name)
	{
		foreach (Renderer cube in this.characterCubes)
		{
			// Returns the first cube whose name compares equal, or null if none does.
			if (cube.gameObject.name.CompareTo(name) == 0)
			{
				return cube.gameObject;
			}
		}
		return null;
	}

	public bool IsIslandComplete()
	{
		// The island counts as complete when each of the 20 levels from firstLevel has at least
		// one star.
		for (int i = firstLevel; i < firstLevel + 20; i++)
		{
			if (SaveDataScript.instance.GetStarsForLevel(i) == 0)
				return false;
		}
		return true;
	}
}
