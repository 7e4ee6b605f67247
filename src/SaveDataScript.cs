/*
 * Keeps the game's progress and settings in PlayerPrefs and mirrors star counts and world unlocks
 * into an in-memory dictionary that is written to, and merged from, a Google Play Games snapshot.
 * One persistent instance is created in Awake, which loads prefs and builds the dictionary;
 * loading the snapshot starts from LoadCloudData once ScoreControllerScript reports sign-in. Save
 * only raises a flag, and Update does the write on the next frame, so several Save calls in one
 * frame produce one write. Levels are addressed by scene build index after a fixed count of common
 * scenes, and the class also loads and unloads those level scenes and the map scene.
 */
using UnityEngine;
using UnityEngine.SceneManagement;
using System.Collections.Generic;
using Prime31;

public class SaveDataScript : MonoBehaviour {

	public static string iOSAppID = "YOUR_IOS_APP_ID";
	public static string iOSFruitShakeAppID = "YOUR_IOS_FRUIT_SHAKE_APP_ID";
	public static string iOSMoonRushAppID = "YOUR_IOS_MOON_RUSH_APP_ID";

	/// <summary>
	/// Set by the first Awake; any later copy destroys its own game object and returns.
	/// </summary>
	public static SaveDataScript instance{ get; private set; }

	/// <summary>
	/// Count of non-level scenes at the start of the build list; level n is at build index
	/// numberOfCommonScenes - 1 + n, so with 3 common scenes level 1 is index 3.
	/// </summary>
	public static int numberOfCommonScenes = 3;

	/// <summary>
	/// The single snapshot name used for loading, saving and deleting.
	/// </summary>
	const string snapshotName = "cloudsyncdata";

	/// <summary>
	/// Set by Save and consumed by Update, which then calls InternalSave.
	/// </summary>
	private bool requestSave;

	/// <summary>
	/// Level star keys and world unlock keys with their values; this dictionary, not PlayerPrefs,
	/// is serialised into the snapshot.
	/// </summary>
	private Dictionary<string, int> cloudDictionary = new Dictionary<string, int>(); 

	/// <summary>
	/// Held only in memory and never written to PlayerPrefs, so it starts false on each launch.
	/// </summary>
	private bool hasSeenIntro = false;

	void Awake() {
		if (instance != null) {
			Destroy(gameObject);
			return;
		}
		
		instance = this;
		requestSave = false;
		
		DontDestroyOnLoad(gameObject);

		LoadData();

		Application.targetFrameRate = 60;
	}

	void OnEnable() {

		// Listen to all Game Saved events
		GPGManager.loadSnapshotSucceededEvent += LoadSnapshotSucceededEvent;
		GPGManager.loadSnapshotFailedEvent += LoadSnapshotFailedEvent;
		GPGManager.saveSnapshotSucceededEvent += SaveSnapshotSucceededEvent;
		GPGManager.saveSnapshotFailedEvent += SaveSnapshotFailedEvent;
	}

	void OnDisable() {

		// Remove all the event handlers
		GPGManager.loadSnapshotSucceededEvent -= LoadSnapshotSucceededEvent;
		GPGManager.loadSnapshotFailedEvent -= LoadSnapshotFailedEvent;
		GPGManager.saveSnapshotSucceededEvent -= SaveSnapshotSucceededEvent;
		GPGManager.saveSnapshotFailedEvent -= SaveSnapshotFailedEvent;
	}

	void Update() {

		if (requestSave) {
			// The flag is cleared before saving, so a Save requested during InternalSave is
			// handled on the following frame.
			requestSave = false;
			InternalSave();
		}
	}

	/// <summary>
	/// Deletes every PlayerPrefs key, settings included, empties the dictionary, deletes the
	/// snapshot when signed in, then saves at once instead of through the Update flag, so a
	/// signed-in player uploads the emptied dictionary.
	/// </summary>
	public void ResetSaveProgress() {

		hasSeenIntro = false;

		// Clear current prefs
		PlayerPrefs.DeleteAll ();
	
		// Remove saved data
		cloudDictionary.Clear ();

		// Check if signed in
		if (ScoreControllerScript.instance.authenticated) {
			PlayGameServices.deleteSnapshot(snapshotName);
		}

		// Save new values to cloud
		InternalSave ();
	}

	void LoadData() {

		// A WipeSave value of 1 wipes everything at startup; DeleteAll also removes this key, so
		// the wipe runs once.
		if (PlayerPrefs.GetInt("WipeSave", 0) == 1) {

			ResetSaveProgress();
		}

		SyncCloudDictionaryWithPrefs();
	}

	void SyncCloudDictionaryWithPrefs() {

		int numberOfLevels = GetNumberOfLevels();

		for (int level = 1; level <= numberOfLevels; level++) {
			string key = GetKeyForLevel(level);
			int value = PlayerPrefs.GetInt(key, 0);
			// Stored star counts are clamped to 0..3 and only nonzero ones are added, so a stored
			// 5 goes in as 3 and a stored 0 is skipped.
			value = Mathf.Clamp(value, 0, 3);
			if (value > 0) {
				cloudDictionary.Add(key, value);
			}
		}

		// Add the unlocked worlds
		int world = 2;
		int unlocked = 0;
		do {
			string worldKey = GetKeyForWorldUnlock(world);
			unlocked = PlayerPrefs.GetInt(worldKey, 0);
			if (unlocked != 0) {
				cloudDictionary.Add(worldKey, unlocked);
			}
			world++;
		} while (unlocked != 0);
	}

	public void LoadCloudData() {

		// Get the high scores from the cloud
		if (ScoreControllerScript.instance.authenticated) {
			// Only requests the snapshot; the result arrives later through
			// LoadSnapshotSucceededEvent or LoadSnapshotFailedEvent.
			PlayGameServices.loadSnapshot(snapshotName);
		}
	}

	public void Save() {

		// Handle save later in Update
		requestSave = true;
	}

	void InternalSave() {
		// PlayerPrefs are written to disk on every save; the cloud upload below happens only while
		// signed in.
		PlayerPrefs.Save ();

		if (ScoreControllerScript.instance.authenticated) {
			string snapShotData = cloudDictionary.toJson();

			// Test debug
			if(Debug.isDebugBuild) {
				Debug.Log ("Saving snapshot data: " + snapShotData);
			}

			byte[] data = System.Text.Encoding.UTF8.GetBytes(snapShotData);
			// The dictionary goes up as UTF-8 JSON under the LastKnownGood conflict policy.
			PlayGameServices.saveSnapshot (snapshotName, true, data, "Cloud Sync Data", GPGSnapshotConflictPolicy.LastKnownGood);
		}
	}

	/// <summary>
	/// Makes each listed key agree between the dictionary and PlayerPrefs by keeping the larger
	/// value; a key missing from the dictionary counts as 0. Example: cloud 2 and local 3 sets the
	/// dictionary to 3, while cloud 3 and local 1 writes 3 to prefs.
	/// </summary>
	void CloudKeyValueStoreDidChangeEvent( List<object> keys ) {
		if (Debug.isDebugBuild) {
			Debug.Log ("keyValueStoreDidChangeEvent.  changed keys: ");
		}

		foreach( object key in keys ) {
			string keyString = key.ToString();
			int cloudValue = 0;
			cloudDictionary.TryGetValue(keyString, out cloudValue);
			int localValue = PlayerPrefs.GetInt(keyString, 0);

			if (cloudValue > localValue) {
				PlayerPrefs.SetInt(keyString, cloudValue);

				if(Debug.isDebugBuild) {
					Debug.Log ("[" + keyString + "] cloud is higher than local " + cloudValue + ">" + localValue);
				}
			}else if (localValue > cloudValue) {
				cloudDictionary[keyString] = localValue;
				if(Debug.isDebugBuild) {
					Debug.Log ("[" + keyString + "] local is higher than cloud " + localValue + ">" + cloudValue);
				}
			}
			else {
				if(Debug.isDebugBuild) {
					Debug.Log ("[" + keyString + "] same as local " + cloudValue + "=" + localValue);
				}
			}
		}
	}

	void LoadSnapshotSucceededEvent(GPGSnapshot snapshot) {

		// Test debug
		if(Debug.isDebugBuild) {
			Debug.Log ("loadSnapshotSucceededEvent");
			Utils.logObject(snapshot);
		}

		// Reload if the mod is newer (any device)
		string lastSnapshot = PlayerPrefs.GetString("LastSnapShotTime", "0");
		double timeLastSnapshot = System.Convert.ToDouble(lastSnapshot);
		if (snapshot.metadata.lastModifiedTimestamp <= timeLastSnapshot) {
			// Snap shot has already been loaded
			return;
		}

		string snapShotData = System.Text.Encoding.UTF8.GetString(snapshot.snapshotData);

		// Test debug
		if(Debug.isDebugBuild) {
			Debug.Log ("Loading snapshot data: " + snapShotData);
		}

		var cloudDicLocal = Prime31.JsonExtensions.dictionaryFromJson(snapShotData);

		if(Debug.isDebugBuild) {
			Debug.Log ("Dictionary data: " + cloudDicLocal.Keys.Count);
		}

		List<object> cloudKeys = new List<object>();
		foreach (string key in cloudDicLocal.Keys) {
			object valueObject;
			if(cloudDicLocal.TryGetValue(key, out valueObject)) {
				// Store locally
				int valueInt = System.Convert.ToInt32(valueObject);
				// Snapshot values overwrite the dictionary entries here; the merge below then
				// restores any larger local value.
				cloudDictionary[key] = valueInt;
			}

			cloudKeys.Add(key);
		}

		if(Debug.isDebugBuild) {
			Debug.Log ("Keylist data: " + cloudKeys.Count);
		}

		// func to handle all writing to prefs and in-memory cache
		CloudKeyValueStoreDidChangeEvent(cloudKeys);

		// Remember last timestamp
		PlayerPrefs.SetString("LastSnapShotTime", snapshot.metadata.lastModifiedTimestamp.ToString());
	}

	void LoadSnapshotFailedEvent(string error) {
		Debug.Log("loadSnapshotFailedEvent: " + error);
	}

	void SaveSnapshotSucceededEvent() {
		Debug.Log("saveSnapshotSucceededEvent");
	}

	void SaveSnapshotFailedEvent(string error) {
		Debug.Log("saveSnapshotFailedEvent: " + error);
	}

	string GetKeyForLevel(int level) {
		return "StarsForLevel" + level.ToString();
	}

	/// <summary>
	/// The stored count can be overridden: AllLevelsComplete raises levels 1..100 and
	/// AllLevelsCompleteButLast levels 1..99 to the star limit, which is 3, or 1 when
	/// LevelCompleteOn1Cube is set. The result is clamped to 0..3.
	/// </summary>
	public int GetStarsForLevel(int level) {
		int stars = PlayerPrefs.GetInt (GetKeyForLevel (level), 0);
		int starLimit = 3;
		if(PlayerPrefs.GetInt("LevelCompleteOn1Cube", 0) == 1) {
			starLimit = 1;
		}

		if (level <= 100 && PlayerPrefs.GetInt ("AllLevelsComplete", 0) == 1) {
			stars = starLimit;
		}
		
		if (level <= 99 && PlayerPrefs.GetInt ("AllLevelsCompleteButLast", 0) == 1) {
			stars = starLimit;
		}

		return Mathf.Clamp(stars, 0, 3);
	}

	public void SetStarsForLevel(int level, int stars) {
		// Read before the write so the 300 achievement is submitted only when this call moves the
		// total from below 300 to 300 or more.
		int iqubeRating = GetIQubeRating();

		string key = GetKeyForLevel (level);
		PlayerPrefs.SetInt (key, stars);

		int cloudValue = 0;
		cloudDictionary.TryGetValue(key, out cloudValue);
		// Only increases reach the dictionary; lowering stars changes PlayerPrefs but leaves the
		// cloud value. Nothing here calls Save.
		if(stars > cloudValue) {
			cloudDictionary[key] = stars;
		}

		// Check for 300 IQ achievement
		if(iqubeRating < 300 && GetIQubeRating() >= 300) {
			ScoreControllerScript.instance.SubmitAchievement(ScoreControllerScript.EAchievement.EIQube300);
		}
	}
	
	string GetKeyForWorldUnlock(int world) {
		return "WorldUnlocked" + world.ToString();
	}
	
	public bool IsWorldUnlocked(int world) {
		
		if (PlayerPrefs.GetInt ("AllWorldsComplete", 0) == 1) {
			return true;
		}
		
		if (world == 1) {
			return true;
		}
		
		// Beyond the two overrides, the stored flag must be exactly 1.
		return (PlayerPrefs.GetInt (GetKeyForWorldUnlock (world), 0) == 1);
	}
	
	public void SetWorldUnlocked(int world, bool unlocked) {
		
		string key = GetKeyForWorldUnlock (world);
		int value = unlocked ? 1 : 0;
		PlayerPrefs.SetInt (key, value);
		
		int cloudValue = 0;
		cloudDictionary.TryGetValue(key, out cloudValue);
		// As with stars, only a raise is copied into the dictionary.
		if(value > cloudValue) {
			cloudDictionary.Add(key, value);
		}
	}
	
	public bool AutoSignInGooglePlay() {
		
		// Defaults to 1, so auto sign-in stays on until it is switched off.
		return PlayerPrefs.GetInt ("AutoSignInGooglePlay", 1) != 0;
	}
	
	public void SetAutoSignInGooglePlay(bool enable) {
		
		PlayerPrefs.SetInt ("AutoSignInGooglePlay", enable ? 1 : 0);
	}

	public void QueueAchievement(ScoreControllerScript.EAchievement achievement, bool enable) {
		// The key uses the enum's integer value, e.g. EIQube300 (index 5) gives
		// "QueueAchievement5". ScoreControllerScript sets it on submit and clears it once the
		// unlock succeeds.
		string key = "QueueAchievement" + ((int)achievement).ToString ();
		PlayerPrefs.SetInt (key, enable ? 1 : 0);
	}

	public bool IsAchievementQueued(ScoreControllerScript.EAchievement achievement) {
		string key = "QueueAchievement" + ((int)achievement).ToString ();
		return PlayerPrefs.GetInt(key, 0) != 0;
	}
	
	public bool SFXEnabled() {	
		return PlayerPrefs.GetInt ("SFXEnabled", 1) != 0;
	}
	
	public void SetSFXEnabled(bool enabled) {
		PlayerPrefs.SetInt ("SFXEnabled", enabled ? 1 : 0);
	}
	
	public bool MusicEnabled() {
		
		return PlayerPrefs.GetInt ("MusicEnabled", 1) != 0;
	}
	
	public void SetMusicEnabled(bool enabled) {
		
		PlayerPrefs.SetInt ("MusicEnabled", enabled ? 1 : 0);
	}
	
	public void SetLastLevelLoaded(int number) {
		PlayerPrefs.SetInt ("LastLevelLoaded", number);
	}
	
	public int GetLastLevelLoaded() {
		return PlayerPrefs.GetInt("LastLevelLoaded", 1);
	}
	
	public void SetStartupLevel(int number) {
		
		PlayerPrefs.SetInt ("StartupLevel", number);
	}
	
	public int GetStartupLevel() {
		return PlayerPrefs.GetInt ("StartupLevel", 0);
	}
	
	public void SetHasSeenIntro(bool value) {
	
		this.hasSeenIntro = value;
	}
	
	public bool HasSeenIntro() {
		// True once level 1 has any stars, even after a relaunch clears the in-memory flag.
		return GetStarsForLevel(1) > 0 || hasSeenIntro;
	}
	
	public int GetNumberOfLevels() {
		// E.g. 103 scenes in build settings with 3 common scenes gives 100 levels.
		return SceneManager.sceneCountInBuildSettings - numberOfCommonScenes;
	}
	
	public int GetIQubeRating() {
		int maxLevel = GetNumberOfLevels ();
		int iqube = 0;

		for (int level = 1; level <= maxLevel; level++) {
			// Uses GetStarsForLevel, so the completion overrides count toward the rating; each
			// level adds at most 3.
			iqube += GetStarsForLevel (level);
		}

		return iqube;
	}
	
	public int GetLevelToPresent() {
		return PlayerPrefs.GetInt ("PresentLevel", 0);
	}
	
	public void SetLevelToPresent(int level) {
		PlayerPrefs.SetInt ("PresentLevel", level);
	}
	
	public bool IsLevelUnlocked(int level) {
		
		if (PlayerPrefs.GetInt ("UnlockAllLevels", 0) == 1) {
			return true;
		}
		
		if (level == 1) {
			return true;
		}
		
		// Level n opens once level n-1 has at least one star.
		int stars = GetStarsForLevel (level - 1);

		return stars > 0;
	}
	
	public int HighestUnlockedLevel() {
		
		int numLevel = GetNumberOfLevels ();

		for (int level = 1; level <= numLevel; level++) {

			if (!IsLevelUnlocked (level)) {
				// E.g. levels 1..4 unlocked and 5 locked returns 4; with no levels it returns 0.
				return level - 1;
			}
		}
		
		return numLevel;
	}
	
	public void LoadLevelNumber(int number, bool additive = true) {
		
		// Unload old one
		if (WorldScript.instance != null) {
			WorldScript.instance.Shutdown ();
			UnloadLevelNumber (WorldScript.instance.levelNumber);
		}


		if (CharacterWorldScript.instance != null) {
			SceneManager.UnloadScene ("CharacterScene");
		}


		// Numbers past the last level wrap to level 1.
		if (number > GetNumberOfLevels ()) {
			number = 1;
		}
		
		SetLastLevelLoaded (number);

		// Set startup level number
		SetStartupLevel (number);

		if (additive) {
			// Loads additively by default, keeping the common scenes loaded.
			SceneManager.LoadSceneAsync (numberOfCommonScenes - 1 + number, LoadSceneMode.Additive);
		} else {
			SceneManager.LoadSceneAsync (numberOfCommonScenes - 1 + number);
		}

	}

	public void LoadMap() {
		
		// Unload old one
		if (WorldScript.instance != null) {
			WorldScript.instance.Shutdown ();
			UnloadLevelNumber (WorldScript.instance.levelNumber);
		}
		
		
		if (CharacterWorldScript.instance != null) {
			SceneManager.UnloadScene ("CharacterScene");
		}
		
		// Set startup level number
		SetStartupLevel (0);
		
		
		SceneManager.LoadSceneAsync ("CharacterScene", LoadSceneMode.Additive);
	}
	
	public void UnloadLevelNumber(int number) {
		
		// Uses the same index mapping as LoadLevelNumber.
		SceneManager.UnloadScene (numberOfCommonScenes - 1 + number);
	}

	public enum ETutorialSequence{
		WaitForFirstPlay,
		WaitForGift,
		WaitForPrize,
		WaitForStickerBook,
		Complete
	}
}
