using UnityEngine;
using UnityEngine.UI;
using Xunit;

/// <summary>
/// The small components a scene places on its objects, each made on a GameObject with its fields set
/// as a scene sets them and run by the frame loop.
/// </summary>
public class ComponentTests : EngineTest
{
	static Camera MainCamera()
	{
		// Tagged MainCamera, the tag Unity's Camera.main looks up; tests that depend on what the
		// camera can see create it first.
		Camera camera = Make<Camera>("Main Camera");
		camera.tag = "MainCamera";
		return camera;
	}

	static GameObject Child(string name, Transform parent, Vector3 localPosition)
	{
		GameObject child = new GameObject(name);
		// The parent is set before the local position, so the given position is relative to the
		// parent, whatever the parent's own transform is.
		child.transform.parent = parent;
		child.transform.localPosition = localPosition;
		return child;
	}

	static ObjectPoolScript Pool(GameObject prefab, int size)
	{
		// The prefab is deactivated before the pool is built, so its own components never run as a
		// live object; only the pool's copies do.
		prefab.SetActive(false);
		return Make<ObjectPoolScript>("Pool", p => { p.objectPrefab = prefab; p.size = size; });
	}

	[Fact]
	public void AutoLayoutLaysTheRowOutAgainWhenAChildIsHidden()
	{
		AutoLayoutScript row = Make<AutoLayoutScript>("Row", r =>
		{
			for (int i = 0; i < 3; i++)
				Child("Item " + i, r.transform, new Vector3(i * 2.0f - 2.0f, 0.0f, 0.0f));
		});
		Frames(1);
		row.transform.GetChild(1).gameObject.SetActive(false);
		// The children start at x = -2, 0 and 2 (i * 2 - 2). With the middle one hidden, the test
		// expects the remaining two to be re-centred with the same spacing of 2, at -1 and +1,
		// rather than left where they were.
		Frames(1);
		Assert.Equal(-1.0f, row.transform.GetChild(0).localPosition.x, 3);
		Assert.Equal(1.0f, row.transform.GetChild(2).localPosition.x, 3);
	}

	[Fact]
	public void ModulateScalePulsesUpAndDownInStep()
	{
		ModulateScaleScript a = Make<ModulateScaleScript>("A", m => { m.maxScale = new Vector3(2, 2, 2); m.duration = 0.5f; });
		ModulateScaleScript b = Make<ModulateScaleScript>("B", m => { m.maxScale = new Vector3(2, 2, 2); m.duration = 0.5f; });
		bool rose = false, fell = false;
		float last = 0.0f;
		// 90 frames at 1/60 s is 1.5 s, or three durations of 0.5 s. In that time each pulse must
		// both grow and shrink, and the two must stay within 0.1 of each other.
		for (int i = 0; i < 90; i++)
		{
			Frames(1);
			Assert.InRange(System.Math.Abs(a.transform.localScale.x - b.transform.localScale.x), 0.0f, 0.1f);
			float now = a.transform.localScale.x;
			// last starts at 0 while the scale never drops below 1, so the rise on the first frame
			// is not counted, which is what i > 0 does.
			rose |= now > last + 0.001f && i > 0;
			fell |= now < last - 0.001f;
			Assert.InRange(now, 1.0f, 2.0f);
			last = now;
		}
		Assert.True(rose && fell);
	}

	[Fact]
	public void MatchTransformCopiesTheLocalTransform()
	{
		Transform source = new GameObject("Source").transform;
		MatchTransformScript copy = Make<MatchTransformScript>("Copy", m => { m.match = source; m.matchPosition = m.matchRotation = m.matchScale = true; });
		// The source changes only after the copy exists, so the values must be carried over by the
		// copy's per-frame update, not by its setup.
		source.localPosition = new Vector3(1, 2, 3);
		source.localRotation = Quaternion.AngleAxis(30.0f, Vector3.up);
		source.localScale = new Vector3(2, 2, 2);
		Frames(1);
		Assert.Equal(source.localPosition, copy.transform.localPosition);
		Assert.Equal(source.localRotation, copy.transform.localRotation);
		Assert.Equal(source.localScale, copy.transform.localScale);
	}

	[Fact]
	public void ResetTransformRestoresTheSavedTransform()
	{
		// The position given in setup is the one the script keeps when it wakes. Reset is then
		// called directly, with no frame, and must undo both the later move and the scale of 3.
		ResetTransformScript reset = Make<ResetTransformScript>("Thing", r => r.transform.localPosition = new Vector3(1, 0, 0));
		reset.transform.localPosition = new Vector3(5, 5, 5);
		reset.transform.localScale = new Vector3(3, 3, 3);
		reset.Reset();
		Assert.Equal(new Vector3(1, 0, 0), reset.transform.localPosition);
		Assert.Equal(Vector3.one, reset.transform.localScale);
	}

	[Fact]
	public void FaceObjectTurnsTowardItsTarget()
	{
		GameObject target = new GameObject("Target");
		target.transform.position = new Vector3(5, 0, 0);
		FaceObjectScript face = Make<FaceObjectScript>("Face", f => f.faceObject = target);
		Frames(1);
		// The target is at (5, 0, 0) and the facing object is at the origin, so facing the target
		// means forward is exactly +x.
		Assert.Equal(Vector3.right, face.transform.forward);
	}

	[Fact]
	public void TheMapCameraStaysOverWhereItsTargetWasOnceTheTargetIsCleared()
	{
		IslandCameraScript camera = Make<IslandCameraScript>("Map Camera", c => { c.gameObject.AddComponent<Camera>(); c.transform.position = new Vector3(0, 10, -10); });
		GameObject player = new GameObject("Player");
		player.transform.position = new Vector3(2, 0, 0);
		camera.SetTarget(player, true);
		Frames(1);
		player.transform.position = new Vector3(3, 0, 0);
		Frames(120);
		camera.SetTarget(null);
		Frames(120);
		// Once the target is cleared the camera holds still: the expected point keeps its own
		// height of 10 and depth of -10, and takes x = 3 from where the target last was.
		Assert.True(Vector3.Distance(new Vector3(3, 10, -10), camera.transform.position) < 0.01f);
	}

	[Fact]
	public void RandomPositionKeepsTheOffsetWithinItsRange()
	{
		bool anyMoved = false;
		for (int i = 0; i < 20; i++)
		{
			// Each try uses a new object at (10, 10, 0) with range (1, 2). The test expects x
			// within 1 and y within 2 of the start, and at least one of the 20 objects to have
			// moved.
			RandomPositionScript moved = Make<RandomPositionScript>("Moved", r => { r.randomOffsetRange = new Vector2(1, 2); r.transform.position = new Vector3(10, 10, 0); });
			Frames(1);
			Assert.InRange(moved.transform.position.x, 9.0f, 11.0f);
			Assert.InRange(moved.transform.position.y, 8.0f, 12.0f);
			anyMoved |= moved.transform.position != new Vector3(10, 10, 0);
		}
		Assert.True(anyMoved);
	}

	[Fact]
	public void TilesAreLaidWhileTheLastIsVisibleAndTheOldestIsReused()
	{
		MainCamera();
		GameObject tile = new GameObject("Tile");
		Child("Mesh", tile.transform, Vector3.zero).AddComponent<Renderer>();
		ObjectPoolScript pool = Pool(tile, 2);
		TileObjectScript tiles = Make<TileObjectScript>("Tiles", t => { t.tileObjectInX = true; t.objectPool = pool; t.tileOffset = new Vector3(2, 0, 0); t.transform.position = new Vector3(-2, 0, 5); });
		Frames(1);
		GameObject first = pool.GetAllActiveObjects()[0];
		Frames(5);
		// The pool holds only two tiles. The expected x of 4 is -2 plus three offsets of 2, so the
		// first tile must have been moved ahead instead of a third tile being made.
		Assert.Equal(2, pool.NumberInUse());
		Assert.Equal(new Vector3(4, 0, 5), first.transform.position);
	}

	[Fact]
	public void APickupGoesBackToItsPoolWithItsSoundAndEffect()
	{
		Services();
		GameObject effect = new GameObject("Sparkle");
		GameObject prefab = new GameObject("Pickup");
		prefab.AddComponent<PickupScript>().effectOnCollection = effect;
		ObjectPoolScript pool = Pool(prefab, 1);
		Frames(1);
		PickupScript pickup = pool.GetFreeObject().GetComponent<PickupScript>();
		pickup.fromPool = pool;
		pickup.transform.position = new Vector3(3, 0, 0);
		// Collected must hand the object back so none are in use, play the pickup sound through
		// the SFX controller that Services built, and leave a clone of the effect where the pickup
		// stood.
		pickup.Collected();
		Assert.Equal(0, pool.NumberInUse());
		Assert.Contains("[sound] pickup", output.ToString());
		Assert.Contains(Object.FindObjectsOfType<Transform>(), t => t.name == "Sparkle(Clone)" && t.position == new Vector3(3, 0, 0));
	}

	[Fact]
	public void ChildAnimationsPlayAndTheCamerasSwapBackWhenTheyEnd()
	{
		Camera main = MainCamera();
		Camera cutscene = Make<Camera>("Cutscene Camera");
		GameObject hidden = new GameObject("Hidden");
		Renderer hiddenRenderer = hidden.AddComponent<Renderer>();
		PlayChildAnimationScript play = Make<PlayChildAnimationScript>("Cutscene", p =>
		{
			p.useCamera = cutscene;
			p.hideObjects = new GameObject[] { hidden };
			Child("Rig", p.transform, Vector3.zero).AddComponent<Animator>().controller =
				new AnimatorController().AddState("Idle", 1.0f, true).AddState("Wave", 0.5f).AddTransition("Wave", "Idle");
		});
		Frames(1);
		Assert.False(cutscene.enabled);

		play.Play("Wave");
		// Ten frames is about 0.17 s, still inside Wave. During it the cutscene camera replaces
		// the main one and the listed objects' renderers are hidden.
		Frames(10);
		Assert.True(play.IsPlaying());
		Assert.True(cutscene.enabled);
		Assert.False(main.enabled);
		Assert.False(hiddenRenderer.enabled);
		Assert.True(play.GetComponentInChildren<Animator>().GetCurrentAnimatorStateInfo(0).IsName("Wave"));
		// Thirty more frames, about 0.67 s in all, is past the 0.5 given to Wave, so the test
		// expects the animation to have ended and everything to be swapped back.
		Frames(30);
		Assert.False(play.IsPlaying());
		Assert.True(main.enabled);
		Assert.False(cutscene.enabled);
		Assert.True(hiddenRenderer.enabled);
	}

	[Fact]
	public void ASoundEventPlaysOnlyWithSoundOn()
	{
		Services();
		PlaySoundEventScript events = Make<PlaySoundEventScript>("Animated");
		Frames(1);
		events.gameObject.SendMessage("SoundEvent", new AudioClip("step", 0.2f));
		Assert.Contains("[sound] step", output.ToString());
		// Turning sound effects off in the save data must silence the next event, with no need to
		// rebuild the component.
		SaveDataScript.instance.SetSFXEnabled(false);
		events.gameObject.SendMessage("SoundEvent", new AudioClip("jump", 0.2f));
		Assert.DoesNotContain("[sound] jump", output.ToString());
	}

	[Fact]
	public void ACollisionSoundTakesItsVolumeAndPitchFromTheHitSpeed()
	{
		AudioSource source = Make<AudioSource>("Thud", a => { a.clip = new AudioClip("thud", 0.5f); a.playOnAwake = false; });
		PlaySoundOnCollision sound = Make<PlaySoundOnCollision>("Ball", s => s.soundToPlay = source);
		// A relative speed of 0.5 must play nothing. A speed of 3 must play with volume 0.5 and
		// pitch 1.5; playOnAwake is off, so only a collision can start the source.
		sound.gameObject.SendMessage("OnCollisionEnter2D", new Collision2D { relativeVelocity = new Vector2(0.5f, 0) });
		Assert.False(source.isPlaying);
		sound.gameObject.SendMessage("OnCollisionEnter2D", new Collision2D { relativeVelocity = new Vector2(0, 3) });
		Assert.True(source.isPlaying);
		Assert.Equal(0.5f, source.volume, 3);
		Assert.Equal(1.5f, source.pitch, 3);
	}

	[Fact]
	public void TheRandomAnimatorIntegerIsSetAfterItsTime()
	{
		RandomIntAnimationScript random = new RandomIntAnimationScript { setAfterTime = 0.5f, startRange = 2, randomRange = 1 };
		Animator animator = Make<Animator>("Animated", a => a.controller = new AnimatorController()
			.AddState("Idle", 1.0f, true, random).AddState("Two", 1.0f, true).AddTransition("Idle", "Two", "Random", 2));
		Frames(20);
		Assert.True(animator.GetCurrentAnimatorStateInfo(0).IsName("Idle"));
		Frames(15);
		Assert.True(animator.GetCurrentAnimatorStateInfo(0).IsName("Two"));
	}

	[Fact]
	public void TheDogIsToldWhetherTheCameraSeesItAndBarks()
	{
		Services();
		MainCamera();
		DogCharacterScript dog = Make<DogCharacterScript>("Dog", d =>
		{
			d.gameObject.AddComponent<Animator>().controller = new AnimatorController().AddState("Hidden", 1.0f, true).AddState("Seen", 1.0f, true)
				.AddTransition("Hidden", "Seen", "IsVisible").AddTransition("Seen", "Hidden", "IsVisible", 0);
			d.gameObject.AddComponent<Renderer>();
			// At (0, 0, 5) the dog is in front of the main camera at the origin; at x = 50 it is
			// expected to be out of view. The IsVisible bool moves the animator between Seen and
			// Hidden.
			d.transform.position = new Vector3(0, 0, 5);
		});
		Frames(1);
		Assert.True(dog.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("Seen"));
		dog.transform.position = new Vector3(50, 0, 5);
		Frames(1);
		Assert.True(dog.GetComponent<Animator>().GetCurrentAnimatorStateInfo(0).IsName("Hidden"));
		dog.gameObject.SendMessage("Bark");
		Assert.Contains("[sound] bark", output.ToString());
	}

	[Fact]
	public void TheRowAboveOrBelowIsOutOfViewWhileTheSidesAreNotTested()
	{
		Camera camera = MainCamera();
		Renderer aside = Make<Renderer>("Aside", r => r.transform.position = new Vector3(50, 0, 5));
		Renderer above = Make<Renderer>("Above", r => r.transform.position = new Vector3(0, 50, 5));
		// IsVisibleInYFrom judges only the vertical extent. The renderer 50 units to the side
		// passes it while failing the full test, and the one 50 units above fails it.
		Assert.True(aside.IsVisibleInYFrom(camera));
		Assert.False(aside.IsVisibleFrom(camera));
		Assert.False(above.IsVisibleInYFrom(camera));
	}

	[Fact]
	public void AnObjectIsDestroyedAtTheEndOfItsAnimation()
	{
		DestroyOnAnimCompleteScript done = Make<DestroyOnAnimCompleteScript>("Effect");
		done.gameObject.SendMessage("DestroyOnAnimComplete");
		// The destroy is deferred: the object is still there right after the message and is gone
		// only once a frame has run.
		Assert.False(done.gameObject == null);
		Frames(1);
		Assert.True(done.gameObject == null);
	}

	[Fact]
	public void TheAudioSourceIsEnabledAsTheSoundSettingSays()
	{
		Services();
		SaveDataScript.instance.SetSFXEnabled(false);
		EnableAudioSourceScript off = Make<EnableAudioSourceScript>("Off", e => e.gameObject.AddComponent<AudioSource>());
		SaveDataScript.instance.SetSFXEnabled(true);
		EnableAudioSourceScript on = Make<EnableAudioSourceScript>("On", e => e.gameObject.AddComponent<AudioSource>());
		// Each source takes the setting when its component wakes, so the one made while effects
		// were off stays disabled after they are turned back on.
		Assert.False(off.GetComponent<AudioSource>().enabled);
		Assert.True(on.GetComponent<AudioSource>().enabled);
	}

	[Fact]
	public void TheMapCubesSidesAreColouredByStars()
	{
		Services();
		MainCamera();
		// Level 5 gets 2 stars before the cube wakes. The test expects two sides in the cyan star
		// colour, the top black, the left white, and the level number as the score text.
		SaveDataScript.instance.SetStarsForLevel(5, 2);
		MapCubeScript cube = Make<MapCubeScript>("Map Cube", m =>
		{
			m.levelNumber = 5;
			m.scoreContainer = Child("Score", m.transform, Vector3.up);
			m.scoreText = m.scoreContainer.AddComponent<Text>();
			m.gameObject.AddComponent<Renderer>().sharedMaterials = new Material[] { new Material("a"), new Material("b"), new Material("c"), new Material("d"), new Material("e"), new Material("f") };
		});
		Frames(1);
		Material[] sides = cube.GetComponent<Renderer>().materials;
		Assert.Equal(ColourScript.GetColour(EColour.Cyan), sides[(int)ECubeSide.MinusZ].GetColor("_Colour"));
		Assert.Equal(ColourScript.GetColour(EColour.Cyan), sides[(int)ECubeSide.PlusX].GetColor("_Colour"));
		Assert.Equal(ColourScript.black, sides[(int)ECubeSide.PlusY].GetColor("_Colour"));
		Assert.Equal(ColourScript.white, sides[(int)ECubeSide.MinusX].GetColor("_Colour"));
		Assert.Equal("5", cube.scoreText.text);
	}

	[Fact]
	public void DebrisShrinksAndGoesBackToItsPool()
	{
		// Made inactive, as the common scene keeps its prefabs, so only the clone wakes, whole.
		GameObject prefab = new GameObject("Debris");
		prefab.SetActive(false);
		prefab.AddComponent<Rigidbody>();
		// A variance of 0 fixes the lifetime, so the frame counts below hold. The object has a
		// Rigidbody but no Collider, so the stub physics lets it fall and it never lands.
		prefab.AddComponent<CubeDebrisScript>().lifeTimeVariance = 0.0f;
		Child("Piece", prefab.transform, Vector3.zero);
		ObjectPoolScript pool = Pool(prefab, 1);
		Frames(1);
		CubeDebrisScript debris = pool.GetFreeObject().GetComponent<CubeDebrisScript>();
		debris.SetPool(pool);
		debris.Reset();
		Transform piece = debris.transform.GetChild(0);
		// At 30 frames (0.5 s) the piece is still full size, at 75 frames (1.25 s) it is
		// shrinking, and by 95 frames (about 1.6 s) the debris is back in the pool.
		Frames(30);
		Assert.Equal(Vector3.one, piece.localScale);
		Frames(45);
		Assert.InRange(piece.localScale.x, 0.01f, 0.99f);
		Frames(20);
		Assert.Equal(0, pool.NumberInUse());
	}

	[Fact]
	public void AnEffectGoesBackToItsPoolWhenItsParticlesEnd()
	{
		GameObject prefab = new GameObject("Explosion");
		prefab.AddComponent<ParticleSystem>().duration = 0.5f;
		prefab.AddComponent<OneShotEffectScript>();
		ObjectPoolScript pool = Pool(prefab, 1);
		Frames(1);
		OneShotEffectScript effect = pool.GetFreeObject().GetComponent<OneShotEffectScript>();
		effect.fromPool = pool;
		effect.Play();
		// The particles last 0.5 s. After 20 frames, about 0.33 s, the effect is still out; after
		// 35 frames, about 0.58 s, it has been returned.
		Frames(20);
		Assert.Equal(1, pool.NumberInUse());
		Frames(15);
		Assert.Equal(0, pool.NumberInUse());
	}

	[Fact]
	public void ThePoolHandsOutAndTakesBack()
	{
		ObjectPoolScript pool = Pool(new GameObject("Thing"), 2);
		Frames(1);
		GameObject a = pool.GetFreeObject(), b = pool.GetFreeObject();
		Assert.True(a.activeSelf && b.activeSelf && a != b);
		// Both copies are out, so a third request gets null rather than a new object. The released
		// copy is deactivated and is the next one handed out.
		Assert.Null(pool.GetFreeObject());
		pool.ReleaseObject(a);
		Assert.False(a.activeSelf);
		Assert.Same(a, pool.GetFreeObject());
		Assert.Equal(2, pool.GetAllActiveObjects().Length);
		pool.ReleaseAllObjects();
		Assert.Equal(0, pool.NumberInUse());
		Assert.Empty(pool.GetAllActiveObjectsList());
	}

	[Fact]
	public void TheScoreTextRisesFadesAndHides()
	{
		MainCamera();
		ScoreTextScript score = Make<ScoreTextScript>("Score", s => { s.movement = 1.0f; s.scoreText = Child("Text", s.transform, Vector3.zero).AddComponent<Text>(); });
		// The object is deactivated first, so DisplayScore itself must show it and the script must
		// hide it again when done.
		score.gameObject.SetActive(false);
		score.DisplayScore(10);
		Assert.Equal("10", score.scoreText.text);
		Frames(45);
		// After 45 frames (0.75 s) the text has risen most of the movement of 1 and is about half
		// faded. By 65 frames (about 1.1 s) it is hidden.
		Assert.InRange(score.transform.localPosition.y, 0.6f, 1.0f);
		Assert.InRange(score.scoreText.color.a, 0.4f, 0.6f);
		Frames(20);
		Assert.False(score.gameObject.activeSelf);
	}

	[Fact]
	public void TheAdPanelFadesInAndOut()
	{
		Services();
		DramemexAdPanelScript ad = Make<DramemexAdPanelScript>("Ad", a => a.gameObject.AddComponent<UIPanel>());
		UIPanel panel = ad.GetComponent<UIPanel>();
		Frames(1);
		ad.ShowAd();
		// The panel fades in over about a second, half-way at 30 frames and fully shown by 65.
		// After the view press it must fade out again and deactivate within 65 more frames.
		Frames(30);
		Assert.InRange(panel.alpha, 0.4f, 0.6f);
		Frames(35);
		Assert.Equal(1.0f, panel.alpha);
		ad.PressedViewAd();
		Assert.Contains("[url] http://itunes.apple.com/app/id", output.ToString());
		Frames(65);
		Assert.Equal(0.0f, panel.alpha);
		Assert.False(ad.gameObject.activeSelf);
	}
}

/// <summary>
/// The components that answer to the game controller, in the example's common scene.
/// </summary>
public class ControllerComponentTests : LevelTest
{
	[Fact]
	public void MultiTouchIsOffWhilePaused()
	{
		// The game runs with no prefs file and debug off; 240 frames brings the common scene to
		// its paused title.
		game = new Game(null, false);
		game.Run("frames 240");
		ControlMultiTouchScript control = Object.FindObjectOfType<ControlMultiTouchScript>();
		Assert.True(GameControllerScript.instance.IsPaused());
		Assert.False(control.GetComponent<UICamera>().allowMultiTouch);
		game.Run("press GameControllerScript.StartGame");
		game.Run("frames 60");
		Assert.True(control.GetComponent<UICamera>().allowMultiTouch);
	}

	[Fact]
	public void TheCheatPanelOpensAndResumesTheGame()
	{
		Level(1);
		// The cheat panel is opened from the paused options, and its button must both resume the
		// game and restore a time scale of 1.
		game.Run("press IngamePanelScript.OnPausePress");
		game.Run("frames 60");
		game.Run("press CheatPanelScript.Open");
		game.Run("frames 30");
		CheatPanelScript cheat = Object.FindObjectOfType<CheatPanelScript>();
		Assert.Equal(CheatPanelScript.EState.Open, cheat.GetState());
		game.Run("press CheatPanelScript.OnButtonPress");
		Assert.Equal(EGameState.Normal, GameControllerScript.instance.GetState());
		Assert.Equal(1.0f, Time.timeScale);
	}
}
