using UnityEngine;
using System.Collections.Generic;
using UnityEngine.SceneManagement;

/// <summary>
/// Runs one level: links grids once they are ready, finds matches while everything is static, and
/// ends on the move, score or time goal.
/// </summary>
public class WorldScript : MonoBehaviour 
{
	public enum ETutorial
	{
		None,
		Move,
		Score,
		Time,
		Picture
	};
	public enum EState
	{
		Setup,
		Normal,
		End
	};
	/// <summary>
	/// Only the first instance survives; later copies destroy themselves in Awake.
	/// </summary>
	public static WorldScript instance { get; private set; }
	public int levelNumber { get; private set; }

	[Header ("Game Type")]
	public EGameRequirement gameRequirement;
	public int maxNumberOfMoves;
	public int minimumScore;
	public float maximumTime;
	public ETutorial tutorial = ETutorial.None;
	public Sprite tutorialPicture;

	[Header ("Cube Drops")]
	public bool singleColour = false;
	public bool twoColour = false;
	public bool threeColour = false;
	public bool sixColour = true;

	public int minimumMatchCount = 3;
	[Header ("Effects")]
	public float explosionDelayMult = 0.1f;
	public float remoteGridHeightOffset = 1.41f;

	[HideInInspector] public long moveIndex;
	public float levelTimer { get; private set; }
	public int totalNumberOfMoves { get; private set; }
	public int totalScore { get; private set; }
	public EState state { get; private set; }

	bool amILoadingCommon = false;
	bool levelComplete;
	bool levelSuccess;
	GridScript[] grids;
	bool matchedGridCells;
	Vector3[] remoteOffset = new Vector3[4];
	bool[] achievements = new bool[3];


	List<CubeScript> matchableCubes = new List<CubeScript>(384);
	List<CellScript> processingCells = new List<CellScript>(384);

	[HideInInspector] public Material[] cellGrassSurfaceMaterials = new Material[3];
	[HideInInspector] public Material[] cellMudSurfaceMaterials = new Material[3];
	[HideInInspector] public Material[] cellIceDecalMaterials = new Material[3];
	public bool cellMaterialsReady { get; private set; }
	[HideInInspector] public bool canSelectCube = true;


	void Awake()
	{
		//Singleton
		if(instance != null)
		{
			Destroy(gameObject);
			return;
		}
		instance = this;

		//Calculate Remote Offsets
		remoteOffset[3] = new Vector3(1, 0, 1);
		// Diagonal XZ offsets, one per camera orientation, used to find cells on grids stacked
		// above or below.
		remoteOffset[0] = new Vector3(-1, 0, 1);
		remoteOffset[1] = new Vector3(-1, 0, -1);
		remoteOffset[2] = new Vector3(1, 0, -1);
	}

	// Use this for initialization
	void Start () 
	{
		int levelSceneBuildIndex = GetLevelSceneIndex();

		//Find player data level - we are designed for level loaded with PlayMode
		if(levelSceneBuildIndex == 0 || levelSceneBuildIndex == 1)
		{
			levelNumber = SaveDataScript.instance.GetLastLevelLoaded();
		}
		//Use the build index to fetch our level number, subtracting the common scenes
		else
		{
			// Example: with 2 common scenes, build index 2 is level 1 and index 5 is level 4.
			levelNumber = levelSceneBuildIndex - SaveDataScript.numberOfCommonScenes  + 1; //Offset as Commons take the first build indexes
		}
		grids = GameObject.FindObjectsOfType<GridScript>();
		CalculateTutorialText();
		Reset();
	}


	void CalculateTutorialText()
	{
		switch(gameRequirement)
		{
			case EGameRequirement.Moves:
			{
				tutorialText = "Finish this level in " + maxNumberOfMoves + " moves.";
				break;
			}
			case EGameRequirement.Time:
			{
				tutorialText = "Finish this level in " + (Mathf.RoundToInt(maximumTime)) + " seconds.";
				break;
			}
			case EGameRequirement.Score:
			{
				tutorialText = "Finish this level with " + minimumScore + " score.";
				break;
			}
			default:
			{
				tutorialText = null;
				break;
			}
		}
	}

	public string tutorialText { get; private set; }
	void CreateSharedMaterials()
	{
		//Grass
		for(int i = 0; i < (int)EShade.Noof; i++)
		{
			cellGrassSurfaceMaterials[i] = new Material(GameControllerScript.instance.cellSurfaceMaterial);
			//Ensure we load the correct texture for this world
			int texIndex = GetWorld();
			if(GameControllerScript.instance.grassTexturesForWorld.Length > texIndex)
			{
				cellGrassSurfaceMaterials[i].mainTexture = GameControllerScript.instance.grassTexturesForWorld[texIndex];
			}
			else
			{
				cellGrassSurfaceMaterials[i].mainTexture = GameControllerScript.instance.grassTexturesForWorld[0];
			}
			Color colour = Color.white;
			//Textures and Material changes
			float colourScale = 1.0f;
			switch((EShade)i)
			{
				case EShade.Normal:
				{
					cellGrassSurfaceMaterials[i].name = "CellSurfaceGrassNormal";
					break;
				}
				case EShade.Medium:
				{
					colourScale = 0.95f;
					cellGrassSurfaceMaterials[i].name = "CellSurfaceGrassMedium";
					break;
				}
				case EShade.Dark:
				{
					colourScale = 0.9f;
					cellGrassSurfaceMaterials[i].name = "CellSurfaceGrassDark";
					break;
				}
			}
			// Example: Medium gives (0.95, 0.95, 0.95, 1) on a white base; Dark gives 0.9.
			Color colourFin = new Color(colour.r * colourScale, colour.g * colourScale, colour.b * colourScale, colour.a);
			cellGrassSurfaceMaterials[i].SetColor("_Colour", colourFin);
		}
		//Mud
		for(int i = 0; i < (int)EShade.Noof; i++)
		{
			cellMudSurfaceMaterials[i] = new Material(GameControllerScript.instance.cellSurfaceMaterial);
			//Ensure we load the correct texture for this world
			int texIndex = GetWorld();
			if(GameControllerScript.instance.mudTexturesForWorld.Length > texIndex)
			{
				cellMudSurfaceMaterials[i].mainTexture = GameControllerScript.instance.mudTexturesForWorld[texIndex];
			}
			else
			{
				cellMudSurfaceMaterials[i].mainTexture = GameControllerScript.instance.mudTexturesForWorld[0];
			}
			Color colour = Color.white;
			//Textures and Material changes
			float colourScale = 1.0f;
			switch((EShade)i)
			{
				case EShade.Normal:
				{
					cellMudSurfaceMaterials[i].name = "CellSurfaceMudNormal";
					break;
				}
				case EShade.Medium:
				{
					colourScale = 0.95f;
					cellMudSurfaceMaterials[i].name = "CellSurfaceMudMedium";
					break;
				}
				case EShade.Dark:
				{
					colourScale = 0.9f;
					cellMudSurfaceMaterials[i].name = "CellSurfaceMudDark";
					break;
				}
			}
			Color colourFin = new Color(colour.r * colourScale, colour.g * colourScale, colour.b * colourScale, colour.a);
			cellMudSurfaceMaterials[i].SetColor("_Colour", colourFin);

		}
		//Ice (its not shaded, but i'm keeping it inside shade for simplicity)
		for(int i = 0; i < (int)EShade.Noof; i++)
		{
			cellIceDecalMaterials[i] = new Material(GameControllerScript.instance.cellDecalMaterial);
			Color colourIce = Color.white;
			//Textures and Material changes
			float colourScale = 1.0f;
			switch((EShade)i)
			{
				case EShade.Normal:
				{
					cellIceDecalMaterials[i].name = "CellIceDecalNormal";
					break;
				}
				case EShade.Medium:
				{
					colourScale = 0.9f;
					cellIceDecalMaterials[i].name = "CellIceDecalMedium";
					break;
				}
				case EShade.Dark:
				{
					colourScale = 0.8f;
					cellIceDecalMaterials[i].name = "CellIceDecalDark";
					break;
				}
			}
			Color colourFin = new Color(colourIce.r * colourScale, colourIce.g, colourIce.b, colourIce.a);
			cellIceDecalMaterials[i].SetColor("_Colour", colourFin);
			cellIceDecalMaterials[i].SetTextureScale("_MainTex", new Vector2(0.74f, 0.74f));
			cellIceDecalMaterials[i].SetTextureOffset("_MainTex", new Vector2(0.13f, 0.13f));
			cellIceDecalMaterials[i].renderQueue = -1;
		}

		//Ready to rock
		cellMaterialsReady = true;
	}

	/// <summary>
	/// Returns the first loaded scene whose build index is past the common scenes, or 0 when none
	/// is loaded.
	/// </summary>
	public int GetLevelSceneIndex()
	{
		for(int i = 0; i < SceneManager.sceneCount; i++)
		{
			Scene sceneAt = SceneManager.GetSceneAt(i);
			if(sceneAt.buildIndex >= SaveDataScript.numberOfCommonScenes)
			{
				return sceneAt.buildIndex;
			}
		}
		return 0;
	}

	void SetState(EState newState)
	{
		state = newState;
	}
	
	void UpdateState()
	{
		switch(state)
		{
			case EState.Setup:
			{


				//One time load of the common scene, if it isn't already loaded
				if(GameControllerScript.instance == null)
				{
					if(!amILoadingCommon)
					{
						//One time common scene load
						SaveDataScript.instance.SetHasSeenIntro(true);
						SaveDataScript.instance.SetLastLevelLoaded(levelNumber);
						SaveDataScript.instance.SetStartupLevel(levelNumber);
						// Stops the async common-scene load from being started again on every
						// frame while it is still loading.
						amILoadingCommon = true;
						SceneManager.LoadSceneAsync("CommonScene");
					}
					return;
				}

				//Try match grid cells
				if(!matchedGridCells)
				{
					//Match all grids are make them aware of each other
					bool allGridsReady = true;
					// Linking needs every grid's cells to exist, so all grids must have
					// initialised first.
					foreach(GridScript grid in grids)
					{
						if(grid.hasInitialised == false)
						{
							allGridsReady = false;
						}
					}
				
					//If all grids ready, then lets build to make them aware
					if(allGridsReady)
					{
						//Connect Grid Cells
						MatchGridCells();
						// Must follow MatchGridCells: remote linking skips edge cells already
						// joined to a touching grid on that side, and both steps fill
						// connectedGrids before the cache is built.
						MatchRemoteCells();
						CacheAllConnectedGrids();
						CreateSharedMaterials();

						//Ensure correct background texture is displayed
						if (WorldScript.instance.GetWorld() == 3)
						{
							GameControllerScript.instance.CycleBackgroundTexture(6, 7);
						}
						else
						{
							GameControllerScript.instance.CycleBackgroundTexture(0, 5);
						}

						matchedGridCells = true;
						SetState(EState.Normal);
					}
				}
				break;
			}
			case EState.Normal:
			{
				//Dont process anything while we are paused
				if(GameControllerScript.instance.IsPaused() == false)
				{
					//Incremnent timers
					levelTimer += Time.deltaTime;

					//If everything is static, check for matches and other state changes
					bool everythingStatic = true;
					foreach(GridScript grid in grids)
					{
						if(grid.IsEverythingStatic() == false)
						{
							everythingStatic = false;
						}
					}
					if(everythingStatic)
					{
						//Check for matches
						CheckForMatches();
					}
				}
				//If nothing gets process let it by pass
				CheckForGameEnd();

				//If we are leaving normal state, ensure we don't miss things
				if(levelComplete)
				{
					//Play end sound
					if(levelSuccess)
					{
						SFXControllerScript.instance.PlaySound(ESound.LevelComplete);
					}
					SetState(EState.End);
				}
				break;
			}
			case EState.End:
			{
				//Wait until all particles are complete
				bool everythingComplete = true;
				foreach(GridScript grid in grids)
				{
					if(grid.DestructionEffectsComplete() == false)
					{
						everythingComplete = false;
					}
				}

				//Update scores, not timer though
				TotalScores();

				//Only change level when everything has been destroyed and game not paused
				if(everythingComplete && !GameControllerScript.instance.IsPaused())
				{
					//Test for achievement
					if(levelSuccess)
					{
						//Calculate and pass achievements here
						achievements[0] = DidAchieveRequirement(EGameRequirement.Moves);
						// Achievement slots are 0 for moves, 1 for time and 2 for score.
						achievements[2] = DidAchieveRequirement(EGameRequirement.Score);
						achievements[1] = DidAchieveRequirement(EGameRequirement.Time);
						GameControllerScript.instance.LevelComplete(this);
					}
					else
					{
						achievements[0] = false;
						achievements[2] = false;
						achievements[1] = false;
						GameControllerScript.instance.GameFinished();
					}		
				}
				break;
			}

		}
	}
	
	//Called By GameController
	public void Reset()
	{
		//Reset game data
		moveIndex = 1;
		for(int i = 0; i < 3; i++)
		{
			achievements [i] = false;
		}

		//Reset any scenic objects
		ScenicScript[] scenicObjects = FindObjectsOfType<ScenicScript>();
		foreach(ScenicScript scenicObject in scenicObjects)
		{
			scenicObject.Reset();
		}

		//Also ensure gameloop is restarted
		levelComplete = false;
		totalNumberOfMoves = 0;
		totalScore = 0;
		levelTimer = 0;
		matchedGridCells = false;
		SetState(EState.Setup);
	}

	public void Shutdown()
	{
		foreach(GridScript grid in grids)
		{
			grid.DestroyGrid();
		}
	}
	void Update () 
	{
		//If we have mouse button up the
		if(Input.GetMouseButton(0) == false)
		{
			canSelectCube = true;
		}

		UpdateState();
	}

	public void DestroyAllCubesOfColour(EColour colour)
	{
		foreach(GridScript grid in grids)
		{
			grid.DestroyAllCubesOfColour(colour);
		}
	}

	/// <summary>
	/// Only cubes that report themselves as matchable are added.
	/// </summary>
	void GetAllActiveCubesFromPool(List<CubeScript> list, ObjectPoolScript pool)
	{
		List<GameObject> activeObjects = pool.GetAllActiveObjectsList();
		for(int i = 0; i < activeObjects.Count; i++)
		{
			CubeScript cube = activeObjects[i].GetComponent<CubeScript>();
			if(cube.IsMatchable())
			{
				list.Add(cube);
			}
		}
	}

	public void GetAllActiveCubes(List<CubeScript> list)
	{
		//Grab from all cube pools
		GetAllActiveCubesFromPool(list, GameControllerScript.instance.cubePool);
		GetAllActiveCubesFromPool(list, GameControllerScript.instance.stripePool);
		GetAllActiveCubesFromPool(list, GameControllerScript.instance.bulldozerPool);
		GetAllActiveCubesFromPool(list, GameControllerScript.instance.bombPool);
	}

	void CheckForMatches()
	{
		// Ids start at 1 because 0 marks a cell that has not yet been claimed by a group.
		int currentMatchId = 1;
		
		//Clear all matched cells
		foreach(GridScript grid in grids)
		{
			grid.ClearMatchCells();
		}
		
		//Clear processing cells
		matchableCubes.Clear();

		//Grab all active cubes from all pools
		GetAllActiveCubes(matchableCubes);

		//If we did not find any cubes, clear ourselves and return
		if(matchableCubes.Count == 0)
		{
			return;
		}

		//Step One, find all matched cells
		for(int cubeIndex = 0; cubeIndex < matchableCubes.Count; cubeIndex++)
		{
			CubeScript cube = matchableCubes[cubeIndex];
			CellScript cell = cube.GetCell();
			//Cubes not on a cell cant be matched
			if(cell != null)
			{
				//Get colour for pointing up only
				EColour colour = cube.GetColourForSideWorldSpace(ECubeSide.PlusY);

				//Don't process zen cubes as they do not match
				if(colour == EColour.White) 
				{
					continue;
				}
				//If they match up with other cells on any side
				for(ESide side = ESide.Left; side < ESide.Noof; side ++)
				{
					//Don't process sides that already match
					if(cell.matchingCells[(int)side] == null)
					{
						//Grab cell in specified direction
						CellScript newCell = cell.GetCellInDirection(side);
						
						//Cell exists, has a cube
						if((newCell != null) && (newCell.cube != null) && newCell.cube.IsMatchable())
						{
							EColour newCubeColour = newCell.cube.GetColourForSideWorldSpace(ECubeSide.PlusY);
							if(colour == newCubeColour)
							{
								//They are matched
								cell.matchingCells[(int)side] = newCell;
								// Links are stored on both cells so that the flood fill can walk
								// either way.
								newCell.matchingCells[(int)GetOppositeSide(side)] = cell;
							}
						}
					}
				}
			}
		}

		//Step Two, assign id's to look at
		for(int i = 0; i < matchableCubes.Count; i++)
		{
			// Step two flood-fills the match links from each cube's cell, claiming unlabelled
			// cells for the current id.
			processingCells.Clear();
			processingCells.Add(matchableCubes[i].GetCell());
			matchableCubes[i].GetCell().matchId = currentMatchId;
			
			//Look at all matching cells of process Cells, if they dont have an id, assign the current one and add it to list.
			for(int j = 0; j < processingCells.Count; j++)
			{
				for(ESide side = ESide.Left; side < ESide.Noof; side++)
				{
					if(processingCells[j].matchingCells[(int)side] != null)
					{
						if(processingCells[j].matchingCells[(int)side].matchId == 0)
						{
							processingCells.Add(processingCells[j].matchingCells[(int)side]);
							processingCells[j].matchingCells[(int)side].matchId = currentMatchId;
						}
					}
				}
			}
			
			//We have matched enough cells to require action
			if(processingCells.Count >= minimumMatchCount)
			{
				//Set if we need to drop a new block
				int newBlockCounter = 0;
				
				//Analyse match so we can create specials if appropriate
				if(AnalyseMatchAndCreateSpecials(processingCells))
				{
					newBlockCounter++;
				}
				
				//Match and destroy cubes
				MatchCubes(processingCells);

				//If grid isn't complete (there are still cubes out there)
				//and no specials created
				if((processingCells[0].grid.GetNumberOfCubesInConnectedGrids() != 0) && (newBlockCounter == 0))
				{
					CellScript selectedCell = processingCells[Random.Range(0, processingCells.Count)];
					selectedCell.grid.pendingCubesToCreate ++;
				}
			}
			
			currentMatchId ++;
		}
	}
	
	/// <summary>
	/// Returns true when a special is queued for a match of 4 or more: stripe for a straight 4,
	/// colour for a straight 5 or more, bomb when any cell has 3 or more links, otherwise
	/// bulldozer.
	/// </summary>
	bool AnalyseMatchAndCreateSpecials(List<CellScript> match)
	{
		//Detirmine if area is column, row, cross, or L 
		int numberOfCellsInMatch = match.Count;
		bool sucessfulSpecialCreated = false;
		if(numberOfCellsInMatch >= 4)
		{
			bool vertical = true;
			bool horizontal = true;
			
			//Cell the special is created from
			CellScript firstCell = null;
			
			//Matches could contain cells that have no neighbours, so we match against these instead. The last input in the game
			//is the most accurate to transform to, so we use the cell with the highest move index
			long currentMoveIndex = 0;
			
			//Determine if we are touching up and down, or left and right
			for(int i = 0; i < match.Count; i++)
			{
				CellScript currentCell = match[i];

				//Find cell with highest move index
				if(currentCell.moveIndex > currentMoveIndex)
				{
					currentMoveIndex = currentCell.moveIndex;
					firstCell = currentCell;
				}

				// Slots 0 and 2 are one axis and slots 1 and 3 the other; a link on an axis rules
				// out the line along the opposite axis.
				if((currentCell.matchingCells[0] != null) || (currentCell.matchingCells[2] != null))
				{
					vertical = false;
				}
				if((currentCell.matchingCells[1] != null) || (currentCell.matchingCells[3] != null))
				{
					horizontal = false;
				}
			}
			
			//Determine if we are a line or a block
			if(vertical != horizontal)
			{
				//Vertical and Horizontal equal z and x allow the other to be true to make a cross
				if(numberOfCellsInMatch == 4)
				{
					firstCell.cube.createOnDestroy = ECubeType.StripeSpecial;
					sucessfulSpecialCreated = true;
				}
				else
				{
					firstCell.cube.createOnDestroy = ECubeType.ColourSpecial;
					sucessfulSpecialCreated = true;
				}
			}
			else
			{
				//Work out connections around each cell to check for crosses.
				for(int i = 0; i < match.Count; i++)
				{
					CellScript currentCell = match[i];
					
					//Count the number of connections, if we find any with 3, then we have a cross
					int count = 0;
					for(ESide side = ESide.Left; side < ESide.Noof; side++)
					{
						if(currentCell.matchingCells[(int)side] != null)
						{
							count++;
						}
					}
					// Three or more links on one cell means a T or a cross.
					if(count > 2)
					{
						firstCell.cube.createOnDestroy = ECubeType.BombSpecial;
						sucessfulSpecialCreated = true;
						return sucessfulSpecialCreated;
					}
				}
				
				//Work out which cell needs to be the bulldozer.
				for(int i = 0; i < match.Count; i++)
				{
					CellScript currentCell = match[i];
					
					//Count the number of connections, if we find one with 2, then we have extremities
					int count = 0;
					for(ESide side = ESide.Left; side < ESide.Noof; side++)
					{
						if(currentCell.matchingCells[(int)side] != null)
						{
							count++;
						}
					}
					if(count == 2)
					{
						//Use the corner cell, where the connections form an L rather than a line
						bool isItLinked = false;
						// Two opposite links are a middle cell of a line; two adjacent links make
						// an L corner, and that corner becomes the bulldozer.
						if((currentCell.matchingCells[0] != null) && (currentCell.matchingCells[2] != null))
						{
							isItLinked = true;
						}
						if((currentCell.matchingCells[1] != null) && (currentCell.matchingCells[3] != null))
						{
							isItLinked = true;
						}
						if(!isItLinked)
						{
							firstCell = currentCell;
							break;
						}
					}
				}
				
				if(firstCell.cube != null)
				{
					firstCell.cube.createOnDestroy = ECubeType.BulldozerSpecial;
					sucessfulSpecialCreated = true;
				}
				else
				{
					Debug.Log("Tried to create a special where there isn't a cube, error in match analysis");
				}
			}
		}
		return sucessfulSpecialCreated;
	}
	
	void CacheAllConnectedGrids()
	{
		foreach(GridScript grid in grids)
		{
			grid.CacheAllConnectedGrids();
		}
	}
	
	bool MatchCubes(List<CellScript> match)
	{
		bool successfulMatch = false;
		
		//Find explosion origin, this is the cell with the highest move index, this is the last swipe which
		//triggered the match
		CubeScript explosionOrigin = null;
		long currentMoveIndex = 0;
		// The explosion starts at the cube on the most recently moved cell.
		foreach(CellScript cell in match)
		{
			if(cell.moveIndex > currentMoveIndex)
			{
				currentMoveIndex = cell.moveIndex;
				explosionOrigin = cell.cube;
			}
		}
		
		//Destroy Cubes
		foreach(CellScript cell in match)
		{
			//Calculate destruction delay from hit origin based on column
			float destructionDelay = (Mathf.Abs(cell.gridX - explosionOrigin.gridX) + Mathf.Abs(cell.gridY - explosionOrigin.gridY)) * explosionDelayMult;
			cell.grid.MatchCube(cell.cube, destructionDelay);
			successfulMatch = true;
		}

		//Play sound, this could be over played
		SFXControllerScript.instance.PlaySound(ESound.Match);
		
		return successfulMatch;
	}
	
	
	void MatchGridCells()
	{
		//Step One, Find matches
		for(int i = 0; i < grids.Length-1; i++)
		{
			for(int j = i+1; j < grids.Length; j++)
			{
				//Match Two Grids Sides Closest Position
				bool gridsTouching = false;
				for(ESide sideA = ESide.Left; sideA < ESide.Noof; sideA++)
				{
					for(ESide sideB = ESide.Left; sideB < ESide.Noof; sideB++)
					{
						//Find Side Point and Directions, use Point A ( could use centre point of match, but edge is more accurate) and the
						//direction being respective normals
						Vector3 aPoint, aDirection;
						grids[i].GetSideVectors(sideA, out aPoint, out aDirection);
						Vector3 bPoint, bDirection;
						grids[j].GetSideVectors(sideB, out bPoint, out bDirection);
						
						//Detirmine if the vectors are opposite and facing each other enough to be considered matches
						bool match = DoSideVectorsMatch(aPoint, aDirection, bPoint, bDirection);
						
						//If they are opposites, if they are the same on the XZ plane, by projecting one point onto the other and detecting the
						//closest position. Then we can assume it's a match.
						//As the direction is the sides normal, we then detect if the point is in the centre and face one another.
						
						//Step Two we now have two matched grids, search along each side of the cell to find matching cells
						//we can assume both cells have the same size.
						if(match)
						{
							if(MatchGridCells(grids[i], sideA, grids[j], sideB))
							{
								// A grid pair is added to connectedGrids once, even if several
								// sides touch.
								if(!gridsTouching)
								{
									grids[i].connectedGrids.Add(grids[j]);
									grids[j].connectedGrids.Add(grids[i]);
									gridsTouching = true;
								}
							}
						}
					}
				}
			}
		}
	}
	
	void MatchRemoteCells()
	{
		//Match all cells who have the remote side and are on the same axis with eachother. Need to cycle 2 by 2 snapping on the xz plane.
		//E.g Match 1 to 3, 1 to 4, 1 to 2 then 2 to 4 etc
		for(ECameraOrientation orientation = ECameraOrientation.PlusZMinusX; orientation < ECameraOrientation.Noof; orientation ++)
		{
			//Cycle grids
			for(int gridA = 0; gridA < grids.Length-1; gridA ++)
			{
				//Ensure gridA is horizontal
				if(MathsExtentionScript.RoundToAxis(grids[gridA].gridUp).y < 0.99f)
				{
					continue;
				}

				//Cycle comparing grids
				for(int gridB = gridA+1; gridB < grids.Length; gridB ++)
				{
					//Ensure gridB is horizontal
					if(MathsExtentionScript.RoundToAxis(grids[gridB].gridUp).y < 0.99f)
					{
						continue;
					}

					bool touchingGrids = false;

					//Only transition to grids that are an offset in height of the remoteGridHeightOffset from each other (2 on Y)
					float heightDistance = grids[gridA].transform.position.y - grids[gridB].transform.position.y;
					// Height difference counted in stacking steps. Example: a drop of 2.82 with an
					// offset of 1.41 gives 2.
					float remoteHeightOffset = Mathf.Round(heightDistance / remoteGridHeightOffset);

					//Dont process same height
					if(remoteHeightOffset == 0)
					{
						continue;
					}

					//Cycle through Cells of gridA on all it's edges
					for(ESide sideA = ESide.Left; sideA < ESide.Noof; sideA++)
					{
						//Get cells on A at the current side
						CellScript[] cellsWithEdgeOnThisSide = grids[gridA].GetCellsWithEdgeOnSide(sideA);

						//Cycle through our valid cells
						foreach(CellScript cell in cellsWithEdgeOnThisSide)
						{
							//Dont process cells which don't use remote
							if((cell.behaviour != ECellBehaviour.Invalid) && (cell.otherGridCell[(int)sideA] == null))
							{
								//Find position of remote cell on grid B
								Vector3 remoteCellPosition = cell.transform.position + (MoveVector(sideA)) + remoteOffset[(int)orientation] * remoteHeightOffset;

								//Find cell on grid b at the point
								CellScript remoteCell = grids[gridB].GetCellFromWorldPosition(remoteCellPosition);
								if(remoteCell != null)
								{
									//We detected a remote cell, save off in respective side list (group)
									//Match four ways
									cell.remoteCell[(int)orientation, (int)sideA] = remoteCell;
									remoteCell.remoteCell[(int)orientation, (int)GetOppositeSide(sideA)] = cell;

									//Save off who is connect to who
									if(!touchingGrids)
									{
										grids[gridA].connectedGrids.Add(grids[gridB]);
										grids[gridB].connectedGrids.Add(grids[gridA]);
										touchingGrids = true;
									}
								}
							}
						}
					}
				}
			}
		}
	}
	
	ESide GetOppositeSide(ESide side)
	{
		switch(side)
		{
			case ESide.Left: return ESide.Right;
			case ESide.Right: return ESide.Left;
			case ESide.Front: return ESide.Back;
			case ESide.Back: return ESide.Front;
		}
		// Sides without an opposite return Noof.
		return ESide.Noof;
	}

	Vector3 MoveVector(ESide side)
	{
		switch(side)
		{
			case ESide.Left: return -Vector3.right;
			case ESide.Right: return Vector3.right;
			case ESide.Front: return Vector3.forward;
			case ESide.Back: return -Vector3.forward;

		}
		return Vector3.zero;
	}
	
	bool DoSideVectorsMatch(Vector3 sideAPos, Vector3 sideADir, Vector3 sideBPos, Vector3 sideBDir)
	{
		//Are they opposites?
		if(Vector3.Dot(sideADir, sideBDir) > -0.9f)
		{
			return false;
		}
		
		//Project point b onto a and see if they are the same(or close) then they are facing and are in line with eachother
		if(Vector3.SqrMagnitude((Vector3.Dot(sideBPos - sideAPos, sideADir) * sideADir + sideAPos) - sideBPos) > 0.1f)
		{
			return false;
		}
		
		return true;
	}
	
	bool MatchGridCells(GridScript gridA, ESide sideA, GridScript gridB, ESide sideB)
	{
		bool touchingGrids = false;
		CellScript[] cellsA = gridA.GetCellsAlongSide(sideA);
		CellScript[] cellsB = gridB.GetCellsAlongSide(sideB);
		
		foreach(CellScript cellA in cellsA)
		{
			foreach(CellScript cellB in cellsB)
			{
				// Cells count as neighbours across grids when they lie within about 1.05 units, a
				// squared distance of 1.1.
				if(Vector3.SqrMagnitude(cellB.transform.position - cellA.transform.position) < 1.1f)
				{
					cellA.otherGridCell[(int)sideA] = cellB;
					cellB.otherGridCell[(int)sideB] = cellA;
					touchingGrids = true;
				}
			}
		}
		return touchingGrids;
	}
	
	void TotalScores()
	{
		totalNumberOfMoves = 0;
		totalScore = 0;
		foreach(GridScript grid in grids)
		{
			totalNumberOfMoves += grid.numberOfMoves;
			totalScore += grid.score;
		}
	}
	
	void CheckForGameEnd()
	{
		//Dont look if the game has completed, so we can fall through to the end state
		if(levelComplete == true)
		{
			return;
		}
		TotalScores();
		
		//If we are static, check if we have reached our goal
		bool everythingStatic = true;
		bool completedScore = true;
		bool allEffectsComplete = true;
		foreach(GridScript grid in grids)
		{
			if(grid.IsEverythingStatic() == false)
			{
				everythingStatic = false;
			}
			if(grid.gridComplete == false)
			{
				completedScore = false;
			}
			if(grid.DestructionEffectsComplete() == false)
			{
				allEffectsComplete = false;
			}
		}
		
		if(everythingStatic == true)
		{
			//Autocomplete run through of game
			if(PlayerPrefs.GetInt("AutoComplete", 0) == 1)
			{
				grids[0].DebugSetScore(minimumScore);
				TotalScores();
				completedScore = true;
				levelComplete = true;
				levelSuccess = true;
			}
			//Let us win on debug builds by pressing w
			if(Debug.isDebugBuild && Input.GetKey(KeyCode.W))
			{
				grids[0].DebugSetScore(minimumScore);
				TotalScores();
				completedScore = true;
				levelComplete = true;
				levelSuccess = true;
			}

			//if we have completed our score, and thats our goal
			if(completedScore)
			{
				//If our game mode is score, then check if our goal is score
				if((gameRequirement != EGameRequirement.Score) || (minimumScore == 0) || ((gameRequirement == EGameRequirement.Score) && (totalScore >= minimumScore)))
				{
					levelComplete = true;
					levelSuccess = true;
				}
				else
				{
					levelComplete = true;
					levelSuccess = false;
				}
			}
			
			//if we a game with moves
			if(gameRequirement == EGameRequirement.Moves)
			{
				//Check if we a number of moves
				if(maxNumberOfMoves > 0)
				{
					// Runs after the score check, so running out of moves overrides a success
					// found in the same frame; it waits for destruction effects to finish.
					if((totalNumberOfMoves >= maxNumberOfMoves) && (allEffectsComplete))
					{
						levelComplete = true;
						levelSuccess = false;
					}
				}
			}
		}

		//Time limit applies whether or not everything is static
		if(gameRequirement == EGameRequirement.Time)
		{
			// A maximumTime of 0 means no time limit.
			if((maximumTime > 0) && (levelTimer >= maximumTime))
			{
				levelComplete = true;
				levelSuccess = false;
			}
		}
	}

	public bool DidAchieveRequirement(EGameRequirement requirement) 
	{
		switch (requirement) 
		{
			case EGameRequirement.Moves:
			{
				// A limit of 0 means the requirement is always achieved.
				if (maxNumberOfMoves != 0 && totalNumberOfMoves > maxNumberOfMoves)
				{
					return false;
				}
				else
				{
					return true;
				}
			}
			case EGameRequirement.Score:
				{
					if (minimumScore != 0 && totalScore < minimumScore)
					{
						return false;
					}
					else
					{
						return true;
					}
				}
			case EGameRequirement.Time:
				{
					if (maximumTime != 0 && levelTimer > maximumTime)
					{
						return false;
					}
					else
					{
						return true;
					}
				}
		}
		return false;
	}

	public bool IsLevelComplete()
	{
		return levelComplete;
	}

	public bool[] GetAchievements()
	{
		return achievements;
	}

	public int GetWorld()
	{
		//Totally unscientific way of determining the world number
		return (levelNumber - 1) / 20;
	}

	public GridScript[] GetGrids()
	{
		return grids;
	}

	public bool LevelSuccess()
	{
		return levelSuccess;
	}
}
