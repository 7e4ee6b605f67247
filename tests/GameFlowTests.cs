/*
 * The whole game is started through Game, given an optional prefs file and a debug flag, and
 * driven with text commands. "frames N" steps time, "press" names a handler, "down" and "up" take
 * screen coordinates, and "key" presses a key. The helpers chain into routes: ToMap waits out the
 * splash, starts the game and lets the intro finish; OpenLevel1 taps level 1's cluster and starts
 * it; PlayLevel1 then wins it with one swipe. State is read back through the game's singleton
 * instances. Tests that keep progress use a unique temp prefs file, so a second Start in the same
 * test reads what the first one saved.
 */
using System.Globalization;
using System.IO;
using UnityEngine;
using Xunit;

/// <summary>
/// The game as a new user starts it: the example's scenes on the stand-in, driven through its command
/// loop.
/// </summary>
public class GameFlowTests : LevelTest
{
	void Start(bool debug = false, string prefs = null)
	{
		// Each call replaces the running game with a new one; a test can call it again to simulate
		// a second launch.
		game = new Game(prefs, debug);
	}

	/// <summary>Each line as typed; a script exception printed on the way fails the test.</summary>
	void Run(params string[] lines)
	{
		foreach (string line in lines)
		{
			game.Run(line);
			// The whole output is checked after every line, so a test fails at the first line
			// whose run printed an exception.
			Assert.DoesNotContain("[exception]", output.ToString());
		}
	}

	static string NewPrefsFile()
	{
		// A new Guid per call keeps tests from sharing saved progress through the same file.
		return Path.Combine(Path.GetTempPath(), "progress-" + System.Guid.NewGuid() + ".prefs");
	}

	void ToMap(bool debug = false, string prefs = null)
	{
		Start(debug, prefs);
		// The test below shows that 240 frames reaches the title. The 460 frames after the start
		// let the intro end and the map's clusters come to rest.
		Run("frames 240", "press GameControllerScript.StartGame", "frames 460");
	}

	/// <summary>From the map, level 1 opened by a tap and started.</summary>
	void OpenLevel1()
	{
		Tap(Cluster(1).transform.position);
		Run("press GameControllerScript.StartGame", "frames 60");
	}

	void PauseInLevel1(bool debug = false)
	{
		ToMap(debug);
		OpenLevel1();
		Run("press IngamePanelScript.OnPausePress", "frames 60");
	}

	void Tap(Vector3 world)
	{
		// A world point is projected through Camera.main into screen pixels. Invariant culture
		// keeps '.' as the decimal mark, so the space-separated coordinates read back the same in
		// any locale; the 120 frames then let the tap take effect.
		Vector3 p = Camera.main.WorldToScreenPoint(world);
		string at = p.x.ToString(CultureInfo.InvariantCulture) + " " + p.y.ToString(CultureInfo.InvariantCulture);
		Run("down " + at, "up " + at, "frames 120");
	}

	static LevelClusterScript Cluster(int level)
	{
		// A cluster's level is its index plus its island's firstLevel, so index 0 on an island
		// whose firstLevel is 21 answers for level 21. The result is null when no cluster matches,
		// for instance when the map is not loaded.
		foreach (LevelClusterScript cluster in Object.FindObjectsOfType<LevelClusterScript>())
			if (cluster.levelIndex + cluster.islandScript.firstLevel == level)
				return cluster;
		return null;
	}

	void PlayLevel1(string prefs = null, bool debug = false)
	{
		ToMap(debug, prefs);
		OpenLevel1();
		// One swipe at (3, 0) to the left wins level 1, which is why the end panel reads 1/10
		// moves; 300 frames let the level-end panel open.
		Swipe(Grid(), 3, 0, ESide.Left);
		Run("frames 300");
	}

	static GameControllerScript Controller { get { return GameControllerScript.instance; } }

	[Fact]
	public void TheSplashLeadsToTheTitleAndTheIntroEndsOnTheMapAtRest()
	{
		Start();
		Run("frames 240");
		Assert.Equal(PanelScript.EState.Open, Controller.titlescreenPanelScript.GetState());
		Assert.Equal(CharacterWorldScript.EState.GameIntro, CharacterWorldScript.instance.state);

		Run("press GameControllerScript.StartGame", "frames 460");
		Assert.Equal(CharacterWorldScript.EState.Normal, CharacterWorldScript.instance.state);
		Assert.Equal(PanelScript.EState.Open, Controller.mapPanelScript.GetState());
		foreach (LevelClusterScript cluster in Object.FindObjectsOfType<LevelClusterScript>())
		{
			// The clusters drop onto the map under the stub physics, so after the intro each one
			// must have landed, with its rigidbody asleep just above 0.
			Assert.True(cluster.GetComponent<Rigidbody>().IsSleeping());
			Assert.InRange(cluster.transform.position.y, -0.01f, 0.3f);
		}
	}

	[Fact]
	public void ATapOnLevel1OpensIt()
	{
		ToMap();
		Tap(Cluster(1).transform.position);
		Assert.Equal(1, WorldScript.instance.levelNumber);
		// Opening a level unloads the map's world, so its instance is gone before the level is
		// even started.
		Assert.True(CharacterWorldScript.instance == null);
		Run("press GameControllerScript.StartGame", "frames 60");
		Assert.Equal(EGameState.Normal, Controller.GetState());
		Assert.Equal(PanelScript.EState.Open, Controller.ingamePanelScript.GetState());
	}

	[Fact]
	public void TheLevelEndPanelRevealsMovesTimeAndScore()
	{
		PlayLevel1();
		LevelEndPanelScript end = Controller.levelEndPanelScript;
		Assert.Equal(LevelEndPanelScript.EState.Open, end.GetState());
		Assert.Equal("Level Completed!", end.titleText.text);
		Assert.Equal("1/10", end.moves.text);
		Assert.Equal("30", end.score.text);
		Assert.Same(end.cubeGreen, end.movesCube.sprite2D);
		Assert.Same(end.cubeGreen, end.timeCube.sprite2D);
		Assert.Same(end.cubeGreen, end.scoreCube.sprite2D);
	}

	[Fact]
	public void NextLeadsToTheMapWhichPresentsTheCubesAndWalksThePlayerOn()
	{
		PlayLevel1();
		// Output is cleared so that only the sounds played after Next are compared. The cube
		// sounds must come in the order 2, 1, 3, and the player must walk to level 2's cluster,
		// which is now unlocked.
		output.GetStringBuilder().Clear();
		Run("press LevelEndPanelScript.OnNextLevelButton", "frames 400");
		string printed = output.ToString();
		Assert.True(printed.IndexOf("[sound] cube 2") < printed.IndexOf("[sound] cube 1") && printed.IndexOf("[sound] cube 1") < printed.IndexOf("[sound] cube 3"));
		Assert.Equal(CharacterWorldScript.EState.Normal, CharacterWorldScript.instance.state);
		Assert.Equal(Cluster(2).GetPlayerPosition(), MapPlayerScript.instance.transform.position);
		Assert.True(Cluster(2).IsUnlocked());
	}

	[Fact]
	public void RestartPlaysTheLevelAgain()
	{
		PlayLevel1();
		Run("press LevelEndPanelScript.OnRestart", "frames 120");
		Assert.Equal(EGameState.Title, Controller.GetState());
		Run("press GameControllerScript.StartGame", "frames 60");
		Assert.Equal(WorldScript.EState.Normal, WorldScript.instance.state);
		// The restarted level again has its starting 3 cubes connected.
		Assert.Equal(3, Grid().GetNumberOfCubesInConnectedGrids());
	}

	[Fact]
	public void ThePauseButtonOpensTheOptionsWhoseButtonsAnswer()
	{
		// With debug on, the paused options show the wipe-save button. The pause itself sets the
		// time scale to 0.
		PauseInLevel1(true);
		Assert.Equal(OptionsPanelScript.EState.Open, Controller.optionsPanelScript.GetState());
		Assert.Equal(0.0f, Time.timeScale);
		Assert.True(Controller.optionsPanelScript.wipeSaveButton.gameObject.activeSelf);

		output.GetStringBuilder().Clear();
		Run("press OptionsPanelScript.OnMusicButton", "press OptionsPanelScript.OnSfxButton",
			"press OptionsPanelScript.OnMoreGames", "press OptionsPanelScript.OnFacebookButton", "press OptionsPanelScript.OnTwitterButton",
			"press OptionsPanelScript.OnWipeSave", "press OptionsPanelScript.OnAllLevelsComplete", "press OptionsPanelScript.OnUnlockWorlds");
		Assert.False(SaveDataScript.instance.MusicEnabled());
		Assert.False(MusicControllerScript.instance.IsMusicPlaying());
		Assert.False(SaveDataScript.instance.SFXEnabled());
		Assert.Equal("UI_button_sound_off", Controller.optionsPanelScript.sfxButton.normalSprite);
		Assert.Contains("[url] market://search", output.ToString());
		Assert.Contains("[url] https://www.facebook.com/", output.ToString());
		Assert.Contains("[url] twitter:///user", output.ToString());
		Assert.Equal(1, PlayerPrefs.GetInt("WipeSave"));
		Assert.Equal(1, PlayerPrefs.GetInt("AllLevelsComplete"));
		Assert.Equal(1, PlayerPrefs.GetInt("AllWorldsComplete"));

		// The first Google Play press only raises an alert, and confirming it leaves the player
		// signed out; the next press signs in.
		Run("press OptionsPanelScript.OnGooglePlayButton", "frames 30");
		Assert.Equal(PanelScript.EState.Open, AlertPanelScript.instance.GetState());
		Run("press AlertPanelScript.OnConfirmButton", "frames 30");
		Assert.False(ScoreControllerScript.instance.authenticated);
		Run("press OptionsPanelScript.OnGooglePlayButton");
		Assert.True(ScoreControllerScript.instance.authenticated);

		// Closing the options resumes the level at normal speed. A restart from the options goes
		// back to the level's title state.
		Run("press OptionsPanelScript.OnOptionsButton", "frames 60");
		Assert.Equal(EGameState.Normal, Controller.GetState());
		Assert.Equal(1.0f, Time.timeScale);

		Run("press IngamePanelScript.OnPausePress", "frames 60", "press OptionsPanelScript.OnRestart", "frames 120");
		Assert.Equal(EGameState.Title, Controller.GetState());
	}

	[Fact]
	public void TwitterOpensTheAppLinkThenTheWebAddressAndAnswersAgainWhilePausedOrAfterAClose()
	{
		PauseInLevel1();
		// The app link is tried first, and within 61 frames (just over a second) the web address
		// follows. A later press tries the app link again.
		Run("press OptionsPanelScript.OnTwitterButton", "frames 61", "press OptionsPanelScript.OnTwitterButton");
		string printed = output.ToString();
		int web = printed.IndexOf("[url] https://www.twitter.com/");
		Assert.InRange(printed.IndexOf("[url] twitter:///"), 0, web);
		Assert.True(printed.LastIndexOf("[url] twitter:///") > web);

		// Closed within the second of a press, the options answer Twitter again when reopened.
		Run("frames 61", "press OptionsPanelScript.OnTwitterButton", "press OptionsPanelScript.OnOptionsButton", "frames 120",
			"press IngamePanelScript.OnPausePress", "frames 60");
		output.GetStringBuilder().Clear();
		Run("press OptionsPanelScript.OnTwitterButton");
		Assert.Contains("[url] twitter:///", output.ToString());
	}

	[Fact]
	public void DeleteProgressAsksFirstThenStartsAgain()
	{
		PlayLevel1();
		Run("press LevelEndPanelScript.OnRestart", "frames 120", "press GameControllerScript.StartGame", "frames 60");
		// OnDeleteConfirm does nothing before OnDeletePress has slid the confirmation bar on, so
		// level 1 keeps its 3 stars. Only a confirm after that wipes the progress and returns to
		// the title.
		Run("press IngamePanelScript.OnPausePress", "frames 60", "press OptionsPanelScript.OnDeleteConfirm");
		Assert.Equal(3, SaveDataScript.instance.GetStarsForLevel(1));
		Run("press OptionsPanelScript.OnDeletePress", "frames 30");
		Assert.Equal(UIBarSliderScript.EState.Onscreen, Controller.optionsPanelScript.confirmationBar.GetState());
		Run("press OptionsPanelScript.OnDeleteConfirm", "frames 240");
		Assert.Equal(0, SaveDataScript.instance.GetStarsForLevel(1));
		Assert.Equal(EGameState.Title, Controller.GetState());
	}

	[Fact]
	public void TheOptionsMapButtonGoesBackToTheMap()
	{
		PauseInLevel1();
		// The map button unloads the level's world and opens the map panel within 200 frames.
		Run("press OptionsPanelScript.OnMapButton", "frames 200");
		Assert.True(WorldScript.instance == null);
		Assert.Equal(EGameState.Map, Controller.GetState());
		Assert.Equal(PanelScript.EState.Open, Controller.mapPanelScript.GetState());
	}

	[Fact]
	public void TheMapPanelButtonsAnswer()
	{
		ToMap();
		output.GetStringBuilder().Clear();
		Run("press MapScreenPanelScript.OnLeaderboardButton", "press MapScreenPanelScript.OnAchievementButton", "press MapScreenPanelScript.OnShareButton");
		Assert.Contains("[play games] leaderboard", output.ToString());
		Assert.Contains("[play games] achievements", output.ToString());
		// A new save has an IQube rating of 0 out of 120. The game-end panel that OnIQubePress
		// slides on blocks map input until OnCloseScreen slides it off.
		Assert.Contains("[play games] share \"I scored an IQube rating of 0/120", output.ToString());

		Run("press MapScreenPanelScript.OnIQubePress", "frames 30");
		Assert.Equal(UIBarSliderScript.EState.Onscreen, Controller.mapPanelScript.gameEndPanel.GetState());
		Assert.False(Controller.mapPanelScript.AllowInput());
		Run("press MapScreenPanelScript.OnCloseScreen", "frames 30");
		Assert.Equal(UIBarSliderScript.EState.Offscreen, Controller.mapPanelScript.gameEndPanel.GetState());
	}

	[Fact]
	public void EveryLevelCompleteUnlocksWorld2AndThenPlaysTheOutro()
	{
		PauseInLevel1(true);
		// Marking every level complete and going to the map unlocks world 2 and walks the player
		// to level 21's cluster. Leaving level 21 for the map then unlocks world 3 and plays the
		// outro with the game-end bar on screen.
		Run("press OptionsPanelScript.OnAllLevelsComplete", "press OptionsPanelScript.OnMapButton", "frames 800");
		Assert.True(SaveDataScript.instance.IsWorldUnlocked(2));
		Assert.Equal(CharacterWorldScript.EState.Normal, CharacterWorldScript.instance.state);
		Assert.Equal(Cluster(21).GetPlayerPosition(), MapPlayerScript.instance.transform.position);

		Tap(Cluster(21).transform.position);
		Assert.Equal(21, WorldScript.instance.levelNumber);
		Run("press GameControllerScript.StartGame", "frames 60", "press IngamePanelScript.OnPausePress", "frames 60");
		Run("press OptionsPanelScript.OnMapButton", "frames 900");
		Assert.True(SaveDataScript.instance.IsWorldUnlocked(3));
		Assert.True(CharacterWorldScript.instance.outroCutscene.activeSelf);
		Assert.Equal(UIBarSliderScript.EState.Onscreen, Controller.mapPanelScript.gameEndPanel.GetState());
	}

	[Fact]
	public void WinningLevel40AfterTheOthersPlaysTheOutroAndOpensTheGameEndBar()
	{
		Level(40, 39);
		SaveDataScript.instance.SetWorldUnlocked(2, true);
		// With world 2 already unlocked, this one swipe wins level 40, and Next then leads to the
		// outro.
		Swipe(Grid(), 3, 0, ESide.Left);
		Run("frames 300", "press LevelEndPanelScript.OnNextLevelButton", "frames 1200");
		Assert.True(SaveDataScript.instance.IsWorldUnlocked(3));
		Assert.True(CharacterWorldScript.instance.outroCutscene.activeSelf);
		Assert.Equal(UIBarSliderScript.EState.Onscreen, Controller.mapPanelScript.gameEndPanel.GetState());
	}

	[Fact]
	public void EscapeOnTheTitleQuits()
	{
		Start();
		Run("frames 240");
		// On the title, Escape makes Run return false for that line, and the engine records a
		// request to quit.
		Assert.False(game.Run("key Escape"));
		Assert.True(Engine.quitRequested);
	}

	[Fact]
	public void ProgressIsThereOnTheNextStartWithTheSamePrefs()
	{
		string prefs = NewPrefsFile();
		try
		{
			PlayLevel1(prefs);
			Start(false, prefs);
			// The second start reads the same file, so it goes straight to the map with level 1's
			// 3 stars kept.
			Run("frames 400");
			Assert.Equal(3, SaveDataScript.instance.GetStarsForLevel(1));
			Assert.Equal(EGameState.Map, Controller.GetState());
			Assert.False(CharacterWorldScript.instance == null);
		}
		finally
		{
			File.Delete(prefs);
		}
	}

	[Fact]
	public void AStartAfterAWipeFromTheDebugOptionsHasNoProgressLeft()
	{
		string prefs = NewPrefsFile();
		try
		{
			PlayLevel1(prefs, true);
			Run("press LevelEndPanelScript.OnRestart", "frames 120", "press GameControllerScript.StartGame", "frames 60",
				"press IngamePanelScript.OnPausePress", "frames 60", "press OptionsPanelScript.OnWipeSave");
			// As the example does when it stops; the next start is a new process, with no instance left over.
			PlayerPrefs.Save();
			typeof(ScoreControllerScript).GetProperty("instance").SetValue(null, null);
			Start(false, prefs);
			Run("frames 400");
			Assert.Equal(0, SaveDataScript.instance.GetStarsForLevel(1));
			// After the wipe the new start has no stars, the WipeSave flag reads 0 again, and the
			// game opens on the title.
			Assert.Equal(0, PlayerPrefs.GetInt("WipeSave"));
			Assert.Equal(PanelScript.EState.Open, Controller.titlescreenPanelScript.GetState());
		}
		finally
		{
			File.Delete(prefs);
		}
	}

	[Fact]
	public void AnEmptyPrefsFileStartsANewSave()
	{
		string prefs = NewPrefsFile();
		// An empty prefs file must start like a first launch: the title opens and the intro is
		// ready.
		File.WriteAllText(prefs, "");
		try
		{
			Start(false, prefs);
			Run("frames 240");
			Assert.Equal(PanelScript.EState.Open, Controller.titlescreenPanelScript.GetState());
			Assert.Equal(CharacterWorldScript.EState.GameIntro, CharacterWorldScript.instance.state);
		}
		finally
		{
			File.Delete(prefs);
		}
	}
}
