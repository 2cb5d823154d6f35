using UnityEngine;

/// <summary>
/// Counter that reports done on the first check after reaching MaxTime, then starts again at zero.
/// </summary>
public class Timer {
	private float _MaxTime;
	private float _CurrentTime;
	private bool _Paused;

	public float MaxTime {
		get {
			return _MaxTime;
		}
		set {
			_MaxTime = value;
		}
	}

	public float CurrentTime {
		get {
			return _CurrentTime;
		}
		set {
			_CurrentTime = value;
		}
	}

	public bool Paused {
		set {
			_Paused = value;
		}
		get {
			return _Paused;
		}
	}

	public Timer() {
		_MaxTime = 0;
		_CurrentTime = 0;
		_Paused = false;
	}

	public Timer(float maxTime) {
		_MaxTime = maxTime;
		_CurrentTime = 0;
		_Paused = false;
	}

	public Timer(float maxTime, bool pause) {
		_MaxTime = maxTime;
		_CurrentTime = 0;
		_Paused = pause;
	}

	/// <summary>
	/// increments the time by 1
	/// </summary>
	/// <returns><c>true</c>, if max time is reached, <c>false</c> otherwise.</returns>
	public bool CheckTime() {
		// Each check adds one, so the units are calls, not seconds. The done check takes a call of
		// its own: with MaxTime 3, the fourth call returns true.
		bool done = false;
		if(!_Paused) {
			if(_CurrentTime < _MaxTime) {
				_CurrentTime++;
			}
			else {
				done = true;
				Reset();
			}
		}
		return done;
	}

	/// <summary>
	/// increments the time by specified value
	/// </summary>
	/// <returns><c>true</c>, if max time is reached, <c>false</c> otherwise.</returns>
	public bool CheckTime(float t) {
		bool done = false;
		if(!_Paused) {
			if(_CurrentTime < _MaxTime) {
				// Can pass MaxTime by part of t; the overshoot is lost when Reset runs on the next
				// call.
				_CurrentTime += t;
			}
			else {
				done = true;
				Reset();
			}
		}
		return done;
	}

	public void TogglePause() {
		_Paused = !_Paused;
	}

	public void Reset() {
		_CurrentTime = 0;
	}
}
