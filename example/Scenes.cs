// The host's part of the engine: the build's scenes, each built in code from blank placeholder art
// (named empty materials, textures and sprites, and audio clips with a name and a length), with the
// public fields set as the scene sets them.
using System;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;

/// <summary>
/// Builds every scene in code: Register hands each scene's build method to SceneManager, and the
/// helpers create named placeholder objects, art and audio and fill the public fields the game
/// scripts read.
/// </summary>
public static class Scenes
{
	/// <summary>Three level designs; the build repeats them over the 40 levels of the two islands, 20 an
	/// island as CharacterIslandScript counts them, so that world 2 and the ending can be reached.</summary>
	public const int levelCount = 40;
	/// <summary>
	/// Level n uses designs[(n - 1) % 3], so levels 1, 4, ..., 40 use Level1, levels 2, 5, ..., 38
	/// use Level2 and levels 3, 6, ..., 39 use Level3.
	/// </summary>
	static readonly Action[] designs = { Level1, Level2, Level3 };

	/// <summary>The build order: SaveDataScript.numberOfCommonScenes is 3, and level n is index n + 2.</summary>
	public static void Register()
	{
		// The order of these calls sets the build indices: Splash 0, which Game loads first,
		// Common 1, the map 2, then Level1 to Level40 at 3 to 42.
		SceneManager.AddToBuild("SplashScene", Splash);
		SceneManager.AddToBuild("CommonScene", Common);
		SceneManager.AddToBuild("CharacterScene", Map);
		for (int level = 1; level <= levelCount; level++)
			SceneManager.AddToBuild("Level" + level, designs[(level - 1) % designs.Length]);
	}

	#region Placeholder art

	/// <summary>
	/// The parent is set before the local position, so the position is relative to the parent, or
	/// to the world when parent is null.
	/// </summary>
	static GameObject Obj(string name, Transform parent, Vector3 position, params Type[] types)
	{
		GameObject go = new GameObject(name, types);
		go.transform.parent = parent;
		go.transform.localPosition = position;
		return go;
	}

	static GameObject Obj(string name, Transform parent = null)
	{
		return Obj(name, parent, Vector3.zero);
	}

	/// <summary>
	/// Each slot gets a new material; with more than one slot, each name gets the ECubeSide value
	/// of its index appended, while a single material keeps the name as given.
	/// </summary>
	static Renderer Shape(GameObject go, int materialCount, string materialName)
	{
		Renderer renderer = go.AddComponent<Renderer>();
		renderer.sharedMaterials = new Material[materialCount];
		for (int i = 0; i < materialCount; i++)
			renderer.sharedMaterials[i] = new Material(materialName + (materialCount > 1 ? " " + (ECubeSide)i : ""));
		return renderer;
	}

	/// <summary>
	/// Clips last half a second unless a length is given.
	/// </summary>
	static AudioClip Clip(string name, float length = 0.5f)
	{
		return new AudioClip(name, length);
	}

	/// <summary>
	/// Names run from "name 0" to "name count-1"; Textures names its entries the same way.
	/// </summary>
	static Sprite[] Sprites(string name, int count)
	{
		Sprite[] sprites = new Sprite[count];
		for (int i = 0; i < count; i++)
			sprites[i] = new Sprite(name + " " + i);
		return sprites;
	}

	static Texture[] Textures(string name, int count)
	{
		Texture[] textures = new Texture[count];
		for (int i = 0; i < count; i++)
			textures[i] = new Texture(name + " " + i);
		return textures;
	}

	static OneShotEffectScript Effect(string name, Transform parent, float duration)
	{
		// The effect is a new child object with a particle system of the given duration, and a
		// OneShotEffectScript added after it.
		GameObject go = Obj(name, parent);
		go.AddComponent<ParticleSystem>().duration = duration;
		return go.AddComponent<OneShotEffectScript>();
	}

	static FadePanelScript Fade(Transform parent)
	{
		GameObject go = Obj("Fade", parent);
		go.AddComponent<UIPanel>();
		return go.AddComponent<FadePanelScript>();
	}

	static UIBarSliderScript Bar(string name, Component panel, UIBarSliderScript.ESide side)
	{
		// Bars are created as children of their panel, and only side is set on them here.
		UIBarSliderScript bar = Obj(name, panel.transform).AddComponent<UIBarSliderScript>();
		bar.side = side;
		return bar;
	}

	static UILabel Label(string name, Component parent, string text = "")
	{
		UILabel label = Obj(name, parent.transform).AddComponent<UILabel>();
		label.text = text;
		return label;
	}

	static T Widget<T>(string name, Component parent) where T : Component
	{
		return Obj(name, parent.transform).AddComponent<T>();
	}

	static UIButton Button(string name, Component parent, string text)
	{
		// The button's text lives on a child label named after the button with " Label" added.
		UIButton button = Widget<UIButton>(name, parent);
		Label(name + " Label", button, text);
		return button;
	}

	#endregion

	#region Splash and common scenes

	static void Splash()
	{
		GameObject splash = Obj("Splash");
		AudioSource jingle = splash.AddComponent<AudioSource>();
		// The jingle lasts 2 s; eight dog frames at 8 frames a second make one second of
		// animation.
		jingle.clip = Clip("splash jingle", 2.0f);
		UI2DSpriteAnimation dog = Widget<UI2DSpriteAnimation>("Dog Animation", splash.transform);
		dog.frames = Sprites("dog", 8);
		dog.framerate = 8;
		SplashSceneScript script = splash.AddComponent<SplashSceneScript>();
		script.dogAnimation = dog;
		script.fadePanel = Fade(splash.transform);
	}

	static void Common()
	{
		// SaveDataScript.Awake reads ScoreControllerScript.instance when it wipes the save.
		Obj("Score Controller").AddComponent<ScoreControllerScript>();
		Obj("Save Data").AddComponent<SaveDataScript>();
		Obj("Flurry Controller").AddComponent<FlurryControllerScript>();

		GameObject sfxObject = Obj("SFX Controller");
		// The sound and music controllers' audio sources are both set not to play on awake.
		sfxObject.AddComponent<AudioSource>().playOnAwake = false;
		SFXControllerScript sfx = sfxObject.AddComponent<SFXControllerScript>();
		sfx.pickup = Clip("pickup");
		sfx.bark = Clip("bark");
		sfx.click = Clip("click", 0.1f);
		sfx.panelSlide = Clip("panel slide");
		// cube and cubeFinish each hold three clips.
		sfx.cube = new AudioClip[] { Clip("cube 1"), Clip("cube 2"), Clip("cube 3") };
		sfx.cubeFinish = new AudioClip[] { Clip("cube finish 1"), Clip("cube finish 2"), Clip("cube finish 3") };
		sfx.bomb = Clip("bomb");
		sfx.bombPulse = Clip("bomb pulse");
		sfx.balldozer = Clip("balldozer");
		sfx.ballDozerExplode = Clip("balldozer explode");
		sfx.match = Clip("match");
		sfx.levelComplete = Clip("level complete", 2.0f);
		sfx.colourFirst = Clip("colour first");
		sfx.colourCountdown = Clip("colour countdown");
		sfx.colourExplode = Clip("colour explode");
		sfx.stripeExplode = Clip("stripe explode");
		sfx.fail = Clip("fail");

		GameObject musicObject = Obj("Music Controller");
		musicObject.AddComponent<AudioSource>().playOnAwake = false;
		MusicControllerScript music = musicObject.AddComponent<MusicControllerScript>();
		music.themeMusic = Clip("theme music", 60.0f);
		music.mapMusic = Clip("map music", 60.0f);
		music.timedLevelMusic = Clip("timed level music", 60.0f);

		GameObject root = Obj("UI Root");
		root.AddComponent<UIRoot>().activeHeight = 1280;
		GameObject uiCamera = Obj("UI Camera", root.transform);
		uiCamera.AddComponent<Camera>();
		uiCamera.AddComponent<UICamera>();
		uiCamera.AddComponent<ControlMultiTouchScript>();
		// Every panel below is a child of this Screen widget, which sits under the UI root with
		// its camera.
		UIWidget screen = Widget<UIWidget>("Screen", root.transform);
		UI2DSprite background = Widget<UI2DSprite>("Background", screen);

		TitlescreenPanelScript title = Widget<TitlescreenPanelScript>("Titlescreen Panel", screen);
		title.openStaggerTime = 0.1f;
		title.titleBar = Bar("Title Bar", title, UIBarSliderScript.ESide.Top);
		Label("Title", title.titleBar, "Tap to play");
		// startGameButton takes the button's GameObject, not the UIButton component, as do the map
		// panel's three buttons.
		title.startGameButton = Button("Start Button", title.titleBar, "Play").gameObject;
		title.handRoot = Obj("Hand", title.transform);
		title.fruitShakeButton = Button("Other Game Button 1", title.titleBar, "Another game");
		title.moonRushButton = Button("Other Game Button 2", title.titleBar, "Another game");

		IngamePanelScript ingame = Widget<IngamePanelScript>("Ingame Panel", screen);
		ingame.openStaggerTime = 0.1f;
		ingame.statsBar = Bar("Stats Bar", ingame, UIBarSliderScript.ESide.Top);
		ingame.movesIcon = Widget<UISprite>("Moves Icon", ingame.statsBar);
		ingame.moves = Label("Moves", ingame.statsBar);
		ingame.scoreIcon = Widget<UISprite>("Score Icon", ingame.statsBar);
		ingame.score = Label("Score", ingame.statsBar);
		ingame.timeIcon = Widget<UISprite>("Time Icon", ingame.statsBar);
		ingame.time = Label("Time", ingame.statsBar);
		ingame.rotationBar = Bar("Rotation Bar", ingame, UIBarSliderScript.ESide.Bottom);
		Button("Rotate Button", ingame.rotationBar, "Rotate");
		ingame.pauseBar = Bar("Pause Bar", ingame, UIBarSliderScript.ESide.Bottom);
		Button("Pause Button", ingame.pauseBar, "Pause");
		ingame.tutorialBar = Bar("Tutorial Bar", ingame, UIBarSliderScript.ESide.Left);
		ingame.tutorial = Widget<UI2DSprite>("Tutorial", ingame.tutorialBar);
		ingame.tutorialText = Label("Tutorial Text", ingame.tutorialBar);
		ingame.tutorialMoves = Widget<UISprite>("Tutorial Moves", ingame.tutorialBar);
		ingame.tutorialScore = Widget<UISprite>("Tutorial Score", ingame.tutorialBar);
		ingame.tutorialTime = Widget<UISprite>("Tutorial Time", ingame.tutorialBar);
		ingame.tutorialPictureBar = Bar("Tutorial Picture Bar", ingame, UIBarSliderScript.ESide.Right);
		ingame.tutorialSprite = Widget<UI2DSprite>("Tutorial Picture", ingame.tutorialPictureBar);

		OptionsPanelScript options = Widget<OptionsPanelScript>("Options Panel", screen);
		options.dramemexBar = Bar("Links Bar", options, UIBarSliderScript.ESide.Top);
		options.dramemexText = Label("Links Text", options.dramemexBar, "More games and news");
		Button("More Games Button", options.dramemexBar, "More games");
		Button("Facebook Button", options.dramemexBar, "Facebook");
		Button("Twitter Button", options.dramemexBar, "Twitter");
		options.navigationBar = Bar("Navigation Bar", options, UIBarSliderScript.ESide.Left);
		Button("Resume Button", options.navigationBar, "Resume");
		Button("Map Button", options.navigationBar, "Map");
		Button("Restart Button", options.navigationBar, "Restart");
		options.optionsBar = Bar("Options Bar", options, UIBarSliderScript.ESide.Right);
		options.musicButton = Button("Music Button", options.optionsBar, "Music");
		options.sfxButton = Button("Sound Button", options.optionsBar, "Sound");
		options.googlePlayButton = Button("Sign In Button", options.optionsBar, "Sign in or out");
		Button("Delete Button", options.optionsBar, "Delete progress");
		// Only buttons stored in a field can be reached by the panel script; the others here, such
		// as Delete Button, are only created.
		options.wipeSaveButton = Button("Wipe Save Button", options.optionsBar, "Debug: wipe save");
		options.unlockWorldsButton = Button("Unlock Worlds Button", options.optionsBar, "Debug: unlock worlds");
		options.allLevelsCompleteButton = Button("All Levels Button", options.optionsBar, "Debug: all levels complete");
		options.confirmationBar = Bar("Confirmation Bar", options, UIBarSliderScript.ESide.Bottom);
		Label("Confirmation Text", options.confirmationBar, "Delete all progress?");

		MapScreenPanelScript map = Widget<MapScreenPanelScript>("Map Panel", screen);
		map.gameEndPanel = Bar("Game End Bar", map, UIBarSliderScript.ESide.Top);
		Label("Game End Text", map.gameEndPanel, "Every world complete!");
		map.iQubeScore = Label("IQube Score", map.gameEndPanel);
		map.iQubeBar = Bar("IQube Bar", map, UIBarSliderScript.ESide.Bottom);
		map.iQubeScoreMap = Label("IQube Score Map", map.iQubeBar);
		map.shareButton = Button("Share Button", map.iQubeBar, "Share").gameObject;
		map.leaderboardButton = Button("Leaderboard Button", map.iQubeBar, "Leaderboard").gameObject;
		map.achievementButton = Button("Achievements Button", map.iQubeBar, "Achievements").gameObject;
		map.handRoot = Obj("Tip Hand", map.transform);
		// The tip hand sits 40 units above its target.
		map.tipHandOffset = new Vector3(0.0f, 40.0f, 0.0f);

		LevelEndPanelScript levelEnd = Widget<LevelEndPanelScript>("Level End Panel", screen);
		levelEnd.mainBar = Bar("Level End Bar", levelEnd, UIBarSliderScript.ESide.Top);
		levelEnd.cubeWhite = new Sprite("cube white");
		levelEnd.cubeGreen = new Sprite("cube green");
		levelEnd.cubeRed = new Sprite("cube red");
		levelEnd.titleText = Label("Level End Title", levelEnd.mainBar);
		levelEnd.movesIcon = Widget<UISprite>("Moves Icon", levelEnd.mainBar);
		levelEnd.moves = Label("Moves", levelEnd.mainBar);
		levelEnd.movesCube = Widget<UI2DSprite>("Moves Cube", levelEnd.mainBar);
		levelEnd.timeIcon = Widget<UISprite>("Time Icon", levelEnd.mainBar);
		levelEnd.time = Label("Time", levelEnd.mainBar);
		levelEnd.timeCube = Widget<UI2DSprite>("Time Cube", levelEnd.mainBar);
		levelEnd.scoreIcon = Widget<UISprite>("Score Icon", levelEnd.mainBar);
		levelEnd.score = Label("Score", levelEnd.mainBar);
		levelEnd.scoreCube = Widget<UI2DSprite>("Score Cube", levelEnd.mainBar);
		Button("Next Button", levelEnd.mainBar, "Next");
		Button("Restart Button", levelEnd.mainBar, "Restart");

		AlertPanelScript alert = Widget<AlertPanelScript>("Alert Panel", screen);
		alert.alertBar = Bar("Alert Bar", alert, UIBarSliderScript.ESide.Top);
		alert.titleText = Label("Alert Title", alert.alertBar);
		alert.messageText = Label("Alert Message", alert.alertBar);
		Button("Confirm Button", alert.alertBar, "OK");
		Button("Cancel Button", alert.alertBar, "Cancel");

		CheatPanelScript cheat = Widget<CheatPanelScript>("Cheat Panel", screen);
		cheat.cheatBar = Bar("Cheat Bar", cheat, UIBarSliderScript.ESide.Top);
		Label("Cheat Text", cheat.cheatBar, "Cheats");

		GameObject ad = Obj("Ad Panel", screen.transform);
		// The ad panel starts fully transparent at alpha 0.
		ad.AddComponent<UIPanel>().alpha = 0.0f;
		DramemexAdPanelScript adPanel = ad.AddComponent<DramemexAdPanelScript>();
		adPanel.adSprite = Widget<UI2DSprite>("Ad", ad.transform);

		FadePanelScript fade = Fade(screen.transform);

		// Prefabs sit under an inactive parent, so only their clones wake.
		Transform prefabs = Obj("Prefabs").transform;
		prefabs.gameObject.SetActive(false);
		GameObject game = Obj("Game Controller");
		GameControllerScript controller = game.AddComponent<GameControllerScript>();
		controller.titlescreenPanelScript = title;
		controller.ingamePanelScript = ingame;
		controller.optionsPanelScript = options;
		controller.mapPanelScript = map;
		controller.levelEndPanelScript = levelEnd;
		controller.fadePanelScript = fade;
		// Pool sizes: 48 plain cubes, 8 each of stripes, bulldozers and bombs, 64 debris pieces
		// and 8 explosions; each prefab sits under the inactive Prefabs object.
		controller.cubePool = Pool("Cube Pool", CubePrefab("Cube", prefabs), 48);
		controller.stripePool = Pool("Stripe Pool", CubePrefab("Stripe", prefabs), 8);
		controller.bulldozerPool = Pool("Bulldozer Pool", CubePrefab("Bulldozer", prefabs), 8);
		controller.bombPool = Pool("Bomb Pool", CubePrefab("Bomb", prefabs), 8);
		GameObject debris = Obj("Cube Debris", prefabs);
		// Rigidbody gravity is off, and the debris script is given its own gravity of 20 downward
		// on y.
		debris.AddComponent<Rigidbody>().useGravity = false;
		debris.AddComponent<CubeDebrisScript>().gravity = new Vector3(0.0f, -20.0f, 0.0f);
		// Each debris piece is a six-material shape scaled to 0.3 on every axis.
		Shape(Obj("Piece", debris.transform), 6, "Debris").transform.localScale = new Vector3(0.3f, 0.3f, 0.3f);
		controller.cubeDebrisPool = Pool("Cube Debris Pool", debris, 64);
		controller.explosionPool = Pool("Explosion Pool", Effect("Explosion", prefabs, 0.5f).gameObject, 8);
		controller.backgroundSprite = background;
		controller.backgroundTextures = Sprites("background", 8);
		controller.grassTexturesForWorld = Textures("grass", 2);
		controller.mudTexturesForWorld = Textures("mud", 2);
		controller.paintTextures = Textures("paint splat", 3);
		controller.cellSurfaceMaterial = new Material("Cell Surface");
		controller.cellDecalMaterial = new Material("Cell Decal");
		OneShotEffectScript skid = Effect("Snow Skid", prefabs, 0.3f);
		// The skid effect is handed to the controller as a GameObject rather than pooled, and is
		// marked to destroy itself when finished.
		skid.destroyOnFinish = true;
		controller.snowSkidEffect = skid.gameObject;
	}

	static GameObject CubePrefab(string name, Transform prefabs)
	{
		// Every cube prefab gets a box collider, six materials named after the cube sides and a
		// CubeScript.
		GameObject cube = Obj(name, prefabs);
		cube.AddComponent<BoxCollider>();
		Shape(cube, 6, name);
		cube.AddComponent<CubeScript>();
		return cube;
	}

	static ObjectPoolScript Pool(string name, GameObject prefab, int size)
	{
		ObjectPoolScript pool = Obj(name).AddComponent<ObjectPoolScript>();
		pool.objectPrefab = prefab;
		pool.size = size;
		return pool;
	}

	#endregion

	#region Map scene

	static Animator Animated(GameObject go, AnimatorController controller)
	{
		Animator animator = go.AddComponent<Animator>();
		animator.controller = controller;
		return animator;
	}

	static void Map()
	{
		// The camera at (0, 12, -12) looks along (0, -12, 12), 45 degrees down toward island 1 at
		// the origin.
		GameObject cameraObject = Obj("Map Camera", null, new Vector3(0.0f, 12.0f, -12.0f));
		// Tagged MainCamera so Camera.main, which Show reads, finds it.
		cameraObject.tag = "MainCamera";
		cameraObject.transform.rotation = Quaternion.LookRotation(new Vector3(0.0f, -12.0f, 12.0f));
		cameraObject.AddComponent<Camera>().orthographicSize = 8.0f;
		cameraObject.AddComponent<IslandCameraScript>();

		GameObject player = Obj("Player");
		Shape(player, 1, "Player");
		player.AddComponent<MapPlayerScript>();

		Transform prefabs = Obj("Map Prefabs").transform;
		prefabs.gameObject.SetActive(false);
		GameObject map = Obj("Map");
		CharacterWorldScript world = map.AddComponent<CharacterWorldScript>();
		// Island 1 holds levels 1 to 20 at the origin and island 2 levels 21 to 40 at z 21.5;
		// levelCount - 20 gives island 2 its 20.
		Island(map.transform, 1, 1, Vector3.zero, 20);
		Island(map.transform, 2, 21, new Vector3(0.0f, 0.0f, 21.5f), levelCount - 20);

		OneShotEffectScript awaken = Effect("Awaken Effect", prefabs, 1.0f);
		awaken.destroyOnFinish = true;
		world.awakenEffectPrefab = awaken.gameObject;

		world.introCutscene = Obj("Intro Cutscene");
		// Idle waits for the PlayIntro trigger; Intro then lasts 3 s and moves on to Finished
		// without a trigger.
		Animated(Obj("Intro Rig", world.introCutscene.transform), new AnimatorController()
			.AddState("Idle", 1.0f, true).AddState("Intro", 3.0f).AddState("Finished", 1.0f, true)
			.AddTransition("Idle", "Intro", "PlayIntro").AddTransition("Intro", "Finished"));
		world.introCamera = Obj("Intro Camera Node", world.introCutscene.transform, new Vector3(0.0f, 8.0f, 10.0f));
		world.introCameraTarget = Obj("Intro Camera Target", world.introCutscene.transform);

		// The outro sits at z 32, past island 2 at z 21.5.
		world.outroCutscene = Obj("Outro Cutscene", null, new Vector3(0.0f, 0.0f, 32.0f));
		Animated(Obj("Outro Rig", world.outroCutscene.transform), new AnimatorController()
			.AddState("outro", 3.0f).AddState("outro idle", 1.0f, true).AddTransition("outro", "outro idle"));
		world.outroCameraTarget = Obj("Outro Camera Target", world.outroCutscene.transform);
		world.dropAudio = Clip("cluster drop", 1.0f);
	}

	static void Island(Transform map, int worldNumber, int firstLevel, Vector3 position, int levels)
	{
		GameObject islandObject = Obj("Island " + worldNumber, map, position);
		CharacterIslandScript island = islandObject.AddComponent<CharacterIslandScript>();
		island.worldNumber = worldNumber;
		island.firstLevel = firstLevel;

		// The ground box is 20 by 1 by 20, centred at y -0.5, so its top is at y 0.
		Obj("Ground", islandObject.transform, new Vector3(0.0f, -0.5f, 0.0f)).AddComponent<BoxCollider>().size = new Vector3(20.0f, 1.0f, 20.0f);

		// Three cubes a level, one row of three per level from the bottom up.
		island.character = Obj("Character " + worldNumber, islandObject.transform, new Vector3(0.0f, 0.0f, 7.0f));
		// The character moves from idle to unlockworld on the Unlock trigger.
		Animated(island.character, new AnimatorController()
			.AddState("idle", 2.0f, true).AddState("unlockworld", 1.5f, true).AddTransition("idle", "unlockworld", "Unlock"));
		for (int level = 0; level < levels; level++)
		{
			// A level's cubes sit at x -1, 0 and 1 and rise 0.1 per cube: level 0, cube 2 lands at
			// (1, 1.2, 0), and level 5, cube 0 at (-1, 6, 0).
			for (int i = 0; i < 3; i++)
				Shape(Obj("World " + worldNumber + " Cube " + level + "-" + i, island.character.transform, new Vector3(i - 1.0f, 1.0f + level + i * 0.1f, 0.0f)), 1, "Character Cube");
		}
		// The cube source is given the character built just above as the object it replicates.
		island.cubeSource = Obj("Cube Source", islandObject.transform).AddComponent<ReplicateAndFlattenObjectScript>();
		island.cubeSource.objectToReplicate = island.character;

		island.bridge = Obj("Bridge", islandObject.transform, new Vector3(0.0f, 0.0f, 10.0f));
		Animated(island.bridge, new AnimatorController()
			.AddState("Take 001", 1.0f).AddState("idle", 1.0f, true));
		island.unlockEffect = Obj("Unlock Effect", islandObject.transform, new Vector3(0.0f, 0.0f, 6.0f), typeof(ParticleSystem));

		for (int level = 0; level < levels; level++)
		{
			// Rows of four from the front of the island back toward its character.
			GameObject clusterObject = Obj("Level " + (firstLevel + level), islandObject.transform, new Vector3((level % 4) * 2.0f - 3.0f, 0.0f, (level / 4) * 2.5f - 8.0f));
			clusterObject.AddComponent<Rigidbody>();
			BoxCollider box = clusterObject.AddComponent<BoxCollider>();
			// The click box spans y 0 to 0.5 and is 1.5 by 1.5 across.
			box.center = new Vector3(0.0f, 0.25f, 0.0f);
			box.size = new Vector3(1.5f, 0.5f, 1.5f);
			LevelClusterScript cluster = clusterObject.AddComponent<LevelClusterScript>();
			// levelIndex counts from 0 within the island; Show adds firstLevel to get the level
			// number.
			cluster.levelIndex = level;
			cluster.levelNumberContainer = Obj("Number", clusterObject.transform, new Vector3(0.0f, 2.0f, 0.0f));
			cluster.levelNumberText = cluster.levelNumberContainer.AddComponent<Text>();
			cluster.levelMarker = Obj("Marker", clusterObject.transform);
			Shape(cluster.levelMarker, 1, "Marker");
			cluster.markerLockedMaterial = new Material("Marker Locked");
			cluster.markerUnlockedMaterial = new Material("Marker Unlocked");
			cluster.markerPressedMaterial = new Material("Marker Pressed");
		}
	}

	#endregion

	#region Level scenes

	static WorldScript World(EGameRequirement requirement)
	{
		WorldScript world = Obj("World").AddComponent<WorldScript>();
		world.gameRequirement = requirement;
		// The level camera stands at (10, 12, -10) with orthographic size 6 and is tagged
		// MainCamera for Camera.main; no rotation is set here.
		GameObject cameraObject = Obj("Main Camera", null, new Vector3(10.0f, 12.0f, -10.0f));
		cameraObject.tag = "MainCamera";
		cameraObject.AddComponent<Camera>().orthographicSize = 6.0f;
		cameraObject.AddComponent<CameraScript>();
		return world;
	}

	public static GridScript Grid(string name, Vector3 position, int width, int depth)
	{
		GameObject gridObject = Obj(name, null, position);
		BoxCollider box = gridObject.AddComponent<BoxCollider>();
		// Cells sit at whole positions 0 to width - 1, so a width of 4 gives centre x 1.5 and size
		// 4, covering -0.5 to 3.5; the slab is 0.1 thick with its top at y 0.
		box.center = new Vector3((width - 1) * 0.5f, -0.05f, (depth - 1) * 0.5f);
		box.size = new Vector3(width, 0.1f, depth);
		GridScript grid = gridObject.AddComponent<GridScript>();
		// Cells are made with x outer and z inner and are the grid's only children, so cell (x, z)
		// is child x * depth + z, which CellAt relies on.
		for (int x = 0; x < width; x++)
		{
			for (int z = 0; z < depth; z++)
			{
				GameObject cellObject = Obj("Cell " + x + "," + z, gridObject.transform, new Vector3(x, 0.0f, z));
				Shape(cellObject, 1, "Cell Surface");
				CellScript cell = cellObject.AddComponent<CellScript>();
				cell.decal = Obj("Decal", cellObject.transform);
				Shape(cell.decal, 1, "Decal");
				// The decal, special explosion and score text all start inactive.
				cell.decal.SetActive(false);
				cell.editorCube = Obj("Editor Cube", cellObject.transform);
				Shape(cell.editorCube, 1, "Editor Cube");
				cell.specialExplosion = Effect("Special Explosion", cellObject.transform, 0.5f).gameObject;
				cell.specialExplosion.SetActive(false);
				GameObject scoreObject = Obj("Score Text", cellObject.transform, new Vector3(0.0f, 1.5f, 0.0f));
				cell.score = scoreObject.AddComponent<ScoreTextScript>();
				cell.score.movement = 1.0f;
				cell.score.scoreText = Obj("Text", scoreObject.transform).AddComponent<Text>();
				scoreObject.SetActive(false);
			}
		}
		return grid;
	}

	/// <summary>A cube of one colour on all faces on the cell.</summary>
	static CellScript Cube(GridScript grid, int x, int z, ECellPrimaryColour colour)
	{
		CellScript cell = CellAt(grid, x, z);
		cell.type = ECellType.Cube;
		cell.multiColoured = false;
		cell.primaryColour = colour;
		return cell;
	}

	static CellScript CellAt(GridScript grid, int x, int z)
	{
		// In a 4 by 4 grid, cell (3, 0) is child 3 * 4 + 0 = 12; x and z must lie inside the grid.
		return grid.transform.GetChild(x * Depth(grid) + z).GetComponent<CellScript>();
	}

	static int Depth(GridScript grid)
	{
		// Depth is read back from the collider's z size, which Grid sets to the depth.
		return Mathf.RoundToInt(grid.GetComponent<BoxCollider>().size.z);
	}

	/// <summary>Level 1: one grid and a Moves goal; three red cubes, one roll from a line.</summary>
	static void Level1()
	{
		WorldScript world = World(EGameRequirement.Moves);
		// The Moves goal allows 10 moves.
		world.maxNumberOfMoves = 10;
		GridScript grid = Grid("Grid", Vector3.zero, 4, 4);
		Cube(grid, 0, 0, ECellPrimaryColour.Red);
		Cube(grid, 1, 0, ECellPrimaryColour.Red);
		Cube(grid, 3, 0, ECellPrimaryColour.Red);

		// The flowers stand on cell (2, 0), the gap between the red cubes at x 1 and x 3, with a
		// trigger collider.
		GameObject flowers = Obj("Flowers", null, new Vector3(2.0f, 0.5f, 0.0f));
		flowers.AddComponent<BoxCollider>().isTrigger = true;
		// Wobble can be reached from any state through its trigger and returns to Default; Open
		// needs its own trigger from Default.
		Animated(flowers, new AnimatorController()
			.AddState("Default", 1.0f, true).AddState("Open", 1.0f).AddState("Wobble", 0.5f)
			.AddTransition("Default", "Open", "Open").AddTransition("Any", "Wobble", "Wobble").AddTransition("Wobble", "Default"));
		flowers.AddComponent<ScenicScript>();

		GameObject tile = Obj("Hedge");
		Shape(Obj("Hedge Mesh", tile.transform), 1, "Hedge");
		// The inactive hedge is the pool's prefab; three are pooled and tiled along x, 4 units
		// apart, starting from (-6, -1, 6).
		tile.SetActive(false);
		ObjectPoolScript tilePool = Obj("Hedge Pool").AddComponent<ObjectPoolScript>();
		tilePool.objectPrefab = tile;
		tilePool.size = 3;
		TileObjectScript hedges = Obj("Hedges", null, new Vector3(-6.0f, -1.0f, 6.0f)).AddComponent<TileObjectScript>();
		hedges.tileObjectInX = true;
		hedges.objectPool = tilePool;
		hedges.tileOffset = new Vector3(4.0f, 0.0f, 0.0f);
	}

	/// <summary>Level 2: two grids touching edge to edge and a Score goal; left 2,0 rolled front makes a
	/// four across the seam and a stripe, which the right grid's cubes then line up with and set off.
	/// Rolled left instead, it matches three and a new cube drops.</summary>
	static void Level2()
	{
		WorldScript world = World(EGameRequirement.Score);
		// The Score goal needs 30 points, with the score tutorial.
		world.minimumScore = 30;
		world.tutorial = WorldScript.ETutorial.Score;
		GridScript left = Grid("Grid Left", Vector3.zero, 3, 3);
		// The right grid starts at x 3, just after the left grid's cells at 0 to 2, so its cells
		// run from 3 to 5.
		GridScript right = Grid("Grid Right", new Vector3(3.0f, 0.0f, 0.0f), 3, 3);
		Cube(left, 2, 0, ECellPrimaryColour.Blue);
		Cube(left, 0, 1, ECellPrimaryColour.Blue);
		Cube(left, 1, 1, ECellPrimaryColour.Blue);
		Cube(right, 0, 1, ECellPrimaryColour.Blue);
		Cube(right, 1, 0, ECellPrimaryColour.Blue);
		Cube(right, 2, 1, ECellPrimaryColour.Blue);
	}

	/// <summary>Level 3: two grids 1.41 apart in height, joined through remote cells, and a Time goal,
	/// with ice, paint and an invalid cell; the upper green slides over the ice onto the paint, then
	/// rolls left into line with the two lower greens.</summary>
	static void Level3()
	{
		WorldScript world = World(EGameRequirement.Time);
		// The Time goal allows 60 s.
		world.maximumTime = 60.0f;
		GridScript upper = Grid("Grid Upper", Vector3.zero, 4, 4);
		// With its origin at (-5, -1.41, 1), the lower grid's greens at cells (3, 1) and (3, 2)
		// lie at world (-2, -1.41, 2) and (-2, -1.41, 3).
		GridScript lower = Grid("Grid Lower", new Vector3(-5.0f, -1.41f, 1.0f), 4, 4);
		// On the upper grid's row z 0, the paint at x 0 and the ice at x 1 and 2 lie between the
		// grid's edge and the green cube at x 3.
		CellAt(upper, 1, 0).behaviour = ECellBehaviour.Ice;
		CellAt(upper, 2, 0).behaviour = ECellBehaviour.Ice;
		CellAt(upper, 0, 0).behaviour = ECellBehaviour.RedPaint;
		CellAt(upper, 0, 3).behaviour = ECellBehaviour.Invalid;
		Cube(upper, 3, 0, ECellPrimaryColour.Green);
		Cube(lower, 3, 1, ECellPrimaryColour.Green);
		Cube(lower, 3, 2, ECellPrimaryColour.Green);
	}

	#endregion
}
