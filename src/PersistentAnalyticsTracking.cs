using UnityEngine;
using UnityEngine.Analytics;

/// <summary>
/// Survives scene loads so that the quit event is sent once for the whole app, not per scene.
/// </summary>
public class PersistentAnalyticsTracking : MonoBehaviour {
	void Awake() {
		DontDestroyOnLoad(this.gameObject);
	}

	void OnApplicationQuit() {
		Analytics.CustomEvent("Quit Game");
	}
}
