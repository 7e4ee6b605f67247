/*
 * Runs the world map as a state machine that decides what the map shows each frame: first-run
 * intro cutscene, presenting a just-finished level, unlocking and revealing the next island,
 * walking the player across a bridge, the end-game sequence, or normal free play. Start reads the
 * saved last level, finds its island and picks the first state. After that, Update calls
 * UpdateState each frame, which polls islands, animators and the map player and calls SetState
 * when a step finishes. SetState runs the entry actions for the new state and only then stores it,
 * so entry code still sees the previous state. Free play handles taps on level cubes and
 * drag-panning of the camera.
 */
using UnityEngine;

public class CharacterWorldScript : MonoBehaviour 
{
	/// <summary>
	/// Singleton handle, set in Awake by the first instance that wakes.
	/// </summary>
	public static CharacterWorldScript instance
	{
		get;
		private set;
	}
	
	public enum EState
	{
		Normal,
		LevelComplete,
		WorldComplete,
		WorldIntro,
		CrossBridge,
		GameIntro,
		EndGame1,
		EndGame2
	}
	public EState state
	{
		get;
		private set;
	}
	
	/// <summary>
	/// Filled once in Start from child objects, so islands must be children of this object.
	/// </summary>
	CharacterIslandScript[] islands;
	/// <summary>
	/// Island holding the last played level; in WorldComplete it moves on to the next world's
	/// island.
	/// </summary>
	CharacterIslandScript currentIsland;
	/// <summary>
	/// Island just completed, kept so the bridge crossing can walk over its bridge and set it back
	/// to Normal afterwards.
	/// </summary>
	CharacterIslandScript lastIsland;
	
	public GameObject awakenEffectPrefab;
	
	public GameObject introCutscene;
	public GameObject introCamera;
	public GameObject introCameraTarget;
	
	public GameObject outroCutscene;
	public GameObject outroCameraTarget;
	
	public float minMoveForPan = 1.0f;
	
	public float holdOnAnimalAfterLevelCompleteTime = 1.5f;
	
	/// <summary>
	/// Cube under the pointer when the press began; null while panning or when nothing is pressed.
	/// </summary>
	LevelClusterScript pressedDownOnCube;
	int lastLevelPlayed = 1;
	
	Vector3 lastMousePosition;
	/// <summary>
	/// Plane-space movement since lastMousePosition, compared with minMoveForPan to tell a tap from
	/// a drag.
	/// </summary>
	Vector3 mouseDrag;
	
	public AudioClip dropAudio;
	
	enum ECrossBridge
	{
		Halfway,
		Bridge,
		Destination,
	}
	/// <summary>
	/// Sub-step of the walk shared by CrossBridge and EndGame1: Halfway, then Bridge, then
	/// Destination.
	/// </summary>
	ECrossBridge crossBridgeState;
	
	/// <summary>
	/// Set by the game intro. It makes entering Normal move the player to level 1 and makes
	/// WorldIntro follow the player rather than the island character. Cleared before a
	/// world-complete sequence.
	/// </summary>
	bool hasPlayedIntro = false;
	
	/// <summary>
	/// Seconds since the level-complete presentation stopped playing.
	/// </summary>
	float timer;
	
	void Awake()
	{
		// A second instance destroys its own object, so the first instance keeps the singleton.
		if (instance != null)
		{
			Destroy( gameObject );
			return;
		}
		instance = this;
	}
	
	// Use this for initialization
	void Start () 
	{
		// islands and lastLevelPlayed must be set before GetCurrentIsland, which searches islands
		// by that level.
		islands = GetComponentsInChildren<CharacterIslandScript>();
		
		lastLevelPlayed = SaveDataScript.instance.GetLastLevelLoaded();
		currentIsland = GetCurrentIsland();
		
		IslandCameraScript.instance.SetTarget( currentIsland.character, false );
		
		introCutscene.SetActive( false );
		outroCutscene.SetActive( false );
		
		ChooseInitialState();
		
		if ( GameControllerScript.instance != null )
		{
			GameControllerScript.instance.SetBackgroundForMap();
		}
	}
	
	/// <summary>
	/// Priority order: the unseen intro comes first, then a pending level presentation, then free
	/// play. Free play also starts the world-complete sequence when the current island is done but
	/// the next world is still locked.
	/// </summary>
	void ChooseInitialState()
	{
		if ( !SaveDataScript.instance.HasSeenIntro() )
		{
			SetState( EState.GameIntro );
		}
		else
		{
			int levelToPresent = SaveDataScript.instance.GetLevelToPresent();
			// A nonzero value means a level was just finished and should be presented;
			// LevelComplete resets it to 0.
			if ( levelToPresent != 0 )
			{
				LevelClusterScript cube = GetLevelClusterFromLevel( levelToPresent );
				// An unknown level number falls back to level 1 so the player still gets a
				// position.
				if ( cube == null ) 
				{
					cube = GetLevelClusterFromLevel( 1 );
				}
				
				MapPlayerScript.instance.SetPosition( cube.GetPlayerPosition() );
				
				SetState( EState.LevelComplete );
			}
			else
			{
				SetState( EState.Normal );
				
				LevelClusterScript cube = GetLevelClusterFromLevel( lastLevelPlayed );
				if ( cube == null ) 
				{
					cube = GetLevelClusterFromLevel( 1 );
				}
				
				MapPlayerScript.instance.SetPosition( cube.GetPlayerPosition() );
				IslandCameraScript.instance.SetTarget( MapPlayerScript.instance.gameObject, true );
				
				// Check for world complete.
				if ( currentIsland.IsIslandComplete() )
				{
					// Unlock world.
					if ( !SaveDataScript.instance.IsWorldUnlocked( currentIsland.worldNumber + 1 ) )
					{
						SetState( EState.WorldComplete );
					}
				}
			}
		}
	}
	
	void Update () 
	{
		UpdateState();
	}
	
	void TestInput()
	{
		// Dont xeute inputs. PAUSE!
		if ( GameControllerScript.instance != null && ( !GameControllerScript.instance.mapPanelScript.AllowInput() || GameControllerScript.instance.IsPaused() ) )
		{
			SelectedCube( null );
			return;
		}
		 
		// A level only opens when the button is released over the same unlocked cube it was
		// pressed on. The level number is the cube's index plus its island's first level, for
		// example index 3 on an island starting at 21 gives level 24.
		if ( Input.GetMouseButtonUp( 0 ) )
		{
			LevelClusterScript cube = GetLevelClusterFromMouse();
			if ( cube != null )
			{
				if ( cube == pressedDownOnCube && cube.IsUnlocked() )
				{
					SFXControllerScript.instance.PlaySound( ESound.Click, 1.0f );
					if ( GameControllerScript.instance != null )
					{
						GameControllerScript.instance.MapRequestLevel( cube.levelIndex + cube.islandScript.firstLevel );
					}
				}
			}
			
			// Any release ends the press, whether or not a level was requested.
			SelectedCube( null );
		}
		
		Vector3 thisMousePosition = GetMousePositionOnPlane();
		
		if ( Input.GetMouseButtonDown( 0 ) )
		{
			SelectedCube( GetLevelClusterFromMouse() );
			lastMousePosition = thisMousePosition;
			mouseDrag = Vector3.zero;
		}
		if ( Input.GetMouseButton( 0 ) )
		{
			// While a cube is held, lastMousePosition stays at the press point, so the drag is the
			// total movement since the press. While panning it is the movement since the previous
			// frame.
			mouseDrag = (thisMousePosition - lastMousePosition);
			if ( pressedDownOnCube == null )
			{
				lastMousePosition = thisMousePosition;
			}
		}
		// Example with minMoveForPan 1.0: a press at (0,0,0) dragged to (0.6,0,0.9) gives
		// magnitude about 1.08. That cancels the cube, and panning starts in the same frame.
		if ( pressedDownOnCube != null && mouseDrag.magnitude > minMoveForPan )
		{
			// Too much move, so we are panning instead...
			SelectedCube( null );
		}
		
		if ( Input.GetMouseButton( 0 ) && pressedDownOnCube == null )
		{
			IslandCameraScript.instance.PanCamera( mouseDrag );
			// Taking the pan off lastMousePosition here ties the next frame's drag to where the
			// point was before the camera moved.
			lastMousePosition -= mouseDrag;
		}
		
	}
	
	/// <summary>
	/// Runs the entry actions for newState and stores the state last. Callers that override the
	/// entry actions, as EndGame2 does, must do so after this returns.
	/// </summary>
	void SetState( EState newState )
	{
		switch ( newState )
		{
			case EState.Normal:
			{
				// If the map just got launched, we want to put the player in the correct pos.
				if ( hasPlayedIntro )
				{
					LevelClusterScript cluster = GetLevelClusterFromLevel( 1 );
					MapPlayerScript.instance.MoveToPosition( cluster.GetPlayerPosition() );
				}
				
				MapPlayerScript.instance.gameObject.SetActive( true );
				IslandCameraScript.instance.SetTarget( MapPlayerScript.instance.gameObject, false );
				
				foreach ( CharacterIslandScript island in islands )
				{
					// Islands of locked worlds are shown inactive.
					if ( SaveDataScript.instance.IsWorldUnlocked( island.worldNumber ) )
					{
						island.SetState( CharacterIslandScript.EState.Normal );
					}
					else
					{
						island.SetState( CharacterIslandScript.EState.Inactive );
					}
				}
				
				break;
			}
			case EState.GameIntro:
			{
				// Set on entry so the later WorldIntro and Normal steps know the intro just
				// played.
				hasPlayedIntro = true;
				foreach ( CharacterIslandScript island in islands )
				{
					island.SetState( CharacterIslandScript.EState.Inactive );
				}
				MapPlayerScript.instance.gameObject.SetActive( false );
				
				introCutscene.SetActive( true );
				IslandCameraScript.instance.SetCameraOverride( introCamera, introCameraTarget);

				break;
			}
			case EState.LevelComplete:
			{
				timer = 0;
				
				MapPlayerScript.instance.gameObject.SetActive( true );
				
				foreach ( CharacterIslandScript island in islands )
				{
					if ( island == currentIsland )
					{
						// Camera aims at the midpoint between the island character and the player
						// so both are framed.
						Vector3 cameraPos = (island.character.transform.position + MapPlayerScript.instance.transform.position) * 0.5f;
						IslandCameraScript.instance.SetTargetPos( cameraPos );
					
						// The island presents the level number last played, which comes from save
						// data in Start.
						island.presentLevel = lastLevelPlayed;
						island.SetState( CharacterIslandScript.EState.StartPresent );
						
						// Clear it so when we exit the game its not seen again.
						SaveDataScript.instance.SetLevelToPresent( 0 );
					}
					else
					{
						island.SetState( CharacterIslandScript.EState.Inactive );
					}
				}
				
				break;
			}
			case EState.WorldComplete:
			{
				IslandCameraScript.instance.SetTarget( currentIsland.character, false );
				currentIsland.SetState( CharacterIslandScript.EState.CharacterMove );
				break;
			}
			case EState.WorldIntro:
			{
				if ( hasPlayedIntro )
				{
					IslandCameraScript.instance.SetTarget( MapPlayerScript.instance.gameObject, true );
				}
				else
				{
					IslandCameraScript.instance.SetTarget( currentIsland.character, false );
				}
				currentIsland.SetState( CharacterIslandScript.EState.Drop );
				SFXControllerScript.instance.PlaySound( dropAudio );
				
				// On the first world the last played cluster is set to show 0 cubes.
				if ( currentIsland.worldNumber == 1 )
				{
					LevelClusterScript lastLevel = GetLevelClusterFromLevel( lastLevelPlayed );
					if ( lastLevel != null )
					{
						lastLevel.SetCubesToDisplay( 0 );
					}
				}
				break;
			}
			case EState.CrossBridge:
			{
				MapPlayerScript.instance.gameObject.SetActive( true );
				IslandCameraScript.instance.SetTarget( MapPlayerScript.instance.gameObject, false );
				
				// Move the player.
				MapPlayerScript.instance.MoveToPosition( (lastIsland.bridge.transform.position + MapPlayerScript.instance.transform.position) * 0.5f );
				crossBridgeState = ECrossBridge.Halfway;
				break;
			}
			case EState.EndGame1:
			{
				MapPlayerScript.instance.gameObject.SetActive( true );
				IslandCameraScript.instance.SetTarget( MapPlayerScript.instance.gameObject, false );
				// Uses currentIsland's bridge, which is the same island as lastIsland here because
				// WorldComplete only moves to EndGame1 without changing currentIsland.
				MapPlayerScript.instance.MoveToPosition( (currentIsland.bridge.transform.position + MapPlayerScript.instance.transform.position) * 0.5f );
				crossBridgeState = ECrossBridge.Halfway;
				break;
			}
			case EState.EndGame2:
			{
				MapPlayerScript.instance.gameObject.SetActive( false );
				outroCutscene.SetActive( true );
				IslandCameraScript.instance.SetTarget( outroCameraTarget, false );
				break;
			}
		}
		state = newState;
	}
	
	void UpdateState()
	{
		// Each case waits for something outside this class (an animator, island state, player
		// movement or a timer) before calling SetState.
		switch ( state )
		{
			case EState.Normal:
			{
				TestInput();
				break;
			}
			case EState.GameIntro:
			{
				// The intro animation starts only once the game controller is in map state, or at
				// once when no controller exists.
				if ( GameControllerScript.instance == null || GameControllerScript.instance.GetState() == EGameState.Map )
				{
					introCutscene.GetComponentInChildren<Animator>().SetBool( "PlayIntro", true );
				}
				
				// The intro is done when the animator reaches its Finished state. The intro is
				// then marked seen in save data so it never replays.
				if ( introCutscene.GetComponentInChildren<Animator>().GetCurrentAnimatorStateInfo(0).IsName("Base Layer.Finished") )
				{
					introCutscene.SetActive( false );
					MapPlayerScript.instance.gameObject.SetActive( true );
					SaveDataScript.instance.SetHasSeenIntro( true );
					SetState( EState.WorldIntro );
				}
				break;
			}
			case EState.LevelComplete:
			{
				// wait for animal (including idle animation) to stop playing.
				if ( !currentIsland.IsPresenting() )
				{
					timer += Time.deltaTime;
					if ( timer > holdOnAnimalAfterLevelCompleteTime )
					{
						// next world or back to normal?
						if ( currentIsland.IsIslandComplete() )
						{
							if ( !SaveDataScript.instance.IsWorldUnlocked( currentIsland.worldNumber + 1 ) )
							{
								hasPlayedIntro = false;
								SetState( EState.WorldComplete );
							}
							else
							{
								// Reset the player for next time.
								LevelClusterScript thisCluster = GetLevelClusterFromLevel( lastLevelPlayed + 1 );
								if ( thisCluster != null )
								{
									MapPlayerScript.instance.MoveToPosition( thisCluster.GetPlayerPosition() );
								}
								SetState( EState.Normal );
							}
						}
						else 
						{
							// Reset the player for next time.
							LevelClusterScript thisCluster = GetLevelClusterFromLevel( lastLevelPlayed + 1 );
							if ( thisCluster != null )
							{
								
								MapPlayerScript.instance.MoveToPosition( thisCluster.GetPlayerPosition() );
							}
							SetState( EState.Normal );
						}
					}
				}
				break;
			}
			
			case EState.WorldComplete:
			{
				// Waits until the finished island has dropped its bridge, then unlocks the next
				// world, submits the achievement and saves in that order.
				if ( currentIsland.state == CharacterIslandScript.EState.BridgeDropped )
				{
					lastIsland = currentIsland;
					SaveDataScript.instance.SetWorldUnlocked( currentIsland.worldNumber + 1, true );
					SubmitAchievement( currentIsland.worldNumber );
					SaveDataScript.instance.Save();
					// With no island for the next world number the game is over and the end
					// sequence starts instead.
					if ( IsWorldValid( currentIsland.worldNumber + 1 ) )
					{	
						// Get next island.
						currentIsland = GetIsland( currentIsland.worldNumber + 1 );
						SetState( EState.WorldIntro );
					}
					else
					{
						SetState( EState.EndGame1 );
					}
				}
				break;
			}
			case EState.WorldIntro:
			{
				// Wait for raise.
				if ( currentIsland.state == CharacterIslandScript.EState.Normal )
				{
					// Once world 1 has risen, a player who already has stars on level 1 gets the
					// level-complete presentation. Otherwise world 1 goes straight to free play,
					// and later worlds walk the player across the bridge.
					if ( currentIsland.worldNumber == 1 && SaveDataScript.instance.GetStarsForLevel( 1 ) > 0 )
					{
						SetState( EState.LevelComplete );
					}
					else if ( currentIsland.worldNumber == 1 )
					{
						if ( lastIsland != null )
						{
							lastIsland.SetState( CharacterIslandScript.EState.Normal );
						}
						SetState( EState.Normal );
					}
					else
					{
						SetState( EState.CrossBridge );
					}
				}
				break;
			}
			case EState.CrossBridge:
			{
				// Each leg starts only after the previous move has ended: halfway, then onto the
				// bridge, then to the new island's first level cube, then free play.
				if ( !MapPlayerScript.instance.IsMoving() )
				{	
					switch ( crossBridgeState )
					{
						case ECrossBridge.Halfway:
						{
							MapPlayerScript.instance.MoveToPosition( lastIsland.bridge.transform.position );
							crossBridgeState = ECrossBridge.Bridge;
							break;
						}
						case ECrossBridge.Bridge:
						{
							LevelClusterScript cluster = GetLevelClusterFromLevel( currentIsland.firstLevel );
							MapPlayerScript.instance.MoveToPosition( cluster.GetPlayerPosition() );
							crossBridgeState = ECrossBridge.Destination;
							break;
						}
						case ECrossBridge.Destination:
						{
							if ( lastIsland != null )
							{
								lastIsland.SetState( CharacterIslandScript.EState.Normal );
							}
							SetState( EState.Normal );
							break;
						}
					}	
				}
				break;
			}
			case EState.EndGame1:
			{
				// The end-game walk stops at the bridge and then starts the outro cutscene.
				if ( !MapPlayerScript.instance.IsMoving() )
				{
					switch ( crossBridgeState )
					{
						case ECrossBridge.Halfway:
						{
							MapPlayerScript.instance.MoveToPosition( lastIsland.bridge.transform.position );
							crossBridgeState = ECrossBridge.Bridge;
							break;
						}
						case ECrossBridge.Bridge:
						{
							SetState( EState.EndGame2 );
							break;
						}
					}
				}
				break;
			}
			case EState.EndGame2:
			{
				// When the outro reaches its idle state, Normal is entered for input handling. Its
				// camera target and player activation are then undone so the outro view stays
				// under the end-game panel.
				if ( outroCutscene.GetComponentInChildren<Animator>().GetCurrentAnimatorStateInfo(0).IsName("Base Layer.outro idle") )
				{
					SetState( EState.Normal );
					IslandCameraScript.instance.SetTarget( outroCameraTarget, false );
					MapPlayerScript.instance.gameObject.SetActive( false );
					GameControllerScript.instance.mapPanelScript.OpenEndGame();
				}
				break;
			}
		}
	}
		
	void SubmitAchievement( int islandNumber )
	{
		// Noof acts as "no achievement"; only islands 1 to 5 map to one, and any other number is
		// just logged in debug builds.
		ScoreControllerScript.EAchievement achievement = ScoreControllerScript.EAchievement.Noof;
		
		switch ( islandNumber )
		{
			case 1: achievement =   ScoreControllerScript.EAchievement.EIsland1Complete; break;
			case 2: achievement =   ScoreControllerScript.EAchievement.EIsland2Complete; break;
			case 3: achievement =   ScoreControllerScript.EAchievement.EIsland3Complete; break;
			case 4: achievement =   ScoreControllerScript.EAchievement.EIsland4Complete; break;
			case 5: achievement =   ScoreControllerScript.EAchievement.EIsland5Complete; break;
		}
		
		if ( achievement == ScoreControllerScript.EAchievement.Noof )
		{
			if (Debug.isDebugBuild) Debug.Log( "Completed Island has no achievement" );
		}
		else
		{
			ScoreControllerScript.instance.SubmitAchievement( achievement );
		}
	}
	
	/// <summary>
	/// The Pressed highlight changes only when the selection changes, so calling this again with
	/// the same cube has no effect. Passing null clears the highlight.
	/// </summary>
	void SelectedCube( LevelClusterScript cube )
	{
		if ( pressedDownOnCube != cube )
		{
			if ( pressedDownOnCube != null )
			{
				// Un-select the last highlighted cube.
				pressedDownOnCube.Pressed( false );
			}
			
			if ( cube )
			{
				cube.Pressed( true );
			}
		}
		
		pressedDownOnCube = cube;
	}
	
	Vector3 GetMousePositionOnPlane()
	{
		if ( IslandCameraScript.instance == null )
		{
			return Vector3.zero;
		}
		
		// Projects the pointer onto the horizontal plane through the origin. A ray that misses the
		// plane, or a missing camera, gives Vector3.zero.
		Plane plane = new Plane( Vector3.up, Vector3.zero );
		Ray ray = IslandCameraScript.instance.myCamera.ScreenPointToRay ( Input.mousePosition );
		
		float dist;
		
		Vector3 point = Vector3.zero;
		if ( plane.Raycast( ray, out dist ) )
		{
			point = ray.GetPoint( dist );
		}	
		
		return point;
	}
	
	public bool PlayingCutscene()
	{
		// True in every state except Normal and LevelComplete.
		return state == EState.WorldComplete || state == EState.WorldIntro || state == EState.CrossBridge || state == EState.GameIntro ||state == EState.EndGame1 || state == EState.EndGame2;
	}
	
	CharacterIslandScript GetCurrentIsland()
	{
		foreach ( CharacterIslandScript island in islands )
		{
			// Each island is treated as 20 levels from its firstLevel, so with firstLevel 21 the
			// levels 21 to 40 match. Returns null if no island covers the level.
			if ( lastLevelPlayed >= island.firstLevel && (lastLevelPlayed < (island.firstLevel + 20) ) )
			{
				return island;
			}
		}
		return null;
	}
	
	public CharacterIslandScript GetIsland( int number )
	{
		foreach ( CharacterIslandScript island in islands )
		{
			if ( island.worldNumber == number )
			{
				return island;
			}
		}
		
		return null;
	}
	
	LevelClusterScript GetLevelClusterFromMouse()
	{
		if ( IslandCameraScript.instance == null )
		{
			return null;
		}
		
		Ray ray = IslandCameraScript.instance.myCamera.ScreenPointToRay ( Input.mousePosition );
		
		RaycastHit hit;
		// Only the first collider within 1024 units counts; a hit on an object without a
		// LevelClusterScript gives null.
		if ( Physics.Raycast( ray, out hit, 1024 ) )
		{
			return hit.collider.gameObject.GetComponent<LevelClusterScript>();
		}
		return null;
	}
	
	public bool IsWorldValid( int worldNumber )
	{
		foreach ( CharacterIslandScript island in islands )
		{
			if ( island.worldNumber == worldNumber )
			{
				return true;
			}
		}
		return false;
	}
	
	/// <summary>
	/// Returns the first island's match, or null when no island has the level.
	/// </summary>
	LevelClusterScript GetLevelClusterFromLevel( int level )
	{
		foreach ( CharacterIslandScript island in islands )
		{
			LevelClusterScript cube = island.GetLevelClusterFromLevel( level );
			if ( cube != null )
			{
				return cube;
			}
		}
		return null;
	}
	
	/// <summary>
	/// Returns the highest unlocked level's cube only while that level has no stars yet, otherwise
	/// null.
	/// </summary>
	public LevelClusterScript GetNextLevel()
	{
		int level = SaveDataScript.instance.HighestUnlockedLevel();
		if ( SaveDataScript.instance.GetStarsForLevel( level ) == 0 )
		{
			return GetLevelClusterFromLevel( SaveDataScript.instance.HighestUnlockedLevel() );
		}
		else
		{
			return null;
		}
		
	}
}
