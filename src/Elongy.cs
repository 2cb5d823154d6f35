/*
 * Draws a stretchy body as a line from the right cheek through the face to the left cheek, rebuilt
 * every frame from two cubic Bezier halves. Before the stretch, a start sprite bobs in a looping
 * idle tween. StartStretchAndStick stops the bob and flashes the sprite's material, then shrinks
 * the sprite and the line width while both cheeks spring out to their stick points. OnFlashed
 * fires when the flash ends and OnStretched when the left cheek arrives. SnapBack springs the
 * cheeks back to the positions recorded in Awake.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using MovementEffects;
using DG.Tweening;

public class Elongy : MonoBehaviour {

    public delegate void Stretched();
    public event Stretched OnStretched;

    public delegate void Flashed();
    public event Flashed OnFlashed;

    [SerializeField] private Transform _LeftCheek;
    [SerializeField] private Transform _RightCheek;

    [SerializeField] private Transform _LeftStickPoint;
    [SerializeField] private Transform _RightStickPoint;

    /// <summary>
    /// Pink tint that the start sprite's material is tweened to during the flash.
    /// </summary>
    Color _FadeColor = new Color(1f, 0.7f, 0.95f);

    private Vector3 _OriginLeft;
    private Vector3 _OriginRight;

    [SerializeField] private ElongyFace _Face;

    [SerializeField] private SpriteRenderer _ElongyStartSprite;
    private Sequence _IdleSequence;
    private LineRenderer _LineRenderer;

    private List<Vector3> _Points;
    /// <summary>
    /// Samples per half curve; the line holds two halves plus the end point, 2 * 5 + 1 = 11
    /// positions.
    /// </summary>
    private int _HalfMaxPoints = 5;

    private bool _IsStretched;
    /// <summary>
    /// Width at the line's start; ScaleDown keeps both ends equal, so this stands for the whole
    /// body.
    /// </summary>
    public float BodySize {
        get {return _LineRenderer.startWidth; }
    }

    public bool IsStretched {
        get { return _IsStretched; }
    }

    public ElongyFace Face {
        get { return _Face; }
    }

    [SerializeField] private float _NormalAngleRight;
    [SerializeField] private float _NormalAngleLeft;

    private void Awake() {
        _LineRenderer = GetComponent<LineRenderer>();
        _Points = new List<Vector3>();

        _OriginLeft = _LeftCheek.localPosition;
        _OriginRight = _RightCheek.localPosition;

        CreateIdleSequence();
        _Face.BlockInput = true;
    }

    private void CreateIdleSequence() {
        var duration = 1f;
        // Read before any tween runs, so every step returns to, or offsets from, the same resting
        // y; the bob goes down 0.2, back, up 0.2 and back, four seconds per loop.
        var originalY = _ElongyStartSprite.transform.localPosition.y;
        _IdleSequence = DOTween.Sequence();
        _IdleSequence.SetLoops(-1);
        _IdleSequence.Append(_ElongyStartSprite.transform.DOLocalMoveY(_ElongyStartSprite.transform.localPosition.y - 0.2f, duration).SetEase(Ease.Linear));
        _IdleSequence.Append(_ElongyStartSprite.transform.DOLocalMoveY(originalY, duration).SetEase(Ease.Linear));
        _IdleSequence.Append(_ElongyStartSprite.transform.DOLocalMoveY(_ElongyStartSprite.transform.localPosition.y + 0.2f, duration).SetEase(Ease.Linear));
        _IdleSequence.Append(_ElongyStartSprite.transform.DOLocalMoveY(originalY, duration).SetEase(Ease.Linear));
    }

    private void Update() {
        SimulateBezierElastic();
    }

    private void SimulateBezierElastic() {
        _Points.Clear();

        // The first half runs from 0.03 below the right cheek to the face.
        var fromPoint = new Vector3(_RightCheek.localPosition.x, _RightCheek.localPosition.y - 0.03f, 0);
        var toPoint = _Face.transform.localPosition;
        var distanceX = Mathf.Abs(fromPoint.x - toPoint.x);
        var distanceY = Mathf.Abs(fromPoint.y - toPoint.y);

        // The first control point sits a quarter of the horizontal gap left of the start and one
        // full vertical gap below it, and the second sits a quarter gap right of the face.
        // Example: start (2, 1), face (0, 0) gives controls (1.5, 0) and (0.5, 0).
        var controlPoint = fromPoint - Vector3.right * (distanceX * 0.25f) - Vector3.up * distanceY;
        var controlPoint2 = toPoint + Vector3.right * (distanceX * 0.25f);



        // set all the z to the original z
        fromPoint.z = controlPoint.z = controlPoint2.z = toPoint.z = transform.position.z;

        // t runs 0, 0.2 … 0.8, so the face point (t = 1) is left to the second half's t = 0 and is
        // not added twice.
        for (int i = 0; i < _HalfMaxPoints; i++) {
            var point = Utilities.CalculateBezierPoint((float)i / _HalfMaxPoints, fromPoint, controlPoint, controlPoint2, toPoint);
            _Points.Add(point);
        }

        // The second half mirrors the first, with the downward offset moved to the second control
        // point.
        fromPoint = _Face.transform.localPosition;
        // The curve ends 0.03 below the left cheek.
        toPoint = new Vector3(_LeftCheek.localPosition.x, _LeftCheek.localPosition.y - 0.03f, 0);
        distanceX = Mathf.Abs(fromPoint.x - toPoint.x);
        distanceY = Mathf.Abs(fromPoint.y - toPoint.y);

        controlPoint = fromPoint - Vector3.right * (distanceX * 0.25f);
        controlPoint2 = toPoint + Vector3.right * (distanceX * 0.25f) - Vector3.up * distanceY;

        // set all the z to the original z
        fromPoint.z = controlPoint.z = controlPoint2.z = toPoint.z = transform.position.z;

        for (int i = 0; i < _HalfMaxPoints; i++) {
            var point = Utilities.CalculateBezierPoint((float)i / _HalfMaxPoints, fromPoint, controlPoint, controlPoint2, toPoint);
            _Points.Add(point);
        }
        // The loops never sample t = 1, so the end below the left cheek is added here.
        _Points.Add(toPoint);

        // The count is set before SetPositions so the line uses exactly these 11 points.
        _LineRenderer.numPositions = _Points.Count;
        _LineRenderer.SetPositions(_Points.ToArray());
    }

    /// <summary>
    /// Straight-segment form of the body: the right cheek to the face in five equal steps, the face
    /// toward the left cheek in four more, then the left cheek, 11 points in all. It also turns
    /// each cheek along its segment.
    /// </summary>
    private void SimulateElastic() {
        _Points.Clear();

        var rightPoint = new Vector3(_RightCheek.localPosition.x, _RightCheek.localPosition.y - 0.03f, 0);
        var leftPoint = new Vector3(_LeftCheek.localPosition.x, _LeftCheek.localPosition.y - 0.03f, 0);
        var facePoint = _Face.transform.localPosition;
        facePoint.z = 0;
        _Points.Add(rightPoint);

        var diff = rightPoint - facePoint;
        var distance = diff.magnitude;
        diff = diff.normalized;
        var step = distance / _HalfMaxPoints;

        for (int i = 0; i < _HalfMaxPoints; i++) {
            var point = rightPoint - diff * (step * (i + 1));
            point.z = 0;
            _Points.Add(point);
        }

        diff = facePoint - leftPoint;
        distance = diff.magnitude;
        diff = diff.normalized;
        step = distance / _HalfMaxPoints;

        for (int i = 0; i < _HalfMaxPoints - 1; i++) {
            var point = facePoint - diff * (step * (i + 1));
            point.z = 0;
            _Points.Add(point);
        }

        _Points.Add(leftPoint);

        _LineRenderer.numPositions = _Points.Count;
        _LineRenderer.SetPositions(_Points.ToArray());

        var rightDiff = (Vector2)_RightCheek.localPosition - (Vector2)_Face.transform.localPosition;
        // The face-to-cheek angle in degrees is added to the cheek's rest angle; the left side
        // negates x and subtracts, mirroring the turn.
        var angle = Mathf.Atan2(rightDiff.y, rightDiff.x) * Mathf.Rad2Deg;
        var newAngle = _RightCheek.localEulerAngles;
        newAngle.z = _NormalAngleRight + angle;
        _RightCheek.localEulerAngles = newAngle;

        var leftDiff = (Vector2)_LeftCheek.localPosition - (Vector2)_Face.transform.localPosition;
        angle = Mathf.Atan2(leftDiff.y, -leftDiff.x) * Mathf.Rad2Deg;
        newAngle = _LeftCheek.localEulerAngles;
        newAngle.z = _NormalAngleLeft - angle;
        _LeftCheek.localEulerAngles = newAngle;
    }

    public void StartStretchAndStick() {
        // Acts only while not stretched; the idle bob is killed first so it stops moving the start
        // sprite during the flash.
        if (!_IsStretched) {
            _IdleSequence.Kill();
            _IdleSequence = null;
            Flash(StretchAndStick);
        }
    }

    /// <summary>
    /// Half a second to the pink tint and half a second back to white, so the callback runs one
    /// second after the call.
    /// </summary>
    private void Flash(TweenCallback callback) {
        var flickSequence = DOTween.Sequence();
        flickSequence.Append(_ElongyStartSprite.material.DOColor(_FadeColor, 0.5f).SetEase(Ease.InQuad));
        // Append returns the sequence, so OnComplete waits for both color steps.
        flickSequence.Append(_ElongyStartSprite.material.DOColor(Color.white, 0.5f).SetEase(Ease.InQuad)).OnComplete(callback);
    }

    private void StretchAndStick() {
        if (OnFlashed != null) {
            OnFlashed();
        }

        // The body line is shown only now, when the start sprite begins to vanish.
        _LineRenderer.enabled = true;
        // The sprite's shrink, its fade and the width change take a tenth of this (0.12 s); the
        // cheeks take the full 1.2 s.
        var stretchTime = 1.2f;
        _ElongyStartSprite.transform.DOScale(0, stretchTime * 0.1f);
        _ElongyStartSprite.DOFade(0, stretchTime * 0.1f);
        // Width goes from its current value to 0.2 over 0.12 s.
        StartCoroutine(ScaleDown(0.2f, stretchTime * 0.1f));
        StretchAndStick(_RightCheek, _RightStickPoint, stretchTime);
        StretchAndStick(_LeftCheek, _LeftStickPoint, stretchTime, FinishedStretch);
        // Set at once, while the cheeks are still moving, so later StartStretchAndStick calls are
        // refused at once.
        _IsStretched = true;
    }

    /// <summary>
    /// Takes a tenth of the width gap per wait. Example: width 1 to 0.2 gives steps of 0.08, each
    /// after a 0.012 s wait.
    /// </summary>
    private IEnumerator ScaleDown(float targetWidth, float stretchTime) {
        var steps = 10f;
        var interval = (_LineRenderer.startWidth - targetWidth) / steps;

        while (_LineRenderer.startWidth > targetWidth) {
            _LineRenderer.startWidth -= interval;
            _LineRenderer.endWidth = _LineRenderer.startWidth;
            yield return new WaitForSeconds(stretchTime / steps);
        }

        yield break;
    }

    /// <summary>
    /// OutElastic with amplitude 2 overshoots the stick point and springs back. Only the left cheek
    /// gets FinishedStretch, so OnStretched fires once.
    /// </summary>
    private void StretchAndStick(Transform cheek, Transform target, float stretchTime, TweenCallback callback = null) {
        if (callback == null) {
            cheek.DOLocalMove(target.localPosition, stretchTime).SetEase(Ease.OutElastic, 2);
        }
        else {
            cheek.DOLocalMove(target.localPosition, stretchTime).SetEase(Ease.OutElastic, 2).OnComplete(callback);
        }
    }

    private void FinishedStretch() {
        if (OnStretched != null) {
            OnStretched();
        }
    }

    public void SnapBack() {
        _LeftCheek.DOLocalMove(_OriginLeft, 0.75f).SetEase(Ease.OutElastic, 2);
        _RightCheek.DOLocalMove(_OriginRight, 0.75f).SetEase(Ease.OutElastic, 2);
        // Cleared at once, while the spring back still takes 0.75 s.
        _IsStretched = false;
    }
}
