/*
 * Empty MonoBehaviour; its Start and Update do nothing.
 */
using UnityEngine;

public class MapCellScript : MonoBehaviour
{
	void Start ()
	{
	
	}
	
	void Update ()
	{
	
	}
}
