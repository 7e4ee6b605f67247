/*
 * Pulses local scale between minScale and maxScale with smoothstep easing, reversing direction
 * every duration seconds.
 */
using UnityEngine;

public class ModulateScaleScript : MonoBehaviour
{
	public Vector3 minScale = Vector3.one;
	public Vector3 maxScale = Vector3.one;

	public float duration = 1.0f;
	/// <summary>
	/// Timing state is static, so all instances share one phase; the flag lets only the first
	/// Update each frame advance it, and LateUpdate clears it.
	/// </summary>
	static float timeStep;
	static bool hasUpdatedTimeStep;
	static bool movingDown;

	private void Start()
	{
	}

	private void Update()
	{
		float t = Mathf.SmoothStep (0.0f, 1.0f, timeStep / duration);

		if (movingDown) {
			transform.localScale = Vector3.Lerp(maxScale, minScale, t);
		} else {
			transform.localScale = Vector3.Lerp(minScale, maxScale, t);
		}

		if (!hasUpdatedTimeStep) {
						timeStep += Time.deltaTime;
						if (timeStep >= duration) {
								movingDown = !movingDown;
								timeStep = 0.0f;
						}
		
			hasUpdatedTimeStep = true;
		}
	}

	void LateUpdate()
	{
		hasUpdatedTimeStep = false;
	}
}
