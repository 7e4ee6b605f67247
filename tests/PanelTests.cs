/*
 * Checks panels frame by frame. A two-bar panel should open its bars one after the other and close
 * them together. The fade panel's alpha should rise and fall, and the alert panel should show its
 * texts and run its button actions. TwoBarPanel fills the base class's bar lists so that the panel
 * under test has exactly two bars.
 */
using UnityEngine;
using Xunit;

public class PanelTests : EngineTest
{
	class TwoBarPanel : PanelScript
	{
		public UIBarSliderScript first, second;
		public override void Start()
		{
			// Both lists are filled before base.Start runs, so the base setup finds both bars.
			allBars.Add(first);
			allBars.Add(second);
			openOrder.Add(first);
			openOrder.Add(second);
			base.Start();
		}
	}

	[Fact]
	public void APanelOpensBarByBarAndClosesThemAllTogether()
	{
		Services();
		Transform screen = UIScreen();
		TwoBarPanel panel = Make<TwoBarPanel>("Panel", p =>
		{
			// With a 0.2 stagger, 6 frames after Open the first bar moves while the second is
			// still offscreen. By 26 frames the first is on and the second is moving, and by 46
			// the panel is open. The first bar starts at x -720 and ends at its own height of 100.
			p.openStaggerTime = 0.2f;
			p.first = Bar("First", p.transform);
			p.first.transform.localPosition = new Vector3(0.0f, 100.0f, 0.0f);
			p.second = Bar("Second", p.transform);
		}, screen);
		Frames(1);
		Assert.False(panel.gameObject.activeSelf);
		Assert.Equal(new Vector3(-720.0f, 100.0f, 0.0f), panel.first.transform.localPosition);

		panel.Open();
		Frames(6);
		Assert.Equal(UIBarSliderScript.EState.MovingOnscreen, panel.first.GetState());
		Assert.Equal(UIBarSliderScript.EState.Offscreen, panel.second.GetState());
		Frames(20);
		Assert.Equal(UIBarSliderScript.EState.Onscreen, panel.first.GetState());
		Assert.Equal(UIBarSliderScript.EState.MovingOnscreen, panel.second.GetState());
		Frames(20);
		Assert.Equal(PanelScript.EState.Open, panel.GetState());
		Assert.Equal(new Vector3(0.0f, 100.0f, 0.0f), panel.first.transform.localPosition);

		panel.Close();
		Frames(1);
		// Closing has no stagger: the second bar is already moving off one frame after Close.
		Assert.Equal(UIBarSliderScript.EState.MovingOffscreen, panel.second.GetState());
		Frames(20);
		Assert.Equal(PanelScript.EState.Closed, panel.GetState());
		Assert.False(panel.gameObject.activeSelf);
	}

	[Fact]
	public void TheFadeRisesToOnAndFallsToOff()
	{
		FadePanelScript fade = Make<FadePanelScript>("Fade", f => { f.gameObject.AddComponent<UIPanel>(); f.fadeSpeed = 2.0f; });
		UIPanel panel = fade.GetComponent<UIPanel>();
		Frames(1);
		Assert.False(fade.gameObject.activeSelf);

		fade.SetState(FadePanelScript.EState.FadeOn);
		// At fadeSpeed 2 the alpha is about half after 15 frames and full after 31. Fading back to
		// 0 also deactivates the panel.
		Frames(15);
		Assert.InRange(panel.alpha, 0.45f, 0.55f);
		Frames(16);
		Assert.Equal(FadePanelScript.EState.On, fade.state);
		Assert.Equal(1.0f, panel.alpha);

		fade.SetState(FadePanelScript.EState.FadeOff);
		Frames(31);
		Assert.Equal(FadePanelScript.EState.Off, fade.state);
		Assert.Equal(0.0f, panel.alpha);
		Assert.False(fade.gameObject.activeSelf);

		// A panel that starts inactive fades on from its first SetState.
		FadePanelScript inactive = Make<FadePanelScript>("Inactive Fade", f => { f.gameObject.AddComponent<UIPanel>(); f.gameObject.SetActive(false); });
		// This panel keeps its default speed and was never active, yet SetState alone starts the
		// fade.
		inactive.SetState(FadePanelScript.EState.FadeOn);
		Frames(30);
		Assert.Equal(FadePanelScript.EState.FadeOn, inactive.state);
		Assert.InRange(inactive.GetComponent<UIPanel>().alpha, 0.45f, 0.55f);
	}

	[Fact]
	public void TheAlertShowsItsTextsAndEachButtonClosesItWithItsAction()
	{
		Services();
		AlertPanelScript alert = AlertPanel();
		Frames(1);
		// pressed collects each action's text. The second alert has no confirm action, so
		// cancelling should add only " cancel".
		string pressed = "";
		alert.Alert("Title", "Message", () => pressed += "confirm", () => pressed += "cancel");
		Frames(30);
		Assert.Equal(PanelScript.EState.Open, alert.GetState());
		Assert.Equal("Message", alert.messageText.text);

		alert.OnConfirmButton();
		Frames(30);
		Assert.Equal("confirm", pressed);
		Assert.Equal(PanelScript.EState.Closed, alert.GetState());

		alert.Alert("Title", "Message", null, () => pressed += " cancel");
		Frames(30);
		alert.OnCancelButton();
		Frames(30);
		Assert.Equal("confirm cancel", pressed);
		Assert.False(alert.gameObject.activeSelf);
	}
}
