using System;
using System.IO;
using Prime31;
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Each test starts on a new, empty stand-in engine and reads what it printed from output.
/// </summary>
public abstract class EngineTest : IDisposable
{
	protected readonly StringWriter output = new StringWriter();

	protected EngineTest()
	{
		Engine.Reset();
		PlayGameServices.Clear();
		Engine.output = output;
	}

	public void Dispose()
	{
		Engine.Reset();
		PlayGameServices.Clear();
		Engine.output = Console.Out;
	}

	protected static void Frames(int count)
	{
		for (int i = 0; i < count; i++)
			Engine.Frame(1.0f / 60.0f);
	}

	/// <summary>An object with a T, its fields set by setup before it wakes, as a scene sets them.</summary>
	protected static T Make<T>(string name, Action<T> setup = null, Transform parent = null) where T : Component
	{
		T component = null;
		Engine.Build(() =>
		{
			GameObject go = new GameObject(name);
			go.transform.parent = parent;
			component = go.AddComponent<T>();
			if (setup != null)
				setup(component);
		});
		return component;
	}

	/// <summary>The three common scenes and count levels in the build, and the game's services.</summary>
	protected static void Services(int levels = 20)
	{
		for (int i = 0; i < 3 + levels; i++)
			SceneManager.AddToBuild("Scene " + i, () => { });
		Engine.Build(() =>
		{
			new GameObject("Score Controller").AddComponent<ScoreControllerScript>();
			new GameObject("Save Data").AddComponent<SaveDataScript>();
			new GameObject("Flurry Controller").AddComponent<FlurryControllerScript>();
			GameObject sfxObject = new GameObject("SFX Controller");
			sfxObject.AddComponent<AudioSource>();
			SFXControllerScript sfx = sfxObject.AddComponent<SFXControllerScript>();
			sfx.click = new AudioClip("click", 0.1f);
			sfx.bark = new AudioClip("bark", 0.1f);
			sfx.pickup = new AudioClip("pickup", 0.1f);
			sfx.cube = new AudioClip[] { new AudioClip("cube 1", 0.1f), new AudioClip("cube 2", 0.1f), new AudioClip("cube 3", 0.1f) };
		});
	}

	/// <summary>A full-screen widget for bars to slide across, under a UIRoot.</summary>
	protected static Transform UIScreen()
	{
		return Make<UIRoot>("UI Root").gameObject.AddComponent<UIWidget>().transform;
	}

	protected static UIBarSliderScript Bar(string name, Transform panel)
	{
		return Make<UIBarSliderScript>(name, null, panel);
	}

	protected static AlertPanelScript AlertPanel()
	{
		Transform screen = UIScreen();
		return Make<AlertPanelScript>("Alert Panel", alert =>
		{
			alert.alertBar = Make<UIBarSliderScript>("Alert Bar", null, alert.transform);
			alert.titleText = Make<UILabel>("Title", null, alert.alertBar.transform);
			alert.messageText = Make<UILabel>("Message", null, alert.alertBar.transform);
		}, screen);
	}
}
