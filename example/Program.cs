// The start: does the host's part of the engine. It registers the build's scenes, loads the first,
// runs the frame loop at 1/60 s and takes typed commands, one a line, from standard input.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using UnityEngine;

/// <summary>
/// Drives the engine from text: the constructor loads the first scene, and Run maps each command
/// line to mouse or key input, a reflection call or a state dump, most of them followed by one
/// frame so their effect has run before the next line.
/// </summary>
public class Game
{
	/// <summary>
	/// Every frame, from the constructor, Frames or a command, advances by this fixed step of about
	/// 0.0167 s, so game time depends only on how many frames ran.
	/// </summary>
	public const float frameStep = 1.0f / 60.0f;

	/// <summary>A new start: a fresh engine, the prefs read back from prefsFile, and the splash loaded.</summary>
	public Game(string prefsFile, bool debug)
	{
		// The engine is reset before prefs are read and scenes registered; LoadScene(0) then needs
		// the build list that Scenes.Register fills, whose first entry is the splash.
		Engine.Reset();
		Prime31.PlayGameServices.Clear();
		Debug.isDebugBuild = debug;
		PlayerPrefs.Load(prefsFile);
		Scenes.Register();
		UnityEngine.SceneManagement.SceneManager.LoadScene(0);
		// One frame runs at once, so the splash has already stepped when the first command
		// arrives.
		Engine.Frame(frameStep);
	}

	public void Frames(int count)
	{
		// Stops as soon as a frame requests quit, so "frames 1000" may run fewer; a count of zero
		// or less runs none.
		for (int i = 0; i < count && !Engine.quitRequested; i++)
			Engine.Frame(frameStep);
	}

	/// <summary>Runs one command; false once the game should stop.</summary>
	public bool Run(string line)
	{
		// Only spaces separate words, and runs of them count as one, so "press   A.B" still gives
		// two words.
		string[] words = line.Trim().Split(new char[] { ' ' }, StringSplitOptions.RemoveEmptyEntries);
		// A blank line runs no frame and only reports whether quit was requested.
		if (words.Length == 0)
			return !Engine.quitRequested;
		switch (words[0])
		{
			case "quit":
				return false;
			case "frames":
				// Math.Max makes "frames 0" or a negative count still run one frame.
				Frames(Math.Max(1, int.Parse(words[1])));
				break;
			case "press":
				Press(words[1]);
				Frames(1);
				break;
			case "down":
			case "move":
			case "up":
				// down and move pass true and up passes false to SetMouse; coordinates use the
				// same "x y" form that Show prints for positions.
				Input.SetMouse(new Vector3(Number(words[1]), Number(words[2]), 0.0f), words[0] != "up");
				Frames(1);
				break;
			case "key":
				// The key name is matched ignoring case, so "key escape" and "key Escape" both
				// give KeyCode.Escape.
				Input.HoldKey((KeyCode)Enum.Parse(typeof(KeyCode), words[1], true));
				Frames(1);
				break;
			case "show":
				Engine.output.Write(Show());
				Frames(1);
				break;
			default:
				// An unknown command runs no frame.
				Engine.output.WriteLine("unknown command: " + line.Trim());
				break;
		}
		// A frame may have set quitRequested, and returning false then makes Main stop reading.
		return !Engine.quitRequested;
	}

	static float Number(string word)
	{
		// Invariant culture keeps '.' as the decimal mark whatever the locale, so "12.5" parses as
		// twelve and a half.
		return float.Parse(word, CultureInfo.InvariantCulture);
	}

	/// <summary>What an NGUI button does: calls Type.Method, whatever its access, on the active
	/// component of that type (or an inactive one when none is active).</summary>
	public static void Press(string target)
	{
		// Splits at the last dot, so "A.B.C" gives the type name "A.B", which matches nothing
		// because only simple type names are compared.
		int dot = target.LastIndexOf('.');
		string typeName = target.Substring(0, dot), methodName = target.Substring(dot + 1);
		MonoBehaviour found = null;
		foreach (MonoBehaviour candidate in AllScripts())
		{
			// The first match is kept unless a later one is active while the kept one is not, so
			// the first active match in scan order wins, else the first inactive one.
			if (candidate.GetType().Name == typeName && (found == null || (candidate.gameObject.activeInHierarchy && !found.gameObject.activeInHierarchy)))
				found = candidate;
		}
		if (found == null)
		{
			Engine.output.WriteLine("nothing to press: no " + typeName);
			return;
		}
		// Only an instance method that takes no parameters is found, public or not.
		MethodInfo method = found.GetType().GetMethod(methodName, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic, null, Type.EmptyTypes, null);
		if (method == null)
		{
			Engine.output.WriteLine("nothing to press: no " + target);
			return;
		}
		// Reflection wraps what the called method throws; the inner exception is logged with the
		// target, and the command loop goes on.
		try { method.Invoke(found, null); }
		catch (TargetInvocationException e) { Engine.LogException(e.InnerException, target); }
	}

	/// <summary>
	/// Passing true includes scripts on inactive objects, which Press needs for its inactive
	/// fallback.
	/// </summary>
	static IEnumerable<MonoBehaviour> AllScripts()
	{
		foreach (GameObject root in Roots())
			foreach (MonoBehaviour script in root.GetComponentsInChildren<MonoBehaviour>(true))
				yield return script;
	}

	static IEnumerable<GameObject> Roots()
	{
		// Each object without a parent is a root; AllScripts reaches the rest through the
		// children, so no script is listed twice.
		foreach (Transform t in UnityEngine.Object.FindObjectsOfType<Transform>())
			if (t.parent == null) yield return t.gameObject;
	}

	/// <summary>What the screen shows.</summary>
	public static string Show()
	{
		// Sections follow a fixed order (game and panels, labels, music, level, map), and each is
		// skipped when an object it reads is missing.
		StringBuilder text = new StringBuilder();
		GameControllerScript game = GameControllerScript.instance;
		if (game != null)
		{
			text.AppendLine("game: " + game.GetState() + (game.IsPaused() ? " (paused)" : ""));
			text.AppendLine("panels: title " + game.titlescreenPanelScript.GetState() + ", ingame " + game.ingamePanelScript.GetState() +
				", options " + game.optionsPanelScript.GetState() + ", map " + game.mapPanelScript.GetState() +
				", level end " + game.levelEndPanelScript.GetState() + ", fade " + game.fadePanelScript.state +
				(AlertPanelScript.instance != null ? ", alert " + AlertPanelScript.instance.GetState() : ""));
		}
		foreach (UILabel label in UnityEngine.Object.FindObjectsOfType<UILabel>())
		{
			UIBarSliderScript bar = label.GetComponentInParent<UIBarSliderScript>();
			// Empty labels are left out, as are labels under a bar slider that is offscreen;
			// labels with no bar above them are always listed.
			if (label.text != "" && (bar == null || bar.GetState() != UIBarSliderScript.EState.Offscreen))
				text.AppendLine("label " + label.name + ": " + label.text);
		}
		if (MusicControllerScript.instance != null && MusicControllerScript.instance.IsMusicPlaying())
			text.AppendLine("music: " + MusicControllerScript.instance.GetComponent<AudioSource>().clip.name);

		WorldScript world = WorldScript.instance;
		Camera camera = Camera.main;
		if (world != null && camera != null)
		{
			text.AppendLine("level " + world.levelNumber + ": " + world.state + ", moves " + world.totalNumberOfMoves + ", score " + world.totalScore +
				", time " + world.levelTimer.ToString("0.0", CultureInfo.InvariantCulture) + ", camera " + CameraScript.instance.orientation);
			GridScript[] grids = world.GetGrids();
			for (int g = 0; grids != null && g < grids.Length; g++)
			{
				foreach (CellScript cell in grids[g].GetComponentsInChildren<CellScript>())
				{
					// A cell is listed only if it holds a cube or has a behaviour other than
					// Normal.
					if (cell.cube == null && cell.behaviour == ECellBehaviour.Normal)
						continue;
					text.Append("  " + grids[g].name + " cell " + cell.gridX + "," + cell.gridY);
					if (cell.behaviour != ECellBehaviour.Normal)
						text.Append(" " + cell.behaviour);
					if (cell.cube != null)
						text.Append(": " + cell.cube.GetColourForSideWorldSpace(ECubeSide.PlusY) + (cell.cube.type != ECubeType.Normal ? " " + cell.cube.type : "") + " at " + Pixel(camera, cell.cube.transform.position));
					text.AppendLine();
				}
			}
		}

		CharacterWorldScript map = CharacterWorldScript.instance;
		if (map != null && camera != null)
		{
			text.AppendLine("map: " + map.state + ", player at " + MapPlayerScript.instance.transform.position);
			foreach (CharacterIslandScript island in map.GetComponentsInChildren<CharacterIslandScript>(true))
			{
				text.AppendLine("  island " + island.worldNumber + ": " + island.state);
				foreach (LevelClusterScript cluster in island.GetComponentsInChildren<LevelClusterScript>())
				{
					// Levels count from the island's first level, e.g. firstLevel 21 and
					// levelIndex 3 give level 24.
					int level = island.firstLevel + cluster.levelIndex;
					text.AppendLine("    level " + level + ": " + (cluster.IsUnlocked() ? "open" : "locked") + ", " +
						SaveDataScript.instance.GetStarsForLevel(level) + " stars, at " + Pixel(camera, cluster.transform.position));
				}
			}
		}
		return text.ToString();
	}

	static string Pixel(Camera camera, Vector3 position)
	{
		Vector3 p = camera.WorldToScreenPoint(position);
		// Rounds to whole pixels joined by a space, e.g. (312.6, 80.2) becomes "313 80".
		return Mathf.RoundToInt(p.x) + " " + Mathf.RoundToInt(p.y);
	}
}

public static class Program
{
	public static int Main(string[] args)
	{
		bool debug = false;
		string prefs = "game.prefs";
		// Unknown arguments are ignored, and so is a --prefs with no path after it.
		for (int i = 0; i < args.Length; i++)
		{
			if (args[i] == "--debug")
				debug = true;
			else if (args[i] == "--prefs" && i + 1 < args.Length)
				prefs = args[++i];
		}
		Game game = new Game(prefs, debug);
		string line;
		while ((line = Console.ReadLine()) != null)
		{
			if (!game.Run(line))
				break;
		}
		// As Unity does when the application quits.
		PlayerPrefs.Save();
		return 0;
	}
}
