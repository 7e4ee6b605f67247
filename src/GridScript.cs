using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// One grid of a level: finds its cells (CellScript children at whole-number local x and z), places
/// the starting cubes, rolls the cube the player drags, destroys matched cubes after their delay,
/// sets off specials and drops new cubes.
/// </summary>
public class GridScript : MonoBehaviour 
{
	#region Fields

	public float 						dragDistance					= 20.0f;
	public int 							debrisPerCube					= 4;
	public float 						debrisSpeed						= 4.0f;

	[HideInInspector]
	public List<GridScript> 			connectedGrids					= new List<GridScript>();
	[HideInInspector]
	public int 							pendingCubesToCreate;
	[HideInInspector]
	public List<CubeScript> 			cubes							= new List<CubeScript>();

	public bool 						hasInitialised					{ get; private set; }
	public int 							numberOfMoves					{ get; private set; }
	public int 							score							{ get; private set; }
	public BoxCollider 					boxCollider						{ get; private set; }
	public Vector3 						gridUp							{ get { return transform.up; } }

	private class PendingDestruction
	{
		public CubeScript cube;
		public CellScript cell;
		public EColour colour;
		public float delay;
	}

	private CellScript[,] 				cells;
	private CellScript[] 				allCells						= new CellScript[0];
	private int 						minX, minY, maxX, maxY;
	private List<GridScript> 			allConnectedGrids				= new List<GridScript>();
	private List<PendingDestruction> 	pendingDestructions				= new List<PendingDestruction>();
	private List<GameObject> 			explosions						= new List<GameObject>();
	private CubeScript 					selectedCube;
	private Vector3 					pressPosition;

	#endregion

	#region Methods

	void Awake()
	{
		boxCollider = GetComponent<BoxCollider>();
	}

	void Start()
	{
		FindCells();
		PlaceStartingCubes();
		hasInitialised = true;
	}

	void FindCells()
	{
		allCells = GetComponentsInChildren<CellScript>();
		minX = minY = int.MaxValue;
		maxX = maxY = int.MinValue;
		foreach (CellScript cell in allCells)
		{
			Vector3 local = transform.InverseTransformPoint(cell.transform.position);
			cell.gridX = Mathf.RoundToInt(local.x);
			cell.gridY = Mathf.RoundToInt(local.z);
			cell.SetGrid(this);
			minX = Mathf.Min(minX, cell.gridX);
			maxX = Mathf.Max(maxX, cell.gridX);
			minY = Mathf.Min(minY, cell.gridY);
			maxY = Mathf.Max(maxY, cell.gridY);
		}
		cells = new CellScript[maxX - minX + 1, maxY - minY + 1];
		foreach (CellScript cell in allCells)
			cells[cell.gridX - minX, cell.gridY - minY] = cell;
	}

	void PlaceStartingCubes()
	{
		foreach (CellScript cell in allCells)
		{
			if (cell.type == ECellType.Empty || cell.behaviour == ECellBehaviour.Invalid)
				continue;

			// The colours this cell may use: a fixed primary colour first, then random others. A
			// special is its primary colour alone, on every face, as one made in play is.
			bool special = cell.type != ECellType.Cube;
			List<EColour> colours = new List<EColour>();
			if (cell.primaryColour != ECellPrimaryColour.Default)
				colours.Add((EColour)(cell.primaryColour - 1));
			int numberOfColours = cell.multiColoured && !special ? cell.numberOfColours : 1;
			foreach (EColour colour in ShuffledPlayableColours())
			{
				if (colours.Count >= numberOfColours)
					break;
				if (!colours.Contains(colour))
					colours.Add(colour);
			}

			CubeScript cube = CreateCube(CellTypeToCubeType(cell.type), cell, false);
			if (cube == null)
				continue;
			// A starting cube is the latest input on its cell, as a drop is.
			cell.moveIndex = WorldScript.instance.moveIndex;
			WorldScript.instance.moveIndex++;
			// numberOfColourSides faces, in random order, take the colours in turn; the rest are White.
			List<ECubeSide> sides = ShuffledSides();
			for (int i = 0; i < sides.Count; i++)
				cube.SetSideColour(sides[i], special || i < cell.numberOfColourSides ? colours[i % colours.Count] : EColour.White);
		}
	}

	static ECubeType CellTypeToCubeType(ECellType cellType)
	{
		switch (cellType)
		{
			case ECellType.StripeSpecial: return ECubeType.StripeSpecial;
			case ECellType.ColourSpecial: return ECubeType.ColourSpecial;
			case ECellType.BombSpecial: return ECubeType.BombSpecial;
			case ECellType.BulldozerSpecial: return ECubeType.BulldozerSpecial;
		}
		return ECubeType.Normal;
	}

	static ObjectPoolScript PoolFor(ECubeType cubeType)
	{
		switch (cubeType)
		{
			case ECubeType.StripeSpecial: return GameControllerScript.instance.stripePool;
			case ECubeType.BulldozerSpecial: return GameControllerScript.instance.bulldozerPool;
			case ECubeType.BombSpecial: return GameControllerScript.instance.bombPool;
		}
		// Normal cubes and the colour special come from the cube pool.
		return GameControllerScript.instance.cubePool;
	}

	CubeScript CreateCube(ECubeType cubeType, CellScript cell, bool drop)
	{
		ObjectPoolScript pool = PoolFor(cubeType);
		GameObject cubeObject = pool.GetFreeObject();
		if (cubeObject == null)
		{
			Debug.Log("No free cube in " + pool.name);
			return null;
		}
		CubeScript cube = cubeObject.GetComponent<CubeScript>();
		cube.fromPool = pool;
		cube.type = cubeType;
		cube.createOnDestroy = ECubeType.None;
		cube.SetGrid(this);
		if (drop)
			cube.DropOntoCell(cell);
		else
			cube.PlaceOnCell(cell);
		cubes.Add(cube);
		return cube;
	}

	static List<EColour> ShuffledPlayableColours()
	{
		return Shuffled(new List<EColour>() { EColour.Red, EColour.Green, EColour.Pink, EColour.Blue, EColour.Yellow, EColour.Orange });
	}

	static List<ECubeSide> ShuffledSides()
	{
		return Shuffled(new List<ECubeSide>() { ECubeSide.PlusX, ECubeSide.MinusX, ECubeSide.PlusY, ECubeSide.MinusY, ECubeSide.PlusZ, ECubeSide.MinusZ });
	}

	static List<T> Shuffled<T>(List<T> list)
	{
		for (int i = list.Count - 1; i > 0; i--)
		{
			int j = Random.Range(0, i + 1);
			T swap = list[i];
			list[i] = list[j];
			list[j] = swap;
		}
		return list;
	}

	void Update()
	{
		UpdateInput();
		UpdateDestruction();
		UpdateDrops();
	}

	/// <summary>
	/// A press on one of this grid's cubes, dragged past dragDistance pixels, rolls it toward the
	/// grid side that points most along the drag on screen.
	/// </summary>
	void UpdateInput()
	{
		WorldScript world = WorldScript.instance;
		if (world.state != WorldScript.EState.Normal || GameControllerScript.instance.IsPaused() || !world.canSelectCube)
		{
			selectedCube = null;
			return;
		}

		if (Input.GetMouseButtonDown(0))
		{
			selectedCube = null;
			RaycastHit hit;
			if (Physics.Raycast(Camera.main.ScreenPointToRay(Input.mousePosition), out hit))
			{
				CubeScript cube = hit.collider.GetComponent<CubeScript>();
				if (cube != null && cube.grid == this && cube.IsMatchable())
				{
					selectedCube = cube;
					pressPosition = Input.mousePosition;
				}
			}
		}

		if (selectedCube == null)
			return;
		if (!Input.GetMouseButton(0) || !selectedCube.IsMatchable() || selectedCube.grid != this)
		{
			selectedCube = null;
			return;
		}

		Vector3 drag = Input.mousePosition - pressPosition;
		drag.z = 0.0f;
		if (drag.magnitude < dragDistance)
			return;

		// Compare the drag with each side's direction as the camera sees it.
		Vector3 cubeScreen = Camera.main.WorldToScreenPoint(selectedCube.transform.position);
		ESide bestSide = ESide.Noof;
		float bestDot = float.MinValue;
		for (ESide side = ESide.Left; side < ESide.Noof; side++)
		{
			Vector3 point, direction;
			GetSideVectors(side, out point, out direction);
			Vector3 screenDirection = Camera.main.WorldToScreenPoint(selectedCube.transform.position + direction) - cubeScreen;
			screenDirection.z = 0.0f;
			float dot = Vector3.Dot(screenDirection.normalized, drag.normalized);
			if (dot > bestDot)
			{
				bestDot = dot;
				bestSide = side;
			}
		}

		TryRoll(selectedCube, bestSide);
		selectedCube = null;
	}

	/// <summary>
	/// Rolls the cube one cell toward side when that cell exists, is valid and is free.
	/// </summary>
	void TryRoll(CubeScript cube, ESide side)
	{
		CellScript target = cube.GetCell().GetCellInDirection(side);
		if (target == null || target.behaviour == ECellBehaviour.Invalid || target.cube != null)
			return;

		cube.RollTo(target, side);
		SFXControllerScript.instance.PlaySound(ESound.Cube);
		numberOfMoves++;
		WorldScript.instance.canSelectCube = false;
		target.moveIndex = WorldScript.instance.moveIndex;
		WorldScript.instance.moveIndex++;
	}

	#endregion

	#region Cells

	public CellScript GetCell(int x, int y)
	{
		if (x < minX || x > maxX || y < minY || y > maxY)
			return null;
		return cells[x - minX, y - minY];
	}

	/// <summary>
	/// The cell under the point by the grid's local x and z; the height is ignored.
	/// </summary>
	public CellScript GetCellFromWorldPosition(Vector3 position)
	{
		Vector3 local = transform.InverseTransformPoint(position);
		return GetCell(Mathf.RoundToInt(local.x), Mathf.RoundToInt(local.z));
	}

	static void SideStep(ESide side, out int dx, out int dy)
	{
		dx = side == ESide.Left ? -1 : (side == ESide.Right ? 1 : 0);
		dy = side == ESide.Back ? -1 : (side == ESide.Front ? 1 : 0);
	}

	/// <summary>
	/// The cells of the outer row or column on that side.
	/// </summary>
	public CellScript[] GetCellsAlongSide(ESide side)
	{
		List<CellScript> result = new List<CellScript>();
		foreach (CellScript cell in allCells)
		{
			if ((side == ESide.Left && cell.gridX == minX) || (side == ESide.Right && cell.gridX == maxX) ||
			    (side == ESide.Back && cell.gridY == minY) || (side == ESide.Front && cell.gridY == maxY))
				result.Add(cell);
		}
		return result.ToArray();
	}

	/// <summary>
	/// Every cell with no neighbour of its own grid on that side, holes included.
	/// </summary>
	public CellScript[] GetCellsWithEdgeOnSide(ESide side)
	{
		int dx, dy;
		SideStep(side, out dx, out dy);
		List<CellScript> result = new List<CellScript>();
		foreach (CellScript cell in allCells)
		{
			if (GetCell(cell.gridX + dx, cell.gridY + dy) == null)
				result.Add(cell);
		}
		return result.ToArray();
	}

	/// <summary>
	/// The middle of the grid's outer edge on that side and its outward normal, in world space.
	/// </summary>
	public void GetSideVectors(ESide side, out Vector3 point, out Vector3 direction)
	{
		int dx, dy;
		SideStep(side, out dx, out dy);
		float midX = (minX + maxX) * 0.5f;
		float midY = (minY + maxY) * 0.5f;
		float edgeX = dx < 0 ? minX - 0.5f : (dx > 0 ? maxX + 0.5f : midX);
		float edgeY = dy < 0 ? minY - 0.5f : (dy > 0 ? maxY + 0.5f : midY);
		point = transform.TransformPoint(new Vector3(edgeX, 0.0f, edgeY));
		direction = transform.TransformDirection(new Vector3(dx, 0.0f, dy));
	}

	public void CacheAllConnectedGrids()
	{
		allConnectedGrids.Clear();
		List<GridScript> open = new List<GridScript>() { this };
		while (open.Count > 0)
		{
			GridScript grid = open[0];
			open.RemoveAt(0);
			foreach (GridScript other in grid.connectedGrids)
			{
				if (other != this && !allConnectedGrids.Contains(other))
				{
					allConnectedGrids.Add(other);
					open.Add(other);
				}
			}
		}
	}

	public int GetNumberOfCubesOnGrid()
	{
		int count = 0;
		foreach (CellScript cell in allCells)
		{
			if (cell.cube != null)
				count++;
		}
		return count;
	}

	public int GetNumberOfCubesInConnectedGrids()
	{
		int count = GetNumberOfCubesOnGrid();
		foreach (GridScript grid in allConnectedGrids)
			count += grid.GetNumberOfCubesOnGrid();
		return count;
	}

	public void ClearMatchCells()
	{
		foreach (CellScript cell in allCells)
		{
			for (int i = 0; i < cell.matchingCells.Length; i++)
				cell.matchingCells[i] = null;
			cell.matchId = 0;
		}
	}

	/// <summary>
	/// No cube left on the grid and none pending: none waiting to drop or to be destroyed, so the
	/// score is whole and no special is still to be left behind.
	/// </summary>
	public bool gridComplete
	{
		get { return pendingCubesToCreate == 0 && pendingDestructions.Count == 0 && GetNumberOfCubesOnGrid() == 0; }
	}

	public void DebugSetScore(int newScore)
	{
		score = newScore;
	}

	public bool IsEverythingStatic()
	{
		foreach (CubeScript cube in cubes)
		{
			if (cube.IsMoving())
				return false;
		}
		return true;
	}

	public bool DestructionEffectsComplete()
	{
		if (pendingDestructions.Count > 0)
			return false;
		foreach (GameObject explosion in explosions)
		{
			if (explosion.activeSelf)
				return false;
		}
		return true;
	}

	#endregion

	#region Matching

	/// <summary>
	/// Takes the cube off its cell now, so it no longer counts and the cell is free, and destroys it
	/// after the delay.
	/// </summary>
	public void MatchCube(CubeScript cube, float delay)
	{
		if (cube.matched)
			return;
		PendingDestruction pending = new PendingDestruction();
		pending.cube = cube;
		pending.cell = cube.GetCell();
		pending.colour = cube.GetColourForSideWorldSpace(ECubeSide.PlusY);
		pending.delay = delay;
		cube.matched = true;
		cube.LeaveCell();
		pendingDestructions.Add(pending);
	}

	public void DestroyAllCubesOfColour(EColour colour)
	{
		foreach (CubeScript cube in cubes.ToArray())
		{
			if (cube.GetCell() != null && !cube.matched && cube.GetColourForSideWorldSpace(ECubeSide.PlusY) == colour)
				MatchCube(cube, 0.0f);
		}
	}

	void UpdateDestruction()
	{
		foreach (PendingDestruction pending in pendingDestructions.ToArray())
		{
			pending.delay -= Time.deltaTime;
			if (pending.delay <= 0.0f)
			{
				pendingDestructions.Remove(pending);
				DestroyCube(pending);
			}
		}
		explosions.RemoveAll(explosion => !explosion.activeSelf);
	}

	void DestroyCube(PendingDestruction pending)
	{
		CubeScript cube = pending.cube;
		CellScript cell = pending.cell;
		score += 10;
		cell.DisplayScore(10);
		ThrowDebris(cube);

		cubes.Remove(cube);
		ECubeType leaves = cube.createOnDestroy;
		ECubeType goesOff = cube.type;
		ReleaseCube(cube);

		if (leaves != ECubeType.None && cell.cube == null)
		{
			CubeScript special = CreateCube(leaves, cell, false);
			if (special != null)
			{
				for (ECubeSide side = ECubeSide.PlusX; side <= ECubeSide.MinusZ; side++)
					special.SetSideColour(side, pending.colour);
			}
		}

		if (goesOff != ECubeType.Normal && goesOff != ECubeType.None)
			GoOff(goesOff, cell, pending.colour);
	}

	static void ReleaseCube(CubeScript cube)
	{
		cube.ClearCell();
		cube.matched = false;
		cube.createOnDestroy = ECubeType.None;
		cube.fromPool.ReleaseObject(cube.gameObject);
	}

	void ThrowDebris(CubeScript cube)
	{
		ObjectPoolScript pool = GameControllerScript.instance.cubeDebrisPool;
		for (int i = 0; i < debrisPerCube; i++)
		{
			GameObject debrisObject = pool.GetFreeObject();
			if (debrisObject == null)
				return;
			CubeDebrisScript debris = debrisObject.GetComponent<CubeDebrisScript>();
			debris.SetPool(pool);
			debris.Reset();
			for (ECubeSide side = ECubeSide.PlusX; side <= ECubeSide.MinusZ; side++)
				debris.SetSideColour(side, cube.GetSideColour(side));
			debrisObject.transform.position = cube.transform.position;
			debrisObject.transform.rotation = cube.transform.rotation;
			Rigidbody body = debrisObject.GetComponent<Rigidbody>();
			body.WakeUp();
			body.velocity = (gridUp + new Vector3(Random.Range(-1.0f, 1.0f), 0.0f, Random.Range(-1.0f, 1.0f))) * debrisSpeed;
		}
	}

	/// <summary>
	/// A matched special destroys its row (stripe), column (bulldozer), the eight cells around it
	/// (bomb) or every cube of its colour (colour special), each after a delay by distance.
	/// </summary>
	void GoOff(ECubeType special, CellScript origin, EColour colour)
	{
		StartExplosion(origin.transform.position);
		switch (special)
		{
			case ECubeType.ColourSpecial:
			{
				SFXControllerScript.instance.PlaySound(ESound.ColourExplode);
				WorldScript.instance.DestroyAllCubesOfColour(colour);
				return;
			}
			case ECubeType.StripeSpecial:
			{
				SFXControllerScript.instance.PlaySound(ESound.StripeExplode);
				break;
			}
			case ECubeType.BulldozerSpecial:
			{
				SFXControllerScript.instance.PlaySound(ESound.BallDozerExplode);
				break;
			}
			case ECubeType.BombSpecial:
			{
				SFXControllerScript.instance.PlaySound(ESound.Bomb);
				break;
			}
		}

		foreach (CellScript cell in allCells)
		{
			int dx = Mathf.Abs(cell.gridX - origin.gridX);
			int dy = Mathf.Abs(cell.gridY - origin.gridY);
			bool hit = (special == ECubeType.StripeSpecial && dy == 0) ||
			           (special == ECubeType.BulldozerSpecial && dx == 0) ||
			           (special == ECubeType.BombSpecial && dx <= 1 && dy <= 1);
			if (!hit || cell == origin)
				continue;
			float delay = (dx + dy) * WorldScript.instance.explosionDelayMult;
			cell.PlaySpecialEffect(delay);
			if (cell.cube != null && !cell.cube.matched && !cell.cube.IsMoving())
				MatchCube(cell.cube, delay);
		}
	}

	void StartExplosion(Vector3 position)
	{
		ObjectPoolScript pool = GameControllerScript.instance.explosionPool;
		GameObject explosion = pool.GetFreeObject();
		if (explosion == null)
			return;
		explosion.transform.position = position;
		OneShotEffectScript effect = explosion.GetComponent<OneShotEffectScript>();
		effect.fromPool = pool;
		effect.Play();
		explosions.Add(explosion);
	}

	void UpdateDrops()
	{
		while (pendingCubesToCreate > 0)
		{
			List<CellScript> free = new List<CellScript>();
			foreach (CellScript candidate in allCells)
			{
				if (candidate.behaviour != ECellBehaviour.Invalid && candidate.cube == null && !IsAwaitingSpecial(candidate))
					free.Add(candidate);
			}
			if (free.Count == 0)
				return;
			CellScript cell = free[Random.Range(0, free.Count)];
			CubeScript cube = CreateCube(ECubeType.Normal, cell, true);
			if (cube == null)
				return;
			pendingCubesToCreate--;
			// A drop is the latest input on its cell, as a roll is.
			cell.moveIndex = WorldScript.instance.moveIndex;
			WorldScript.instance.moveIndex++;
			ColourDroppedCube(cube);
		}
	}

	bool IsAwaitingSpecial(CellScript cell)
	{
		foreach (PendingDestruction pending in pendingDestructions)
		{
			if (pending.cell == cell && pending.cube.createOnDestroy != ECubeType.None)
				return true;
		}
		return false;
	}

	/// <summary>
	/// Six coloured faces using 1, 2, 3 or 6 playable colours, as the world's drop settings say.
	/// </summary>
	void ColourDroppedCube(CubeScript cube)
	{
		WorldScript world = WorldScript.instance;
		int numberOfColours = world.singleColour ? 1 : (world.twoColour ? 2 : (world.threeColour ? 3 : 6));
		List<EColour> colours = ShuffledPlayableColours();
		List<ECubeSide> sides = ShuffledSides();
		for (int i = 0; i < sides.Count; i++)
			cube.SetSideColour(sides[i], colours[i % numberOfColours]);
	}

	#endregion

	#region Level flow

	/// <summary>
	/// Every cube of the grid back to its pool, including those waiting to be destroyed.
	/// </summary>
	public void DestroyGrid()
	{
		// Cubes waiting to be destroyed are still in cubes.
		pendingDestructions.Clear();
		foreach (CubeScript cube in cubes)
			ReleaseCube(cube);
		cubes.Clear();
		pendingCubesToCreate = 0;
		selectedCube = null;
	}

	public void Reset()
	{
		DestroyGrid();
		numberOfMoves = 0;
		score = 0;
		foreach (CellScript cell in allCells)
		{
			cell.Reset();
			cell.cube = null;
		}
		PlaceStartingCubes();
	}

	#endregion
}
