/*
 * Runs the game's screen flow as a state machine shared through a static instance. SetState first
 * calls ExitState, which closes the current state's panel and restores Time.timeScale to 1, and
 * then applies the new state's entry work. Update polls the current state every frame and waits
 * until every panel is closed, and often until the fade panel is fully On. Only then does it start
 * a scene load through SaveDataScript or open the next panel. A load counts as finished when a
 * WorldScript (level) or CharacterWorldScript (map) instance exists. Public methods called from
 * the UI and the world trigger these transitions and also record level results, reset the level
 * and collect active pooled cubes.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.SceneManagement;

public class GameControllerScript : MonoBehaviour {
    public static GameControllerScript instance { get; private set; }
    /// <summary>
    /// True only when Retry was called for a level that was not a success; MapRequestLevel clears
    /// it.
    /// </summary>
    public bool isLevelRetriedAfterFail { get; private set; }

    private EGameState state;

    private int numberOfPlaysThisSession;

    /// <summary>
    /// Cached IQube rating from the last LevelComplete, returned by LastScore.
    /// </summary>
    private long globalScore;

    [Header("Panels")]
    //UI Panels
    public TitlescreenPanelScript titlescreenPanelScript;
    public IngamePanelScript ingamePanelScript;
    public OptionsPanelScript optionsPanelScript;
    public MapScreenPanelScript mapPanelScript;
    public LevelEndPanelScript levelEndPanelScript;
    public FadePanelScript fadePanelScript;

    [Header("Pools")]
    //Pools
    public ObjectPoolScript cubePool;
    public ObjectPoolScript cubeDebrisPool;
    public ObjectPoolScript stripePool;
    public ObjectPoolScript bulldozerPool;
    public ObjectPoolScript bombPool;
    public ObjectPoolScript explosionPool;
    /// <summary>
    /// A single list reused by GetAllActiveCubesInPoolsList, refilled on each call.
    /// </summary>
    private List<GameObject> allActiveCubes;

    [Header("General")]
    //Textures
    public UI2DSprite backgroundSprite;
    public Sprite[] backgroundTextures;

    public Texture[] grassTexturesForWorld;
    public Texture[] mudTexturesForWorld;
    public Texture[] paintTextures;

    public GameObject snowSkidEffect;

    public Material cellSurfaceMaterial;
    public Material cellDecalMaterial;

    private int currentBackgroundTexture;

    private int requestedLevel;
    /// <summary>
    /// Marks that a scene load has been requested and Update is waiting for its world instance to
    /// appear.
    /// </summary>
    private bool waitingForLoad;

    /// <summary>
    /// If an instance already exists, this duplicate destroys its own GameObject and stops.
    /// </summary>
    void Awake() {
        //Singleton
        if (instance != null) {
            Destroy(gameObject);
            return;
        } else {
            instance = this;
            isLevelRetriedAfterFail = false;
        }
    }
    
    /// Use this for initialization
    void Start () {
        // Capacity is the combined size of the four pools that GetAllActiveCubesInPoolsList
        // gathers from; the debris and explosion pools are not counted.
        allActiveCubes = new List<GameObject>(instance.cubePool.size + instance.stripePool.size + instance.bulldozerPool.size + instance.bombPool.size);
        //Initially everything is hidden, we'll turn things off and on when needed
        titlescreenPanelScript.gameObject.SetActive(false);
        ingamePanelScript.gameObject.SetActive(false);
        mapPanelScript.gameObject.SetActive(false);

        SetState(EGameState.Loading);

        // A level-to-present of 0 means none is pending, so the highest unlocked level is recorded
        // as the last loaded.
        if (SaveDataScript.instance.GetLevelToPresent() == 0) {
            SaveDataScript.instance.SetLastLevelLoaded(SaveDataScript.instance.HighestUnlockedLevel());
        }
    }
    
    // Update is called once per frame
    void Update () {
        switch (state) {
            case EGameState.Loading:
                // The else binds to the inner if. A startup level of 0 with the intro already seen
                // goes to Map, and anything else goes to Title.
                if (AllPanelsClosed() && fadePanelScript.state == FadePanelScript.EState.On)
                    if (requestedLevel == 0 && SaveDataScript.instance.HasSeenIntro()) SetState(EGameState.Map);
                    else SetState(EGameState.Title);
                break;
            case EGameState.Title:
                if (AllPanelsClosed() && fadePanelScript.state == FadePanelScript.EState.On) {
                    // Title works in two passes. Once the fade is opaque, the first pass starts a
                    // load. Later passes wait for a world to exist, then fade out, open the title
                    // panel and choose music by which world loaded.
                    if (waitingForLoad) {
                        if (WorldScript.instance != null || CharacterWorldScript.instance != null) {
                            fadePanelScript.SetState(FadePanelScript.EState.FadeOff);
                            titlescreenPanelScript.Open();
                            if (WorldScript.instance != null) MusicControllerScript.instance.PlayMusic(EMusic.ThemeMusic);
                            else MusicControllerScript.instance.PlayMusic(EMusic.MapMusic);
                        }
                    } else {
                        if (SaveDataScript.instance.HasSeenIntro()) {
                            SaveDataScript.instance.LoadLevelNumber(requestedLevel,true);
                            waitingForLoad = true;
                        } else {
                            SaveDataScript.instance.LoadMap();
                            waitingForLoad = true;
                        }
                    }
                }
                // Escape quits only while the title panel is fully open, not while it is opening
                // or closing.
                if (Input.GetKeyDown(KeyCode.Escape) && titlescreenPanelScript.GetPanelState() == PanelScript.EState.Open) Application.Quit();
                break;
            case EGameState.Options:
                if (AllPanelsClosed()) {
                    optionsPanelScript.Open();
                }
                break;
            case EGameState.Map:
                if (AllPanelsClosed()) {
                    // Map is entered either with the map scene already present (waitingForLoad was
                    // set to true on entry, so the panel opens at once) or after fading to opaque,
                    // which starts a map load and waits for CharacterWorldScript.
                    if (waitingForLoad || fadePanelScript.state == FadePanelScript.EState.On) {
                        if (waitingForLoad) {
                            if (CharacterWorldScript.instance != null) {
                                MusicControllerScript.instance.PlayMusic(EMusic.MapMusic);
                                mapPanelScript.Open();
                                fadePanelScript.SetState(FadePanelScript.EState.FadeOff);
                            }
                        } else {
                            SaveDataScript.instance.LoadMap();
                            waitingForLoad = true;
                        }
                    }
                }
                break;
            case EGameState.LevelEnd:
                if (AllPanelsClosed()) {
                    levelEndPanelScript.Open();
                }
                break;
            case EGameState.Normal:
                if (AllPanelsClosed()) {
                    ingamePanelScript.Open();
                }
                break;
        }
    }

    /// <summary>
    /// ExitState must run first so the old panel begins closing. Update then waits for
    /// AllPanelsClosed before opening the new state's panel, so panels never overlap. LevelEnd has
    /// no entry work because Update opens its panel.
    /// </summary>
    private void SetState(EGameState newState) {
        ExitState();
        switch (newState) {
            case EGameState.Loading:
                // Loading makes the fade panel fully opaque at once, so its Update branch can act
                // on the next frame.
                requestedLevel = SaveDataScript.instance.GetStartupLevel();
                fadePanelScript.SetState(FadePanelScript.EState.On);
                break;
            case EGameState.Title:
                // Clearing waitingForLoad makes the Title branch start a fresh load once the
                // fade-on reaches On.
                waitingForLoad = false;
                fadePanelScript.SetState(FadePanelScript.EState.FadeOn);
                Time.timeScale = 1f;
                break;
            case EGameState.Normal:
                MusicControllerScript.instance.PlayMusic(EMusic.ThemeMusic);
                Time.timeScale = 1f;
                break;
            case EGameState.Options:
                // Options pauses gameplay; leaving Options through ExitState sets the time scale
                // back to 1.
                Time.timeScale = 0;
                break;
            case EGameState.Map:
                if (CharacterWorldScript.instance == null) {
                    fadePanelScript.SetState(FadePanelScript.EState.FadeOn);
                    waitingForLoad = false;
                }
                else {
                    waitingForLoad = true;
                }
                break;
        }

        state = newState;
    }

    /// <summary>
    /// Loading has no panel to close, so leaving it does nothing.
    /// </summary>
    private void ExitState() {
        switch (state) {
            case EGameState.Title:
                titlescreenPanelScript.Close();
                Time.timeScale = 1f;
                break;
            case EGameState.Normal:
                ingamePanelScript.Close();
                Time.timeScale = 1f;
                break;
            case EGameState.Options:
                optionsPanelScript.Close();
                Time.timeScale = 1f;
                break;
            case EGameState.LevelEnd:
                levelEndPanelScript.Close();
                Time.timeScale = 1f;
                break;
            case EGameState.Map:
                mapPanelScript.Close();
                Time.timeScale = 1f;
                break;
        }
    }

    /// <summary>
    /// The fade panel is not included; callers that need it check it separately.
    /// </summary>
    public bool AllPanelsClosed() {
        return titlescreenPanelScript.GetState() == PanelScript.EState.Closed
            && ingamePanelScript.GetState() == PanelScript.EState.Closed
            && optionsPanelScript.GetState() == OptionsPanelScript.EState.Closed
            && levelEndPanelScript.GetState() == LevelEndPanelScript.EState.Closed
            && mapPanelScript.GetState() == PanelScript.EState.Closed;
    }

	public void GameFinished() {
        if (state == EGameState.Normal) {
            SetState(EGameState.LevelEnd);
        }
	}

    /// <summary>
    /// Only counts while playing. For example, achievements {true, false, true} give 2 stars. The
    /// save is updated only when this beats the stars already stored for the level, but the score
    /// is submitted on every completion when a score controller exists.
    /// </summary>
    public void LevelComplete(WorldScript world) {
        if (state == EGameState.Normal) {
            bool[] achievements = world.GetAchievements();
            int numberOfStarsObtained = 0;
            foreach (bool achieved in achievements) if (achieved) numberOfStarsObtained++;

            //Mark the game as won once so we can always open at least the first level
            if (numberOfStarsObtained > 0) SaveDataScript.instance.SetStartupLevel(0);

            //Update the saved level and rate, and submit the score to the leaderboard
            if (numberOfStarsObtained > SaveDataScript.instance.GetStarsForLevel(WorldScript.instance.levelNumber)) {
                SaveDataScript.instance.SetLevelToPresent(WorldScript.instance.levelNumber);
                SaveDataScript.instance.SetStarsForLevel(WorldScript.instance.levelNumber, numberOfStarsObtained);
                SaveDataScript.instance.Save();
            }

            globalScore = SaveDataScript.instance.GetIQubeRating();
            ScoreControllerScript scoreController = ScoreControllerScript.instance;
            if (scoreController) scoreController.SubmitScore(globalScore);

            SetState(EGameState.LevelEnd);
        }
    }

    public void StartNextLevel() {
        // Setting requestedLevel after SetState works because Title's entry does not read it, and
        // the load happens in a later Update.
        SetState(EGameState.Title);
        requestedLevel = WorldScript.instance.levelNumber + 1;
    }

    public void OpenMap() {
        SetState(EGameState.Map);
    }

    public void MapRequestLevel(int level) {
        isLevelRetriedAfterFail = false;
        requestedLevel = level;
        SetState(EGameState.Title);
    }

    /// <summary>
    /// Only acts from Title. If a level world is loaded, play begins; otherwise the map scene is
    /// loaded, and the state moves to Map.
    /// </summary>
    public void StartGame() {
        if (state == EGameState.Title) {
            //Increment number of plays this session and play sound
            numberOfPlaysThisSession++;
			SFXControllerScript.instance.PlaySound(ESound.Click);
			if (WorldScript.instance != null) {
                SetState(EGameState.Normal);
            } else {
                SetState(EGameState.Map);
            }
        }
    }

	public void ResetLevel() {
		//Reset the world first, as a load does, so the starting cubes take move indices from its new count
		WorldScript world = FindObjectOfType<WorldScript>();
		world.Reset();

		//Reset all grids
		GridScript[] allGrids = FindObjectsOfType<GridScript>();
		foreach (GridScript grid in allGrids) {
			grid.Reset();
		}

		//Reset the camera
		CameraScript cameraScript = FindObjectOfType<CameraScript>();
		cameraScript.Reset();

		//Reset all objects
		TileObjectScript[] allObjs = FindObjectsOfType<TileObjectScript>();
		foreach (TileObjectScript obj in allObjs) {
			obj.Reset();
		}
	}

	public void Retry() {
        // A failed level marks the retry so other code can read isLevelRetriedAfterFail; the same
        // level is then reloaded through Title.
        isLevelRetriedAfterFail = !WorldScript.instance.LevelSuccess();
        requestedLevel = WorldScript.instance.levelNumber;
        SetState(EGameState.Title);
	}

	public void OpenStickerBook() {
	    SFXControllerScript.instance.PlaySound(ESound.Click);
		// Loads the scene directly, with no state change or panel closing.
		SceneManager.LoadScene("CharacterScene");
	}

	public void OpenOptions() {
        SetState(EGameState.Options);
	}

	public void RestartGame() {
        SetState(EGameState.Loading);
	}

    public void ResumeGame() {
        SetState(EGameState.Normal);
    }

	public bool IsPaused() {
        // Also true for any non-Off fade state, so gameplay counts as paused during fades and
        // while the fade panel is opaque.
        return state == EGameState.Title || state == EGameState.Options || state == EGameState.LevelEnd || Time.timeScale == 0f || fadePanelScript.state != FadePanelScript.EState.Off;
	}

	public bool ShouldCharacterEffectsAndAudioPlay() {
        return state != EGameState.Options && Time.timeScale != 0;
	}

	public bool ShouldLevelSoundsPlay() {
		return state == EGameState.Normal || state == EGameState.Title;
	}

	public void RotateCamera() {
		CameraScript cameraScript = Camera.main.GetComponent<CameraScript>();
		cameraScript.StartRotation();
	}

	public long LastScore() {
		return globalScore;
	}

	void OnBackgroundTextureRender(Material material) {
	}

	/// <summary>
	/// Advances and wraps inside [min, max] and inside the array bounds. For example, with 5
	/// textures, min 1 and max 3, an index of 3 becomes 4, which is above max, so it wraps to 1.
	/// Requires min to be a valid index.
	/// </summary>
	public void CycleBackgroundTexture(int min, int max) {
		currentBackgroundTexture++;
		if (currentBackgroundTexture < min) currentBackgroundTexture = min;
		if (currentBackgroundTexture >= backgroundTextures.Length || currentBackgroundTexture > max) currentBackgroundTexture = min;
        backgroundSprite.sprite2D = backgroundTextures[currentBackgroundTexture];
	}

    public void SetBackgroundForMap() {
        // Random.Range with integer bounds excludes the maximum, so this picks texture 0 or 2 with
        // equal chance. That needs at least three textures.
        backgroundSprite.sprite2D = Random.Range(0, 2) == 0 ? backgroundTextures[0] : backgroundTextures[2];
    }

	/// <summary>
	/// Returns the shared list, which the next call overwrites; callers that keep the result should
	/// copy it, as GetAllActiveCubesInPools does with ToArray.
	/// </summary>
	public List<GameObject> GetAllActiveCubesInPoolsList() {
		allActiveCubes.Clear();
		allActiveCubes.AddRange(instance.cubePool.GetAllActiveObjectsList());
		allActiveCubes.AddRange(instance.stripePool.GetAllActiveObjectsList());
		allActiveCubes.AddRange(instance.bulldozerPool.GetAllActiveObjectsList());
		allActiveCubes.AddRange(instance.bombPool.GetAllActiveObjectsList());
		return allActiveCubes;
	}

    public GameObject[] GetAllActiveCubesInPools() {
        return GetAllActiveCubesInPoolsList().ToArray();
    }

    public EGameState GetState() {
        return state;
    }
}
