/*
 * Fades a UIPanel in and out through four states. Off and On snap alpha to 0 or 1 and deactivate
 * or activate the object. FadeOn and FadeOff only activate it and leave alpha where it is. Each
 * Update then moves alpha toward the target and switches to On or Off once alpha crosses 1 or 0.
 * The tracked alpha is copied to the panel every frame, so SetState can be called at any time and
 * the next frame shows it.
 */
using UnityEngine;

public class FadePanelScript : MonoBehaviour {
    private float alpha = 0;
    private UIPanel myPanel;

    public float fadeSpeed = 1f;

    public enum EState { Off, On, FadeOn, FadeOff };
    public EState state { get; private set; }

    void Awake() {
        myPanel = GetComponent<UIPanel>();
    }

    // Starts Off unless a state was asked for before the first frame, as when the panel starts
    // inactive and SetState activates it.
    void Start () {
        if (state == EState.Off) SetState(EState.Off);
    }
	
	// Update is called once per frame
	void Update () {
        UpdateState();
        myPanel.alpha = alpha; 
    }

    public void SetState(EState newState) {
        switch (newState) {
            case EState.Off:
                gameObject.SetActive(false);
                myPanel.alpha = alpha = 0;
                break;
            case EState.On:
                gameObject.SetActive(true);
                myPanel.alpha = alpha = 1;
                break;
            case EState.FadeOn:
                gameObject.SetActive(true);
                // The fade continues from the current alpha, so reversing a half-finished fade
                // resumes from that point rather than jumping.
                break;
            case EState.FadeOff:
                gameObject.SetActive(true);
                break;
        }

        state = newState;
    }

    private void UpdateState() {
        switch (state) {
            case EState.Off:
                break;
            case EState.On:
                break;
            case EState.FadeOn:
                // Unscaled time keeps fades running while Time.timeScale is 0. With fadeSpeed 1, a
                // fade from 0 to 1 takes about one second.
                alpha += Time.unscaledDeltaTime * fadeSpeed;
                if (alpha >= 1f) SetState(EState.On);
                break;
            case EState.FadeOff:
                alpha -= Time.unscaledDeltaTime * fadeSpeed;
                if (alpha <= 0f) SetState(EState.Off);
                break;
        }
    }
}
