/*
 * Title menu panel on top of PanelScript: it registers its title bar with the base panel, returns
 * the hand to its starting spot on every open and hides the two other-game link buttons. The link
 * handlers play a click, open a store page built from an app ID in SaveDataScript and log an
 * analytics event.
 */
using UnityEngine;

public class TitlescreenPanelScript : PanelScript
{
    public UIBarSliderScript titleBar;
    public GameObject handRoot;
    public GameObject startGameButton;

	public UIButton fruitShakeButton;
	public UIButton moonRushButton;
	
	Vector3 handRootPosition = new Vector3 ();

	// Use this for initialization
	public override void Start()
	{
		// Captured once at start, so each Open puts the hand back where it was placed in the
		// scene.
		this.handRootPosition = this.handRoot.transform.position;

		// Registered before base.Start runs.
		this.allBars.Add(this.titleBar);
		this.openOrder.Add(this.titleBar);

		base.Start();
	}

	// Update is called once per frame
	public override void Update()
	{
		base.Update();
	}
	
	public override void Open() {
		
		this.handRoot.transform.position = handRootPosition;

		this.handRoot.SetActive (true);
		this.startGameButton.SetActive(true);

		// Both link buttons are hidden on every open; nothing in this class shows them again.
		this.moonRushButton.gameObject.SetActive(false);
		this.fruitShakeButton.gameObject.SetActive(false);

		base.Open ();
	}
	
	public override void Close() {
		this.handRoot.SetActive (false);

		base.Close ();
	}

	public void OnFruitShakeButton() {
		SFXControllerScript.instance.PlaySound (ESound.Click, 1f, false, false);
		
		// The store page address is the fixed prefix plus the static ID from SaveDataScript.
		Application.OpenURL( "http://itunes.apple.com/app/id" + SaveDataScript.iOSFruitShakeAppID );

		FlurryControllerScript.instance.LogEvent ("FruitShakeLink");
	}

	public void OnMoonRushButton() {
		SFXControllerScript.instance.PlaySound (ESound.Click, 1f, false, false);
		
		Application.OpenURL( "http://itunes.apple.com/app/id" + SaveDataScript.iOSMoonRushAppID );

		FlurryControllerScript.instance.LogEvent ("MoonRushLink");
	}
}
