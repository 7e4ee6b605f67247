/*
 * Empty MonoBehaviour; Start and Update have no body.
 */
using UnityEngine;

public class MapMenuControllerScript : MonoBehaviour
{
	void Start ()
	{
	
	}
	
	void Update ()
	{
	
	}
}
