using UnityEngine;

/// <summary>
/// The player's figure on the map. It is put on a level cluster at once, or walks to a point at
/// speed units a second.
/// </summary>
public class MapPlayerScript : MonoBehaviour
{
	public float speed = 4.0f;

	private Vector3 targetPosition;
	private bool moving = false;

	public static MapPlayerScript instance
	{
		get;
		private set;
	}

	private void Awake()
	{
		if(instance != null)
		{
			Destroy(this.gameObject);
			return;
		}

		instance = this;
		targetPosition = transform.position;
	}

	private void Update()
	{
		if(moving)
		{
			transform.position = Vector3.MoveTowards(transform.position, targetPosition, speed * Time.deltaTime);
			if(transform.position == targetPosition)
			{
				moving = false;
			}
		}
	}

	public void SetPosition(Vector3 position)
	{
		transform.position = targetPosition = position;
		moving = false;
	}

	public void MoveToPosition(Vector3 position)
	{
		targetPosition = position;
		moving = true;
	}

	public bool IsMoving()
	{
		return moving;
	}
}
