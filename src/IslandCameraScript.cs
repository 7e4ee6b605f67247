/*
 * Orthographic island-map camera that keeps a fixed offset from a ground point, trackPos, and
 * either eases toward that point or follows a target object. In override mode it instead sits on a
 * node object, turned half a turn from it, and zooms by the node's distance to a focal point.
 * PanCamera and SetTargetPos move trackPos within limits that widen as more worlds are unlocked.
 * SetTarget and SetCameraOverride switch between modes.
 */
using UnityEngine;

public class IslandCameraScript:MonoBehaviour
{
	public static IslandCameraScript instance { get; private set; }
	public GameObject focalPoint;
	public GameObject target;
	public float naturalOrthDistance = 20.0f;
	public float orthModFactor = 0.1f;
	public float lerpFactor = 10.0f;
	public float maxTrackSpeed = 1.0f;
	public Vector3 offset { get; private set; }
	public float normalOrth = 8.0f;
	public float landscapeOrth = 6.0f;
	private Vector3 trackPos;
	private Vector2 panLimits = new Vector2(10.0f, 10.0f);
	public Camera myCamera {get; private set;}
	private bool cameraOverride = false;
	private Quaternion originalRotation;

	private void Awake()
	{
		if(instance != null)
		{
			Destroy(this.gameObject);
			return;
		}

		instance = this;
		// The starting position becomes the offset, so trackPos + offset is the camera position
		// for any ground point.
		offset = transform.position;
		myCamera = GetComponent<Camera>();
		originalRotation = transform.rotation;
	}

	private void Start ()
	{
	}

	private void Update()
	{
		if(cameraOverride == false)
		{
			bool landscape = (Screen.width > Screen.height);
			myCamera.orthographicSize = landscape?landscapeOrth:normalOrth;
			
			
			if(target == null) 
			{
				transform.position = Vector3.Lerp(transform.position, trackPos + offset, lerpFactor * Time.deltaTime);
				transform.rotation = originalRotation;
			}
			else
			{
				// Moves a lerpFactor*dt fraction of the way to the target, capped at maxTrackSpeed
				// per frame. At 20 units away, with lerpFactor 10 and dt 0.016, the step is 3.2
				// and is clamped to 1.
				Vector3 delta = ((target.transform.position + offset) - transform.position) * (lerpFactor * Time.deltaTime);
				delta = Vector3.ClampMagnitude(delta, maxTrackSpeed);
				trackPos = transform.position + delta - offset;
				transform.position = trackPos + offset;
				transform.rotation = originalRotation;
			}
		}
	}

	public Vector3 GetFocalPoint()
	{
		if(cameraOverride)
		{
			return focalPoint.transform.position;
		}

		return transform.position - offset;
	}

	private void LateUpdate()
	{
		if(cameraOverride)
		{
			float targetDistance = Vector3.Distance(target.transform.position, focalPoint.transform.position);
			// Zoom grows with distance from the focal point: at 40 units it is 8 + (40 - 20) * 0.1
			// = 10, clamped to 1..15.
			myCamera.orthographicSize = Mathf.Clamp((normalOrth + ((targetDistance - naturalOrthDistance) * orthModFactor)),1.0f,15.0f);

			transform.position = target.transform.position;
			transform.rotation = target.transform.rotation * Quaternion.AngleAxis(180.0f,Vector3.up);
		}
	}

	public void SetTarget(GameObject newTarget, bool snap = false)
	{
		cameraOverride = false;
		target = newTarget;

		if(target != null && snap)
		{
			trackPos = target.transform.position;
			// With snap the camera jumps straight to the target instead of easing in.
			transform.position = trackPos + offset;
		}
	}

	public void PanCamera(Vector3 movement)
	{
		cameraOverride = false;
		trackPos = transform.position - offset;
		target = null;

		Vector3 clampedMovement = movement;
		// Only horizontal movement pans, and trackPos moves opposite to it.
		clampedMovement.y = 0;
		trackPos -= clampedMovement;
		ClampTrackPos();
	}

	private void ClampTrackPos()
	{
		int i = 2;
		panLimits.y = 10.0f;

		// The z limit starts at 10 and adds 21.5 for each consecutive world from index 2 that is
		// valid and unlocked, so worlds 2 and 3 give 53.
		for(;CharacterWorldScript.instance.IsWorldValid(i) && SaveDataScript.instance.IsWorldUnlocked(i);++i)
		{
			panLimits.y += 21.5f;
		}

		trackPos.x = Mathf.Clamp(trackPos.x, -panLimits.x ,panLimits.x);
		trackPos.z = Mathf.Clamp(trackPos.z, -10.0f ,panLimits.y);
	}

	public void SetTargetPos(Vector3 position)
	{
		cameraOverride = false;
		trackPos = position;
		ClampTrackPos();
		target = null;
	}

	public void SetCameraOverride(GameObject node, GameObject focal)
	{
		cameraOverride = true;
		target = node;
		focalPoint = focal;
	}
}
