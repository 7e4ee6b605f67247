/*
 * Drives a single orthographic camera that orbits a focal point around world up, lets the player
 * drag it round with the mouse, and snaps to a quarter turn on release. Each frame Update follows
 * the drag or eases rotation toward target, classifies the view into one of four facings, and
 * eases the orthographic size toward one that fits every grid's bounds. LateUpdate then places and
 * aims the camera from originalPosition, rotation and focalPoint. StartRotation begins a drag, and
 * Reset returns the camera to initialOrientation.
 */
using UnityEngine;
using System.Collections.Generic;

public class CameraScript : MonoBehaviour 
{
	#region Fields
	
	public ECameraOrientation 	initialOrientation 		= ECameraOrientation.PlusZMinusX;
	[Header("Camera Setting")]
	public float 				rotationMultiplier 		= 5.0f;
	public float 				lerpSpeed 				= 15.0f;
	public float 				zoomLerpSpeed 			= 15.0f;
	public float 				minOrthSizePortrait		= 9.0f;
	public float 				minOrthSizeLandscape 	= 9.0f;
	public Vector2				minOrthProportionsPortrait	= new Vector2(1.0f, 1.0f);
	public Vector2				minOrthProportionsLandscape = new Vector2(1.0f, 1.0f);
	
	[Header("Visual Settings")]
	public Color				cubeGradientTop			= Color.white;
	public Color				cubeGradientBottom		= Color.black;
	public float				cubeGradientFactor		= 1.0f;

	/// <summary>
	/// Offset captured in Start; each frame the camera sits at this offset rotated by rotation
	/// degrees about world up, shifted by focalPoint.
	/// </summary>
	private Vector3 				originalPosition;
	private Vector3					targetPosition;
	private bool 					rotationMode;
	private Vector3 				lastMousePosition;
	/// <summary>
	/// Current heading in degrees; target is the heading it eases toward whenever no drag is
	/// active.
	/// </summary>
	private float 					rotation;
	private float 					target;
	private Vector3 				focalPoint = Vector3.zero;
	private Camera 					myCamera;
	/// <summary>
	/// Scratch buffers for the eight corners of a grid's bounds in world and viewport space, reused
	/// so GetGridSize allocates nothing per frame.
	/// </summary>
	private Vector3[] 				worldCoords 			= new Vector3[8];
	private Vector3[] 				viewCoords 				= new Vector3[8];
	public static CameraScript 		instance 				{ get; private set; }
	public ECameraOrientation 		orientation 			{ get; private set; }
	/// <summary>
	/// True when the latest non-zero horizontal drag moved right; on release this picks the next
	/// quarter turn instead of the lower one.
	/// </summary>
	private bool 					lastRotationDirection 	= false;
	
	#endregion
	
	#region Methods
		
	void Awake()
	{
		// There should only ever be one
		if (instance != null)
		{
			// A second instance removes its whole GameObject and leaves the first one as instance.
			GameObject.Destroy(this.gameObject);
			return;
		}
		instance = this;
		myCamera = GetComponent<Camera>();
	}
	
	void Start()
	{
		originalPosition = this.transform.position;
		Reset();
	}
	
	void Update()
	{
		if (rotationMode)
		{
			if (Input.GetMouseButton(0) == false)
			{
				rotationMode = false;
				SnapCameraToNearestAngle();
			}
			else
				TrackRotationMovement();
		}
		else
		{
			rotation = Mathf.Lerp (rotation, target, lerpSpeed * Time.deltaTime);
		}
		orientation = GetOrientation(transform.forward);
		// GetGridSize also writes focalPoint, which LateUpdate uses later in the same frame.
		myCamera.orthographicSize = Mathf.Lerp (myCamera.orthographicSize, GetGridSize(out focalPoint), zoomLerpSpeed * Time.deltaTime);
	}
	
	private void SnapCameraToNearestAngle()
	{
		// Example: a release at 200° while moving left gives floor(200/90) = 2, so 180°; moving
		// right gives 3, so 270°.
		float steps = Mathf.Floor (rotation / 90f);
		if (lastRotationDirection == true)
		{
			steps += 1f;
			if (steps > 4f)
			{
				steps -= 4f;
			}
		}
		target = steps * 90f;
	}

	private void SetCameraOrientation(ECameraOrientation newOrientation)
	{
		switch (newOrientation)
		{
			case ECameraOrientation.PlusZMinusX:
			{
				rotation = target = 0f;
				break;
			}
			case ECameraOrientation.MinusXMinusZ:
			{
				rotation = target = 270f;
				break;
			}
			case ECameraOrientation.MinusZPlusX:
			{
				rotation = target = 180f;
				break;
			}
			case ECameraOrientation.PlusXPlusZ:
			{
				rotation = target = 90f;
				break;
			}
		}
		// Calling LateUpdate here applies the new heading at once, so transform.forward is already
		// current when Reset reads the orientation.
		LateUpdate();
	}
	
	private void TrackRotationMovement()
	{
		// Mouse positions are in viewport units, so a drag across the full screen width adds
		// rotationMultiplier degrees (5 by default).
		Vector3 newMousePosition = Camera.main.ScreenToViewportPoint(Input.mousePosition);
		Vector3 delta = newMousePosition - lastMousePosition;
		lastMousePosition = newMousePosition;
		if (delta.x != 0.0f)
			lastRotationDirection = delta.x > 0f;
		
		rotation += delta.x * rotationMultiplier;
		// Wraps into [0, 360): -10 becomes 350.
		rotation = Mathf.Repeat(rotation, 360f);
	}
		
	private void LateUpdate()
	{
		transform.position = MathsExtentionScript.RotateAround (originalPosition, Vector3.up, rotation) + focalPoint;
		transform.rotation = Quaternion.LookRotation (focalPoint - transform.position);
	}

	public void Reset()
	{
		SetCameraOrientation (initialOrientation);
		orientation = GetOrientation (transform.forward);
	}
	
	public void StartRotation()
	{
		rotationMode = true;
		lastMousePosition = Camera.main.ScreenToViewportPoint(Input.mousePosition);
	}
	
	private ECameraOrientation GetOrientation(Vector3 direction)
	{
		// Classifies by the signs of the X and Z of the direction; anything the first three tests
		// miss, including zero components, falls through to PlusXPlusZ.
		if (direction.z > 0f &&
		    direction.x < 0f)
			return ECameraOrientation.PlusZMinusX;
		if (direction.z < 0f &&
		    direction.x < 0f)
			return ECameraOrientation.MinusXMinusZ;
		if (direction.z < 0f &&
		    direction.x > 0f)
			return ECameraOrientation.MinusZPlusX;
		return ECameraOrientation.PlusXPlusZ;
	}
	
	private float GetGridSize(out Vector3 centre)
	{
		bool isLandscape = Screen.width > Screen.height;
		
		if (WorldScript.instance == null)
		{
			centre = Vector3.zero;
			return isLandscape ? minOrthSizeLandscape : minOrthSizePortrait;
		}
		
		Vector2 min = new Vector2 (float.MaxValue, float.MaxValue);
		Vector2 max = new Vector2 (float.MinValue, float.MinValue);
		GridScript[] grids = WorldScript.instance.GetGrids();
		centre = Vector3.zero;
		foreach (GridScript grid in grids)
		{
			Bounds bounds = grid.boxCollider.bounds;
			worldCoords[0].Set (bounds.min.x, bounds.min.y, bounds.min.z);
			worldCoords[1].Set (bounds.min.x, bounds.min.y, bounds.max.z);
			worldCoords[2].Set (bounds.max.x, bounds.min.y, bounds.max.z);
			worldCoords[3].Set (bounds.max.x, bounds.min.y, bounds.min.z);
			worldCoords[4].Set (bounds.min.x, bounds.max.y, bounds.min.z);
			worldCoords[5].Set (bounds.min.x, bounds.max.y, bounds.max.z);
			worldCoords[6].Set (bounds.max.x, bounds.max.y, bounds.max.z);
			worldCoords[7].Set (bounds.max.x, bounds.max.y, bounds.min.z);
			
			for (int i = 0; i < 8; i++)
			{
				viewCoords[i] = myCamera.WorldToViewportPoint (worldCoords[i]);
				// Corners of all grids are summed here and later divided by the corner count,
				// giving their mean position as the focal point.
				centre += worldCoords[i];
			}
			
			// Calculate the transformed rect bounds
			for (int i = 0; i < 8; i++)
			{
				if (viewCoords[i].x < min.x)
					min.x = viewCoords[i].x;
				if (viewCoords[i].y < min.y)
					min.y = viewCoords[i].y;
				if (viewCoords[i].x > max.x)
					max.x = viewCoords[i].x;
				if (viewCoords[i].y > max.y)
					max.y = viewCoords[i].y;
			}
		}
		
		// Average the centres calculated
		centre /= 8.0f * grids.Length;
		
		// Multiply out the percentages relative to the current camera orthographic size
		float widthResult = (max.x - min.x) * myCamera.orthographicSize * (1.0f + 
			(1.0f - (isLandscape ? minOrthProportionsLandscape.x : minOrthProportionsPortrait.x)));
		float heightResult = (max.y - min.y) * myCamera.orthographicSize * (1.0f + 
			(1.0f - (isLandscape ? minOrthProportionsLandscape.y : minOrthProportionsPortrait.y)));
		
		// The larger axis wins, but the result never drops below the minimum size for the current
		// screen shape.
		return Mathf.Max (Mathf.Max (widthResult, heightResult), isLandscape ? minOrthSizeLandscape : minOrthSizePortrait);
	}
		
	private void OnValidate()
	{
		// After an Inspector edit, calls SetGrid on every active cube with that cube's own grid,
		// so whatever SetGrid applies is run again.
		if (WorldScript.instance == null)
			return;
		List<CubeScript> cubes = new List<CubeScript>();
		WorldScript.instance.GetAllActiveCubes (cubes);
		foreach (CubeScript cube in cubes)
			cube.SetGrid (cube.grid);
	}
	
	#endregion
}
