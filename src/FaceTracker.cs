/*
 * While IsTracking is set and a target exists, moves this object toward the target each frame and
 * then clamps its local position into the box that four marker transforms mark out. Otherwise it
 * drifts back to the local position it had in Awake.
 */
using UnityEngine;

public class FaceTracker : MonoBehaviour {

    [SerializeField] private Transform _Target;
    [SerializeField] private Transform _MinX;
    [SerializeField] private Transform _MaxX;
    [SerializeField] private Transform _MinY;
    [SerializeField] private Transform _MaxY;
    private Vector3 _OriginalPosition;
    /// <summary>
    /// Units per second, used both for chasing and for returning.
    /// </summary>
    [SerializeField] private float _TrackSpeed = 0.25f;

    public bool IsTracking {
        get;
        set;
    }

    public Transform Target {
        set { _Target = value; }
    }

    private void Awake() {
        _OriginalPosition = transform.localPosition;
    }

    private void Update() {
        if (IsTracking && _Target != null) {
            // This object keeps its own z, so only x and y chase the target.
            var newTargetPos = _Target.position;
            newTargetPos.z = transform.position.z;
            Debug.DrawLine(transform.position, newTargetPos);

            var pos = transform.position;
            // The axes move separately at the same speed, so a diagonal chase covers up to √2
            // times the distance. Example: 0.25 at 60 fps moves about 0.004 per axis each frame.
            pos.x = Mathf.MoveTowards(transform.position.x, newTargetPos.x, _TrackSpeed * Time.deltaTime);
            pos.y = Mathf.MoveTowards(transform.position.y, newTargetPos.y, _TrackSpeed * Time.deltaTime);
            transform.position = pos;

            // Bounds are compared as local positions, so they line up with this object's only when
            // the markers share its parent.
            if (transform.localPosition.x < _MinX.localPosition.x) {
                transform.localPosition = new Vector3(_MinX.localPosition.x, transform.localPosition.y, transform.localPosition.z);
            } else if (transform.localPosition.x > _MaxX.localPosition.x) {
                transform.localPosition = new Vector3(_MaxX.localPosition.x, transform.localPosition.y, transform.localPosition.z);
            }

            if (transform.localPosition.y < _MinY.localPosition.y) {
                transform.localPosition = new Vector3(transform.localPosition.x, _MinY.localPosition.y, transform.localPosition.z);
            } else if (transform.localPosition.y > _MaxY.localPosition.y) {
                transform.localPosition = new Vector3(transform.localPosition.x, _MaxY.localPosition.y, transform.localPosition.z);
            }
        }
        else {
            // The return runs in local space toward the Awake position.
            transform.localPosition = Vector3.MoveTowards(transform.localPosition, _OriginalPosition, _TrackSpeed * Time.deltaTime);
        }
    }
}
