// Stand-in for the NGUI widget kit (global namespace, as NGUI has it): the widgets hold what the game
// sets on them, and TweenPosition really moves a transform over its duration, then calls back.
using System;
using UnityEngine;

public class UIWidget : MonoBehaviour
{
	public int width = 720;
	public int height = 1280;
	public Color color = Color.white;
	public void UpdateAnchors() { }
}

public class UILabel : UIWidget
{
	public string text = "";
}

public class UISprite : UIWidget
{
}

public class UI2DSprite : UIWidget
{
	public Sprite sprite2D;
}

/// <summary>Shows its frames one after another at its frame rate, in real time.</summary>
public class UI2DSpriteAnimation : MonoBehaviour
{
	public int framerate = 20;
	public Sprite[] frames = new Sprite[0];
	[NonSerialized] float playedFor = -1f;

	public bool isPlaying { get { return playedFor >= 0f && playedFor < (float)frames.Length / framerate; } }
	public void Play() { playedFor = 0f; }
	void Update() { if (playedFor >= 0f) playedFor += Time.unscaledDeltaTime; }
}

public class UIPanel : MonoBehaviour
{
	public float alpha = 1f;
}

public class UIRoot : MonoBehaviour
{
	public int activeHeight = 1280;
}

public class UICamera : MonoBehaviour
{
	public bool allowMultiTouch = true;
}

public class UIButton : MonoBehaviour
{
	public Color defaultColor = Color.white;
	public string normalSprite = "";
}

public abstract class UITweener : MonoBehaviour
{
	public enum Method { Linear, EaseInOut }
	public Method method = Method.Linear;
	public bool ignoreTimeScale = true;
	public float duration = 1f;
	[NonSerialized] float elapsed;
	[NonSerialized] Action onFinished;

	/// <summary>Replaces what is called when the tween ends.</summary>
	public void SetOnFinished(Action callback) { onFinished = callback; }

	protected void Restart(float newDuration)
	{
		duration = newDuration;
		elapsed = 0f;
		enabled = true;
	}

	protected abstract void OnUpdate(float factor);

	void Update()
	{
		elapsed += ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
		float t = duration > 0f ? Mathf.Clamp01(elapsed / duration) : 1f;
		float f = t;
		if (method == Method.EaseInOut) f = t - Mathf.Sin(t * 2f * Mathf.PI) / (2f * Mathf.PI);
		OnUpdate(f);
		if (t >= 1f)
		{
			enabled = false;
			if (onFinished != null) onFinished();
		}
	}
}

public class TweenPosition : UITweener
{
	public Vector3 from;
	public Vector3 to;

	protected override void OnUpdate(float factor)
	{
		transform.localPosition = from + (to - from) * factor;
	}

	/// <summary>Moves go from where it is to pos over duration seconds, reusing its tween if it has one; the
	/// game passes local positions (worldSpace false).</summary>
	public static TweenPosition Begin(GameObject go, float duration, Vector3 pos, bool worldSpace)
	{
		TweenPosition tween = go.GetComponent<TweenPosition>();
		if (tween == null) tween = go.AddComponent<TweenPosition>();
		tween.from = go.transform.localPosition;
		tween.to = pos;
		tween.Restart(duration);
		return tween;
	}
}
