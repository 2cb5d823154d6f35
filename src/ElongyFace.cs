using UnityEngine;
using DG.Tweening;

/// <summary>
/// Elongy's face, the middle of its body line. A tap starts the stretch; once stretched the face
/// can be dragged (the container and its guards walk toward it), and on release Elongy snaps back,
/// the container returns to centre and the camera goes to its next level.
/// </summary>
public class ElongyFace : MonoBehaviour {

    /// <summary>
    /// How far the drag may be from the container before it moves; more than its 0.1 step, so it
    /// settles instead of stepping back and forth.
    /// </summary>
    private const float FOLLOW_DEAD_ZONE = 0.2f;

    [SerializeField] private Elongy _Elongy;
    [SerializeField] private ElongyContainer _Container;
    [SerializeField] private ElongyCamera _Camera;

    private bool _BlockInput;
    /// <summary>
    /// Set again once the camera has finished the zoom after a release.
    /// </summary>
    private bool _CanStart = true;
    private Vector3 _OriginalLocalPos;
    private MidGameEffect _MidGameEffect;

    public bool BlockInput {
        set { _BlockInput = value; }
    }

    private void Awake() {
        _OriginalLocalPos = transform.localPosition;
        _MidGameEffect = FindObjectOfType<MidGameEffect>();
        _Elongy.OnFlashed += OnFlashed;
        _Elongy.OnStretched += OnStretched;
        _Camera.OnFinishedZoom += OnFinishedZoom;
    }

    private void OnDestroy() {
        _Elongy.OnFlashed -= OnFlashed;
        _Elongy.OnStretched -= OnStretched;
        _Camera.OnFinishedZoom -= OnFinishedZoom;
    }

    private void OnMouseDown() {
        if (LoadToScene.IsLoading || !TopHUD.TutorialInit || TopHUD.IsPaused || _MidGameEffect.IsPlaying) {
            return;
        }

        if (_CanStart) {
            _CanStart = false;
            _Elongy.StartStretchAndStick();
        }
    }

    private void OnMouseDrag() {
        if (_BlockInput || TopHUD.IsPaused) {
            return;
        }

        var point = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        var containerX = _Container.transform.position.x;
        if (point.x < containerX - FOLLOW_DEAD_ZONE && _Container.CanMoveLeft) {
            _Container.MoveLeft();
            _Container.MakeGuardsWalk();
        }
        else if (point.x > containerX + FOLLOW_DEAD_ZONE && _Container.CanMoveRight) {
            _Container.MoveRight();
            _Container.MakeGuardsWalk();
        }
        else {
            _Container.StopMoving();
        }

        // Placed after the container's step, in case the face is carried inside it.
        transform.position = new Vector3(point.x, point.y, transform.position.z);
    }

    private void OnMouseUp() {
        if (_BlockInput) {
            return;
        }

        _BlockInput = true;
        _Elongy.SnapBack();
        transform.DOLocalMove(_OriginalLocalPos, 0.75f).SetEase(Ease.OutElastic, 2);
        // Walks the guards back to the centre and stops them there.
        _Container.ReturnToCentre();
        _Camera.IncreaseLevelAndZoom();
    }

    private void OnFlashed() {
        _Container.ShowGuardArms();
    }

    private void OnStretched() {
        _Container.LiftGuardArms();
        _BlockInput = false;
    }

    private void OnFinishedZoom() {
        _MidGameEffect.AddRound();
        _CanStart = true;
    }
}
