/*
 * Plays the example's levels through LevelTest's helpers and checks the results: rolls, matches
 * and scores, specials formed and set off, links between grids, ice and paint, winning or losing
 * on moves or time, and the cube pool. Each test loads a level with Level and may rewrite a grid
 * with Arrange, which restarts the level. It then plays with Swipe or direct calls, and uses
 * Frames to let animations and timers run. GridGeometryTests builds an extra 3 by 3 grid next to a
 * loaded level to check cell lookup and side vectors.
 */
using UnityEngine;
using Xunit;

public class LevelTests : LevelTest
{
	[Fact]
	public void ASwipeRollsACubeAndChangesItsTopColour()
	{
		Level(1);
		CubeScript cube = CubeAt(Grid(), 3, 0);
		// Every face is painted white first, so after the roll the top colour can only come from
		// the one blue face.
		for (ECubeSide side = ECubeSide.PlusX; side <= ECubeSide.MinusZ; side++)
			cube.SetSideColour(side, EColour.White);
		cube.SetSideColour(ECubeSide.PlusY, EColour.Red);
		cube.SetSideColour(ECubeSide.PlusX, EColour.Blue);

		Swipe(Grid(), 3, 0, ESide.Left);
		Assert.Same(cube, CubeAt(Grid(), 2, 0));
		Assert.Equal(EColour.Blue, cube.GetColourForSideWorldSpace(ECubeSide.PlusY));
		Assert.Equal(1, WorldScript.instance.totalNumberOfMoves);
		Assert.Contains("[sound] cube", output.ToString());
	}

	[Fact]
	public void AStartingLineIsMatchedScoredAndRefilled()
	{
		Level(1);
		// Three reds fill row 0 and a blue sits at (0,3), so only the reds should match, scoring
		// 30.
		Arrange(Grid(), "RRR.", "....", "....", "B...");
		Frames(60);
		Assert.Equal(30, WorldScript.instance.totalScore);
		Assert.Equal(2, Grid().GetNumberOfCubesInConnectedGrids());
		Assert.DoesNotContain("[exception]", output.ToString());
	}

	[Fact]
	public void AStartingSpecialIsItsPrimaryColourOnEveryFace()
	{
		Level(1);
		// The other settings as the inspector has them: six colours on six sides.
		CellScript fixedColour = Grid().GetCell(1, 2), randomColour = Grid().GetCell(2, 2);
		fixedColour.type = ECellType.StripeSpecial;
		fixedColour.primaryColour = ECellPrimaryColour.Blue;
		randomColour.type = ECellType.BombSpecial;
		GameControllerScript.instance.ResetLevel();
		Settle();
		CubeScript stripe = CubeAt(Grid(), 1, 2), bomb = CubeAt(Grid(), 2, 2);
		EColour bombColour = bomb.GetSideColour(ECubeSide.PlusX);
		Assert.NotEqual(EColour.White, bombColour);
		for (ECubeSide side = ECubeSide.PlusX; side <= ECubeSide.MinusZ; side++)
		{
			Assert.Equal(EColour.Blue, stripe.GetSideColour(side));
			Assert.Equal(bombColour, bomb.GetSideColour(side));
		}
	}

	[Fact]
	public void TheCountDropsAtOnceWhenACubeIsMatched()
	{
		Level(1);
		GridScript grid = Grid();
		CubeScript cube = CubeAt(grid, 0, 0);
		// MatchCube takes the cube off its cell and the count at once (3 to 2 on level 1). Its
		// effect still runs and it stays active until about 40 frames later, when the 10 points
		// are in.
		grid.MatchCube(cube, 0.5f);
		Assert.Equal(2, grid.GetNumberOfCubesInConnectedGrids());
		Assert.Null(grid.GetCell(0, 0).cube);
		Assert.False(grid.DestructionEffectsComplete());
		Assert.True(cube.gameObject.activeSelf);
		Frames(40);
		Assert.False(cube.gameObject.activeSelf);
		Assert.Equal(10, grid.score);
	}

	[Theory]
	[InlineData(1, ECubeType.StripeSpecial, 2, 1, ESide.Back, new string[] { "RR.R", "..R.", "....", "...." })]
	[InlineData(1, ECubeType.BombSpecial, 1, 2, ESide.Back, new string[] { ".R..", "R.R.", ".R..", "...." })]
	[InlineData(1, ECubeType.BulldozerSpecial, 3, 0, ESide.Left, new string[] { "RR.R", "..R.", "..R.", "...." })]
	[InlineData(2, ECubeType.ColourSpecial, 2, 0, ESide.Front, new string[] { "..R", "RR.", "..." })]
	public void LongerLinesAndShapesLeaveASpecialWhereTheLastCubeLanded(int level, ECubeType special, int x, int y, ESide side, string[] rows)
	{
		Level(level);
		// Arrange only edits cell settings before restarting, so the second grid's two reds
		// survive the first grid's Arrange.
		if (level == 2)
			Arrange(Grid(1), "...", "RR.", "...");
		Arrange(Grid(), rows);
		// The landing cell is one step toward the side. Stripe: (2,1) Back lands on (2,0), making
		// RRRR. Bomb: (1,2) lands on (1,1), the centre of a plus. Bulldozer: (3,0) Left lands on
		// (2,0), joining row 0 to the column below.
		int landX = x + (side == ESide.Left ? -1 : (side == ESide.Right ? 1 : 0));
		int landY = y + (side == ESide.Back ? -1 : (side == ESide.Front ? 1 : 0));
		Swipe(Grid(), x, y, side);
		CubeScript left = CubeAt(Grid(), landX, landY);
		Assert.Equal(special, left.type);
		Assert.Equal(EColour.Red, left.GetSideColour(ECubeSide.MinusZ));
		// Every red placed takes part, so only the special should remain.
		Assert.Equal(1, Grid().GetNumberOfCubesInConnectedGrids());
	}

	[Theory]
	[InlineData('s', 3, 1, "stripe explode")]
	[InlineData('d', 1, 0, "balldozer explode")]
	[InlineData('b', 2, 0, "[sound] bomb")]
	[InlineData('c', 3, 0, "colour explode")]
	public void AMatchedSpecialGoesOff(char special, int targetX, int targetY, string sound)
	{
		Level(1);
		// Arrange makes the special at (1,1) red, so rolling (0,3) Right onto (1,3) lines up three
		// reds in column 1. The target is (3,1) in the stripe's row, (1,0) above the bulldozer,
		// (2,0) diagonal to the bomb, or a red at (3,0) for the colour special. The blue at (3,3)
		// must survive.
		string[] rows = { "....", ".s..", ".R..", "R..B" };
		rows[1] = rows[1].Replace('s', special);
		char[] row = rows[targetY].ToCharArray();
		row[targetX] = special == 'c' ? 'R' : 'B';
		rows[targetY] = new string(row);
		Arrange(Grid(), rows);
		CubeScript target = CubeAt(Grid(), targetX, targetY);
		CubeScript survivor = CubeAt(Grid(), 3, 3);

		Swipe(Grid(), 0, 3, ESide.Right);
		Frames(30);
		Assert.Contains(sound, output.ToString());
		Assert.Null(target.GetCell());
		Assert.False(target.gameObject.activeSelf);
		Assert.Same(survivor, CubeAt(Grid(), 3, 3));
	}

	[Fact]
	public void OnLevel2AFourAcrossTheSeamLeavesAStripeThatTheLastMatchSetsOffToWin()
	{
		WorldScript world = Level(2);
		GridScript left = Grid(0), right = Grid(1);
		// The four made at (2,1) leaves a stripe, 40 points and three cubes. The last of the three
		// right-grid moves sets the stripe off: 70 is 40 plus 30, and the moves total 4.
		Swipe(left, 2, 0, ESide.Front);
		Assert.Equal(ECubeType.StripeSpecial, CubeAt(left, 2, 1).type);
		Assert.Equal(40, world.totalScore);
		Assert.Equal(3, left.GetNumberOfCubesInConnectedGrids());

		Swipe(right, 1, 0, ESide.Left);
		Swipe(right, 0, 0, ESide.Front);
		Swipe(right, 2, 1, ESide.Left);
		Frames(60);
		Assert.Contains("stripe explode", output.ToString());
		foreach (GridScript grid in world.GetGrids())
			Assert.DoesNotContain(grid.GetComponentsInChildren<CellScript>(), cell => cell.IsWaitingToPlaySpecialEffect());
		Assert.Equal(70, world.totalScore);
		Assert.Equal(4, world.totalNumberOfMoves);
		Assert.Equal("Level Completed!", GameControllerScript.instance.levelEndPanelScript.titleText.text);
	}

	[Fact]
	public void OnLevel2AThreeThatLeavesCubesIsScoredAndOneNewCubeDropsOntoTheLeftGrid()
	{
		WorldScript world = Level(2);
		GridScript left = Grid(0);
		Swipe(left, 2, 0, ESide.Left);
		Assert.Equal(30, world.totalScore);
		Assert.Single(left.cubes);
		Assert.Equal(4, left.GetNumberOfCubesInConnectedGrids());
		Assert.Equal(4, GameControllerScript.instance.cubePool.NumberInUse());
		Assert.Equal(WorldScript.EState.Normal, world.state);
	}

	[Fact]
	public void GridsApartInHeightLinkThroughRemoteCellsThatFollowTheCamera()
	{
		Level(3);
		GridScript upper = Grid(0), lower = Grid(1);
		// The remote cells join the two grids: left of upper (0,1) is lower (3,1). After the
		// camera turns to MinusXMinusZ, upper (0,2) leads to lower (3,0) and upper (0,1) leads
		// nowhere.
		Assert.Same(lower.GetCell(3, 1), upper.GetCell(0, 1).GetCellInDirection(ESide.Left));
		Assert.Same(upper.GetCell(0, 1), lower.GetCell(3, 1).GetCellInDirection(ESide.Right));

		CameraScript.instance.initialOrientation = ECameraOrientation.MinusXMinusZ;
		CameraScript.instance.Reset();
		Assert.Equal(ECameraOrientation.MinusXMinusZ, CameraScript.instance.orientation);
		Assert.Same(lower.GetCell(3, 0), upper.GetCell(0, 2).GetCellInDirection(ESide.Left));
		Assert.Null(upper.GetCell(0, 1).GetCellInDirection(ESide.Left));
	}

	[Fact]
	public void IceSlidesACubeOnWithASkidAndPaintColoursTheFaceThatLands()
	{
		Level(3);
		GridScript upper = Grid(0);
		CubeScript sliding = CubeAt(upper, 3, 0);
		// The roll from (3,0) crosses ice to (0,0) and should land red side down with green on
		// top.
		Swipe(upper, 3, 0, ESide.Left);
		Assert.Same(sliding, CubeAt(upper, 0, 0));
		Assert.Equal(EColour.Red, sliding.GetColourForSideWorldSpace(ECubeSide.MinusY));
		Assert.Equal(EColour.Green, sliding.GetColourForSideWorldSpace(ECubeSide.PlusY));
		Assert.Contains(Object.FindObjectsOfType<OneShotEffectScript>(), effect => effect.name == "Snow Skid(Clone)");
		Frames(30);
		Assert.DoesNotContain(Object.FindObjectsOfType<OneShotEffectScript>(), effect => effect.name == "Snow Skid(Clone)");
	}

	[Fact]
	public void ACubeThatSlidesOntoAnotherGridIsInThatGridsCubesAlone()
	{
		Level(3);
		GridScript upper = Grid(0), lower = Grid(1);
		// Making upper (0,0) ice and emptying the lower grid lets the slide carry on into lower
		// (3,0).
		upper.GetCell(0, 0).behaviour = ECellBehaviour.Ice;
		Arrange(lower, "....", "....", "....");
		CubeScript cube = CubeAt(upper, 3, 0);
		Swipe(upper, 3, 0, ESide.Left);
		Assert.Same(cube, CubeAt(lower, 3, 0));
		Assert.Contains(cube, lower.cubes);
		Assert.DoesNotContain(cube, upper.cubes);
	}

	[Fact]
	public void ATimedLevelIsWonByRollsOverTheIceAndThroughARemoteCell()
	{
		Level(3);
		GridScript upper = Grid(0), lower = Grid(1);
		Swipe(upper, 3, 0, ESide.Left);
		CubeScript cube = CubeAt(upper, 0, 0);
		// Rolling Left from (0,0) goes through the remote cell onto the lower grid, which should
		// win the timed level with 3 stars.
		Swipe(upper, 0, 0, ESide.Left);
		Assert.Same(lower, cube.grid);
		Frames(120);
		Assert.True(WorldScript.instance.LevelSuccess());
		Assert.Equal(EGameState.LevelEnd, GameControllerScript.instance.GetState());
		Assert.Equal(3, SaveDataScript.instance.GetStarsForLevel(3));
	}

	[Fact]
	public void RunningOutOfMovesFailsTheLevel()
	{
		WorldScript world = Level(1);
		// The limit is set after loading, so this one swipe uses up every move.
		world.maxNumberOfMoves = 1;
		Swipe(Grid(), 0, 0, ESide.Front);
		Frames(60);
		Assert.True(world.IsLevelComplete());
		Assert.False(world.LevelSuccess());
		Assert.Equal("Level Failed!", GameControllerScript.instance.levelEndPanelScript.titleText.text);
	}

	[Fact]
	public void RunningOutOfTimeFailsTheLevel()
	{
		WorldScript world = Level(3);
		// With nothing played, 70 frames are expected to pass the one-second limit.
		world.maximumTime = 1.0f;
		Frames(70);
		Assert.True(world.IsLevelComplete());
		Assert.False(world.LevelSuccess());
	}

	[Fact]
	public void ResetLevelAndShutdownLeaveNoCubeOutOfItsPool()
	{
		Level(1);
		ObjectPoolScript pool = GameControllerScript.instance.cubePool;
		Grid().MatchCube(CubeAt(Grid(), 0, 0), 1.0f);
		GameControllerScript.instance.ResetLevel();
		Frames(90);
		// Level 1 starts with three cubes, so three are in use again after the reset.
		Assert.Equal(3, pool.NumberInUse());

		WorldScript.instance.Shutdown();
		Assert.Equal(0, pool.NumberInUse());
	}
}

public class GridGeometryTests : LevelTest
{
	/// <summary>
	/// Builds a 3 by 3 grid at (20, 0, 20) and turns it. Switching off child cell 4 should leave a
	/// hole at (1,1).
	/// </summary>
	GridScript Extra(Quaternion rotation)
	{
		GridScript grid = null;
		Engine.Build(() => grid = Scenes.Grid("Extra", new Vector3(20.0f, 0.0f, 20.0f), 3, 3));
		grid.transform.rotation = rotation;
		grid.GetComponentsInChildren<CellScript>()[4].gameObject.SetActive(false);
		Frames(2);
		return grid;
	}

	[Fact]
	public void CellsAroundAHoleHaveAnEdgeOnThatSide()
	{
		Level(1);
		GridScript grid = Extra(Quaternion.identity);
		Assert.Null(grid.GetCell(1, 1));
		Assert.Equal(3, grid.GetCellsAlongSide(ESide.Left).Length);
		CellScript[] edged = grid.GetCellsWithEdgeOnSide(ESide.Left);
		// Four cells have a left edge: the three along the side and (2,1), whose left neighbour is
		// the hole.
		Assert.Equal(4, edged.Length);
		Assert.Contains(grid.GetCell(2, 1), edged);
	}

	[Fact]
	public void SideVectorsTurnWithTheGrid()
	{
		Level(1);
		GridScript grid = Extra(Quaternion.AngleAxis(90.0f, Vector3.up));
		Vector3 point, direction;
		grid.GetSideVectors(ESide.Right, out point, out direction);
		// Turning 90 degrees about up carries +X to (0,0,-1), so the Right direction points that
		// way and Front comes out as +X.
		Assert.Equal(new Vector3(0.0f, 0.0f, -1.0f), direction);
		Assert.Equal(new Vector3(21.0f, 0.0f, 17.5f), point);
		grid.GetSideVectors(ESide.Front, out point, out direction);
		Assert.Equal(new Vector3(1.0f, 0.0f, 0.0f), direction);
		Assert.Equal(new Vector3(22.5f, 0.0f, 19.0f), point);
	}
}
