using UnityEngine;
using System;

/// <summary>
/// Pop-up with a title, a message and two buttons. The actions given to Alert are kept until one of
/// the buttons closes the panel.
/// </summary>
public class AlertPanelScript : PanelScript
{
	public UIBarSliderScript alertBar;
	public UILabel titleText;
	public UILabel messageText;

	private Action onConfirm;
	private Action onCancel;

	public static AlertPanelScript instance
	{
		get;
		private set;
	}

	private void Awake()
	{
		if(instance != null)
		{
			Destroy(this.gameObject);
			return;
		}

		instance = this;
	}

	public override void Start()
	{
		allBars.Add(alertBar);
		openOrder.Add(alertBar);

		base.Start();
	}

	public void Alert(string title, string message, Action onConfirm, Action onCancel)
	{
		titleText.text = title;
		messageText.text = message;
		this.onConfirm = onConfirm;
		this.onCancel = onCancel;

		Open();
	}

	public void OnConfirmButton()
	{
		SFXControllerScript.instance.PlaySound(ESound.Click);
		Close();

		if(onConfirm != null)
		{
			onConfirm();
		}
	}

	public void OnCancelButton()
	{
		SFXControllerScript.instance.PlaySound(ESound.Click);
		Close();

		if(onCancel != null)
		{
			onCancel();
		}
	}
}
