/*
 * Checks SaveDataScript's stars and what is built from them: level unlocks, the rating total,
 * cheat keys in PlayerPrefs that override stars and locks, the rating achievement, and merging
 * local stars with a cloud snapshot. CloudData reads the saved snapshot back by listening for the
 * load event around one load call.
 */
using System.Collections.Generic;
using System.Text;
using Prime31;
using UnityEngine;
using Xunit;

public class SaveDataTests : EngineTest
{
	[Fact]
	public void StarsUnlockTheNextLevelAndAddUpToTheRating()
	{
		Services();
		SaveDataScript save = SaveDataScript.instance;
		save.SetStarsForLevel(1, 3);
		save.SetStarsForLevel(2, 1);
		// Written straight to prefs above the top value: 7 reads back as 3, and the rating of 7 is
		// 3 + 1 + 3.
		PlayerPrefs.SetInt("StarsForLevel5", 7);

		Assert.Equal(3, save.GetStarsForLevel(1));
		Assert.Equal(3, save.GetStarsForLevel(5));
		Assert.True(save.IsLevelUnlocked(3));
		Assert.False(save.IsLevelUnlocked(4));
		Assert.Equal(3, save.HighestUnlockedLevel());
		Assert.Equal(7, save.GetIQubeRating());
	}

	[Fact]
	public void CheatPrefsOverrideStarsAndLocks()
	{
		Services();
		SaveDataScript save = SaveDataScript.instance;
		PlayerPrefs.SetInt("AllLevelsCompleteButLast", 1);
		Assert.Equal(3, save.GetStarsForLevel(99));
		Assert.Equal(0, save.GetStarsForLevel(100));
		PlayerPrefs.SetInt("AllLevelsComplete", 1);
		PlayerPrefs.SetInt("LevelCompleteOn1Cube", 1);
		Assert.Equal(1, save.GetStarsForLevel(100));
		Assert.Equal(0, save.GetStarsForLevel(101));
		PlayerPrefs.SetInt("UnlockAllLevels", 1);
		PlayerPrefs.SetInt("AllWorldsComplete", 1);
		Assert.True(save.IsLevelUnlocked(150));
		Assert.True(save.IsWorldUnlocked(4));
	}

	[Fact]
	public void ReachingARatingOf300UnlocksTheAchievement()
	{
		Services(100);
		Frames(1);
		// 99 levels at 3 stars make 297, so only the hundredth brings the rating to 300.
		for (int level = 1; level < 100; level++)
			SaveDataScript.instance.SetStarsForLevel(level, 3);
		Assert.False(PlayGameServices.IsUnlocked("YOUR_ACHIEVEMENT_ID_6"));
		SaveDataScript.instance.SetStarsForLevel(100, 3);
		Assert.True(PlayGameServices.IsUnlocked("YOUR_ACHIEVEMENT_ID_6"));
	}

	[Fact]
	public void CloudMergeKeepsTheHigherValueOfEachKey()
	{
		Services();
		Frames(1);
		SaveDataScript.instance.SetStarsForLevel(1, 1);
		SaveDataScript.instance.SetStarsForLevel(2, 2);
		PlayGameServices.saveSnapshot("cloudsyncdata", true, Encoding.UTF8.GetBytes("{\"StarsForLevel1\":3,\"StarsForLevel2\":1}"), "", GPGSnapshotConflictPolicy.LastKnownGood);

		// Local 1 and 2 against cloud 3 and 1 should merge to 3 and 2.
		SaveDataScript.instance.LoadCloudData();
		Assert.Equal(3, SaveDataScript.instance.GetStarsForLevel(1));
		Assert.Equal(2, SaveDataScript.instance.GetStarsForLevel(2));

		SaveDataScript.instance.Save();
		Frames(1);
		Dictionary<string, object> cloud = CloudData();
		// JSON numbers come back as long, hence 3L.
		Assert.Equal(3L, cloud["StarsForLevel1"]);
		Assert.Equal(2L, cloud["StarsForLevel2"]);
	}

	static Dictionary<string, object> CloudData()
	{
		GPGSnapshot loaded = null;
		System.Action<GPGSnapshot> keep = snapshot => loaded = snapshot;
		// The handler is removed right after loadSnapshot, so the snapshot has to arrive during
		// that call.
		GPGManager.loadSnapshotSucceededEvent += keep;
		PlayGameServices.loadSnapshot("cloudsyncdata");
		GPGManager.loadSnapshotSucceededEvent -= keep;
		return Encoding.UTF8.GetString(loaded.snapshotData).dictionaryFromJson();
	}
}
