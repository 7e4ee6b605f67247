/*
 * Runs a panel's show and hide sequence by driving its UIBarSliderScript bars through a four-state
 * machine polled from Update. Open activates the object, plays the slide sound and enters Opening,
 * which starts the bars in openOrder one at a time and becomes Open once all are Onscreen. Close
 * sends every bar in allBars offscreen and becomes Closed once all report Offscreen.
 */
using UnityEngine;
using System.Collections.Generic;

public class PanelScript : MonoBehaviour {
	public enum EState {
		Opening, Open, Closing, Closed
	}

	protected List<UIBarSliderScript> allBars = new List<UIBarSliderScript>();
	protected List<UIBarSliderScript> openOrder = new List<UIBarSliderScript>();
	public float openStaggerTime;
	private float openDelay;
	private int openOrderIdx;
	private EState state;

	public virtual void Start () {
		SetState (EState.Closed);
	}

	public virtual void Update () {
		UpdateState ();
	}

	private void UpdateState(){
		switch (state) {
		case EState.Opening:
			// Bars start openStaggerTime seconds apart in unscaled time, so the stagger still runs
			// when Time.timeScale is zero; with 0.2 the bars start at 0, 0.2 and 0.4 s.
			if (openOrderIdx < openOrder.Count) {
				openDelay -= Time.unscaledDeltaTime;
				if (openDelay <= 0) {
					openOrder [openOrderIdx++].SetState (UIBarSliderScript.EState.MovingOnscreen);
					openDelay = openStaggerTime;
				}
			} else {
				bool finished = true;
				foreach (UIBarSliderScript uibar in openOrder) {
					if (uibar.GetState () != UIBarSliderScript.EState.Onscreen) {
						finished = false;
					}
				}
				if (finished) {
					SetState (EState.Open);
				}
			}
			break;
		case EState.Closing:
			bool closeFinished = true;
			foreach (UIBarSliderScript uibar in allBars) {
				if (uibar.GetState () != UIBarSliderScript.EState.Offscreen) {
					closeFinished = false;
				}
			}
			if (closeFinished) {
				SetState (EState.Closed);
			}
			break;
		case EState.Open:
			break;
		default:
			break;
		}
	}

	private void SetState(EState newState){
		switch (newState) {
		case EState.Opening:
			openOrderIdx = 0;
			// The first bar starts at once; an empty openOrder goes straight to the all-onscreen
			// check and opens on the next frame.
			if (openOrder.Count > 0) {
				openOrder [openOrderIdx++].SetState (UIBarSliderScript.EState.MovingOnscreen);
				openDelay = openStaggerTime;
			}
			break;
		case EState.Open:
			break;
		case EState.Closing:
			foreach (UIBarSliderScript uibar in allBars) {
				uibar.SetState (UIBarSliderScript.EState.MovingOffscreen);
			}
			break;
		case EState.Closed:
			foreach (UIBarSliderScript uibar in allBars) {
				if (uibar.GetState () != UIBarSliderScript.EState.Offscreen) {
					uibar.SetState (UIBarSliderScript.EState.Offscreen);
				}
			}
			// Start also enters Closed, so the panel hides itself until Open reactivates it.
			gameObject.SetActive (false);
			break;
		default:
			break;
		}
		// Assigned after the entry actions, so UpdateState acts on the new state from the next
		// frame.
		state = newState;
	}

	public EState GetState(){
		return state;
	}

	public virtual void Open(){
		SFXControllerScript.instance.PlaySound (ESound.PanelSlide);
		gameObject.SetActive (true);
		SetState (EState.Opening);
	}

	public virtual void Close(){
		SetState (EState.Closing);
	}

	public EState GetPanelState(){
		return state;
	}
}
