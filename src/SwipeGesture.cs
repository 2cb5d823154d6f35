/*
 * Turns a press and release of the primary mouse button into a horizontal swipe. World positions
 * are taken at press and release; if they are at least 1.5 world units apart, the static OnSwiped
 * event is raised with a direction chosen by the change in x. Because the event is static,
 * listeners subscribe without a reference to this component.
 */
using UnityEngine;

public class SwipeGesture : MonoBehaviour {
	private const float MIN_DISTANCE = 1.5f;

	public enum SwipeType {
		NONE,
		LTR,
		RTL
	}

	public struct Swipe {
		public Vector2 startPos;
		public Vector2 endPos;
	}

	public delegate void Swiped(Swipe swipe, SwipeType type);
	public static event Swiped OnSwiped;

	private Swipe _CurrentSwipe;
	void Awake() {
		_CurrentSwipe = new Swipe();
	}

	void Update() {
		InputDown();
		InputUp();
	}

	private void InputDown() {
		if(Input.GetMouseButtonDown(0)) {
			// The conversion to Vector2 drops the world z.
			Vector2 mousePos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
			_CurrentSwipe.startPos = mousePos;
		}
	}

	private void InputUp() {
		if(Input.GetMouseButtonUp(0)) {
			_CurrentSwipe.endPos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
			ReadSwipe(_CurrentSwipe);
		}
	}

	/// <summary>
	/// Reads the swipe.
	/// </summary>
	private void ReadSwipe(Swipe swipe) {		
		
		// The distance counts both axes, so a mostly vertical drag of 1.5 units still passes.
		float dist = Vector2.Distance(_CurrentSwipe.startPos, _CurrentSwipe.endPos);
		if(dist >= MIN_DISTANCE) {
			SwipeType type;
			// Only x decides the direction; equal x counts as RTL, so a purely vertical 2-unit
			// drag reports RTL.
			if(_CurrentSwipe.endPos.x > _CurrentSwipe.startPos.x) {
				type = SwipeType.LTR;
			} else {
				type = SwipeType.RTL;
			}
			if(OnSwiped != null) {
				OnSwiped(_CurrentSwipe, type);
			}
		}
		else {
			Debug.Log("Swipe too small!");
		}
		// Zeroes both points after every release, whether or not a swipe was reported.
		_CurrentSwipe.startPos = _CurrentSwipe.endPos = Vector2.zero;
	}
}
