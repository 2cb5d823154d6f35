using UnityEngine;
using DG.Tweening;

/// <summary>
/// The snack the Syzer zaps and the child feeds to the yeti. It comes out of the basket at size 1
/// and the small scale, rests at the spot the scene placed it on, can be zapped and dragged while
/// active, and is thrown back to that spot when the yeti refuses it. The manager decides when it
/// is eaten (its snack point near the yeti's mouth, not grabbed and not tossed).
/// </summary>
public class SyzerSnack : MonoBehaviour
{
    private const int MAX_SIZE = 3;
    private const float ACTIVATE_TIME = 1.0f;
    private const float TOSS_TIME = 0.8f;

    [SerializeField]
    private SpriteRenderer _Renderer;

    public SpriteRenderer Renderer
    {
        get { return _Renderer; }
    }

    [SerializeField]
    private SpriteRenderer _Shadow;

    //Scale of size 1 and of MAX_SIZE
    [SerializeField]
    private float _SnackSmall = 0.6f;

    public float CurrentSnackSmall
    {
        get { return _SnackSmall; }
    }

    [SerializeField]
    private float _SnackBig = 1.4f;

    public float CurrentSnackBig
    {
        get { return _SnackBig; }
    }

    [SerializeField]
    private float _SnackScaleTime = 0.4f;

    public float SnackScaleTime
    {
        get { return _SnackScaleTime; }
    }

    // Waits for the beam to reach the snack before it grows or shrinks.
    [SerializeField]
    private float _SnackScaleDelayTime = 0.2f;

    public float SnackScaleDealyTime
    {
        get { return _SnackScaleDelayTime; }
    }

    public int Size { get; set; }

    // Zappable and draggable.
    public bool IsActive { get; set; }

    public bool IsGrabbed { get; private set; }

    // Set while the snack flies to its resting spot (out of the basket or thrown back), so the
    // manager doesn't count it as eaten on the way.
    public bool IsTossed { get; private set; }

    private Vector3 _RestPosition;
    private Vector3 _GrabOffset;

    private Tween _MoveTween;
    private Tween _ScaleTween;

    void Awake()
    {
        _RestPosition = transform.position;

        // Starts hidden in the basket until the basket opens.
        Reset();
    }

    /// <summary>
    /// Readies the next round: hidden at its resting spot at size 1 and the small scale, waiting
    /// for the basket to bring it out.
    /// </summary>
    public void Reset()
    {
        _MoveTween.Kill();
        _ScaleTween.Kill();

        IsActive = false;
        IsGrabbed = false;
        IsTossed = false;

        Size = 1;
        SetScale(_SnackSmall);

        transform.position = _RestPosition;

        _Renderer.enabled = false;
        _Shadow.enabled = false;
    }

    /// <summary>
    /// Comes out of the basket at <paramref name="from"/> and flies to its resting spot. The first
    /// time the Syzer then shows how zapping works (its demo ends in SetActive).
    /// </summary>
    public void Activate(Vector3 from)
    {
        _MoveTween.Kill();
        _ScaleTween.Kill();

        IsActive = false;
        IsTossed = true;

        Size = 1;
        SetScale(_SnackSmall);

        transform.position = new Vector3(from.x, from.y, _RestPosition.z);
        _Renderer.enabled = true;

        _MoveTween = transform.DOMove(_RestPosition, ACTIVATE_TIME).SetEase(Ease.OutBack).OnComplete(() =>
        {
            IsTossed = false;

            if (SyzerGameManager.Instance.FirstTime)
            {
                SyzerGameManager.Instance.FirstTime = false;

                SyzerGameManager.Instance.SyzerScript.ZapTutorialSnack();
            }
            else
            {
                SetActive();
            }
        });
    }

    public void SetActive()
    {
        IsActive = true;
        _Shadow.enabled = true;
    }

    public void DisableShadow()
    {
        _Shadow.enabled = false;
    }

    /// <summary>
    /// Thrown back to its resting spot after the yeti refused it; it keeps its size.
    /// </summary>
    public void TossSnack()
    {
        _MoveTween.Kill();

        IsTossed = true;

        _MoveTween = transform.DOMove(_RestPosition, TOSS_TIME).SetEase(Ease.OutBack).OnComplete(() =>
        {
            IsTossed = false;

            SetActive();
        });
    }

    /// <summary>
    /// Grows or shrinks to the scale of Size once the beam has reached it.
    /// </summary>
    public void SetSnackScale()
    {
        _ScaleTween.Kill();

        float scale = ScaleOfSize(Size);

        Vector3 snackScale = transform.localScale;
        snackScale.x = scale;
        snackScale.y = scale;

        _ScaleTween = transform.DOScale(snackScale, _SnackScaleTime).SetDelay(_SnackScaleDelayTime).SetEase(Ease.OutSine);
    }

    // Size 1 is the small scale and MAX_SIZE the big one, the sizes between spread evenly.
    private float ScaleOfSize(int size)
    {
        return _SnackSmall + (_SnackBig - _SnackSmall) * (size - 1) / (MAX_SIZE - 1);
    }

    private void SetScale(float scale)
    {
        Vector3 snackScale = transform.localScale;
        snackScale.x = scale;
        snackScale.y = scale;

        transform.localScale = snackScale;
    }

    private void OnMouseDown()
    {
        if (!SyzerGameManager.Instance.Paused && IsActive && !IsTossed)
        {
            IsGrabbed = true;

            // Kept for the whole drag so the snack stays where the finger took it instead of
            // jumping to its centre.
            Vector3 mousePosition = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            _GrabOffset = mousePosition - transform.position;
        }
    }

    private void OnMouseDrag()
    {
        if (IsGrabbed && !SyzerGameManager.Instance.Paused)
        {
            Vector3 mousePosition = Camera.main.ScreenToWorldPoint(Input.mousePosition);

            transform.position = new Vector3(mousePosition.x - _GrabOffset.x, mousePosition.y - _GrabOffset.y, transform.position.z);
        }
    }

    /// <summary>
    /// Let go where it is; if that is near the yeti's mouth the manager eats it on its next
    /// Update.
    /// </summary>
    private void OnMouseUp()
    {
        IsGrabbed = false;
    }
}
