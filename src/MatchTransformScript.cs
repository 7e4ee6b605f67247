/*
 * Each frame, copies the selected local position, rotation and scale from the match transform onto
 * this object, so both share the same parent-relative values.
 */
using UnityEngine;

public class MatchTransformScript : MonoBehaviour
{
	public Transform match;
	public bool matchPosition;
	public bool matchRotation;
	public bool matchScale;

	private void Start()
	{
	}

	private void Update()
	{
		if (matchPosition)
						transform.localPosition = match.localPosition;
		if (matchRotation)
						transform.localRotation = match.localRotation;
		if (matchScale)
						transform.localScale = match.localScale;
	}
}
