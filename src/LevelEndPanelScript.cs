/*
 * End-of-level results panel run as a state machine. Open reads the achievements, titles the
 * panel, resets the three result icons and enters Opening, in which bars slide on, staggered by
 * openStaggerTime. When every opening bar is onscreen the panel becomes Open and reveals moves,
 * time and score in turn, each after presentationTime, colouring its cube green or red with a
 * sound. Close slides every bar off; once all are offscreen, Closed deactivates the GameObject.
 * Start enters Closed, so the panel hides until Open is called. The buttons act only while Open.
 */
using UnityEngine;
using System.Collections.Generic;

public class LevelEndPanelScript:MonoBehaviour
{
	public enum EState
	{
		Opening,
		Open,
		Closing,
		Closed
	}
	
	/// <summary>
	/// The only bar: Start puts it in allBars, and each Open re-adds it to openOrder.
	/// </summary>
	public UIBarSliderScript mainBar;

	public Sprite cubeWhite;
	public Sprite cubeGreen;
	public Sprite cubeRed;

	public UILabel titleText;

	public UISprite movesIcon;
	public UISprite scoreIcon;
	public UISprite timeIcon;
	public UILabel moves;
	public UILabel score;
	public UILabel time;
	
	public UI2DSprite movesCube;
	public UI2DSprite scoreCube;
	public UI2DSprite timeCube;


	private List<UIBarSliderScript> allBars = new List<UIBarSliderScript>();
	private List<UIBarSliderScript> openOrder = new List<UIBarSliderScript>();
	private float openDelay;
	public float openStaggerTime = 0.1f;
	private int openOrderIdx = 0;

	private EState state = EState.Closed;

	/// <summary>
	/// Reveal steps run in declared order. End has no case in UpdateSequence, so the sequence stops
	/// there.
	/// </summary>
	private enum ESequence
	{
		Delay,
		MoveStar,
		TimeStar,
		ScoreStar,
		End
	}
	private float sequenceTimer;
	private ESequence sequence;
	public float presentationTime = 1.0f;

	/// <summary>
	/// Achievement flags from WorldScript, read by SetSequence as index 0 moves, 1 time and 2
	/// score.
	/// </summary>
	private bool[] achievements;

	void Start ()
	{
		allBars.Add(mainBar);

		SetState(EState.Closed);
	}

	void Update ()
	{
		UpdateState();
	}

	private void UpdateState()
	{
		switch(state)
		{
		case EState.Opening:
		{
			if(openOrderIdx < openOrder.Count)
			{
				// The stagger delay counts down in unscaled time, unaffected by Time.timeScale.
				openDelay -= Time.unscaledDeltaTime;
				if(openDelay <= 0.0f)
				{
					openOrder[openOrderIdx++].SetState(UIBarSliderScript.EState.MovingOnscreen);
					openDelay = openStaggerTime;
				}
			}
			else
			{
				bool allFinished = true;
				foreach(UIBarSliderScript bar in openOrder)
				{
					if(bar.GetState() != UIBarSliderScript.EState.Onscreen)
					{
						allFinished = false;
					}
				}

				if(allFinished)
				{
					SetState(EState.Open);
				}
			}
		}
		break;

		case EState.Closing:
		{
			bool allFinished = true;
			foreach(UIBarSliderScript bar in allBars)
			{
				if(bar.GetState() != UIBarSliderScript.EState.Offscreen)
				{
					allFinished = false;
				}
			}

			if(allFinished)
			{
				SetState(EState.Closed);
			}
		}
		break;

		case EState.Open:
		{
			UpdateSequence();
		}
		break;
		}
	}

	private void SetState(EState newState)
	{
		switch(newState)
		{
		case EState.Opening:			
			openOrderIdx = 0;
			// The first bar starts at once and the index moves to 1, so Opening waits
			// openStaggerTime before the next. openOrder must not be empty, which Open ensures.
			openOrder[openOrderIdx++].SetState(UIBarSliderScript.EState.MovingOnscreen);
			openDelay = openStaggerTime;
			break;
		case EState.Open:
			break;
		case EState.Closed:
			// Bars are snapped offscreen before the GameObject is deactivated, so the next Open
			// starts from offscreen.
			foreach(UIBarSliderScript bar in allBars)
			{
				if(bar.GetState() != UIBarSliderScript.EState.Offscreen)
				{
					bar.SetState(UIBarSliderScript.EState.Offscreen);				
				}
			}
			
			gameObject.SetActive(false);
			break;
		case EState.Closing:
			foreach(UIBarSliderScript bar in allBars)
			{
				bar.SetState(UIBarSliderScript.EState.MovingOffscreen);
			}
			break;

		}

		state = newState;
	}

	private void SetSequence(ESequence newSequence)
	{
		switch(newSequence)
		{
		case ESequence.Delay:
			break;

		case ESequence.MoveStar:
			{
				bool achieved = achievements[0];

				Color flashColour = achieved?Color.green:Color.red;
				movesCube.sprite2D = achieved?cubeGreen:cubeRed;
				
				moves.color = movesIcon.color = flashColour;
				
				SFXControllerScript.instance.PlaySound(achieved?ESound.MoveAchieved:ESound.AchievementFailed);
			}
			break;

		case ESequence.TimeStar:
			{
				bool achieved = achievements[1];
				
				Color flashColour = achieved?Color.green:Color.red;
				timeCube.sprite2D = achieved?cubeGreen:cubeRed;
				
				time.color = timeIcon.color = flashColour;
				
				SFXControllerScript.instance.PlaySound(achieved?ESound.TimeAchieved:ESound.AchievementFailed);
			}
			break;

		case ESequence.ScoreStar:
			{
				bool achieved = achievements[2];
				
				Color flashColour = achieved?Color.green:Color.red;
				scoreCube.sprite2D = achieved?cubeGreen:cubeRed;
				
				score.color = scoreIcon.color = flashColour;
				
				SFXControllerScript.instance.PlaySound(achieved?ESound.ScoreAchieved:ESound.AchievementFailed);
			}
			break;
		}
		sequence = newSequence;
		sequenceTimer = 0.0f;
	}

	private void UpdateSequence()
	{
		// The reveal uses scaled time: with presentationTime 1, the moves result appears about 1 s
		// after Open, time after 2 s and score after 3 s.
		sequenceTimer += Time.deltaTime;

		switch(sequence)
		{
		case ESequence.Delay:
			if(sequenceTimer > presentationTime)
			{
				SetSequence(ESequence.MoveStar);
			}
			break;

		case ESequence.MoveStar:
			if(sequenceTimer > presentationTime)
			{
				SetSequence(ESequence.TimeStar);
			}
			break;

		case ESequence.TimeStar:
			if(sequenceTimer > presentationTime)
			{
				SetSequence(ESequence.ScoreStar);
			}
			break;

		case ESequence.ScoreStar:
			if(sequenceTimer > presentationTime)
			{
				SetSequence(ESequence.End);
			}
			break;
		}
	}
	/// <summary>
	/// Same readout format as the in-game panel, built by concatenation: a positive limit appends
	/// "/limit", and time shows the remaining time as zero-padded mm:ss.
	/// </summary>
	private void UpdateIconValues()
	{
		if(WorldScript.instance.maxNumberOfMoves > 0)
		{
			moves.text = WorldScript.instance.totalNumberOfMoves.ToString() + "/" + WorldScript.instance.maxNumberOfMoves.ToString();
		}
		else
		{
			moves.text = WorldScript.instance.totalNumberOfMoves.ToString();
		}
		
		if(WorldScript.instance.minimumScore > 0)
		{
			score.text = WorldScript.instance.totalScore.ToString() + "/" + WorldScript.instance.minimumScore.ToString();
		}
		else
		{
			score.text = WorldScript.instance.totalScore.ToString();
		}
		
		if(WorldScript.instance.maximumTime > 0.0f)
		{
			time.gameObject.SetActive(true);
			
			float remainingTime = Mathf.Clamp(WorldScript.instance.maximumTime - WorldScript.instance.levelTimer, 0.0f ,WorldScript.instance.maximumTime);
			int minutes = Mathf.FloorToInt(remainingTime / 60.0f);
			int seconds = Mathf.FloorToInt(remainingTime) - (minutes * 60);
			
			time.text = (minutes<10?"0":string.Empty) + minutes + (seconds<10?":0":":") + seconds;
		}
		else
		{
			time.gameObject.SetActive(false);
		}
	}

	public EState GetState()
	{
		return state;
	}

	public void Open()
	{
		SFXControllerScript.instance.PlaySound(ESound.PanelSlide);
		gameObject.SetActive(true);
		openOrder.Clear();
		openOrder.Add(mainBar);

		achievements = WorldScript.instance.GetAchievements();

		// The title says failed only when none of the three goals was achieved.
		if(achievements[0] == false && achievements[1] == false && achievements[2] == false)
		{
			titleText.text = "Level Failed!";
		}
		else
		{
			titleText.text = "Level Completed!";
		}

		movesCube.sprite2D = cubeWhite;
		scoreCube.sprite2D = cubeWhite;
		timeCube.sprite2D = cubeWhite;


		moves.color = movesIcon.color = Color.white;
		score.color = scoreIcon.color = Color.white;
		time.color = timeIcon.color = Color.white;

		// The sequence is reset before Opening, so the reveal restarts at Delay on every open.
		SetSequence(ESequence.Delay);
		UpdateIconValues();
		SetState(EState.Opening);
	}

	public void Close()
	{
		SetState(EState.Closing);
	}

	/// <summary>
	/// Opens the map, as OnMapButton does.
	/// </summary>
	public void OnNextLevelButton()
	{
		if(state != EState.Open)
			return;

		SFXControllerScript.instance.PlaySound(ESound.Click);

		GameControllerScript.instance.OpenMap();
	}

	public void OnMapButton()
	{
		if(state != EState.Open)
			return;

		SFXControllerScript.instance.PlaySound(ESound.Click);

		GameControllerScript.instance.OpenMap();
	}

	/// <summary>
	/// Retries the level through GameControllerScript.
	/// </summary>
	public void OnRestart()
	{
		if(state != EState.Open)
			return;

		SFXControllerScript.instance.PlaySound(ESound.Click);
	
		GameControllerScript.instance.Retry();
	}
}
