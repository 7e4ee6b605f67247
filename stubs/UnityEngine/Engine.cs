// Stand-in for the Unity engine's player loop: one static world of game objects, the messages it sends
// (Awake, OnEnable, Start, FixedUpdate, Update, coroutines, LateUpdate, OnDisable), deferred Destroy,
// Instantiate, and the host's side: registering scenes, stepping frames and printing what happens.
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Reflection;
using UnityEngine.SceneManagement;

namespace UnityEngine
{
	public static class Engine
	{
		/// <summary>Where the stand-ins print what happens (sounds, scenes, addresses, logs, online calls).</summary>
		public static TextWriter output = Console.Out;
		public static bool quitRequested { get; internal set; }

		static long nextOrder;
		static readonly List<GameObject> objects = new List<GameObject>();
		static readonly List<Object> toDestroy = new List<Object>();
		static readonly List<Coroutine> coroutines = new List<Coroutine>();
		static int deferDepth;
		static readonly List<GameObject> deferred = new List<GameObject>();
		static readonly Dictionary<string, MethodInfo> methods = new Dictionary<string, MethodInfo>();

		internal static void Print(string line) { output.WriteLine(line); }
		internal static long NextOrder() { return nextOrder++; }

		/// <summary>Destroys everything and forgets the scenes, prefs and input: a new start.</summary>
		public static void Reset()
		{
			foreach (GameObject go in LiveObjects()) if (go.transform.parent == null) DestroyNow(go);
			objects.Clear();
			toDestroy.Clear();
			coroutines.Clear();
			deferred.Clear();
			deferDepth = 0;
			quitRequested = false;
			SceneManager.Clear();
			PlayerPrefs.Load(null);
			Input.Clear();
			Time.Clear();
			Debug.isDebugBuild = false;
			Screen.width = 720;
			Screen.height = 1280;
		}

		/// <summary>Runs build with Awake and OnEnable held back until all its objects and fields are set,
		/// as a scene or prefab is loaded whole before its scripts wake.</summary>
		public static void Build(Action build)
		{
			deferDepth++;
			try { build(); }
			finally { deferDepth--; }
			if (deferDepth == 0)
			{
				List<GameObject> woken = new List<GameObject>(deferred);
				deferred.Clear();
				foreach (GameObject go in woken) if (go.activeInHierarchy) Wake(go);
			}
		}

		internal static void Register(GameObject go)
		{
			go.sceneHandle = SceneManager.SceneForNewObject();
			objects.Add(go);
		}

		internal static IEnumerable<GameObject> LiveObjects()
		{
			foreach (GameObject go in objects.ToArray()) if (!go.destroyed) yield return go;
		}

		internal static Scene SceneOf(GameObject go) { return SceneManager.ByHandle(go.transform.root.gameObject.sceneHandle); }

		internal static void ComponentAdded(Component c)
		{
			GameObject go = c.gameObject;
			if (!go.activeInHierarchy) return;
			if (deferDepth > 0) { if (!deferred.Contains(go)) deferred.Add(go); return; }
			if (c is MonoBehaviour) WakeOne((MonoBehaviour)c);
		}

		internal static void ActiveChanged(GameObject go, bool nowActive)
		{
			List<GameObject> tree = new List<GameObject>();
			Subtree(go, tree);
			foreach (GameObject g in tree)
			{
				if (nowActive)
				{
					if (!g.activeInHierarchy) continue;
					if (deferDepth > 0) { if (!deferred.Contains(g)) deferred.Add(g); }
					else Wake(g);
				}
				else
				{
					foreach (Component c in g.components.ToArray())
					{
						MonoBehaviour mb = c as MonoBehaviour;
						if (mb != null && mb.onEnableSent) { mb.onEnableSent = false; Send(mb, "OnDisable"); }
					}
					coroutines.RemoveAll(co => co.owner.gameObject == g);
				}
			}
		}

		internal static void EnabledChanged(Behaviour b)
		{
			MonoBehaviour mb = b as MonoBehaviour;
			if (mb == null || !mb.awoken || !mb.gameObject.activeInHierarchy) return;
			if (mb.isEnabled && !mb.onEnableSent) { mb.onEnableSent = true; Send(mb, "OnEnable"); }
			else if (!mb.isEnabled && mb.onEnableSent) { mb.onEnableSent = false; Send(mb, "OnDisable"); }
		}

		static void Subtree(GameObject go, List<GameObject> list)
		{
			list.Add(go);
			foreach (Transform child in go.transform) Subtree(child.gameObject, list);
		}

		static void Wake(GameObject go)
		{
			foreach (Component c in go.components.ToArray())
			{
				if (!go.activeInHierarchy) return;
				if (c is MonoBehaviour && !c.destroyed) WakeOne((MonoBehaviour)c);
				AudioSource audio = c as AudioSource;
				if (audio != null && audio.playOnAwake && audio.enabled && audio.clip != null) audio.Play();
			}
		}

		static void WakeOne(MonoBehaviour mb)
		{
			if (!mb.awoken) { mb.awoken = true; Send(mb, "Awake"); }
			if (mb.isEnabled && !mb.onEnableSent && mb.gameObject.activeInHierarchy && !mb.destroyed)
			{
				mb.onEnableSent = true;
				Send(mb, "OnEnable");
			}
		}

		/// <summary>Finds a message by name, whatever its access, the most derived one first.</summary>
		static MethodInfo Find(Type type, string name, int args)
		{
			string key = type.FullName + "." + name + "/" + args;
			MethodInfo found;
			if (methods.TryGetValue(key, out found)) return found;
			for (Type t = type; found == null && t != null && t != typeof(MonoBehaviour); t = t.BaseType)
			{
				foreach (MethodInfo m in t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (m.Name == name && m.GetParameters().Length == args) { found = m; break; }
			}
			methods[key] = found;
			return found;
		}

		internal static void Send(MonoBehaviour mb, string name, params object[] args)
		{
			MethodInfo m = Find(mb.GetType(), name, args.Length);
			if (m == null) return;
			try
			{
				object result = m.Invoke(mb, args);
				if (result is IEnumerator) StartCoroutine(mb, (IEnumerator)result);
			}
			catch (TargetInvocationException e) { LogException(e.InnerException, mb.GetType().Name + "." + name); }
		}

		internal static Coroutine StartCoroutine(MonoBehaviour owner, IEnumerator routine)
		{
			Coroutine co = new Coroutine { routine = routine, owner = owner };
			if (Advance(co)) coroutines.Add(co);
			return co;
		}

		/// <summary>As Unity does, an exception in a script is logged and the frame goes on.</summary>
		public static void LogException(Exception e, string where)
		{
			Print("[exception] " + e.GetType().Name + " in " + where + ": " + e.Message);
		}

		static bool Advance(Coroutine co)
		{
			bool more;
			try { more = co.routine.MoveNext(); }
			catch (Exception e) { LogException(e, co.owner.GetType().Name + " coroutine"); return false; }
			if (!more) return false;
			WaitForSecondsRealtime w = co.routine.Current as WaitForSecondsRealtime;
			// Only WaitForSecondsRealtime delays a coroutine here; any other yielded value,
			// WaitForSeconds, an end-of-frame wait or a Coroutine from StartCoroutine included,
			// resumes it on the next frame, where Unity honours each of them.
			co.wait = w != null ? w.seconds : 0f;
			return true;
		}

		internal static void Destroy(Object obj)
		{
			if (obj != null && !toDestroy.Contains(obj)) toDestroy.Add(obj);
		}

		internal static void DontDestroyOnLoad(Object obj)
		{
			GameObject go = obj is GameObject ? (GameObject)obj : ((Component)obj).gameObject;
			// Moves the root of any object passed; Unity applies this only to root objects or
			// their components and warns for a child.
			go.transform.root.gameObject.sceneHandle = SceneManager.dontDestroyOnLoadHandle;
		}

		/// <summary>Destroys now: what the end of the frame does for Destroy, and what unloading a scene does.</summary>
		internal static void DestroyNow(Object obj)
		{
			// No OnDestroy is sent to scripts here, for a component or for a whole tree; Unity
			// sends it to each destroyed script that was awoken.
			if (obj.destroyed) return;
			GameObject go = obj as GameObject;
			if (go == null)
			{
				Component c = (Component)obj;
				MonoBehaviour mb = c as MonoBehaviour;
				if (mb != null && mb.onEnableSent) { mb.onEnableSent = false; Send(mb, "OnDisable"); }
				c.destroyed = true;
				c.gameObject.components.Remove(c);
				return;
			}
			if (go.activeInHierarchy) ActiveChanged(go, false);
			if (go.transform.parent != null) go.transform.parent.children.Remove(go.transform);
			MarkDestroyed(go);
		}

		static void MarkDestroyed(GameObject go)
		{
			List<GameObject> tree = new List<GameObject>();
			Subtree(go, tree);
			foreach (GameObject g in tree)
			{
				g.destroyed = true;
				foreach (Component c in g.components) c.destroyed = true;
			}
			coroutines.RemoveAll(co => co.owner.destroyed);
		}

		internal static Object Instantiate(Object original)
		{
			GameObject source = original is GameObject ? (GameObject)original : ((Component)original).gameObject;
			Dictionary<Object, Object> map = new Dictionary<Object, Object>(ReferenceEqualityComparer.Instance);
			GameObject clone = null;
			Build(() =>
			{
				clone = CloneTree(source, null, map);
				clone.name = source.name + "(Clone)";
				foreach (KeyValuePair<Object, Object> pair in map)
					if (pair.Key is Component && !(pair.Key is Transform)) CopyFields((Component)pair.Key, (Component)pair.Value, map);
			});
			return original is GameObject ? (Object)clone : map[original];
		}

		static GameObject CloneTree(GameObject source, Transform parent, Dictionary<Object, Object> map)
		{
			GameObject go = new GameObject(source.name);
			go.active = source.active;
			go.tag = source.tag;
			map[source] = go;
			map[source.transform] = go.transform;
			if (parent != null) go.transform.parent = parent;
			go.transform.localPosition = source.transform.localPosition;
			go.transform.localRotation = source.transform.localRotation;
			go.transform.localScale = source.transform.localScale;
			foreach (Component c in source.components)
			{
				if (c is Transform) continue;
				Component copy = (Component)Activator.CreateInstance(c.GetType(), true);
				copy.Attach(go);
				go.components.Add(copy);
				map[c] = copy;
			}
			foreach (Transform child in source.transform) CloneTree(child.gameObject, go.transform, map);
			foreach (Component c in go.components) Engine.ComponentAdded(c);
			return go;
		}

		/// <summary>Copies what Unity serialises: the public fields of scripts, and the settings of the
		/// engine's own components, pointing references into the cloned tree at the clones.</summary>
		static void CopyFields(Component from, Component to, Dictionary<Object, Object> map)
		{
			if (from is Behaviour) ((Behaviour)to).isEnabled = ((Behaviour)from).isEnabled;
			bool engineType = from.GetType().Assembly == typeof(Engine).Assembly && from.GetType().Namespace == "UnityEngine";
			for (Type t = from.GetType(); t != typeof(MonoBehaviour) && t != typeof(Behaviour) && t != typeof(Component); t = t.BaseType)
			{
				BindingFlags flags = BindingFlags.Instance | BindingFlags.Public | BindingFlags.DeclaredOnly | (engineType ? BindingFlags.NonPublic : 0);
				foreach (FieldInfo f in t.GetFields(flags))
				{
					if (f.IsDefined(typeof(NonSerializedAttribute), false) || f.IsInitOnly) continue;
					f.SetValue(to, MapValue(f.GetValue(from), map));
				}
			}
		}

		static object MapValue(object value, Dictionary<Object, Object> map)
		{
			Object uo = value as Object;
			if (!ReferenceEquals(uo, null)) { Object mapped; return map.TryGetValue(uo, out mapped) ? mapped : value; }
			Array array = value as Array;
			if (array != null && array.Rank == 1)
			{
				Array copy = Array.CreateInstance(array.GetType().GetElementType(), array.Length);
				for (int i = 0; i < array.Length; i++) copy.SetValue(MapValue(array.GetValue(i), map), i);
				return copy;
			}
			IList list = value as IList;
			if (list != null && value.GetType().IsGenericType)
			{
				IList copy = (IList)Activator.CreateInstance(value.GetType());
				foreach (object item in list) copy.Add(MapValue(item, map));
				return copy;
			}
			// A plain class instance is returned as is, so clone and original share it; Unity
			// copies serialisable classes by value.
			return value;
		}

		/// <summary>Runs one frame of the player loop, step seconds long.</summary>
		public static void Frame(float step = 1f / 60f)
		{
			Time.Advance(step);
			List<MonoBehaviour> scripts = new List<MonoBehaviour>();
			foreach (GameObject go in objects.ToArray())
				foreach (Component c in go.components)
					if (c is MonoBehaviour) scripts.Add((MonoBehaviour)c);
			// Scripts run in the order their objects were created; Unity promises no order between
			// scripts beyond its script execution order settings.
			scripts.Sort((a, b) => a.gameObject.order.CompareTo(b.gameObject.order));

			foreach (MonoBehaviour mb in scripts)
				if (mb.awoken && !mb.started && mb.isActiveAndEnabled && !mb.destroyed) { mb.started = true; Send(mb, "Start"); }
			// FixedUpdate runs once per frame with that frame's time; Unity runs it at a fixed
			// timestep, as many times as the elapsed time needs, zero included.
			if (Time.deltaTime > 0f)
			{
				Each(scripts, "FixedUpdate");
				Physics.Step(Time.deltaTime);
			}
			Each(scripts, "Update");
			foreach (Animator animator in Object.FindObjectsOfType<Animator>()) if (animator.enabled) animator.Step(Time.deltaTime);
			foreach (Coroutine co in coroutines.ToArray())
			{
				// A coroutine whose script is disabled waits here until it is enabled again; in
				// Unity disabling the script leaves its coroutines running, and only deactivating
				// the object stops them.
				if (!co.owner.isActiveAndEnabled || !coroutines.Contains(co)) continue;
				co.wait -= Time.unscaledDeltaTime;
				if (co.wait <= 0f && !Advance(co)) coroutines.Remove(co);
			}
			Each(scripts, "LateUpdate");

			foreach (Object obj in toDestroy.ToArray()) DestroyNow(obj);
			toDestroy.Clear();
			objects.RemoveAll(go => go.destroyed);
			SceneManager.ProcessPending();
			Input.EndFrame();
		}

		static void Each(List<MonoBehaviour> scripts, string message)
		{
			foreach (MonoBehaviour mb in scripts)
				if (mb.started && mb.isActiveAndEnabled && !mb.destroyed) Send(mb, message);
		}
	}
}
