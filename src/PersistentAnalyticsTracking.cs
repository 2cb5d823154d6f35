/*
 * Keeps one instance alive across scene loads, destroying any later duplicate, and sends a "Quit
 * Game" analytics event when the application quits.
 */
using UnityEngine;
using UnityEngine.Analytics;

public class PersistentAnalyticsTracking : MonoBehaviour {
	static PersistentAnalyticsTracking _Instance = null;

	void Awake() {
		if(_Instance != null && _Instance != this) {
			Destroy(gameObject);
			return;
		}
		_Instance = this;
		DontDestroyOnLoad(this.gameObject);
	}

	void OnApplicationQuit() {
		Analytics.CustomEvent("Quit Game");
	}
}
