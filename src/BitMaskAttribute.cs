/*
 * A Unity property attribute that stores the type passed to its constructor.
 */
using UnityEngine;
using System;

public class BitMaskAttribute : PropertyAttribute
{
	public System.Type propType;
	public BitMaskAttribute(System.Type aType)
	{
		propType = aType;
	}
}
