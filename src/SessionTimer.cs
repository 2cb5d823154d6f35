/*
 * Measures how long this component exists, minus the time the application spends paused or out of
 * focus, and sends it with the scene name as a "Duration Per Wish" analytics event when it is
 * destroyed. The pause and focus callbacks share _WasPaused, so whichever reports leaving first
 * records the start and whichever reports returning first adds the elapsed span, preventing double
 * counting.
 */
using UnityEngine;
using System.Collections.Generic;
using UnityEngine.Analytics;
using System;

public class SessionTimer : MonoBehaviour {
	[SerializeField]
	private LoadToScene.SceneName _Scene;

	private DateTime _SessionStart;
	private DateTime _PauseStart;
	private double totalSecondsPaused;

	private bool _WasPaused;

	void Awake() {
		_SessionStart = DateTime.UtcNow;
	}

	void OnDestroy() {
		DateTime currentTime = DateTime.UtcNow;
		// Truncated to whole seconds: 130.7 s elapsed with 20.2 s paused gives 110.
		long sessionLength = (long)((currentTime - _SessionStart).TotalSeconds - totalSecondsPaused);

		Analytics.CustomEvent("Duration Per Wish", new Dictionary<string, object>
{
			{ "Wish", _Scene.ToString() },
			{ "time", sessionLength }
	});
	}

	void OnApplicationPause(bool pause) {
		Debug.Log("ON APPLICATION PAUSE: " + pause);
		// A pause while already marked paused is ignored, keeping the earliest start time.
		if(pause && !_WasPaused) {
			Debug.Log("Pause");
			_PauseStart = DateTime.UtcNow;
			_WasPaused = true;
		}
		else if(_WasPaused && !pause) {
			Debug.Log("UN Pause");
			DateTime unPause = DateTime.UtcNow;
			totalSecondsPaused+= (unPause - _PauseStart).TotalSeconds;
			_WasPaused = false;
		}
	}
	void OnApplicationFocus(bool focus) {
		Debug.Log("ON APPLICATION FOCUS: " + focus);
		// Focus returning ends a pause begun by either callback; losing focus starts one only if
		// none is open.
		if(focus && _WasPaused) {
			Debug.Log("UN Pause");
			DateTime unPause = DateTime.UtcNow;
			totalSecondsPaused+= (unPause - _PauseStart).TotalSeconds;
			_WasPaused = false;
		}
		else if(!_WasPaused && !focus) {
			Debug.Log("Pause");
			_PauseStart = DateTime.UtcNow;
			_WasPaused = true;
		}
	}
}
