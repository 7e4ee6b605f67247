/*
 * Keeps a row of child objects centred on their starting midpoint along local X, closing gaps as
 * children are hidden or shown. Start records the children in left-to-right order, the midpoint
 * between the outermost two and their average spacing. Update then repositions only the active
 * children every frame around that midpoint.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

public class AutoLayoutScript : MonoBehaviour 
{
	#region Fields

	/// <summary>
	/// Extra spacing added for each inactive child, so the remaining children spread wider as
	/// others hide.
	/// </summary>
	public float 			spaceMultiplier		= 0.0f;

	private List<GameObject>childObjects 		= new List<GameObject>();
	private float 			center				= 0.0f;
	private float 			minXSpacing 		= 0;
	
	#endregion

	#region Methods

	void Start()
	{
		foreach (Transform c in this.transform)
		{
			if (c.gameObject != this.gameObject)
				childObjects.Add (c.gameObject);
		}
		childObjects.Sort((GameObject x, GameObject y) =>
						  {
							  return x.transform.localPosition.x.CompareTo (y.transform.localPosition.x);
						  });
		
		center = (childObjects[0].transform.localPosition.x + childObjects[childObjects.Count - 1].transform.localPosition.x) * 0.5f;
		// Average gap between neighbours: children at x = -2, 0 and 2 span 4 over 2 gaps, giving
		// 2.
		minXSpacing = childObjects[childObjects.Count - 1].transform.localPosition.x - childObjects[0].transform.localPosition.x;
		if (childObjects.Count > 1)
			minXSpacing /= childObjects.Count - 1;
	}
	
	// Update is called once per frame
	void Update()
	{
		// Count the number of active child objects.
		int count = 0;
		foreach (GameObject o in childObjects)
		{
			if (o.activeSelf == true)
				count++;
		}
		if (count == 0)
			return;

	    // Apply space multiplier to gap size
		float spacing = minXSpacing + spaceMultiplier * (childObjects.Count - count);
		
		// Calculate gap required
		// =============================================
		// |visible1||gap||visible2||gap||visible3||gap||
		float gap = spacing * (count - 1);
		
		// Calculate minX required 
		float minX = center - gap * 0.5f;
		
		// Space out the objects
		foreach (GameObject o in childObjects)
		{
			if (o.activeSelf)
			{
				o.transform.localPosition = new Vector3(minX, o.transform.localPosition.y, o.transform.localPosition.z);
				minX += spacing;
			}
		}
	}
	
	#endregion
}
