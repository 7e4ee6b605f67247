/*
 * Checks sign-in in ScoreControllerScript. An achievement made while signed out should be queued
 * and sent on sign-in. A failed sign-in should bring up an alert only when the player asked to
 * sign in.
 */
using Prime31;
using UnityEngine;
using Xunit;

public class ScoreControllerTests : EngineTest
{
	[Fact]
	public void AchievementsWaitWhileSignedOutAndAreSentOnSignIn()
	{
		// Set before Services, so nothing signs in at start.
		PlayerPrefs.SetInt("AutoSignInGooglePlay", 0);
		Services();
		Frames(1);
		ScoreControllerScript score = ScoreControllerScript.instance;
		Assert.False(score.authenticated);

		score.SubmitAchievement(ScoreControllerScript.EAchievement.EIsland1Complete);
		Assert.True(SaveDataScript.instance.IsAchievementQueued(ScoreControllerScript.EAchievement.EIsland1Complete));
		Assert.False(PlayGameServices.IsUnlocked("YOUR_ACHIEVEMENT_ID_1"));

		score.GooglePlaySignIn();
		Assert.True(score.authenticated);
		Assert.True(PlayGameServices.IsUnlocked("YOUR_ACHIEVEMENT_ID_1"));
		Assert.False(SaveDataScript.instance.IsAchievementQueued(ScoreControllerScript.EAchievement.EIsland1Complete));
	}

	[Fact]
	public void AFailedSignInAlertsOnlyWhenThePlayerAsked()
	{
		PlayGameServices.failSignIn = true;
		Services();
		AlertPanelScript alert = AlertPanel();
		Frames(2);
		Assert.Equal(PanelScript.EState.Closed, alert.GetState());

		// The failed attempt at start left the alert closed, but this requested attempt should
		// open it.
		ScoreControllerScript.instance.GooglePlaySignIn();
		Frames(60);
		Assert.False(ScoreControllerScript.instance.authenticated);
		Assert.Equal(PanelScript.EState.Open, alert.GetState());
		Assert.Equal("Google Play", alert.titleText.text);
	}
}
