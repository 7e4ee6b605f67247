using System.Globalization;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Opens a level of the example's build the way the game does (a save that has seen the intro, won
/// levels 1 to levelsWon and starts on that level), and plays it through the command loop.
/// </summary>
public abstract class LevelTest : EngineTest
{
	protected Game game;

	protected WorldScript Level(int number, int levelsWon = 1)
	{
		game = new Game(null, false);
		for (int level = 1; level <= levelsWon; level++)
			PlayerPrefs.SetInt("StarsForLevel" + level, 1);
		PlayerPrefs.SetInt("StartupLevel", number);
		SceneManager.LoadScene("CommonScene");
		for (int i = 0; i < 600 && !(GameControllerScript.instance != null && GameControllerScript.instance.titlescreenPanelScript.GetState() == PanelScript.EState.Open); i++)
			Frames(1);
		game.Run("press GameControllerScript.StartGame");
		Settle();
		return WorldScript.instance;
	}

	/// <summary>Frames until the level is in play, still and unpaused, or over.</summary>
	protected void Settle(int most = 300)
	{
		for (int i = 0; i < most; i++)
		{
			Frames(1);
			WorldScript world = WorldScript.instance;
			bool still = true;
			foreach (GridScript grid in world.GetGrids())
				still &= grid.IsEverythingStatic() && grid.DestructionEffectsComplete() && grid.pendingCubesToCreate == 0;
			if (still && (world.state == WorldScript.EState.End || (world.state != WorldScript.EState.Setup && !GameControllerScript.instance.IsPaused())))
			{
				Frames(1);
				return;
			}
		}
	}

	protected static GridScript Grid(int index = 0)
	{
		return WorldScript.instance.GetGrids()[index];
	}

	protected static CubeScript CubeAt(GridScript grid, int x, int y)
	{
		return grid.GetCell(x, y).cube;
	}

	/// <summary>Lays out a grid's starting cubes, rows[y][x]: '.' none, R G B P Y O a cube of that colour,
	/// s c b d a red stripe, colour, bomb or bulldozer special; then restarts the level.</summary>
	protected void Arrange(GridScript grid, params string[] rows)
	{
		for (int y = 0; y < rows.Length; y++)
		{
			for (int x = 0; x < rows[y].Length; x++)
			{
				CellScript cell = grid.GetCell(x, y);
				char c = rows[y][x];
				cell.multiColoured = false;
				cell.numberOfColourSides = 6;
				cell.type = "scbd".IndexOf(c) >= 0 ? (ECellType)("scbd".IndexOf(c) + 2) : (c == '.' ? ECellType.Empty : ECellType.Cube);
				cell.primaryColour = "scbd".IndexOf(c) >= 0 ? ECellPrimaryColour.Red : (ECellPrimaryColour)("-RGPBYO".IndexOf(c) < 0 ? 0 : "-RGPBYO".IndexOf(c));
			}
		}
		GameControllerScript.instance.ResetLevel();
		Settle();
	}

	/// <summary>Presses on the cube and drags toward the side as the camera shows it, as a player does.</summary>
	protected void Swipe(GridScript grid, int x, int y, ESide side)
	{
		CubeScript cube = CubeAt(grid, x, y);
		Vector3 point, direction;
		grid.GetSideVectors(side, out point, out direction);
		Vector3 from = Camera.main.WorldToScreenPoint(cube.transform.position);
		Vector3 towards = Camera.main.WorldToScreenPoint(cube.transform.position + direction) - from;
		towards.z = 0.0f;
		Vector3 to = from + towards.normalized * 40.0f;
		game.Run("down " + Pixel(from));
		game.Run("move " + Pixel(to));
		game.Run("up " + Pixel(to));
		Settle();
	}

	static string Pixel(Vector3 p)
	{
		return p.x.ToString(CultureInfo.InvariantCulture) + " " + p.y.ToString(CultureInfo.InvariantCulture);
	}
}
