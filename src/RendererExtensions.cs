/*
 * Frustum tests of a renderer's bounds against a camera, either complete or ignoring the side
 * planes.
 */
using UnityEngine;

public static class RendererExtensions{
	public static bool IsVisibleFrom(this Renderer renderer, Camera camera) {
		Plane[] planes = GeometryUtility.CalculateFrustumPlanes(camera);
		return GeometryUtility.TestPlanesAABB(planes, renderer.bounds);
	}

	public static bool IsVisibleInYFrom(this Renderer renderer, Camera camera) {
		Plane[] planes = GeometryUtility.CalculateFrustumPlanes(camera);
		Plane[] planesChecks = new Plane[4];
		// Keeps planes 2 to 5, which are bottom, top, near and far in Unity's order, so only
		// vertical extent is tested.
		for(int i=0; i < 4; i++){
			planesChecks[i] = planes[i+2];
		}
		return GeometryUtility.TestPlanesAABB(planesChecks, renderer.bounds);
	}
}
