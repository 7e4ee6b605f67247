/*
 * Slides a UI element between its starting local position and an offscreen position that lies one
 * parent-widget width or height away on the chosen side. Awake records the onscreen position,
 * computes the offscreen one and snaps the element offscreen. Each frame, the offsets are
 * recomputed if the first UIWidget found from the parent upward changes size, and the resting
 * states pin the position again. SetState starts eased tweens that ignore time scale, and their
 * finish callbacks move the slider into the matching resting state.
 */
using UnityEngine;

public class UIBarSliderScript : MonoBehaviour 
{
	public enum ESide
	{
		Left,
		Right,
		Top,
		Bottom
	};
	public enum EState
	{
		Invalid,
		Offscreen,
		MovingOnscreen,
		MovingOffscreen,
		Onscreen
	};
	public ESide side;
	public float speed = 0.25f;
	public bool matchParentSize;
	/// <summary>
	/// Starts as Invalid (the default value), so the first SetState(Offscreen) in Awake is not
	/// skipped by the same-state check.
	/// </summary>
	EState state;
	Vector3 positionOnscreen;
	Vector3 positionOffscreen;
	int parentWidgetX;
	int parentWidgetY;
	// Use this for initialization
	void Awake () 
	{
		//Save position for middle
		positionOnscreen = transform.localPosition;
		
		//Calculate
		CalculatePositions();
		
		//Move offscreen
		SetState(EState.Offscreen);
	}

	void OnEnable()
	{
		// Refreshes the widget's anchors first, so UpdateSize compares against the refreshed width
		// and height.
		UIWidget widget = transform.parent.GetComponentInParent<UIWidget>();
		if(widget != null)
			widget.UpdateAnchors();
		UpdateSize();
		UpdateState();
	}

	void Update()
	{
		UpdateSize();
		UpdateState();
	}

	void UpdateSize()
	{
		UIWidget widget = transform.parent.GetComponentInParent<UIWidget>();
		if(widget != null)
		{
			// If the width changes from 800 to 1024, a Left slider's offscreen x becomes its
			// onscreen x minus 1024.
			if(widget.width != parentWidgetX || widget.height != parentWidgetY)
			{
				CalculatePositions();
			}
		}
	}
	
	void CalculatePositions()
	{
		UIWidget widget = transform.parent.GetComponentInParent<UIWidget>();
		// With no widget found, positionOffscreen keeps its previous value, which is the zero
		// vector if it was never set.
		if(widget == null)
		{
			return;
		}
		//Save my parents screen size
		parentWidgetX = widget.width;
		parentWidgetY = widget.height;
		
		//Calculate offscreen position, where left is left etc
		switch(side)
		{
			case ESide.Left:
			{
				positionOffscreen = positionOnscreen;
				positionOffscreen.x -= (parentWidgetX);
				break;
			}
			case ESide.Right:
			{
				positionOffscreen = positionOnscreen;
				positionOffscreen.x += (parentWidgetX);
				break;
			}
			case ESide.Top:
			{
				positionOffscreen = positionOnscreen;
				positionOffscreen.y += (parentWidgetY);
				break;
			}
			case ESide.Bottom:
			{
				positionOffscreen = positionOnscreen;
				positionOffscreen.y -= (parentWidgetY);
				break;
			}
		}
		
	}

	public void SetState(EState newState)
	{
		//Dont do anything if they are the same state
		if(state == newState)
		{
			return;
		}

		//Do any methods
		switch(newState)
		{
			case EState.Offscreen:
			{
				transform.localPosition = positionOffscreen;
				break;
			}
			case EState.Onscreen:
			{
				transform.localPosition = positionOnscreen;
				break;
			}
			case EState.MovingOnscreen:
			{
				// Asking to move onscreen while already Onscreen returns early, so the state stays
				// unchanged and no tween starts.
				if(state != EState.Onscreen)
				{
					TweenPosition tw = TweenPosition.Begin(gameObject, speed, positionOnscreen, false);
					tw.ignoreTimeScale = true;
					tw.method = UITweener.Method.EaseInOut;
					tw.SetOnFinished(FinishedMovingOnscreen);
				}
				else
				{
					return;
				}
				break;
			}
			case EState.MovingOffscreen:
			{
				if(state != EState.Offscreen)
				{
					TweenPosition tw = TweenPosition.Begin(gameObject, speed, positionOffscreen, false);
					tw.ignoreTimeScale = true;
					tw.method = UITweener.Method.EaseInOut;
					tw.SetOnFinished(FinishedMovingOffscreen);
				}
				else
				{
					return;
				}
				break;
			}
		}
		// A moving state lasts until the tween's finish callback calls SetState with the resting
		// state.
		state = newState;
	}
	
	/// <summary>
	/// Moving states are left to the tween, while resting states set the position every frame,
	/// which also applies offsets recalculated after a resize.
	/// </summary>
	void UpdateState()
	{
		//Update state if a match has occured
		switch(state)
		{
			case EState.Offscreen:
			{
				transform.localPosition = positionOffscreen;
				break;
			}
			case EState.Onscreen:
			{
				transform.localPosition = positionOnscreen;
				break;
			}
		}
	}
	
	void FinishedMovingOnscreen()
	{
		SetState(EState.Onscreen);
	}
	
	void FinishedMovingOffscreen()
	{
		SetState(EState.Offscreen);
	}

	public EState GetState()
	{
		return state;
	}
}
