using DG.Tweening;
using UnityEngine;

/// <summary>
/// A dark cloud. Reset puts it off the screen on the side it comes from, FlyIn brings it onto the
/// screen on that side, and Whoosh's wind blows it off the screen again, which raises OnWasBlown
/// once per fly-in.
/// </summary>
public class WhooshClouds : MonoBehaviour {
    /// <summary>
    /// The way the cloud moves as it flies in; NONE keeps the spot the scene placed it at.
    /// </summary>
    public enum Direction {
        NONE,
        Left,
        Right,
        Down
    }

    public enum Size {
        Big,
        MAX
    }

    public delegate void WasBlown(WhooshClouds cloud);
    public event WasBlown OnWasBlown;

    // Scale of each size, times the scale the cloud started with.
    [SerializeField] private float _BigScale = 1f;
    [SerializeField] private float _MaxScale = 1.5f;
    [SerializeField] private float _BlowAwayTime = 1f;

    private SpriteRenderer _Renderer;
    private Vector3 _ScenePos;
    private Vector3 _StartScale;
    private Vector3 _RestPos;
    private Tween _MoveTween;
    private bool _WasBlown;
    private Whoosh _Whoosh;

    private void Awake() {
        Init();
    }

    /// <summary>
    /// Records where the scene placed the cloud. Reset may come before Awake (the flow resets the
    /// scene's own clouds before it activates them), so whichever comes first does it, once.
    /// </summary>
    private void Init() {
        if(_Renderer != null) { return; }
        _Renderer = GetComponent<SpriteRenderer>();
        _ScenePos = transform.position;
        _StartScale = transform.localScale;
    }

    /// <summary>
    /// Picks a resting spot on the side the cloud comes from (NONE: where the scene placed it) and
    /// puts the cloud just off the screen beyond it, at the given size.
    /// </summary>
    public void Reset(Direction direction, Size size) {
        Init();
        _MoveTween.Kill();
        _WasBlown = false;
        transform.localScale = _StartScale * (size == Size.MAX ? _MaxScale : _BigScale);

        Vector3 cam = Camera.main.transform.position;
        float boundX = Utilities.ScreenBoundX;
        float boundY = Utilities.ScreenBoundY;
        Vector3 half = _Renderer.bounds.extents;

        Vector3 startPos;
        switch(direction) {
            case Direction.Right:
                // Moves right, so it comes in from the left and rests in the left half, upper half.
                _RestPos = new Vector3(cam.x - Random.Range(0f, boundX), cam.y + Random.Range(0f, boundY), _ScenePos.z);
                startPos = new Vector3(cam.x - boundX - half.x, _RestPos.y, _RestPos.z);
                break;
            case Direction.Left:
                _RestPos = new Vector3(cam.x + Random.Range(0f, boundX), cam.y + Random.Range(0f, boundY), _ScenePos.z);
                startPos = new Vector3(cam.x + boundX + half.x, _RestPos.y, _RestPos.z);
                break;
            case Direction.Down:
                _RestPos = new Vector3(cam.x + Random.Range(-boundX, boundX), cam.y + Random.Range(boundY * 0.5f, boundY), _ScenePos.z);
                startPos = new Vector3(_RestPos.x, cam.y + boundY + half.y, _RestPos.z);
                break;
            default:
                // Comes in from the side of the screen the scene placed it on.
                _RestPos = _ScenePos;
                float side = _RestPos.x < cam.x ? -1f : 1f;
                startPos = new Vector3(cam.x + side * (boundX + half.x), _RestPos.y, _RestPos.z);
                break;
        }
        transform.position = startPos;
    }

    public void FlyIn(float time) {
        _MoveTween.Kill();
        _MoveTween = transform.DOMove(_RestPos, time).SetEase(Ease.OutSine);
    }

    private void OnTriggerStay2D(Collider2D col) {
        if(!_WasBlown && col.CompareTag("WhooshWind")) {
            if(_Whoosh == null) {
                _Whoosh = col.GetComponentInParent<Whoosh>();
            }
            if(_Whoosh.IsExhaling) {
                BlowAway(_Whoosh.FacingLeft);
            }
        }
    }

    private void BlowAway(bool facingLeft) {
        _WasBlown = true;
        _MoveTween.Kill();

        Vector3 cam = Camera.main.transform.position;
        float offScreenX = Utilities.ScreenBoundX + _Renderer.bounds.extents.x;
        Vector3 target = transform.position;
        target.x = facingLeft ? cam.x - offScreenX : cam.x + offScreenX;
        _MoveTween = transform.DOMove(target, _BlowAwayTime).SetEase(Ease.InSine).OnComplete(() => {
            if(OnWasBlown != null) { OnWasBlown(this); }
        });
    }
}
