// Stand-in for the Unity engine's built-in components and assets (Camera, GeometryUtility, Renderer,
// Material, Texture, Sprite, AudioClip, AudioSource, ParticleSystem, Animator, StateMachineBehaviour,
// the inspector attributes and UnityEngine.UI.Text). Nothing is drawn or heard: sounds are printed,
// and what the game reads back (bounds, playing, animation state) follows the clock.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Camera : Behaviour
	{
		public float orthographicSize = 5f;
		public float nearClipPlane = 0.3f;
		public float farClipPlane = 1000f;
		/// <summary>
		/// Always the screen's width over height here, with no setter; Unity's follows the camera's
		/// viewport rectangle and can be set.
		/// </summary>
		public float aspect { get { return (float)Screen.width / Screen.height; } }

		/// <summary>The first enabled camera on an active object tagged MainCamera.</summary>
		public static Camera main
		{
			get
			{
				foreach (Camera c in FindObjectsOfType<Camera>()) if (c.enabled && c.tag == "MainCamera") return c;
				return null;
			}
		}

		/// <summary>
		/// Every camera projects orthographically here, as do ScreenPointToRay and
		/// CalculateFrustumPlanes below; Unity also projects with perspective when the camera is
		/// not orthographic.
		/// </summary>
		public Vector3 WorldToViewportPoint(Vector3 p)
		{
			Vector3 local = Quaternion.Inverse(transform.rotation) * (p - transform.position);
			return new Vector3(local.x / (2f * orthographicSize * aspect) + 0.5f, local.y / (2f * orthographicSize) + 0.5f, local.z);
		}
		public Vector3 WorldToScreenPoint(Vector3 p)
		{
			Vector3 v = WorldToViewportPoint(p);
			return new Vector3(v.x * Screen.width, v.y * Screen.height, v.z);
		}
		public Vector3 ScreenToViewportPoint(Vector3 p) { return new Vector3(p.x / Screen.width, p.y / Screen.height, p.z); }
		public Ray ScreenPointToRay(Vector3 p)
		{
			Vector3 v = ScreenToViewportPoint(p);
			Vector3 offset = new Vector3((v.x - 0.5f) * 2f * orthographicSize * aspect, (v.y - 0.5f) * 2f * orthographicSize, nearClipPlane);
			return new Ray(transform.position + transform.rotation * offset, transform.forward);
		}
	}

	public static class GeometryUtility
	{
		/// <summary>Left, right, bottom, top, near and far, their normals pointing into the view.</summary>
		public static Plane[] CalculateFrustumPlanes(Camera camera)
		{
			Transform t = camera.transform;
			float w = camera.orthographicSize * camera.aspect, h = camera.orthographicSize;
			return new Plane[] {
				new Plane(t.right, t.position - t.right * w),
				new Plane(-t.right, t.position + t.right * w),
				new Plane(t.up, t.position - t.up * h),
				new Plane(-t.up, t.position + t.up * h),
				new Plane(t.forward, t.position + t.forward * camera.nearClipPlane),
				new Plane(-t.forward, t.position + t.forward * camera.farClipPlane),
			};
		}
		public static bool TestPlanesAABB(Plane[] planes, Bounds bounds)
		{
			foreach (Plane plane in planes)
			{
				Vector3 n = plane.normal, min = bounds.min, max = bounds.max;
				Vector3 farthest = new Vector3(n.x >= 0 ? max.x : min.x, n.y >= 0 ? max.y : min.y, n.z >= 0 ? max.z : min.z);
				if (plane.GetDistanceToPoint(farthest) < 0f) return false;
			}
			return true;
		}
	}

	public class Texture : Object
	{
		public Texture(string name) { this.name = name; }
	}

	public class Sprite : Object
	{
		public Sprite(string name) { this.name = name; }
	}

	public class Material : Object
	{
		public Texture mainTexture;
		public int renderQueue;
		readonly Dictionary<string, Color> colours = new Dictionary<string, Color>();
		readonly Dictionary<string, float> floats = new Dictionary<string, float>();
		readonly Dictionary<string, Vector2> scales = new Dictionary<string, Vector2>();
		readonly Dictionary<string, Vector2> offsets = new Dictionary<string, Vector2>();

		public Material(string name) { this.name = name; }
		public Material(Material source)
		{
			name = source.name;
			mainTexture = source.mainTexture;
			renderQueue = source.renderQueue;
			colours = new Dictionary<string, Color>(source.colours);
			floats = new Dictionary<string, float>(source.floats);
			scales = new Dictionary<string, Vector2>(source.scales);
			offsets = new Dictionary<string, Vector2>(source.offsets);
		}
		public void SetColor(string property, Color colour) { colours[property] = colour; }
		public Color GetColor(string property) { Color c; return colours.TryGetValue(property, out c) ? c : Color.white; }
		public void SetFloat(string property, float value) { floats[property] = value; }
		public void SetTextureScale(string property, Vector2 scale) { scales[property] = scale; }
		public void SetTextureOffset(string property, Vector2 offset) { offsets[property] = offset; }
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		public Material[] sharedMaterials = new Material[0];
		[NonSerialized] bool instanced;

		public Material sharedMaterial
		{
			get { return sharedMaterials.Length > 0 ? sharedMaterials[0] : null; }
			set { if (sharedMaterials.Length == 0) sharedMaterials = new Material[1]; sharedMaterials[0] = value; }
		}
		/// <summary>This renderer's own copies of its materials, made on first use.</summary>
		public Material[] materials
		{
			get
			{
				if (!instanced)
				{
					Material[] own = new Material[sharedMaterials.Length];
					for (int i = 0; i < own.Length; i++) own[i] = sharedMaterials[i] != null ? new Material(sharedMaterials[i]) : null;
					sharedMaterials = own;
					instanced = true;
				}
				return sharedMaterials;
			}
		}
		public Material material { get { return materials[0]; } set { sharedMaterial = value; } }

		/// <summary>A unit cube through the transform, in world space.</summary>
		public Bounds bounds { get { return Physics.WorldBounds(transform, Vector3.zero, Vector3.one); } }
	}

	public class AudioClip : Object
	{
		public float length;
		public AudioClip(string name, float length) { this.name = name; this.length = length; }
	}

	public class AudioSource : Behaviour
	{
		AudioClip playing;
		public bool loop;
		public bool playOnAwake = true;
		public float volume = 1f;
		public float pitch = 1f;
		public float spatialBlend;
		public float reverbZoneMix = 1f;
		public float dopplerLevel = 1f;
		[NonSerialized] float startedAt = -1f;

		/// <summary>Changing the clip stops what plays.</summary>
		public AudioClip clip
		{
			get { return playing; }
			set { if (value != playing) { playing = value; startedAt = -1f; } }
		}
		public float time { get { return startedAt < 0f ? 0f : Time.unscaledTime - startedAt; } }
		public bool isPlaying
		{
			// Pitch has no effect here, so a clip counts as played once its length in seconds has
			// passed; in Unity a pitch of 2 ends it in half that time.
			get { return startedAt >= 0f && clip != null && gameObject.activeInHierarchy && (loop || time < clip.length); }
		}
		/// <summary>
		/// Plays even when the source or its object is disabled; Unity then logs a warning and
		/// plays nothing.
		/// </summary>
		public void Play()
		{
			startedAt = Time.unscaledTime;
			Engine.Print("[sound] " + name + " plays " + (clip != null ? clip.name : "nothing") + (loop ? " (loop)" : ""));
		}
		public void Stop()
		{
			if (startedAt >= 0f) Engine.Print("[sound] " + name + " stops " + (clip != null ? clip.name : "nothing"));
			startedAt = -1f;
		}
		public void PlayOneShot(AudioClip oneShot, float volumeScale = 1f)
		{
			Engine.Print("[sound] " + (oneShot != null ? oneShot.name : "nothing"));
		}
	}

	public class ParticleSystem : Component
	{
		public float duration = 1f;
		[NonSerialized] float startedAt = -1f;
		public void Play() { startedAt = Time.time; }
		/// <summary>
		/// True only for duration seconds after Play; Unity's IsAlive stays true while particles
		/// are still alive or the system loops.
		/// </summary>
		public bool IsAlive() { return startedAt >= 0f && Time.time - startedAt < duration; }
	}

	public struct AnimatorStateInfo
	{
		internal string stateName;
		public float normalizedTime;
		public bool IsName(string name) { return name == stateName || name == "Base Layer." + stateName; }
	}

	public class StateMachineBehaviour
	{
		public virtual void OnStateEnter(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
		public virtual void OnStateUpdate(Animator animator, AnimatorStateInfo stateInfo, int layerIndex) { }
	}

	/// <summary>What the controller asset holds: states with their lengths and behaviours, and the
	/// transitions between them. Clones of an animator share it.</summary>
	public class AnimatorController
	{
		internal class State { public float length = 1f; public bool loop; public List<StateMachineBehaviour> behaviours = new List<StateMachineBehaviour>(); }
		internal class Transition { public string from, to, parameter; public int value; }
		internal readonly Dictionary<string, State> states = new Dictionary<string, State>();
		internal readonly List<Transition> transitions = new List<Transition>();
		internal string first;

		public AnimatorController AddState(string name, float length, bool loop = false, params StateMachineBehaviour[] behaviours)
		{
			states[name] = new State { length = length, loop = loop, behaviours = new List<StateMachineBehaviour>(behaviours) };
			if (first == null) first = name;
			return this;
		}
		/// <summary>A transition taken when the bool or trigger parameter is set (or the int parameter
		/// equals value), or, with no parameter, when the state has played to its end.</summary>
		public AnimatorController AddTransition(string from, string to, string parameter = null, int value = 1)
		{
			transitions.Add(new Transition { from = from, to = to, parameter = parameter, value = value });
			return this;
		}
	}

	public class Animator : Behaviour
	{
		public AnimatorController controller = new AnimatorController();
		[NonSerialized] string current;
		[NonSerialized] float normalizedTime;
		readonly Dictionary<string, int> parameters = new Dictionary<string, int>();
		readonly HashSet<string> triggers = new HashSet<string>();

		AnimatorController.State CurrentState()
		{
			if (current == null) Enter(controller.first ?? "");
			AnimatorController.State s;
			return controller.states.TryGetValue(current, out s) ? s : new AnimatorController.State();
		}
		void Enter(string state)
		{
			current = state;
			normalizedTime = 0f;
			AnimatorController.State s;
			if (controller.states.TryGetValue(state, out s))
				foreach (StateMachineBehaviour b in s.behaviours) b.OnStateEnter(this, GetCurrentAnimatorStateInfo(0), 0);
		}

		public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layer)
		{
			if (current == null) CurrentState();
			return new AnimatorStateInfo { stateName = current, normalizedTime = normalizedTime };
		}
		/// <summary>
		/// Never in transition here, as CrossFade below switches state at once and ignores its
		/// duration; Unity blends over that time and reports the transition meanwhile.
		/// </summary>
		public bool IsInTransition(int layer) { return false; }
		public void Play(string state) { Enter(state); }
		public void CrossFade(string state, float transitionDuration) { Enter(state); }
		public void SetBool(string parameter, bool value) { parameters[parameter] = value ? 1 : 0; }
		public void SetInteger(string parameter, int value) { parameters[parameter] = value; }
		public void SetTrigger(string parameter) { triggers.Add(parameter); }

		internal void Step(float dt)
		{
			AnimatorController.State s = CurrentState();
			normalizedTime += s.length > 0f ? dt / s.length : 1f;
			foreach (AnimatorController.Transition t in controller.transitions)
			{
				if (t.from != current && t.from != "Any") continue;
				bool go;
				if (t.parameter == null) go = normalizedTime >= 1f;
				else if (triggers.Contains(t.parameter)) { go = true; triggers.Remove(t.parameter); }
				else { int v; go = parameters.TryGetValue(t.parameter, out v) && v == t.value; }
				if (go && t.to != current) { Enter(t.to); s = CurrentState(); break; }
			}
			// A looping state's normalizedTime wraps back below 1 here; in Unity it keeps growing,
			// its whole part counting the loops.
			if (s.loop && normalizedTime >= 1f) normalizedTime -= 1f;
			foreach (StateMachineBehaviour b in s.behaviours) b.OnStateUpdate(this, GetCurrentAnimatorStateInfo(0), 0);
		}
	}

	/// <summary>
	/// Nothing here reads these attributes; in Unity the editor uses them to draw the inspector and
	/// run scripts in edit mode.
	/// </summary>
	[AttributeUsage(AttributeTargets.Field)] public class PropertyAttribute : Attribute { }
	public class HeaderAttribute : PropertyAttribute { public HeaderAttribute(string header) { } }
	public class RangeAttribute : PropertyAttribute { public RangeAttribute(float min, float max) { } }
	public class TooltipAttribute : PropertyAttribute { public TooltipAttribute(string tooltip) { } }
	[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)] public class HideInInspector : Attribute { }
	[AttributeUsage(AttributeTargets.Class)] public class ExecuteInEditMode : Attribute { }
}

namespace UnityEngine.UI
{
	public class Text : Behaviour
	{
		public string text = "";
		public Color color = Color.white;
	}
}
