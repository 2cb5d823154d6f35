using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using MovementEffects;

public class ElongyCamera : MonoBehaviour {

    [SerializeField] private float _MaxZoomOut;
    [SerializeField] private float _MaxZoomIn;
    [SerializeField] private float[] _ZoomInLevels;
    [SerializeField] private float[] _LevelYPositions;

    private int _CurrentZoomLevel;
	private int _PreviousZoomLevel;

    [SerializeField] private float _MaxY;
    [SerializeField] private float _MinY;

    private Camera _ThisCamera;

    private float _YFactor;
    private float _ZoomFactor = 0.015f;

    public delegate void ZoomedIn();
    public delegate void ZoomedOut();
    public delegate void FinishedZoom();

    public event ZoomedIn OnZoomedIn;
    public event ZoomedOut OnZoomedOut;
    public event FinishedZoom OnFinishedZoom;

    public bool IsZoomedOut {
        // Exact float compare, which holds only if the size was set to that value exactly (the
        // zooms end on their level's size).
        get { return _ThisCamera.orthographicSize == _MaxZoomOut; }
    }

    public bool IsZoomedIn {
        get { return _ThisCamera.orthographicSize == _MaxZoomIn; }
    }

    public float CurrentYPos {
        get { return Mathf.Abs( _LevelYPositions[_CurrentZoomLevel]); }
    }

    public int CurrentZoomLevel {
        get { return _CurrentZoomLevel; }
    }

    public Camera ThisCamera {
        get { return _ThisCamera; }
    }

    private void Awake() {
        _ThisCamera = GetComponent<Camera>();

        // Level 0 is the start; the level arrays must have the same length.
        _CurrentZoomLevel = _PreviousZoomLevel = 0;
    }

    public void ManualZoomOut() {
        _ThisCamera.orthographicSize += _ZoomFactor;
        if (_ThisCamera.orthographicSize > _MaxZoomOut) {
            _ThisCamera.orthographicSize = _MaxZoomOut;
        }

        // Uses _YFactor from the latest zoom, so y moves with size at the same ratio.
        transform.Translate(0, _YFactor, 0);

        if (transform.position.y > _MaxY) {
            transform.position = new Vector3(transform.position.x, _MaxY, transform.position.z);
        }
    }

    public void IncreaseLevelAndZoom() {
        _PreviousZoomLevel = _CurrentZoomLevel;
        _CurrentZoomLevel++;

        // After the last level it wraps to 0 and zooms in; otherwise it zooms out.
        if (_CurrentZoomLevel == _ZoomInLevels.Length) {
            _CurrentZoomLevel = 0;
            StartZoomIn();
        }
        else {
            StartZoomOut();
        }
    }

    private void StartZoomIn() {
        // Number of frames the zoom takes. From 8 to 5 in steps of 0.015 gives 200 frames, so a y
        // change of 4 moves 0.02 per frame.
        var diff = (_ZoomInLevels[_PreviousZoomLevel] - _ZoomInLevels[_CurrentZoomLevel]) / _ZoomFactor;
        _YFactor = (_LevelYPositions[_PreviousZoomLevel] - _LevelYPositions[_CurrentZoomLevel]) / diff;
        Timing.RunCoroutine(ZoomIn());
    }

    private IEnumerator<float> ZoomIn() {
        // One step per frame, so duration depends on frame rate; the last step may pass the target
        // by up to 0.015, so size and y are set to the level's at the end.
        while (_ThisCamera.orthographicSize > _ZoomInLevels[_CurrentZoomLevel]) {
            // Waits here while paused so the zoom resumes where it stopped.
            while (TopHUD.IsPaused) {
                yield return 0;
            }
            _ThisCamera.orthographicSize -= _ZoomFactor;
            transform.Translate(0, -_YFactor, 0);
            yield return 0;
        }
        _ThisCamera.orthographicSize = _ZoomInLevels[_CurrentZoomLevel];
        transform.position = new Vector3(transform.position.x, _LevelYPositions[_CurrentZoomLevel], transform.position.z);

        if (OnZoomedIn != null) {
            OnZoomedIn();
        }

        if (OnFinishedZoom != null) {
            OnFinishedZoom();
        }
    }

    private void StartZoomOut() {
        // The division gives infinity or NaN if two neighbouring levels have the same size.
        var diff = (_ZoomInLevels[_CurrentZoomLevel] - _ZoomInLevels[_PreviousZoomLevel]) / _ZoomFactor;
        _YFactor = (_LevelYPositions[_CurrentZoomLevel] - _LevelYPositions[_PreviousZoomLevel]) / diff;
        Timing.RunCoroutine(ZoomOut());
    }

    private IEnumerator<float> ZoomOut() {
        // Stops when size is at or past the target, so a level that is not larger than the last
        // ends at once; size and y are then set to the level's, as the last step may pass it.
        while (_ThisCamera.orthographicSize < _ZoomInLevels[_CurrentZoomLevel]) {
            while (TopHUD.IsPaused) {
                yield return 0;
            }
            _ThisCamera.orthographicSize += _ZoomFactor;
            transform.Translate(0, _YFactor, 0);
            yield return 0;
        }
        _ThisCamera.orthographicSize = _ZoomInLevels[_CurrentZoomLevel];
        transform.position = new Vector3(transform.position.x, _LevelYPositions[_CurrentZoomLevel], transform.position.z);

        if (OnZoomedOut != null) {
            OnZoomedOut();
        }

        if (OnFinishedZoom != null) {
            OnFinishedZoom();
        }
    }

}
