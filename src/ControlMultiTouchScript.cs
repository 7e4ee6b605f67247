/*
 * Allows multi-touch on the UI camera only while the game isn't paused.
 */
using UnityEngine;

public class ControlMultiTouchScript : MonoBehaviour 
{
	UICamera nguiCamera;
	
	void Awake()
	{
		nguiCamera = GetComponent<UICamera>();
	}
	
	void Update()
	{
		if ( !GameControllerScript.instance.IsPaused() )
		{
			nguiCamera.allowMultiTouch = true;
		}
		else
		{
			nguiCamera.allowMultiTouch = false;
		}
	}
}
