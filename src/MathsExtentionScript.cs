/*
 * Vector3 extension helpers for plane projection, axis rotation, perpendicular vectors and
 * rounding.
 */
using UnityEngine;

public static class MathsExtentionScript
{
	public static Vector3 ClipVectorToPlane(this Vector3 vector, Vector3 clipPlane)
	{
		// Removes the component along clipPlane, taken as a unit normal: (1,2,3) clipped by
		// (0,1,0) gives (1,0,3).
		return vector - Vector3.Dot (clipPlane, vector) * clipPlane;	
	}

	public static Vector3 RotateAround(this Vector3 vector, Vector3 axis, float angle)
	{
		Quaternion rotation = Quaternion.AngleAxis (angle, axis);
		return rotation * vector;
	}

	public static Vector3 RandomAdjacentVector(this Vector3 vector)
	{
		Vector3 v2;
		// Crosses with the X axis unless the vector lies on it, then with Y; (0,0,1) gives
		// (0,1,0), and a zero vector gives zero.
		if (vector.y != 0 || vector.z != 0)
						v2 = new Vector3 (1, 0, 0);
		else
						v2 = new Vector3 (0, 1, 0);

		return Vector3.Cross (vector, v2);
	}

	public static Vector3 RoundToAxis(this Vector3 vector)
	{
		return new Vector3 (Mathf.Round (vector.x), Mathf.Round (vector.y), Mathf.Round (vector.z));	
	}
}
