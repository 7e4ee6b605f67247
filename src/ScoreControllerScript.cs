using UnityEngine;
using System;
using Prime31;

/// <summary>
/// Persistent singleton for sign-in, leaderboard and achievements. Its authenticated flag gates
/// every online call here and in SaveDataScript.
/// </summary>
public class ScoreControllerScript : MonoBehaviour {
	
	const float timeBeforeRetrieve = 300; // 5 mins
	
	// Leaderboard
	const string leaderboardName = "YOUR_LEADERBOARD_ID";

	public enum EAchievement
	{
		EIsland1Complete,
		EIsland2Complete,
		EIsland3Complete,
		EIsland4Complete,
		EIsland5Complete,
		EIQube300,
		Noof
	}

	public static ScoreControllerScript instance{ get; private set; }

	public bool authenticated { get; private set; }

	// Delete if we want to enable automatic logon again, this is a hack to avoid an unwanted authentication failure popup showing each start
	private bool displaySignInError = false;

	private bool achievementPosting = false;

	private float timeSinceLastRetrieve = timeBeforeRetrieve;

	/// <summary>
	/// Indexed by EAchievement value. The order must match the enum, with one entry per value
	/// before Noof.
	/// </summary>
	string[] achievementIds = new string[] {
		"YOUR_ACHIEVEMENT_ID_1",
		"YOUR_ACHIEVEMENT_ID_2",
		"YOUR_ACHIEVEMENT_ID_3",
		"YOUR_ACHIEVEMENT_ID_4",
		"YOUR_ACHIEVEMENT_ID_5",
		"YOUR_ACHIEVEMENT_ID_6"
	};

	void Awake() {

		if (instance != null) {
			Destroy(this.gameObject);
			return;
		}
		
		instance = this;
		
		DontDestroyOnLoad(gameObject);
	}

	// Use this for initialization
	void Start () {

		PlayGameServices.enableDebugLog(Debug.isDebugBuild);

		// Auto Sign on iOS on startup has been removed since Apple lets you use the GameCenter when closed. Apple does not like so many auth failed popups
		// Auto Sign on Android moved here too for consistancy, reuse the auth fail bool to avoid popups.						
		if (SaveDataScript.instance.AutoSignInGooglePlay()) {
			
			PlayGameServices.attemptSilentAuthentication();
		}
	}
	
	void OnEnable() {
		
		// Listen to all Score Controller events
		GPGManager.authenticationSucceededEvent += AuthenticationSucceededEvent;
		GPGManager.authenticationFailedEvent += AuthenticationFailedEvent;
		GPGManager.unlockAchievementFailedEvent += UnlockAchievementFailedEvent;
		GPGManager.unlockAchievementSucceededEvent += UnlockAchievementSucceededEvent;
	}
	
	void OnDisable() {
		
		// Remove all the event handlers
		GPGManager.authenticationSucceededEvent -= AuthenticationSucceededEvent;
		GPGManager.authenticationFailedEvent -= AuthenticationFailedEvent;
		GPGManager.unlockAchievementFailedEvent -= UnlockAchievementFailedEvent;
		GPGManager.unlockAchievementSucceededEvent -= UnlockAchievementSucceededEvent;
	}
	
	void AuthenticationSucceededEvent(string param) {
		
		// Test debug
		if(Debug.isDebugBuild) {
			Debug.Log("authenticationSucceededEvent: " + param);
		}
		
		// Set before the achievement resend and the cloud load, since both check it.
		authenticated = true;

		// Submit any queued achievements
		UpdateAchievements ();

		// Load current scores from the cloud
		SaveDataScript.instance.LoadCloudData ();

		// Always display throught this function, don't dispay on startup
		displaySignInError = false;
	}
	
	void AuthenticationFailedEvent(string error) {
		
		// Test debug
		if(Debug.isDebugBuild) {
			Debug.Log("authenticationFailedEvent: " + error);
		}
		
		authenticated = false;

		// Always diplay this menu from display function, not on startup
		if (displaySignInError) {
			AlertPanelScript.instance.Alert ("Google Play", 
				"Could not sign-in to Google Play services, please try again later!",
				null,
				OnAlertAuthenticationFailed);
		}

		// Always display throught this function, don't dispay on startup
		displaySignInError = false;
	}

	void OnAlertAuthenticationFailed() {
		
	}
	
	void UnlockAchievementFailedEvent(string achievementId, string error) {
		
		// Test debug
		if(Debug.isDebugBuild) {
			Debug.Log("unlockAchievementFailedEvent. achievementId: " + achievementId + ", error: " + error);
		}
	}
	
	/// <summary>
	/// An achievement stays queued until the service confirms it by id. Unrecognised ids are
	/// ignored.
	/// </summary>
	void UnlockAchievementSucceededEvent(string achievementId, bool newlyUnlocked) {
		
		// Test debug
		if(Debug.isDebugBuild) {
			Debug.Log("unlockAchievementSucceededEvent. achievementId: " + achievementId + ", newlyUnlocked: " + newlyUnlocked);
		}
		
		// Remove the achievement now its been completed, keep status in the cloud
		for (EAchievement i = EAchievement.EIsland1Complete; i < EAchievement.Noof; i++) {
			
			// Check if we have passed in one of our configured achievements
			if (achievementId.CompareTo(achievementIds[(int)i]) == 0) {
				
				// Unlock it locally
				SaveDataScript.instance.QueueAchievement(i, false);
				
				// Cache will be saved on next cloud save
				SaveDataScript.instance.Save();
				
				// Done
				break;
			}
		}
	}

	/// <summary>
	/// Sends every achievement still queued. Only the success event clears the queue, so failed
	/// unlocks are sent again on the next sign-in or submission.
	/// </summary>
	void UpdateAchievements() {

		// Update local cache
		for (EAchievement i = EAchievement.EIsland1Complete; i < EAchievement.Noof; i++) {

			if (SaveDataScript.instance.IsAchievementQueued(i)) {

				// Unlock the achievement
				PlayGameServices.unlockAchievement (achievementIds [(int)i], true);
			}
		}
	}

	public void GooglePlaySignIn() {
		// only valid if not yet authenticated
		if( !authenticated ) {
			displaySignInError = true;
			PlayGameServices.authenticate();

			// Save the option to auto sign-in next time
			SaveDataScript.instance.SetAutoSignInGooglePlay(true);
		}
	}

	public bool IsShareSupported() {
		return true;
	}

	public void GooglePlaySignOut() {
		// only valid if already authenticated
		if( authenticated ) {
			PlayGameServices.signOut();
			authenticated = false;
			
			// Save state so we are not auto signed-in at start next time
			SaveDataScript.instance.SetAutoSignInGooglePlay(false);
		}	
	}

	void Update() {

		// Counts unscaled time, so a paused game still advances it, and stops at 300 seconds.
		if (timeSinceLastRetrieve < timeBeforeRetrieve) {
			timeSinceLastRetrieve += Time.unscaledDeltaTime;
		}
	}
	
	public void OpenLeaderboards() {
		
		PlayGameServices.showLeaderboard(leaderboardName);
	}
	
	public void OpenAchievements() {
		
		PlayGameServices.showAchievements();
	}

	public bool IsLeaderboardSupported() {
		return authenticated;
	}

	public bool IsAchievementsSupported() {
		return authenticated;
	}

	public void SubmitScore(long value) {

		// Upload to the leaderboards as long as we are authenticated
		if(authenticated) {
			// Offline scores are not queued; only the event log gets them.
			PlayGameServices.submitScore(leaderboardName, value, String.Empty);
		}

		// Log the event
		FlurryControllerScript.instance.LogEventWithParameters ("Score", "Value", value.ToString ());
	}

	public void SubmitAchievement (EAchievement achievement) {

		// Set the unlock in cache
		SaveDataScript.instance.QueueAchievement (achievement, true);
		
		// Cache will be saved on next cloud save
		SaveDataScript.instance.Save();

		// Update net, only while signed in; sign-in sends the queue
		if (authenticated) {
			UpdateAchievements ();
		}
	}

	public void LoadScores() {
	}
}
