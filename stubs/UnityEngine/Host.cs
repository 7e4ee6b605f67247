// Stand-in for the Unity engine's host-facing services (UnityEngine.Time, Screen, Input, Application,
// Debug, PlayerPrefs, KeyCode and UnityEngine.SceneManagement): the values the host feeds each frame,
// prefs kept in a file the host names, and scenes the host registers with the code that builds them.
using System;
using System.Collections.Generic;
using System.IO;
using System.Text.Json;

namespace UnityEngine
{
	public static class Time
	{
		public static float timeScale = 1f;
		public static float deltaTime { get; private set; }
		public static float unscaledDeltaTime { get; private set; }
		public static float time { get; private set; }
		public static float unscaledTime { get; private set; }
		internal static void Advance(float step)
		{
			unscaledDeltaTime = step;
			deltaTime = step * timeScale;
			time += deltaTime;
			unscaledTime += step;
		}
		internal static void Clear() { timeScale = 1f; deltaTime = unscaledDeltaTime = time = unscaledTime = 0f; }
	}

	public static class Screen
	{
		/// <summary>
		/// Fixed at 720 by 1280 and settable here, unlike Unity, where Screen.width and height are
		/// read-only and report the real window size.
		/// </summary>
		public static int width = 720;
		public static int height = 1280;
	}

	public enum KeyCode { None, Escape, W }

	public static class Input
	{
		public static Vector3 mousePosition { get; private set; }
		static bool held, wasHeld;
		static readonly HashSet<KeyCode> keys = new HashSet<KeyCode>(), lastKeys = new HashSet<KeyCode>();

		/// <summary>The host's feed for the coming frame: the mouse and whether button 0 is held.</summary>
		public static void SetMouse(Vector3 position, bool buttonHeld) { mousePosition = position; held = buttonHeld; }
		/// <summary>The host's feed for the coming frame: a key held down.</summary>
		public static void HoldKey(KeyCode key) { keys.Add(key); }

		/// <summary>
		/// Only button 0 ever reads as held in this stub; Unity also reports the other mouse
		/// buttons, such as 1 and 2.
		/// </summary>
		public static bool GetMouseButton(int button) { return button == 0 && held; }
		public static bool GetMouseButtonDown(int button) { return button == 0 && held && !wasHeld; }
		public static bool GetMouseButtonUp(int button) { return button == 0 && !held && wasHeld; }
		public static bool GetKey(KeyCode key) { return keys.Contains(key); }
		public static bool GetKeyDown(KeyCode key) { return keys.Contains(key) && !lastKeys.Contains(key); }

		internal static void EndFrame()
		{
			wasHeld = held;
			lastKeys.Clear();
			lastKeys.UnionWith(keys);
			keys.Clear();
		}
		internal static void Clear() { held = wasHeld = false; mousePosition = Vector3.zero; keys.Clear(); lastKeys.Clear(); }
	}

	public static class Application
	{
		/// <summary>
		/// Always true in this stub; in Unity it is false in the editor outside play mode.
		/// </summary>
		public static bool isPlaying { get { return true; } }
		public static int targetFrameRate = -1;
		/// <summary>
		/// Only prints the address, while Unity opens it with the system's handler.
		/// </summary>
		public static void OpenURL(string url) { Engine.Print("[url] " + url); }
		/// <summary>
		/// Only prints and sets Engine's quit flag, unlike Unity, where a built player closes.
		/// </summary>
		public static void Quit() { Engine.Print("[quit]"); Engine.quitRequested = true; }
	}

	public static class Debug
	{
		public static bool isDebugBuild { get; set; }
		public static void Log(object message) { Engine.Print("[log] " + message); }
	}

	public static class PlayerPrefs
	{
		class Store
		{
			public Dictionary<string, int> ints { get; set; } = new Dictionary<string, int>();
			public Dictionary<string, string> strings { get; set; } = new Dictionary<string, string>();
		}
		static Store store = new Store();
		static string path;

		/// <summary>The host names the file that keeps the prefs between starts (null keeps none) and
		/// reads it back.</summary>
		public static void Load(string file)
		{
			path = file;
			string text = file != null && File.Exists(file) ? File.ReadAllText(file) : "";
			// An empty file is a new save.
			store = text.Trim() != "" ? JsonSerializer.Deserialize<Store>(text) : new Store();
		}
		public static void Save() { if (path != null) File.WriteAllText(path, JsonSerializer.Serialize(store)); }

		public static int GetInt(string key, int defaultValue = 0) { int v; return store.ints.TryGetValue(key, out v) ? v : defaultValue; }
		public static void SetInt(string key, int value) { Remove(key); store.ints[key] = value; }
		public static string GetString(string key, string defaultValue = "") { string v; return store.strings.TryGetValue(key, out v) ? v : defaultValue; }
		public static void SetString(string key, string value) { Remove(key); store.strings[key] = value; }
		public static void DeleteAll() { store = new Store(); }
		static void Remove(string key) { store.ints.Remove(key); store.strings.Remove(key); }
	}
}

namespace UnityEngine.SceneManagement
{
	public enum LoadSceneMode { Single, Additive }

	public struct Scene
	{
		internal int handle;
		public string name { get; internal set; }
		public int buildIndex { get; internal set; }
	}

	/// <summary>
	/// Has no members here, unlike Unity's AsyncOperation, which reports isDone and progress, so
	/// callers cannot poll or wait on a load through it.
	/// </summary>
	public class AsyncOperation
	{
	}

	public static class SceneManager
	{
		class Entry { public string name; public Action build; }
		class Pending { public int index; public LoadSceneMode mode; }

		internal const int dontDestroyOnLoadHandle = -1;
		static readonly List<Entry> build = new List<Entry>();
		static readonly List<Scene> loaded = new List<Scene>();
		static readonly List<Pending> pending = new List<Pending>();
		static int nextHandle = 1;
		static int building;

		/// <summary>The host registers the build's scenes in build order, each with the code that builds it.</summary>
		public static void AddToBuild(string name, Action buildScene) { build.Add(new Entry { name = name, build = buildScene }); }

		public static int sceneCountInBuildSettings { get { return build.Count; } }
		public static int sceneCount { get { return loaded.Count; } }
		public static Scene GetSceneAt(int index) { return loaded[index]; }

		public static void LoadScene(string sceneName, LoadSceneMode mode = LoadSceneMode.Single) { LoadSceneAsync(sceneName, mode); }
		public static void LoadScene(int sceneBuildIndex, LoadSceneMode mode = LoadSceneMode.Single) { LoadSceneAsync(sceneBuildIndex, mode); }
		public static AsyncOperation LoadSceneAsync(string sceneName, LoadSceneMode mode = LoadSceneMode.Single) { return LoadSceneAsync(IndexOf(sceneName), mode); }
		public static AsyncOperation LoadSceneAsync(int sceneBuildIndex, LoadSceneMode mode = LoadSceneMode.Single)
		{
			if (sceneBuildIndex < 0 || sceneBuildIndex >= build.Count) throw new ArgumentException("Scene " + sceneBuildIndex + " is not in the build");
			pending.Add(new Pending { index = sceneBuildIndex, mode = mode });
			return new AsyncOperation();
		}

		public static bool UnloadScene(string sceneName) { return UnloadScene(IndexOf(sceneName)); }
		public static bool UnloadScene(int sceneBuildIndex)
		{
			int at = loaded.FindIndex(s => s.buildIndex == sceneBuildIndex);
			if (at < 0) return false;
			Unload(loaded[at]);
			return true;
		}

		static int IndexOf(string sceneName) { return build.FindIndex(e => e.name == sceneName); }

		static void Unload(Scene scene)
		{
			loaded.Remove(scene);
			foreach (GameObject go in Engine.LiveObjects())
				if (go.transform.parent == null && go.sceneHandle == scene.handle) Engine.DestroyNow(go);
			Engine.Print("[scene] unloaded " + scene.name);
		}

		/// <summary>Carries out the loads asked for during the frame, at its end.</summary>
		internal static void ProcessPending()
		{
			while (pending.Count > 0)
			{
				Pending p = pending[0];
				pending.RemoveAt(0);
				if (p.mode == LoadSceneMode.Single)
				{
					foreach (GameObject go in Engine.LiveObjects())
						if (go.transform.parent == null && go.sceneHandle != dontDestroyOnLoadHandle) Engine.DestroyNow(go);
					foreach (Scene s in loaded.ToArray()) Unload(s);
				}
				Scene scene = new Scene { handle = nextHandle++, name = build[p.index].name, buildIndex = p.index };
				loaded.Add(scene);
				building = scene.handle;
				try { Engine.Build(build[p.index].build); }
				finally { building = 0; }
				Engine.Print("[scene] loaded " + scene.name);
			}
		}

		internal static int SceneForNewObject() { return building != 0 ? building : (loaded.Count > 0 ? loaded[0].handle : 0); }
		internal static Scene ByHandle(int handle)
		{
			foreach (Scene s in loaded) if (s.handle == handle) return s;
			return new Scene { handle = handle, name = handle == dontDestroyOnLoadHandle ? "DontDestroyOnLoad" : "", buildIndex = -1 };
		}
		internal static void Clear() { build.Clear(); loaded.Clear(); pending.Clear(); building = 0; }
	}
}
