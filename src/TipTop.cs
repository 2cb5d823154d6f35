/*
 * Drives one stackable piece. The master piece stays kinematic. When it is tapped and the parent
 * TipTopStack allows spawning, it flashes and then launches a new or recycled piece upward with a
 * random orientation and a sideways force. A spawned piece starts as a trigger with input blocked
 * until it touches the floor or a boundary. After that it can be dragged within screen bounds, and
 * collision callbacks track whether it rests on the floor or on another stacked piece. When
 * toppling is enabled, releasing a tapped piece sends it along a Bezier hop back to the master,
 * after which the stack removes it. TopHUD pause events freeze and restore its physics and any
 * running hop.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using MovementEffects;
using DG.Tweening;

public class TipTop : MonoBehaviour
{
    public enum Orientation
    {
        HORIZONTAL,
        VERTICAL,
        DIAGONAL
    }

    /// <summary>
    /// Raised once the walk-in tween ends, before the wave loop starts.
    /// </summary>
    public delegate void FinishedWalking();
    public event FinishedWalking OnFinishedWalking;

    public delegate void FellOutOfStack(TipTop tiptop);
    public event FellOutOfStack OnFellOutOfStack;

    /// <summary>
    /// Serialized master flag; the MasterTipTop setter also keeps the body's kinematic state in
    /// step with it.
    /// </summary>
    [SerializeField] bool _MasterTipTop = false;

    [SerializeField] ParticleSystem _Particles;

    [SerializeField] BoxCollider2D _HorizontalCollider = null;
    [SerializeField] BoxCollider2D _VerticalCollider = null;
    [SerializeField] BoxCollider2D _RotatedCollider = null;
    [SerializeField] BoxCollider2D _MasterCollider = null;

    [SerializeField] SpriteRenderer _SpriteRenderer = null;
    [SerializeField] Rigidbody2D _Body = null;
    public Rigidbody2D Body { get { return _Body; } }
    public SpriteRenderer SpriteRenderer { get { return _SpriteRenderer; } }

    /// <summary>
    /// Taken from the x scale in Awake and applied to both x and y by Reset.
    /// </summary>
    float _OriginalScale = 0.0f;

    /// <summary>
    /// Distance from the piece origin to the pointer, captured on the first drag frame so the piece
    /// keeps its grip point instead of jumping its origin to the pointer.
    /// </summary>
    private Vector3 _TapOffset = Vector3.zero;

    private Animator _Animator = null;
    private IEnumerator<float> _Wave = null;

    /// <summary>
    /// Accumulates while touching the floor; once it passes _TimeUntilStretch (0.2 s) the stretch
    /// animation is switched on.
    /// </summary>
    private float _FloorTimer = 0.0f;
    private Color _FadeColor = new Color(254.0f, 254.0f, 254.0f);
    private float _TimeUntilStretch = 0.2f;

    private Orientation _Orientation = Orientation.HORIZONTAL;
    private Orientation _PreviousOrientation = Orientation.HORIZONTAL;
    /// <summary>
    /// Starts as the master collider in Awake; CurrentOrientation swaps it for the collider
    /// matching the new orientation.
    /// </summary>
    private BoxCollider2D _CurrentCollider = null;
    public BoxCollider2D CurrentCollider { get { return _CurrentCollider; } }

    private TipTopStack _Stack = null;
    /// <summary>
    /// Rotation after the random flips, restored on every drag frame so a held piece never keeps a
    /// physics-induced tilt.
    /// </summary>
    private Quaternion _OriginalRotation;

    private bool _IsStacked = true;
    private bool _IsDragging = false;
    private bool _InputBlocked = false;
    /// <summary>
    /// Set from outside; together with _WasTapped it decides whether releasing the piece sends it
    /// back to the master.
    /// </summary>
    private bool _CanBeToppled = false;
    /// <summary>
    /// Set on any unblocked press, even when nothing spawns, and cleared on every release.
    /// </summary>
    private bool _WasTapped = false;

    /// <summary>
    /// The setter makes the body kinematic exactly when the piece is the master, so spawned copies
    /// set to false fall under physics.
    /// </summary>
    public bool MasterTipTop
    {
        get { return _MasterTipTop; }
        set
        {
            _MasterTipTop = value;
            _Body.isKinematic = _MasterTipTop;
        }
    }

    public bool IsStacked
    {
        get { return _IsStacked; }
        set { _IsStacked = value; }
    }

    public bool IsDragging { get { return _IsDragging; } }

    /// <summary>
    /// Checks linear speed only, against 0.1 units per second; spin is not considered.
    /// </summary>
    public bool IsStable
    {
        get { return (_Body.velocity.magnitude < 0.1f); }
    }

    public bool BlockInput { set { _InputBlocked = value; } }
    public bool CanBeToppled { set { _CanBeToppled = value; } }

    public Orientation CurrentOrientation
    {
        get { return _Orientation; }
        set
        {
            // The old collider is disabled before the switch, so only the newly chosen collider
            // stays active; this relies on _CurrentCollider being set, which Awake ensures.
            _CurrentCollider.enabled = false;
            _Orientation = value;
            _PreviousOrientation = _Orientation;
            // Resets the root rotation so the random flips below start from zero.
            transform.localRotation = Quaternion.identity;

            switch (_Orientation)
            {
                case Orientation.HORIZONTAL:
                    _SpriteRenderer.transform.localRotation = Quaternion.identity;
                    _CurrentCollider = _HorizontalCollider;
                    _CurrentCollider.enabled = true;
                    break;
                case Orientation.VERTICAL:
                    _SpriteRenderer.transform.localEulerAngles = new Vector3(0.0f, 0.0f, 90.0f);
                    _CurrentCollider = _VerticalCollider;
                    _CurrentCollider.enabled = true;
                    break;
                case Orientation.DIAGONAL:
                    _SpriteRenderer.transform.localEulerAngles = new Vector3(0.0f, 0.0f, 60.0f);
                    _CurrentCollider = _RotatedCollider;
                    _CurrentCollider.enabled = true;
                    break;
            }

            // Random.Range with ints excludes the maximum, giving 0 to 9; only 6 to 9 pass, a 40
            // percent chance of turning the piece upside down.
            if (Random.Range(0, 10) > 5)
            {
                transform.localEulerAngles = new Vector3(0.0f, 0.0f, transform.localEulerAngles.z + 180.0f);
            }

            if (Random.Range(0, 10) > 5)
            {
                transform.localEulerAngles = new Vector3(0.0f, 0.0f, transform.localEulerAngles.z * -1.0f);
            }

            // Stored after the flips so dragging restores this exact pose.
            _OriginalRotation = transform.localRotation;
        }
    }

    /// <summary>
    /// Holds the running hop back to the master so pause and unpause can stop and resume it; it is
    /// null when no hop is running.
    /// </summary>
    private Sequence _JumpSequence = null;

    private void Awake()
    {
        // Every piece starts kinematic; only the MasterTipTop setter lets a spawned copy become
        // dynamic.
        _Body.isKinematic = true;
        _OriginalScale = transform.localScale.x;
        _CurrentCollider = _MasterCollider;
        _Animator = GetComponentInChildren<Animator>();

        // The handlers are removed in OnDestroy; otherwise the static events would keep calling
        // into destroyed pieces.
        TopHUD.OnPause += OnPaused;
        TopHUD.OnUnPause += OnUnPaused;
    }

    private void Start()
    {
        // Spawned clones are parented under the same parent, so each finds the same stack here.
        _Stack = GetComponentInParent<TipTopStack>();

    }

    private void OnDestroy()
    {
        TopHUD.OnPause -= OnPaused;
        TopHUD.OnUnPause -= OnUnPaused;
    }

    void OnPaused()
    {
        Debug.Log("TipTop paused");
        BlockInput = true;

        if (_JumpSequence != null)
        {
            _JumpSequence.Pause();
        }

        // The master is always kinematic, so only other pieces need their motion saved and frozen.
        if (!_MasterTipTop)
        {
            // The prior kinematic flag, velocity and spin are saved so OnUnPaused can restore them
            // exactly, including a piece still in flight.
            _WasKinematicOnPause = _Body.isKinematic;
            _VelocityOnPause = _Body.velocity;
            _AngularVelocityOnPause = _Body.angularVelocity;
            _Body.isKinematic = true;
            _Body.velocity = Vector2.zero;
            _Body.angularVelocity = 0.0f;
        }
    }

    void OnUnPaused()
    {
        Debug.Log("TipTop unpaused");
        BlockInput = false;

        if (_JumpSequence != null)
        {
            _JumpSequence.Play();
        }

        if (!_MasterTipTop)
        {
            _Body.isKinematic = _WasKinematicOnPause;
            _Body.velocity = _VelocityOnPause;
            _Body.angularVelocity = _AngularVelocityOnPause;
        }
    }

    /// <summary>
    /// Tweens only local x over 2 seconds, then WalkedIn raises OnFinishedWalking and starts the
    /// wave loop.
    /// </summary>
    public void WalkIn(Vector3 target)
    {
        _Animator.SetBool("ShouldWalkIn", true);
        transform.DOLocalMoveX(target.x, 2.0f).OnComplete(WalkedIn);
    }

    private void WalkedIn()
    {
        _Animator.SetBool("WalkedIn", true);

        if (OnFinishedWalking != null)
        {
            OnFinishedWalking();
        }

        _Wave = Wave();
        Timing.RunCoroutine(_Wave);
    }

    /// <summary>
    /// Waits 3 seconds, then plays the wave for the length of the clip named TipTopWave (0 if no
    /// clip has that name). It then starts a fresh copy of itself and stores it in _Wave, so the
    /// loop runs until Reset kills it.
    /// </summary>
    private IEnumerator<float> Wave()
    {
        yield return Timing.WaitForSeconds(3.0f);

        _Animator.SetBool("ShouldWave", true);


        float length = 0;
        AnimationClip[] clips = _Animator.runtimeAnimatorController.animationClips;

        for (int i = 0; i < clips.Length; ++i)
        {
            if (clips[i].name == "TipTopWave")
            {
                length = clips[i].length;
            }
        }

        yield return Timing.WaitForSeconds(length);

        _Animator.SetBool("ShouldWave", false);

        _Wave = Wave();
        Timing.RunCoroutine(_Wave);
    }

    /// <summary>
    /// Takes an inactive piece from the stack when one is available; otherwise it clones this
    /// object under the same parent.
    /// </summary>
    private void SpawnTipTop()
    {
        TipTop newTipTop = null;
        if (!_Stack.CanUseInactiveTipTop(out newTipTop))
        {
            GameObject spawn = GameObject.Instantiate(gameObject);
            spawn.transform.SetParent(transform.parent);
            newTipTop = spawn.GetComponent<TipTop>();

            // Gives the clone its own material so a flash tween on one piece does not recolour the
            // others sharing it.
            newTipTop.SpriteRenderer.material = Instantiate(newTipTop.SpriteRenderer.material);
        }

        // The integer result is 0 to 99. Values 0 to 49 give horizontal and 51 to 74 give
        // vertical; 50 and 75 to 99 fall through to diagonal.
        float random = Random.Range(0, 100);

        if (random < 50.0f)
        {
            newTipTop.CurrentOrientation = Orientation.HORIZONTAL;
        }
        else if (random > 50.0f && random < 75.0f)
        {
            newTipTop.CurrentOrientation = Orientation.VERTICAL;
        }
        else
        {
            newTipTop.CurrentOrientation = Orientation.DIAGONAL;
        }

        // The new piece passes through others as a trigger until OnTriggerEnter2D meets the floor
        // or a boundary and makes it solid again.
        newTipTop.CurrentCollider.isTrigger = true;
        newTipTop.BlockInput = true;
        newTipTop.MasterTipTop = false;
        // Placed half the master sprite's height above the master's position.
        newTipTop.transform.position = transform.position + (Vector3.up * (_SpriteRenderer.sprite.bounds.size.y * 0.5f));
        // Reactivates a recycled piece, stops its old wave loop and clears its particles before it
        // is launched.
        newTipTop.Reset();

        // Horizontal push of 100 to 200, flipped left 40 percent of the time; the upward push is
        // 150 to 250.
        float forceX = Random.Range(100.0f, 200.0f);

        if (Random.Range(0, 10) > 5)
        {
            forceX *= -1.0f;
        }

        newTipTop.Body.AddForce(new Vector2(forceX, Random.Range(150.0f, 250.0f)));
        newTipTop.IsStacked = false;

        // Pops from zero to scale 1 over 0.2 seconds, replacing the scale Reset just applied.
        newTipTop.transform.localScale = Vector3.zero;
        newTipTop.transform.DOScale(1.0f, 0.2f);

        _Stack.AddToSpawnedList(newTipTop);

        AudioManager.Instance.PlayRandomSFX(_SpawnSFX);
        Utilities.Vibrate();
    }

    private void Update()
    {
        
    }

    void OnMouseDown()
    {
        if (_InputBlocked)
        {
            return;
        }
        
        // The spawn runs from the flash's completion callback, so the new piece appears only after
        // the 0.1 second flash.
        if (_MasterTipTop && _Stack.CanSpawn)
        {
            Flash(SpawnTipTop);

        }

        _WasTapped = true;

        if (!MasterTipTop)
        {
            AudioManager.Instance.PlaySFX(_PickUpSFX);
        }
    }

    /// <summary>
    /// Runs even while input is blocked. A tapped piece that may be toppled hops back and is
    /// removed from the stack's list.
    /// </summary>
    void OnMouseUp()
    {
        _Body.velocity = Vector2.zero;
        _IsDragging = false;

        if (_CanBeToppled && _WasTapped)
        {
            TipTopGoPoof(true);
            // Disabled after the hop starts, so the piece no longer collides on its way back.
            _CurrentCollider.enabled = false;

        }

        _WasTapped = false;

        if (!MasterTipTop)
        {
            AudioManager.Instance.PlaySFX(_DropSFX);
        }
    }

    void OnMouseUpAsButton()
    {
        _Body.velocity = Vector2.zero;
        _IsDragging = false;
    }

    void OnMouseDrag()
    {
        if (_InputBlocked)
        {
            return;
        }

        if (!_MasterTipTop)
        {
            Vector3 mousePosition = Camera.main.ScreenToWorldPoint(Input.mousePosition);

            if (!_IsDragging)
            {
                _IsDragging = true;

                // Captured once per drag and cleared on release through _IsDragging.
                _TapOffset = mousePosition - transform.position;
            }

            // Keeps the piece's own z so dragging never changes its draw depth.
            transform.position = new Vector3(mousePosition.x - _TapOffset.x, mousePosition.y - _TapOffset.y, transform.position.z);

            CheckBoundaries();
        }

        // Applied every drag frame, master included, so gravity and collisions cannot move or spin
        // a held piece.
        _Body.velocity = Vector2.zero;
        _Body.angularVelocity = 0.0f;
        transform.localRotation = _OriginalRotation;
    }

    /// <summary>
    /// The floor makes a launched piece solid, re-enables its input and marks it stacked; a
    /// boundary does the same except that it is not marked stacked.
    /// </summary>
    private void OnTriggerEnter2D(Collider2D other)
    {
        if (other.CompareTag("TipTopFloor"))
        {
            _CurrentCollider.isTrigger = false;
            _InputBlocked = false;
            _IsStacked = true;
        }
        else if (other.CompareTag("Boundary"))
        {
            _CurrentCollider.isTrigger = false;
            _InputBlocked = false;
        }
    }

    private void OnCollisionEnter2D(Collision2D col)
    {
        if (col.collider.CompareTag("TipTopFloor"))
        {
            _IsStacked = true;
        }
    }

    void OnCollisionStay2D(Collision2D col)
    {
        if (!_IsStacked && col.collider.CompareTag("TipTop"))
        {
            TipTop colliderTipTop = col.collider.GetComponent<TipTop>();

            if (colliderTipTop != null)
            {
                // This is the centre gap when one piece sits exactly on the other. For heights 1.0
                // and 0.6 it is 0.8, so a measured gap of 0.7 is within 0.25 and counts.
                // Side-by-side contact gives a gap near 0 and is rejected.
                float checkDist = (col.collider.bounds.size.y + _CurrentCollider.bounds.size.y) * 0.5f;
                Debug.Log("DIST TO CHECK: " + checkDist);

                float dist = Mathf.Abs(col.collider.bounds.center.y - _CurrentCollider.bounds.center.y);

                Debug.Log("ACTUAL DIST: " + dist);
                Debug.DrawLine(col.collider.bounds.center, _CurrentCollider.bounds.center);

                if (Mathf.Abs(dist - checkDist) < 0.25f)
                {
                    // Stacking spreads only upward from pieces that are already stacked, tracing
                    // back to one that touched the floor.
                    if (colliderTipTop.IsStacked)
                    {
                        Debug.Log("Set stacked to true!");
                        _IsStacked = true;
                    }
                }
            }
        }

        if (col.collider.CompareTag("TipTopFloor"))
        {
            // At about 0.016 s per frame the 0.2 s threshold is passed after 13 frames of contact.
            _FloorTimer += Time.deltaTime;

            if (_FloorTimer > _TimeUntilStretch)
            {
                if (!_Animator.GetBool("SetStretch"))
                {
                    _Animator.SetBool("SetStretch", true);
                }
            }
        }
    }

    void OnCollisionExit2D(Collision2D col)
    {
        // Any contact ending clears the stretch and its timer, not only floor contact.
        _Animator.SetBool("SetStretch", false);
        _FloorTimer = 0.0f;

        if (_IsStacked && !_MasterTipTop)
        {
            if (col.collider.CompareTag("TipTop"))
            {
                TipTop colliderTipTop = col.collider.GetComponent<TipTop>();

                if (colliderTipTop != null)
                {
                    // Separating from a stacked piece unstacks this one only while it is being
                    // dragged, so jostling in the pile keeps it stacked.
                    if (colliderTipTop.IsStacked && _IsDragging)
                    {
                        Debug.Log("Set stacked to false!");
                        IsStacked = false;
                    }
                }
            }
            else if (col.collider.CompareTag("TipTopFloor"))
            {
                // Leaving the floor unstacks the piece whether or not it is dragged.
                Debug.Log("Set stacked to false!");
                IsStacked = false;
            }
        }
    }

    private void TipTopGoPoof(bool removeFromList)
    {
        // Turned into a trigger so the hop path can pass through other pieces.
        _CurrentCollider.isTrigger = true;

        Vector3 targetPos = _Stack.MasterTipTop.transform.position;

        Vector3 startPoint = transform.position;

        Vector3 dirToTarget = (targetPos - transform.position).normalized;

        float totalMag = (targetPos - transform.position).magnitude;

        // Bezier control points sit at 25 and 75 percent of the straight line, each raised 2
        // units, which gives an arc above the direct path.
        Vector3 jumpPoint = transform.position + (dirToTarget * (totalMag * 0.25f)) + (Vector3.up * 2.0f);

        Vector3 pullPoint = transform.position + (dirToTarget * (totalMag * 0.75f)) + (Vector3.up * 2.0f);

        // The cast to Vector2 drops z, so the path ends at z 0.
        Vector3 endPoint = (Vector2)targetPos;

        _JumpSequence = DOTween.Sequence();

        // Twenty samples at t equal to i divided by 19 cover 0 to 1 inclusive; each step lasts 0.5
        // / 20 = 0.025 s, for 0.5 s in total.
        Vector3[] path = new Vector3[20];

        float duration = 0.5f;

        for (int i = 0; i < path.Length; ++i)
        {
            path[i] = Utilities.CalculateBezierPoint(i / ((float)path.Length - 1.0f), startPoint, jumpPoint, pullPoint, endPoint);

            if (i > 0)
            {
                Debug.DrawLine(path[i - 1], path[i]);
            }

            _JumpSequence.Append(
                transform.DOMove(path[i], duration / path.Length)
                .SetEase(Ease.InCubic)
                );
        }

        // Inserted at time 0, so the shrink to zero runs alongside the whole hop.
        _JumpSequence.Insert(0.0f,
            transform.DOScale(0.0f, duration)
            .SetEase(Ease.InCubic)
            );

        _JumpSequence.Play().OnComplete(() =>
        {
            WentPoof(removeFromList);
        });
    }

    /// <summary>
    /// Hands the piece back to the stack, then kills and clears the sequence so later pauses no
    /// longer touch it.
    /// </summary>
    private void WentPoof(bool removeFromList)
    {
        _Stack.RemoveFromList(this, removeFromList);
        _JumpSequence.Kill();
        _JumpSequence = null;

        AudioManager.Instance.PlaySFX(_ReturnSFX);
        Utilities.Vibrate();
    }

    /// <summary>
    /// Only the master flashes and emits particles; for other pieces the call does nothing.
    /// </summary>
    public void PlayPoofEffect()
    {
        if (MasterTipTop)
        {
            Flash(null);
            _Particles.Play();
        }
    }

    public void PlayReachedEffect()
    {
        AudioManager.Instance.PlaySFX(_ReachedSFX);
        _Particles.gameObject.SetActive(true);
        _Particles.Play();
    }

    /// <summary>
    /// Two linear 0.05 s steps, to _FadeColor and back to white, 0.1 s in all; the callback is
    /// attached only when one is passed.
    /// </summary>
    private void Flash(TweenCallback callback = null)
    {
        Sequence sequence = DOTween.Sequence();

        float dur = 0.05f;
        Ease type = Ease.Linear;

        sequence.Append(_SpriteRenderer.material.DOColor(_FadeColor, dur).SetEase(type));
        sequence.Append(_SpriteRenderer.material.DOColor(Color.white, dur).SetEase(type));

        if (callback != null)
        {
            sequence.Play().OnComplete(callback);
        }
    }

    /// <summary>
    /// Disables the collider before the hop begins.
    /// </summary>
    public void GoPoof(bool removeFromList)
    {
        _CurrentCollider.enabled = false;
        TipTopGoPoof(removeFromList);
    }

    /// <summary>
    /// Prepares a reused or cloned piece: it becomes visible at its recorded scale, cannot be
    /// toppled, stops its wave loop, replays the wobble animation and hides its particles.
    /// </summary>
    void Reset()
    {
        gameObject.SetActive(true);
        transform.localScale = new Vector3(_OriginalScale, _OriginalScale, 1.0f);
        _CanBeToppled = false;
        Timing.KillCoroutines(_Wave);
        _Wave = null;
        _FloorTimer = 0.0f;
        _Animator.Play("TipTopWobble");
        _Particles.gameObject.SetActive(false);
    }

    void CheckBoundaries()
    {
        // The clamps use 40 percent of the sprite half-width, so up to 60 percent of the piece may
        // pass the screen edge. The bottom clamps to the top of the stack floor, and the top edge
        // to the top of the screen.
        if (transform.position.x - (_SpriteRenderer.sprite.bounds.extents.x * 0.4f * _SpriteRenderer.transform.localScale.x) < -Utilities.ScreenBoundX)
        {
            // For example, with extents 1, scale 1 and ScreenBoundX 3, the piece is pushed back to
            // x -2.6. Only the sprite child's scale is used, not the root's.
            transform.position = new Vector3(-Utilities.ScreenBoundX + ((_SpriteRenderer.sprite.bounds.extents.x * 0.4f) * _SpriteRenderer.transform.localScale.x), transform.position.y, transform.position.z);
        }
        else if (transform.position.x + (_SpriteRenderer.sprite.bounds.extents.x * 0.4f * _SpriteRenderer.transform.localScale.x) > Utilities.ScreenBoundX)
        {
            transform.position = new Vector3(Utilities.ScreenBoundX - ((_SpriteRenderer.sprite.bounds.extents.x * 0.4f) * _SpriteRenderer.transform.localScale.x), transform.position.y, transform.position.z);
        }

        if (transform.position.y - (_SpriteRenderer.sprite.bounds.extents.y * 0.4f * _SpriteRenderer.transform.localScale.y) < _Stack.StackFloor.transform.position.y + (_Stack.StackFloor.size.y * 0.5f))
        {
            transform.position = new Vector3(transform.position.x, _Stack.StackFloor.transform.position.y + (_Stack.StackFloor.size.y * 0.5f) + ((_SpriteRenderer.sprite.bounds.extents.y * 0.4f) * _SpriteRenderer.transform.localScale.y), transform.position.z);
        }
        else if (transform.position.y + (_SpriteRenderer.sprite.bounds.extents.y * _SpriteRenderer.transform.localScale.y) > Utilities.ScreenBoundY)
        {
            // The top edge uses the full half-height, so the whole sprite stays below
            // ScreenBoundY.
            transform.position = new Vector3(transform.position.x, Utilities.ScreenBoundY - ((_SpriteRenderer.sprite.bounds.extents.y) * _SpriteRenderer.transform.localScale.y), transform.position.z);
        }
    }

    /// <summary>
    /// Filled by OnPaused and read back by OnUnPaused, for non-master pieces only.
    /// </summary>
    Vector3 _VelocityOnPause = Vector3.zero;
    float _AngularVelocityOnPause = 0.0f;
    bool _WasKinematicOnPause = false;

    [Header("SFX")]

    [SerializeField] AudioClip[] _SpawnSFX;
    [SerializeField] AudioClip _ReturnSFX;
    [SerializeField] AudioClip _PickUpSFX;
    [SerializeField] AudioClip _DropSFX;
    [SerializeField] AudioClip _ReachedSFX;
}
