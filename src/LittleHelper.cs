/*
 * Runs a helper that drops onto a dirty spot, catches a tool, cleans the mess and rises away
 * again. BringDown tweens the helper down over the spot and, on arrival, enables the mess and
 * CanClean; while lowered, clicking the helper adds another blob and nudges its body. AssignTool
 * parents the tool and closes that click window, StartClean fades the mess, and DoExit tweens back
 * up before Exited resets the mess, the tool and the Animator. Enter, exit and clean tweens are
 * paused and resumed through TopHUD's pause events.
 */
using UnityEngine;
using DG.Tweening;

public class LittleHelper : MonoBehaviour {
    [SerializeField]
    private Transform _HelperObject;
    [SerializeField]
    private Transform _ToolPos;

    private Vector3 _OriginalPosition;
    private Collider2D _Collider;

    public bool InUse { get; set; }
    public bool CanClean { get; set; }

    private DirtySpot _CurrentMess;
    public DirtySpot CurrentMess { get { return _CurrentMess; } }
    private HelperTool _HelperTool;

    [SerializeField]
    private SpriteRenderer _Renderer;
    private Rigidbody2D _Body;
    private Animator _Animator;
    /// <summary>
    /// Found by name in Awake; if several clips share the name the last one wins, and StartClean
    /// needs it found.
    /// </summary>
    private AnimationClip _CleanAnim;

    private Tween _EnterExitTween;
    private Sequence _CleanSequence;

    [Header("SFX")]
    [SerializeField]
    private AudioClip _MessSFX;
    [SerializeField]
    private AudioClip _CatchSFX;
    [SerializeField]
    private AudioClip _CleanSFX;
    [SerializeField]
    private AudioClip _LeaveSFX;
    [SerializeField]
    private AudioClip _TouchSFX;

    void Awake() {
        _OriginalPosition = transform.position;
        _Collider = _HelperObject.GetComponent<Collider2D>();

        _Collider.enabled = false;
        _Animator = GetComponentInChildren<Animator>();
        _Body = GetComponent<Rigidbody2D>();

        foreach (AnimationClip clip in _Animator.runtimeAnimatorController.animationClips) {
            if (clip.name == "LittleHelper_CLEAN") {
                _CleanAnim = clip;
            }
        }

        // TopHUD's events are subscribed here and removed in OnDestroy, so a destroyed helper
        // stays off their invocation lists.
        TopHUD.OnPause += OnPaused;
        TopHUD.OnUnPause += OnUnPaused;
    }

    void OnDestroy() {
        TopHUD.OnPause -= OnPaused;
        TopHUD.OnUnPause -= OnUnPaused;
    }

    private void OnPaused() {
        if (_EnterExitTween != null) { _EnterExitTween.Pause(); }
        if (_CleanSequence != null) { _CleanSequence.Pause(); }
    }

    private void OnUnPaused() {
        if (_EnterExitTween != null) { _EnterExitTween.Play(); }
        if (_CleanSequence != null) { _CleanSequence.Play(); }
    }

    void Update() {
        if (Input.GetMouseButtonDown(0)) {
            Vector2 mousePos2D = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            // The collider is only enabled between BringDown and AssignTool, so a click can only
            // land while a mess is assigned.
            if (_Collider.OverlapPoint(mousePos2D)) {
                AudioManager.Instance.PlaySFX(_TouchSFX);
                Debug.Log("MAKE A NEW MESS!");
                _CurrentMess.GenerateRandomBlob(true);
                // A random sideways push of at most 0.1 applied at the click point, which tilts
                // the body as well as shifting it.
                Vector2 torque = new Vector2(Random.Range(-0.1f, 0.1f), 0.0f);
                _Body.AddForceAtPosition(torque, mousePos2D);
            }
        }
    }

    public void BringDown(DirtySpot mess) {
        _CurrentMess = mess;

        // Distance from the top edge of the helper sprite down to the mess. Example: helper at y
        // 10, sprite 2 high, scale 1.5, mess at 3: 10 + 1 × 1.5 − 3 = 8.5, leaving the sprite's
        // top at y 3. It is measured before the root is reset to _OriginalPosition.y, so it
        // matches only when the helper rests at that height.
        float heightToMove = (_HelperObject.position.y + ((_Renderer.sprite.bounds.size.y * 0.5f) * _Renderer.transform.localScale.y)) - mess.transform.position.y;
        transform.position = new Vector3(mess.transform.position.x, _OriginalPosition.y, _OriginalPosition.z);

        // Kept in _EnterExitTween so pausing can hold it and ExitUp can see that it is still
        // running.
        _EnterExitTween = transform.DOMoveY(transform.position.y - heightToMove, 2.0f)
            .SetEase(Ease.OutBack)
            .OnComplete(() => {
                ActivateMess();
            });

        InUse = true;
        // Opens the click window that Update uses to add extra blobs.
        _Collider.enabled = true;
        AudioManager.Instance.PlaySFX(_MessSFX);
    }

    private void ActivateMess() {
        _CurrentMess.gameObject.SetActive(true);
        CanClean = true;
    }

    public void HideTool() {
        _HelperTool.Hide();
    }

    public void AssignTool(HelperTool tool) {
        _HelperTool = tool;
        _HelperTool.transform.SetParent(_ToolPos);
        _HelperTool.transform.localPosition = Vector3.zero;
        // Catching a tool ends the click window.
        _Collider.enabled = false;
        _Animator.SetTrigger("CaughtTool");
        AudioManager.Instance.PlaySFX(_CatchSFX);
    }

    public void StartClean() {
        // The fade lasts exactly as long as the clean animation clip.
        _CurrentMess.FadeMess(_CleanAnim.length);
        AudioManager.Instance.PlaySFX(_CleanSFX);
    }

    /// <summary>
    /// Bobs the helper object up one unit and back twice, 0.15 s per move, 0.6 s in all, then hides
    /// the mess.
    /// </summary>
    private void Clean() {
        _CleanSequence = DOTween.Sequence();
        float basePosY = _HelperObject.localPosition.y;
        float time = 0.15f;

        _CleanSequence.Append(_HelperObject.DOLocalMoveY(basePosY + 1.0f, time));
        _CleanSequence.Append(_HelperObject.DOLocalMoveY(basePosY, time));
        _CleanSequence.Append(_HelperObject.DOLocalMoveY(basePosY + 1.0f, time));
        _CleanSequence.Append(_HelperObject.DOLocalMoveY(basePosY, time));
        _CleanSequence.Play().OnComplete(() => { FinishedClean(); });
    }

    public void FinishedClean() {
        _CurrentMess.gameObject.SetActive(false);
        CanClean = false;
    }

    public void DoExit() {
        AudioManager.Instance.PlaySFX(_LeaveSFX);
        ExitUp();
    }

    private void ExitUp() {
        // A DoExit made while the descent is still running is dropped, not queued.
        if (_EnterExitTween == null || !_EnterExitTween.IsPlaying()) {
            _EnterExitTween = transform.DOMoveY(_OriginalPosition.y, 2.0f)
                .SetEase(Ease.InBack)
                .OnComplete(() => {
                    Exited();
                });
        }
    }

    private void Exited() {
        InUse = false;
        // Order matters here: the mess and tool are reset before their references are cleared, and
        // HideTool needs a new AssignTool afterwards.
        _CurrentMess.SetClean();
        _CurrentMess = null;
        _HelperTool.Reset();
        _HelperTool = null;
        _Animator.SetTrigger("Restart");
    }
}
