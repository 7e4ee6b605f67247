/*
 * Fades an advert panel in and out by changing its alpha each frame under a small state machine.
 * ShowAd activates the object and starts the fade-in; either button starts the fade-out, and
 * Update deactivates the object once alpha reaches zero.
 */
using UnityEngine;

public class DramemexAdPanelScript : MonoBehaviour
{
	private enum EState
	{
		Opening,
		Open,
		Closing,
		Closed
	}

	public UI2DSprite adSprite;

	private EState state;

	private UIPanel panel;

	private void Awake()
	{
		this.panel = GetComponent<UIPanel>();
	}

	private void Start()
	{
		this.state = EState.Closed;
	}

	private void Update()
	{
		switch (this.state)
		{
		case EState.Opening:
			// Alpha rises by the frame time, so a full fade takes about one second before it is
			// clamped to 1.
			this.panel.alpha += Time.deltaTime;
			if (this.panel.alpha >= 1f)
			{
				this.panel.alpha = 1f;
				this.state = EState.Open;
			}
			break;
		case EState.Closing:
			this.panel.alpha -= Time.deltaTime;
			if (this.panel.alpha <= 0f)
			{
				this.panel.alpha = 0f;
				this.state = EState.Closed;
				// Deactivating stops Update, so the panel stays hidden until ShowAd turns it back
				// on.
				gameObject.SetActive(false);
			}
			break;
		}
	}

	public void ShowAd()
	{
		this.state = EState.Opening;
		// Resetting alpha means a call made mid-fade still starts from fully transparent.
		this.panel.alpha = 0f;
		gameObject.SetActive(true);
	}

	public void PressedCancel()
	{
		SFXControllerScript.instance.PlaySound(ESound.Click, 1f, false, false);
		this.state = EState.Closing;
	}

	public void PressedViewAd()
	{
		SFXControllerScript.instance.PlaySound(ESound.Click, 1f, false, false);
		Application.OpenURL("http://itunes.apple.com/app/id" + SaveDataScript.iOSFruitShakeAppID);
		FlurryControllerScript.instance.LogEvent("FruitShakeLink");
		this.state = EState.Closing;
	}
}
