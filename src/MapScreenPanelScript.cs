/*
 * Runs the map screen panel. It shows the player's IQube rating as the number collected out of
 * three per level. After each Open, it points a hand tip at the next level for a few seconds. It
 * hides the IQube bar during cutscenes and slides an end-game panel on and off. The share,
 * leaderboard and achievement buttons appear only where the score controller reports support, and
 * AllowInput reports false while the end panel is requested.
 */
using UnityEngine;

public class MapScreenPanelScript : PanelScript
{
	public UILabel iQubeScore;
	public UIBarSliderScript gameEndPanel;
	public UIBarSliderScript iQubeBar;
	public UILabel iQubeScoreMap;
	public GameObject shareButton;
	public GameObject leaderboardButton;
	public GameObject achievementButton;
	public float tipDuration = 3.0f;
	public GameObject handRoot;
	public Vector3 tipHandOffset;

	private string scoreText;
	/// <summary>
	/// True from an end-game open request until a close request, whatever the slide state of the
	/// end panel; AllowInput reads it.
	/// </summary>
	private bool endScreenDisplay;
	/// <summary>
	/// Seconds the tip hand has been shown since the last Open; it only counts up while a next
	/// level exists.
	/// </summary>
	private float tipTime;

	public override void Start()
	{
		endScreenDisplay = false;
		allBars.Add (gameEndPanel);
		allBars.Add (iQubeBar);

		base.Start ();
	}

	public override void Open()
	{
		// Three is the most per level, so with 10 levels and 17 collected both labels read
		// "17/30".
		int maxRating = SaveDataScript.instance.GetNumberOfLevels () * 3;
		int numCollected = SaveDataScript.instance.GetIQubeRating ();
		scoreText = numCollected.ToString () + "/" + maxRating;
		iQubeScore.text = scoreText;
		iQubeScoreMap.text = scoreText;

		// Resetting here makes the hand tip show again for tipDuration seconds after each Open.
		tipTime = 0.0f;

		shareButton.SetActive (ScoreControllerScript.instance.IsShareSupported ());
		leaderboardButton.SetActive (ScoreControllerScript.instance.IsLeaderboardSupported ());
		achievementButton.SetActive (ScoreControllerScript.instance.IsAchievementsSupported ());

		base.Open ();
	}

	public override void Update()
	{
		// The tip runs only while the character is in its Normal state and time remains in the tip
		// budget; otherwise the hand is hidden.
		if(CharacterWorldScript.instance != null &&
		   tipTime < tipDuration &&
		   CharacterWorldScript.instance.state == CharacterWorldScript.EState.Normal) {
			// Show tip for next candidate
			LevelClusterScript nextLevel = CharacterWorldScript.instance.GetNextLevel();
			if(nextLevel != null) {
				tipTime += Time.deltaTime;

				handRoot.SetActive(true);

				Vector3 worldPos = nextLevel.transform.position;
				Vector3 screenPos = Camera.main.WorldToScreenPoint(worldPos);
				// Converts the screen point into the UI root's local units: subtract the screen
				// centre, then scale by activeHeight over screen height. At 1920x1080 with
				// activeHeight 720, screen point (1440, 810) becomes (480, 270), then (320, 180).
				Vector3 offset = new Vector3(Screen.width / 2.0f, Screen.height / 2.0f, 0.0f);
				Vector3 normalised = screenPos - offset;
				float unitScreenSize = (float)handRoot.GetComponentInParent<UIRoot>().activeHeight / Screen.height;
				normalised *= unitScreenSize;
				handRoot.transform.localPosition = normalised + tipHandOffset;
			}
			else {
				handRoot.SetActive(false);
			}
		}
		else {
			handRoot.SetActive(false);
		}

		if (GetPanelState() == EState.Open) {
			// Only display iqube bar while no cutscene is playing
			if(CharacterWorldScript.instance.PlayingCutscene())
				iQubeBar.SetState (UIBarSliderScript.EState.MovingOffscreen);
			else
				iQubeBar.SetState (UIBarSliderScript.EState.MovingOnscreen);
		}

		base.Update ();
	}

	public void OnIQubePress()
	{
		// Opens the end panel only when the map is open, the end panel is fully offscreen and the
		// IQube bar is fully onscreen, so presses during slides are ignored.
		if (GetPanelState() != EState.Open || gameEndPanel.GetState() != UIBarSliderScript.EState.Offscreen ||
				iQubeBar.GetState() != UIBarSliderScript.EState.Onscreen)
						return;

		OpenEndGame ();
	}

	public void OpenEndGame()
	{
		// Unlike OnIQubePress, this checks only the panel state, so other callers can open the end
		// panel while bars are still moving.
		if (GetPanelState() != EState.Open)
						return;

		SFXControllerScript.instance.PlaySound (ESound.Click, 1.0f, false, false);
		endScreenDisplay = true;
		gameEndPanel.SetState (UIBarSliderScript.EState.MovingOnscreen);
	}

	public void OnCloseScreen()
	{
		// Closes only once the end panel has finished sliding onscreen.
		if (GetPanelState() != EState.Open || gameEndPanel.GetState() != UIBarSliderScript.EState.Onscreen)
						return;

		SFXControllerScript.instance.PlaySound (ESound.Click, 1.0f, false, false);
		endScreenDisplay = false;
		gameEndPanel.SetState (UIBarSliderScript.EState.MovingOffscreen);
	}

	public void OnAchievementButton()
	{
		ScoreControllerScript.instance.OpenAchievements ();
	}

	public void OnShareButton()
	{
		SFXControllerScript.instance.PlaySound (ESound.Click, 1.0f, false, false);
		// Shares the score text cached by the last Open.
		Prime31.PlayGameServices.showShareDialog( "I scored an IQube rating of " + scoreText + " in Cubious, find out yours!", "market://details?id=com.dramemexltd.cubious");
	}

	public void OnLeaderboardButton()
	{
		SFXControllerScript.instance.PlaySound (ESound.Click, 1.0f, false, false);
		ScoreControllerScript.instance.OpenLeaderboards ();
	}

	public bool AllowInput() {
		if (endScreenDisplay)
						return false;

		return true;
	}
}
