/*
 * Keeps one analytics object alive across scene loads. The first instance marks itself persistent
 * and starts a Flurry session, using the debug key in debug builds and the other key otherwise;
 * any later copy destroys its own GameObject. Events go straight to Flurry, and
 * LogEventWithParameters wraps its single key and value in a one-entry dictionary.
 */
using UnityEngine;
using System.Collections.Generic;
using Prime31;

public class FlurryControllerScript : MonoBehaviour {
	public static FlurryControllerScript instance { get; private set; }

    private string applicationKey = "YOUR_FLURRY_API_KEY";
    private string applicationKeyDebug = "YOUR_FLURRY_DEBUG_API_KEY";

	void Awake() {
		//Singleton
		if (instance != null) {
			Destroy(gameObject);
			return;
		} else {
			instance = this;
			DontDestroyOnLoad(gameObject);
            if (Debug.isDebugBuild) FlurryAnalytics.startSession(applicationKeyDebug);
            else FlurryAnalytics.startSession(applicationKey);
		}
    }

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	}

	public bool DisplayInterstitial() {
        return false;
	}

	public void FetchAd() {
	}

	public void LogEvent(string eventName) {
        FlurryAnalytics.logEvent(eventName);
	}

	public void LogEventWithParameters(string eventName, string key, string value) {
		Dictionary<string, string> dictionary = new Dictionary<string, string>();
		dictionary.Add(key, value);
		FlurryAnalytics.logEvent(eventName, dictionary);
	}
}
