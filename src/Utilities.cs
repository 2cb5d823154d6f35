using UnityEngine;

/// <summary>
/// Small helpers shared by every scene: the screen's half extents in world units, the cubic
/// Bezier point and the device buzz.
/// </summary>
public static class Utilities {
	/// <summary>
	/// Half the width of the main camera's view in world units. Read each time, since the camera
	/// moves and zooms.
	/// </summary>
	public static float ScreenBoundX {
		get {
			return Camera.main.orthographicSize * Camera.main.aspect;
		}
	}

	/// <summary>
	/// Half the height of the main camera's view in world units.
	/// </summary>
	public static float ScreenBoundY {
		get {
			return Camera.main.orthographicSize;
		}
	}

	/// <summary>
	/// Point at t (0..1) on the cubic Bezier curve from p0 to p3 with control points p1 and p2.
	/// </summary>
	public static Vector3 CalculateBezierPoint(float t, Vector3 p0, Vector3 p1, Vector3 p2, Vector3 p3) {
		float u = 1.0f - t;
		float uu = u * u;
		float tt = t * t;

		return p0 * (uu * u) + p1 * (3.0f * uu * t) + p2 * (3.0f * u * tt) + p3 * (tt * t);
	}

	/// <summary>
	/// Buzzes the device; a strong buzz is two in a row.
	/// </summary>
	public static void Vibrate(bool strong = false) {
		Handheld.Vibrate();
		if(strong) {
			Handheld.Vibrate();
		}
	}
}
