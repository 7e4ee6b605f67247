/*
 * Level marker on the island map that stacks three cubes and shows the level's earned stars. For
 * each star, one of the island's original cubes with the same name is shown and this cluster's
 * cube is hidden. Drop lifts the cluster so it falls under physics, and once it collides the cubes
 * slide from raised start positions onto their stack. Each frame it also sets the marker material
 * from lock and press state and rereads the star count from SaveDataScript.
 */
using UnityEngine;
using UnityEngine.UI;
using System;

public class LevelClusterScript:MonoBehaviour
{
	/// <summary>
	/// Island cubes found by the names of this cluster's cubes; one becomes visible once its star
	/// is earned.
	/// </summary>
	[HideInInspector]
	public GameObject[] originalCubes = new GameObject[3];
	public int levelIndex;
	private Vector3 cubeBaseOffset = new Vector3(0f,0.2f,0f);

	public GameObject levelNumberContainer;
	public Text levelNumberText;
	public GameObject levelMarker;
	public Material markerLockedMaterial;
	public Material markerUnlockedMaterial;
	public Material markerPressedMaterial;

	[HideInInspector]
	public GameObject[] cubes;
	[HideInInspector]
	public CharacterIslandScript islandScript;
	private Vector3 initialPosition;
	/// <summary>
	/// Init may first run from Drop or SetCubesToDisplay; this flag keeps Awake from repeating it.
	/// </summary>
	private bool hasInitialised = false;
	private bool hasStarted = false;
	private bool locked = false;
	private int cubesToDisplay = 3;

	private Vector3[] startPos = new Vector3[3];
	private Vector3[] destPos = new Vector3[3];

	private float cubePositionT = 0.0f;

	private bool hasTouchedGround = false;

	private bool pressed = false;
	private float pressDecay = 0.0f;
		
	private void Awake()
	{
		if(hasInitialised == false)
		{
			Init();
		}
	}

	private void Init()
	{
		islandScript = GetComponentInParent<CharacterIslandScript>();
		initialPosition = transform.position;
		UpdateCubeVisibility();
		hasInitialised = true;
		// A value of 1 puts the cubes at their resting slots with no fall pending.
		cubePositionT = 1.0f;
		hasTouchedGround = true;
		pressed = false;
	}

	void Start ()
	{
		cubes = islandScript.cubeSource.GetLevelCubes(levelIndex);

		foreach(GameObject cube in cubes)
		{
			cube.transform.parent = transform;
			cube.gameObject.SetActive(true);
		}

		// The first cube's width sets the stack: two cubes side by side, half a width above the
		// base, and the third centred on top, all 0.3 forward in z.
		float cubeWidth = cubes[0].GetComponent<Renderer>().bounds.size.x;
		destPos[0] = new Vector3(0.0f , (0.5f * cubeWidth) + (cubeWidth), 0.3f) + cubeBaseOffset;
		destPos[1] = new Vector3((cubeWidth * 0.5f) , (0.5f * cubeWidth), 0.3f) + cubeBaseOffset;
		destPos[2] = new Vector3((-cubeWidth * 0.5f) , (0.5f * cubeWidth), 0.3f) + cubeBaseOffset;

		// Each cube starts a random height above its slot, highest for the top cube, so the cubes
		// land staggered.
		startPos[0] = destPos[0] + (Vector3.up * UnityEngine.Random.Range(6.0f,7.0f));
		startPos[1] = destPos[1] + (Vector3.up * UnityEngine.Random.Range(4.0f,5.0f));
		startPos[2] = destPos[2] + (Vector3.up * UnityEngine.Random.Range(2.0f,3.0f));

		SetCubePosition();

		originalCubes[0] = islandScript.FindCube(cubes[0].name);
		originalCubes[1] = islandScript.FindCube(cubes[1].name);
		originalCubes[2] = islandScript.FindCube(cubes[2].name);

		levelNumberText.text = (islandScript.firstLevel + levelIndex).ToString();
		// Moves the label one unit along the camera offset direction.
		levelNumberContainer.transform.position += IslandCameraScript.instance.offset.normalized;

		hasStarted = true;
		SetCubeVisibility();
	}

	private void SetCubePosition()
	{
		cubes[0].transform.localPosition = Vector3.Lerp(startPos[0],destPos[0],cubePositionT);
		cubes[1].transform.localPosition = Vector3.Lerp(startPos[1],destPos[1],cubePositionT);
		cubes[2].transform.localPosition = Vector3.Lerp(startPos[2],destPos[2],cubePositionT);
	}

	private void Update()
	{
		levelNumberContainer.transform.rotation = Camera.main.transform.rotation;

		if(CharacterWorldScript.instance != null)
		{
			if(CharacterWorldScript.instance.state == CharacterWorldScript.EState.Normal)
			{
				// Stars are looked up by the level's global number, firstLevel + levelIndex.
				int numberToDisplay = SaveDataScript.instance.GetStarsForLevel(levelIndex + islandScript.firstLevel);

				if(cubesToDisplay != numberToDisplay)
				{
					SetCubesToDisplay(numberToDisplay);
				}
			}
		}

		locked = !SaveDataScript.instance.IsLevelUnlocked(islandScript.firstLevel + levelIndex);

		// Locked takes priority over pressed; after release the pressed material stays for
		// pressDecay, 0.5 s.
		if(locked)
		{
			levelMarker.GetComponent<Renderer>().sharedMaterial = markerLockedMaterial;
		}
		else if(pressed || pressDecay > 0.0f)
		{
			if(pressed == false) pressDecay -= Time.deltaTime;
			levelMarker.GetComponent<Renderer>().sharedMaterial = markerPressedMaterial;
		}
		else
		{
			levelMarker.GetComponent<Renderer>().sharedMaterial = markerUnlockedMaterial;
		}

		// Cubes wait at their start positions until the cluster touches ground, then reach their
		// slots in 0.25 s, at a rate of 4 per second.
		if(cubePositionT < 1.0f)
		{
			if(hasTouchedGround == true)
			{
				cubePositionT += Time.deltaTime * 4.0f;
				cubePositionT = Mathf.Clamp(cubePositionT,0f,1f);
			}
			SetCubePosition();
		}
	}

	private void UpdateCubeVisibility()
	{
		cubesToDisplay = SaveDataScript.instance.GetStarsForLevel(levelIndex + islandScript.firstLevel);
	}

	public void Pressed(bool pressedIn)
	{
		pressed = pressedIn;
		if(pressed == false)
		{
			pressDecay = 0.5f;
		}
	}

	public void Drop()
	{
		if(hasInitialised == false)
		{
			Init();
		}

		// Raised 10 to 20 units above its initial position, and the rigidbody is woken so it
		// falls.
		transform.position = initialPosition + new Vector3(0f,10.0f + UnityEngine.Random.Range(0.0f,10.0f),0f);
		GetComponent<Rigidbody>().WakeUp();
		cubePositionT = 0.0f;
		hasTouchedGround = false;
	}

	public void SetCubesToDisplay(int number)
	{
		if(hasInitialised == false)
		{
			Init();
		}

		cubesToDisplay = number;
		// Before Start the count is only stored, and Start applies it.
		if(hasStarted == true) SetCubeVisibility();
	}

	/// <summary>
	/// With n stars, original cubes below index n are shown, along with this cluster's cubes from
	/// index n up. At n = 1, original[0], cubes[1] and cubes[2] are visible.
	/// </summary>
	private void SetCubeVisibility()
	{
		originalCubes[0].GetComponent<Renderer>().enabled = cubesToDisplay > 0;
		originalCubes[1].GetComponent<Renderer>().enabled = cubesToDisplay > 1;
		originalCubes[2].GetComponent<Renderer>().enabled = cubesToDisplay > 2;

		cubes[0].GetComponent<Renderer>().enabled = cubesToDisplay < 1;
		cubes[1].GetComponent<Renderer>().enabled = cubesToDisplay < 2;
		cubes[2].GetComponent<Renderer>().enabled = cubesToDisplay < 3;
	}

	public Vector3 GetPlayerPosition()
	{
		Vector3 center = new Vector3(0f,0f,-0.3f);

		// The point lies 0.3 behind the centre, on the side opposite the cubes, at base height,
		// and is returned in world space.
		return transform.TransformPoint(center + cubeBaseOffset);
	}

	private void OnCollisionEnter(Collision collision)
	{
		hasTouchedGround = true;
	}

	public bool IsUnlocked()
	{
		// Reflects the lock state read in the last Update.
		return locked == false;
	}
}
