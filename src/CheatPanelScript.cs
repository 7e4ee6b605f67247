/*
 * Slides a cheat panel's bars on and off screen with its own state machine. Open activates the
 * object and fills the open order, then Opening moves the bars onscreen one at a time. Closing
 * waits until every bar is offscreen, and Closed deactivates the object, which also stops its
 * Update.
 */
using UnityEngine;
using System.Collections.Generic;

public class CheatPanelScript : MonoBehaviour 
{
	public enum EState
	{
		Opening,
		Open,
			
		Closing,
		Closed,
	}
	EState state;
	
	/// <summary>
	/// allBars is used for closing; openOrder is rebuilt on each Open and used for opening.
	/// </summary>
	List<UIBarSliderScript> allBars = new List<UIBarSliderScript>();
	List<UIBarSliderScript> openOrder = new List<UIBarSliderScript>();
	
	public float openStaggerTime = 0.1f;
	
	public UIBarSliderScript cheatBar;
	
	// Use this for initialization
	void Start () {
		allBars.Add( cheatBar );
		
		SetState( EState.Closed );
	}
	
	float openDelay;
	int openOrderIdx;
	void Update ()
	{
		UpdateState();
	}
		
	void UpdateState()
	{
		switch ( state )
		{
			case EState.Opening :
			{				
				if ( openOrderIdx < openOrder.Count )
				{
					// Uses unscaled time, so the stagger still runs while the game's time scale is
					// zero.
					openDelay -= Time.unscaledDeltaTime;
					if ( openDelay <= 0.0f )
					{
						// After the first bar, each further bar starts openStaggerTime seconds
						// after the previous one.
						openOrder[openOrderIdx++].SetState( UIBarSliderScript.EState.MovingOnscreen );
						openDelay = openStaggerTime;
					}
				}
				else
				{
					bool finishedOpening = true;
					foreach ( UIBarSliderScript bar in openOrder )
					{
						if ( bar.GetState() != UIBarSliderScript.EState.Onscreen )
						{
							finishedOpening = false;
						}
					}
					if ( finishedOpening )
					{
						SetState( EState.Open );
					}
				}
				
				break;
			}
			case EState.Closing :
			{
				bool finishedClosing = true;
				foreach ( UIBarSliderScript bar in allBars )
				{
					if ( bar.GetState() != UIBarSliderScript.EState.Offscreen )
					{
						finishedClosing = false;
					}
				}
				if ( finishedClosing )
				{
					SetState( EState.Closed );
				}
				break;
			}
		}
	}
	
	void SetState( EState newState )
	{
		switch ( newState )
		{
			case EState.Opening :
			{
				openOrderIdx = 0;
				// The first bar starts at once; this needs openOrder to be non-empty, which Open
				// sees to.
				openOrder[ openOrderIdx++ ].SetState( UIBarSliderScript.EState.MovingOnscreen );
				openDelay = openStaggerTime;
				
				break;
			}
			case EState.Open :
			{
				break;
			}
			case EState.Closed :
			{
				foreach ( UIBarSliderScript bar in allBars )
				{
					// Any bar not yet offscreen is snapped there before the object is hidden.
					if ( bar.GetState() != UIBarSliderScript.EState.Offscreen )
					{
						bar.SetState( UIBarSliderScript.EState.Offscreen );
					}
				}
				gameObject.SetActive( false );
				break;
			}
			case EState.Closing :
			{
				foreach ( UIBarSliderScript bar in allBars )
				{
					bar.SetState( UIBarSliderScript.EState.MovingOffscreen );
				}
				break;
			}
		}
		state = newState;
	}
	
	public EState GetState()
	{
		return state;
	}
	
	public void Open()
	{
		SFXControllerScript.instance.PlaySound( ESound.PanelSlide );
		// The object must be active before opening so that Update runs the Opening state.
		gameObject.SetActive( true );
		openOrder.Clear();
		openOrder.Add( cheatBar );
		
		SetState( EState.Opening );
	}
	
	public void Close()
	{
		SetState( EState.Closing );
	}
	
	public void OnButtonPress()
	{
		SFXControllerScript.instance.PlaySound( ESound.Click );
		// The button resumes the game rather than changing this panel.
		GameControllerScript.instance.ResumeGame();
	}
}
