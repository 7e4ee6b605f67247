/*
 * Runs the options menu, which slides in three bars one after another. From it the player toggles
 * music and sound, follows links to the store, social pages and Google Play sign-in, and confirms
 * save deletion through a separate bar. A four-state machine gates everything: Open starts
 * Opening, UpdateState moves to Open once the bars are onscreen, Close slides all bars off, and
 * entering Closed deactivates the object. Every button handler ignores presses unless the state is
 * Open. Debug builds also show three buttons that toggle PlayerPrefs flags and turn green while
 * set.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Collections;

public class OptionsPanelScript : MonoBehaviour
{
	public UIBarSliderScript dramemexBar;
	public UIBarSliderScript navigationBar;
	public UIBarSliderScript optionsBar;
	/// <summary>
	/// Seconds of unscaled time between starting successive bars while opening.
	/// </summary>
	public float openStaggerTime = 0.1f;
	public UIBarSliderScript confirmationBar;

	public UIButton musicButton;
	public UIButton sfxButton;
	public UIButton wipeSaveButton;
	public UIButton unlockWorldsButton;
	public UIButton allLevelsCompleteButton;
	public UILabel dramemexText;
	public UIButton googlePlayButton;

	private float openDelay;
	private int openOrderIdx;
	/// <summary>
	/// Bars slid in by Opening, refilled on each Open; the confirmation bar is left out, so it only
	/// appears on a delete request.
	/// </summary>
	private List<UIBarSliderScript> openOrder = new List<UIBarSliderScript>();
	/// <summary>
	/// Every bar, including the confirmation bar; Closing moves all of them off and waits for all
	/// of them before Closed.
	/// </summary>
	private List<UIBarSliderScript> allBars = new List<UIBarSliderScript>();
	public enum EState { Opening, Open, Closing, Closed }
	private EState state;
	/// <summary>
	/// Set when the app pauses; the Twitter coroutine reads it to tell whether the app link left
	/// the game.
	/// </summary>
	private bool hasAppPaused;
	/// <summary>
	/// Blocks a second Twitter launch while one is pending.
	/// </summary>
	private bool launchingTwitter;
	private void Start()
	{
		allBars.Add (dramemexBar);
		allBars.Add (navigationBar);
		allBars.Add (optionsBar);
		allBars.Add (confirmationBar);

		// Entering Closed snaps every bar offscreen and deactivates the object, so the panel
		// starts hidden.
		SetState (EState.Closed);


		// The three flag buttons appear only in debug builds, which hide the text label instead.
		wipeSaveButton.gameObject.SetActive (Debug.isDebugBuild);
		unlockWorldsButton.gameObject.SetActive (Debug.isDebugBuild);
		allLevelsCompleteButton.gameObject.SetActive (Debug.isDebugBuild);
		dramemexText.gameObject.SetActive (!Debug.isDebugBuild);
		googlePlayButton.gameObject.SetActive (true);
	}

	private void Update()
	{
		UpdateState ();

		if(Debug.isDebugBuild) {
			if(wipeSaveButton.gameObject.activeInHierarchy) {
				UILabel wipeSaveText = wipeSaveButton.GetComponentInChildren<UILabel>();
				// Green while the PlayerPrefs flag equals 1; a missing key reads as 0 and shows
				// white.
				Color col = PlayerPrefs.GetInt("WipeSave") == 1 ? Color.green : Color.white;
				wipeSaveButton.defaultColor = col;
				wipeSaveText.color = col;
			}
			if(unlockWorldsButton.gameObject.activeInHierarchy) {
				UILabel unlockWorldsText = unlockWorldsButton.GetComponentInChildren<UILabel>();
				Color col = PlayerPrefs.GetInt("AllWorldsComplete") == 1 ? Color.green : Color.white;
				unlockWorldsButton.defaultColor = col;
				unlockWorldsText.color = col;
			}
			if(allLevelsCompleteButton.gameObject.activeInHierarchy) {
				UILabel allLevelsText = allLevelsCompleteButton.GetComponentInChildren<UILabel>();
				Color col = PlayerPrefs.GetInt("AllLevelsComplete") == 1 ? Color.green : Color.white;
				allLevelsCompleteButton.defaultColor = col;
				allLevelsText.color = col;
			}
		}

		// Shows the sign-out sprite while authenticated and the sign-in sprite otherwise,
		// refreshed every frame.
		googlePlayButton.normalSprite = ScoreControllerScript.instance.authenticated ? "UI_button_signout" : "UI_button_signin";
	}

	private void UpdateState()
	{
		switch (state) {
		case EState.Opening:
			// SetState already started the first bar, and each later bar starts when openDelay
			// runs out. With a 0.1 stagger, the bars start at about 0, 0.1 and 0.2 seconds.
			if(openOrderIdx < openOrder.Count) {
				// Unscaled time keeps the stagger running while the game is paused.
				openDelay -= Time.unscaledDeltaTime;
				if(openDelay <= 0) {
					openOrder[openOrderIdx++].SetState( UIBarSliderScript.EState.MovingOnscreen );
					openDelay = openStaggerTime;
				}
			}
			else {
				// Moves to Open only once every bar in openOrder reports Onscreen, not merely
				// moving onscreen.
				bool isOpen = true;
				foreach(UIBarSliderScript bar in openOrder) {
					if(bar.GetState() != UIBarSliderScript.EState.Onscreen) {
						isOpen = false;
					}
				}

				if(isOpen) {
					SetState(EState.Open);
				}
			}
			break;
		case EState.Closing:
			// Wait until all bars are offscreen before closing
			bool isClosed = true;
			// Includes the confirmation bar, so an open delete prompt must also leave before
			// closing finishes.
			foreach(UIBarSliderScript bar in allBars) {
				if(bar.GetState() != UIBarSliderScript.EState.Offscreen) {
					isClosed = false;
				}
			}
			
			if(isClosed) {
				SetState(EState.Closed);
			}
			break;
		case EState.Open:
			break;
		}
	}

	private void SetState(EState newState)
	{
		switch(newState) {
		case EState.Opening:
			openOrderIdx = 0;
			// openOrder must be non-empty here; Open fills it before entering Opening.
			openOrder[openOrderIdx++].SetState(UIBarSliderScript.EState.MovingOnscreen);
			openDelay = openStaggerTime;
			break;
		case EState.Closed:
			foreach (UIBarSliderScript bar in allBars) {
				// Bars still moving are snapped offscreen so the panel hides at once.
				if( bar.GetState() != UIBarSliderScript.EState.Offscreen )
					bar.SetState( UIBarSliderScript.EState.Offscreen );
			}
			// Deactivating ends a pending Twitter launch, so its flag is cleared with it.
			launchingTwitter = false;
			// Deactivation also stops Update, so the state machine halts until Open reactivates
			// the object.
			gameObject.SetActive(false);
			break;
		case EState.Closing:
			foreach (UIBarSliderScript bar in allBars) {
				// Every bar starts sliding off, whatever its current state.
				bar.SetState(UIBarSliderScript.EState.MovingOffscreen);
			}
			break;
		}

		state = newState;
	}

	public EState GetState()
	{
		return state;
	}

	private void UpdateMusicAndSFXButtons()
	{
		musicButton.normalSprite = SaveDataScript.instance.MusicEnabled () ? "UI_button_music" : "UI_button_music_off";
		sfxButton.normalSprite = SaveDataScript.instance.SFXEnabled () ? "UI_button_sound" : "UI_button_sound_off";
	}

	public void Open()
	{
		// Show options.
		SFXControllerScript.instance.PlaySound (ESound.PanelSlide, 1.0f, false, false);
		// Icons are refreshed before showing so they match the saved settings.
		UpdateMusicAndSFXButtons ();
		gameObject.SetActive (true);

		// Rebuilt on each Open so the options bar, not the confirmation bar, slides in again.
		openOrder.Clear ();
		openOrder.Add (dramemexBar);
		openOrder.Add (navigationBar);
		openOrder.Add (optionsBar);
		SetState (EState.Opening);
	}

	public void Close()
	{
		SetState (EState.Closing);
	}

	public void OnOptionsButton()
	{
		if (state != EState.Open)
						return;

		SFXControllerScript.instance.PlaySound (ESound.Click, 1.0f, false, false);
		// The options button leaves the menu by resuming the game.
		GameControllerScript.instance.ResumeGame ();
	}

	public void OnMusicButton()
	{
		if (state != EState.Open)
						return;

		SFXControllerScript.instance.PlaySound (ESound.Click, 1.0f, false, false);
		// Flips the saved setting, then reads it back to either start the theme or stop music.
		SaveDataScript.instance.SetMusicEnabled (!SaveDataScript.instance.MusicEnabled ());
		if(SaveDataScript.instance.MusicEnabled())
			MusicControllerScript.instance.PlayMusic(EMusic.ThemeMusic);
		else
			MusicControllerScript.instance.StopMusic();
		UpdateMusicAndSFXButtons ();
	}

	public void OnSfxButton()
	{
		if (state != EState.Open)
						return;

		// The setting flips before the click sound is requested.
		SaveDataScript.instance.SetSFXEnabled (!SaveDataScript.instance.SFXEnabled ());
		SFXControllerScript.instance.PlaySound (ESound.Click, 1.0f, false, false);
		UpdateMusicAndSFXButtons ();
	}

	public void OnMapButton()
	{
		if (state != EState.Open)
						return;

		SFXControllerScript.instance.PlaySound (ESound.Click, 1.0f, false, false);
		GameControllerScript.instance.OpenMap ();
	}

	public void OnRestart()
	{
		if (state != EState.Open)
						return;

		SFXControllerScript.instance.PlaySound (ESound.Click, 1.0f, false, false);
		GameControllerScript.instance.Retry ();
	}

	public void OnMoreGames()
	{
		if (state != EState.Open)
						return;

		SFXControllerScript.instance.PlaySound (ESound.Click, 1.0f, false, false);
		// Opens the store search, then logs an analytics event.
		Application.OpenURL ("market://search?q=pub:Dramemex Ltd");
		FlurryControllerScript.instance.LogEvent ("MoreGamesLink");
	}

	public void OnFacebookButton()
	{
		if (state != EState.Open)
						return;

		SFXControllerScript.instance.PlaySound (ESound.Click, 1.0f, false, false);
		Application.OpenURL ("https://www.facebook.com/100000000000000");
		FlurryControllerScript.instance.LogEvent ("FacebookLink");
	}

	public void OnGooglePlayButton()
	{
		if (state != EState.Open)
						return;

		// When signed in, asks through an alert before signing out, and its cancel does nothing;
		// when signed out, starts sign-in directly.
		if (ScoreControllerScript.instance.authenticated) {
			AlertPanelScript.instance.Alert("Google Play", "Are you sure you want to sign out of Google Play, your progress, scores and achievements will not be saved", OnSignOutConfirm, OnSignOutCancel);
		} else {
			ScoreControllerScript.instance.GooglePlaySignIn();
		}
	}

	private void OnSignOutConfirm()
	{
		ScoreControllerScript.instance.GooglePlaySignOut ();
	}

	private void OnSignOutCancel()
	{
	}

	private void OnApplicationPause(bool isInPause)
	{
		// Only pauses are recorded; resuming leaves the flag for the coroutine to read and clear.
		if(isInPause) {
			hasAppPaused = true;
		}
	}

	private void OnTwitterButton()
	{
		if (state != EState.Open)
						return;

		// Ignores repeat presses until the coroutine finishes.
		if (launchingTwitter)
						return;

		SFXControllerScript.instance.PlaySound (ESound.Click, 1.0f, false, false);
		FlurryControllerScript.instance.LogEvent ("TwitterLink");

		StartCoroutine (OpenTwitter ());
	}

	public void OnDeletePress()
	{
		if (state != EState.Open)
						return;

		SFXControllerScript.instance.PlaySound (ESound.Click, 1.0f, false, false);
		// Swaps the options bar for the confirmation bar while the menu stays in Open.
		optionsBar.SetState (UIBarSliderScript.EState.MovingOffscreen);
		confirmationBar.SetState (UIBarSliderScript.EState.MovingOnscreen);
	}

	public void OnDeleteCancel()
	{
		// Acts only once the confirmation bar is fully onscreen.
		if (state != EState.Open || confirmationBar.GetState() != UIBarSliderScript.EState.Onscreen)
						return;

		SFXControllerScript.instance.PlaySound (ESound.Click, 1.0f, false, false);
		optionsBar.SetState (UIBarSliderScript.EState.MovingOnscreen);
		confirmationBar.SetState (UIBarSliderScript.EState.MovingOffscreen);
	}

	public void OnDeleteConfirm()
	{
		if (state != EState.Open || confirmationBar.GetState() != UIBarSliderScript.EState.Onscreen)
						return;

		SFXControllerScript.instance.PlaySound (ESound.Click, 1.0f, false, false);

		// Progress is reset before the game restarts.
		SaveDataScript.instance.ResetSaveProgress ();
		GameControllerScript.instance.RestartGame ();
	}

	private IEnumerator OpenTwitter()
	{
		launchingTwitter = true;
		// Cleared first so only a pause caused by this launch counts.
		hasAppPaused = false;

		Application.OpenURL ("twitter:///user?screen_name=dramemex");

		// Waits one real second, unaffected by time scale.
		yield return new WaitForSecondsRealtime (1.0f);

		// A pause means the app link opened another app; otherwise the web page opens as a
		// fallback.
		if(hasAppPaused) {
			hasAppPaused = false;
		}
		else {
			Application.OpenURL ("https://www.twitter.com/dramemex");
		}
		launchingTwitter = false;
	}

	public void OnWipeSave()
	{
		// Toggles the flag between 0 and 1; a missing key reads as 0, so the first press sets 1.
		PlayerPrefs.SetInt ("WipeSave", PlayerPrefs.GetInt ("WipeSave") == 0 ? 1 : 0);
	}

	public void OnAllLevelsComplete()
	{
		// Same 0/1 toggle for the all-levels flag.
		PlayerPrefs.SetInt ("AllLevelsComplete", PlayerPrefs.GetInt ("AllLevelsComplete") == 0 ? 1 : 0);
	}

	public void OnUnlockWorlds()
	{
		// Same 0/1 toggle for the all-worlds flag.
		PlayerPrefs.SetInt ("AllWorldsComplete", PlayerPrefs.GetInt ("AllWorldsComplete") == 0 ? 1 : 0);
	}
}
