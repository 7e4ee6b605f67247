/*
 * Drives the in-game heads-up panel: while the panel is open, each frame it writes the moves,
 * score and time readouts from WorldScript and colours the icon for the level's current
 * requirement. During the first flashTargetTime seconds of a level that icon flashes, and for
 * tutorial or retried levels a tutorial bar slides in until the player clicks. Later the icon
 * flashes when the time or move limit is near, or on a repeating timer for score levels. Bars are
 * registered with the PanelScript base in Start before base.Start runs, and Open clears the click
 * flag so the tutorial can show again.
 */
using UnityEngine;
using System.Text;

public class IngamePanelScript : PanelScript
{
	public UISprite movesIcon;
	public UISprite scoreIcon;
	public UISprite timeIcon;
	public UILabel moves;
	public UILabel score;
	public UILabel time;

	public UIBarSliderScript statsBar;
	public UIBarSliderScript rotationBar;
	public UIBarSliderScript pauseBar;
	public UIBarSliderScript tutorialBar;
	public UIBarSliderScript tutorialPictureBar;

	public UI2DSprite tutorial;
	public UILabel tutorialText;
	public UISprite tutorialMoves;
	public UISprite tutorialScore;
	public UISprite tutorialTime;
	public UI2DSprite tutorialSprite;

	/// <summary>
	/// Set once a near-limit warning has flashed for flashTargetTime seconds. It is cleared only in
	/// the opening window, so a level warns at most once for time or moves.
	/// </summary>
	private bool hasWarnedPlayer = false;
	private float warningTime = 0.0f;

	/// <summary>
	/// Counts down to the next score-level flash: it runs from timeBetweenScoreWarning to below
	/// zero, flashes while negative, and resets after passing -flashTargetTime.
	/// </summary>
	private float timeTillNextScoreWarning = 0.0f;

	public float flashTargetTime = 3.0f;
	public float timeWarningValue = 10.0f;
	public int movesWarningValue = 5;
	public float timeBetweenScoreWarning = 30.0f;

	private bool hasPressed = false;

	/// <summary>
	/// Reused each frame: UpdateIconValues empties them by setting Length to 0 rather than making
	/// new builders.
	/// </summary>
	StringBuilder moveString = new StringBuilder(20);
	StringBuilder scoreString = new StringBuilder(20);
	StringBuilder timeString = new StringBuilder(20);

	public static IngamePanelScript instance
	{
		get;
		private set;
	}

	/// <summary>
	/// Keeps a single instance: a later copy destroys its own GameObject and returns before
	/// claiming the static property.
	/// </summary>
	private void Awake ()
	{
		if(instance != null)
		{
			Destroy(this.gameObject);
			return;
		}

		instance = this;
	}

	public override void Start ()
	{
		// Stays hidden until UpdateIconValues finds a positive maximumTime.
		time.gameObject.SetActive(false);

		allBars.Add(statsBar);
		allBars.Add(rotationBar);
		allBars.Add(pauseBar);
		allBars.Add(tutorialBar);
		allBars.Add(tutorialPictureBar);

		// Only these three slide in on opening; UpdateIconColours moves the two tutorial bars on
		// and off itself.
		openOrder.Add(statsBar);
		openOrder.Add(rotationBar);
		openOrder.Add(pauseBar);
		
		base.Start();
	}

	public override void Update ()
	{
		if(GetState() == EState.Open)
		{
			UpdateIconValues();
			UpdateIconColours();
		}

		base.Update ();
	}

	public override void Open ()
	{
		hasPressed = false;
		base.Open ();
	}

	private void UpdateIconColours()
	{
		Color warningColour;

		// Opening window: the requirement icon flashes, and the warning state is reset so later
		// warnings start fresh.
		if(WorldScript.instance.levelTimer < flashTargetTime)
		{
			// Mathf.Repeat gives a 0.5 s cycle that is red in its second half. At levelTimer 0.3
			// the remainder 0.3 is above 0.25, so red; at 0.6 it is 0.1, so green.
			Color flashColour = (Mathf.Repeat(WorldScript.instance.levelTimer, 0.5f) > 0.25f)?Color.red:Color.green;
			moves.color = movesIcon.color = (WorldScript.instance.gameRequirement == EGameRequirement.Moves)?flashColour:Color.white;
			score.color = scoreIcon.color = (WorldScript.instance.gameRequirement == EGameRequirement.Score)?flashColour:Color.white;
			time.color = timeIcon.color = (WorldScript.instance.gameRequirement == EGameRequirement.Time)?flashColour:Color.white;

			hasWarnedPlayer = false;
			warningTime = 0.0f;
			timeTillNextScoreWarning = timeBetweenScoreWarning;
		}
		else
		{
			warningColour = Color.green;

			if(hasWarnedPlayer == false)
			{
				// Time warns once maximumTime is within timeWarningValue: a 60 s limit with the
				// default 10 warns from 50 s. Moves warns once fewer than movesWarningValue moves
				// remain: a limit of 20 with the default 5 warns from move 16.
				if((WorldScript.instance.gameRequirement == EGameRequirement.Time && (WorldScript.instance.levelTimer + timeWarningValue) > WorldScript.instance.maximumTime) ||
					(WorldScript.instance.gameRequirement == EGameRequirement.Moves && (WorldScript.instance.totalNumberOfMoves + movesWarningValue) > WorldScript.instance.maxNumberOfMoves))
				{
					warningColour = (Mathf.Repeat(WorldScript.instance.levelTimer, 0.5f) > 0.25f)?Color.red:Color.green;
					warningTime += Time.deltaTime;
					if(warningTime > flashTargetTime)
					{
						hasWarnedPlayer = true;
					}
				}

				// Score levels warn on a cycle: with the defaults the icon stays green for 30 s,
				// flashes for about 3 s while the counter falls from 0 to -3, then the counter
				// resets to 30.
				if(WorldScript.instance.gameRequirement == EGameRequirement.Score)
				{
					if(timeTillNextScoreWarning > -flashTargetTime)
					{
						timeTillNextScoreWarning -= Time.deltaTime;
						if(timeTillNextScoreWarning < 0.0f)
						{
							warningColour = (Mathf.Repeat(WorldScript.instance.levelTimer, 0.5f) > 0.25f)?Color.red:Color.green;

						}
					}
					else
					{
						timeTillNextScoreWarning = timeBetweenScoreWarning;
					}
				}
			}

			moves.color = movesIcon.color = (WorldScript.instance.gameRequirement == EGameRequirement.Moves)?warningColour:Color.white;
			score.color = scoreIcon.color = (WorldScript.instance.gameRequirement == EGameRequirement.Score)?warningColour:Color.white;
			time.color = timeIcon.color = (WorldScript.instance.gameRequirement == EGameRequirement.Time)?warningColour:Color.white;
		}

		// The tutorial shows only in the opening window and before the first left click. The click
		// sets hasPressed, so from the next frame the else branch slides both tutorial bars off.
		if(WorldScript.instance.levelTimer < flashTargetTime && hasPressed == false)
		{
			if(Input.GetMouseButtonDown(0))
			{
				hasPressed = true;
			}

			// A tutorial appears when the level defines one or when the level is being retried
			// after a failure.
			if(WorldScript.instance.tutorial != WorldScript.ETutorial.None || GameControllerScript.instance.isLevelRetriedAfterFail)
			{
				if(WorldScript.instance.tutorial == WorldScript.ETutorial.Picture)
				{
					tutorialSprite.sprite2D = WorldScript.instance.tutorialPicture;
					tutorialPictureBar.SetState(UIBarSliderScript.EState.MovingOnscreen);
				}
				else
				{
					// Only the icon that matches the level's requirement stays active in the text
					// tutorial.
					tutorialMoves.gameObject.SetActive(WorldScript.instance.gameRequirement == EGameRequirement.Moves);
					tutorialScore.gameObject.SetActive(WorldScript.instance.gameRequirement == EGameRequirement.Score);
					tutorialTime.gameObject.SetActive(WorldScript.instance.gameRequirement == EGameRequirement.Time);
					tutorialText.text = WorldScript.instance.tutorialText;
					tutorialBar.SetState(UIBarSliderScript.EState.MovingOnscreen);
				}
			}
		}
		else
		{
			tutorialBar.SetState(UIBarSliderScript.EState.MovingOffscreen);
			tutorialPictureBar.SetState(UIBarSliderScript.EState.MovingOffscreen);
		}
	}

	/// <summary>
	/// A limit of zero or less means no limit, so only the current value is shown and the time
	/// label is hidden.
	/// </summary>
	private void UpdateIconValues()
	{
		moveString.Length = 0;
		if(WorldScript.instance.maxNumberOfMoves > 0)
		{
			moveString.Append(WorldScript.instance.totalNumberOfMoves);
			moveString.Append("/");
			moveString.Append(WorldScript.instance.maxNumberOfMoves);
		}
		else
		{
			moveString.Append(WorldScript.instance.totalNumberOfMoves.ToString());
		}
		moves.text = moveString.ToString();

		scoreString.Length = 0;
		if(WorldScript.instance.minimumScore > 0)
		{
			scoreString.Append(WorldScript.instance.totalScore);
			scoreString.Append("/");
			scoreString.Append(WorldScript.instance.minimumScore);
		}
		else
		{
			scoreString.Append(WorldScript.instance.totalScore.ToString());
		}
		score.text = scoreString.ToString();

		timeString.Length = 0;
		if(WorldScript.instance.maximumTime > 0.0f)
		{
			time.gameObject.SetActive(true);

			// Remaining time is clamped to 0..maximumTime and shown as zero-padded mm:ss. With
			// 75.4 s left, minutes is 1 and seconds is 75 - 60 = 15, giving "01:15"; with 9.9 s
			// left it gives "00:09".
			float remainingTime = Mathf.Clamp(WorldScript.instance.maximumTime - WorldScript.instance.levelTimer, 0.0f ,WorldScript.instance.maximumTime);
			int minutes = Mathf.FloorToInt(remainingTime / 60.0f);
			int seconds = Mathf.FloorToInt(remainingTime) - (minutes * 60);

			timeString.Append(minutes < 10?"0":string.Empty);
			timeString.Append(minutes);
			timeString.Append(seconds < 10?":0":":");
			timeString.Append(seconds);

			time.text = timeString.ToString();
		}
		else
		{
			time.gameObject.SetActive(false);
		}
	}

	/// <summary>
	/// Ignored unless GetPanelState reports Open, so a press while the panel slides in or out does
	/// nothing.
	/// </summary>
	public void OnPausePress()
	{
		if(GetPanelState() != EState.Open)
		{
			return;
		}

		SFXControllerScript.instance.PlaySound(ESound.Click);

		GameControllerScript.instance.OpenOptions();
	}
}
