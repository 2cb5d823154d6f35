/*
 * Makes this object follow _Target with a dead zone. Each frame, on each enabled axis, it steps a
 * fixed _MoveSpeed toward the target only when the target lies beyond a margin from the object's
 * position, then clamps that axis to its limits.
 */
using UnityEngine;

public class CameraMovement : MonoBehaviour {
	#region Inspector

	[SerializeField]
	float _MinX;
	[SerializeField]
	float _MaxX;
	[SerializeField]
	float _MaxY;
	[SerializeField]
	float _MinY;

	[SerializeField]
	Transform _Target;

	[SerializeField]
	float _MoveSpeed = 0.05f;
	[SerializeField]
	float _ScrollFactor = 0.2f;

	[SerializeField]
	bool _MovementX = true;
	[SerializeField]
	bool _MovementY = true;

	#endregion

	#region Unity Callbacks

	void Update() {
		if(_MovementX) {
			// The margin is Utilities.ScreenBoundX scaled by _ScrollFactor. For example, with a
			// bound of 10 and the default 0.2, the target must be more than 2 units left or right
			// of the camera before it moves. The step is per frame and is not scaled by deltaTime.
			if(_Target.position.x < transform.position.x - Utilities.ScreenBoundX * _ScrollFactor) {
				transform.Translate(-_MoveSpeed, 0, 0);
				// Clamping runs only right after a step in that direction. A camera placed left of
				// _MinX is pulled back only when it steps left.
				if(transform.position.x < _MinX) {
					transform.position = new Vector3(_MinX, transform.position.y, transform.position.z);
				}
			}
			else if(_Target.position.x > transform.position.x + Utilities.ScreenBoundX * _ScrollFactor) {
				transform.Translate(_MoveSpeed, 0, 0);
				if(transform.position.x > _MaxX) {
					transform.position = new Vector3(_MaxX, transform.position.y, transform.position.z);
				}
			}
		}

		if(_MovementY) {
			// This mirrors the X logic with Utilities.ScreenBoundY and the Y limits, and runs
			// independently, so diagonal steps are possible in one frame.
			if(_Target.position.y < transform.position.y - Utilities.ScreenBoundY * _ScrollFactor) {
				transform.Translate(0, -_MoveSpeed, 0);
				if(transform.position.y < _MinY) {
					transform.position = new Vector3(transform.position.x, _MinY, transform.position.z);
				}
			}
			else if(_Target.position.y > transform.position.y + Utilities.ScreenBoundY * _ScrollFactor) {
				transform.Translate(0, _MoveSpeed, 0);
				if(transform.position.y > _MaxY) {
					transform.position = new Vector3(transform.position.x, _MaxY, transform.position.z);
				}
			}
		}
	}

	#endregion

	#region Properties

	public float MoveSpeed {
		get { return _MoveSpeed; }
		set { _MoveSpeed = value; }
	}

	#endregion
}
