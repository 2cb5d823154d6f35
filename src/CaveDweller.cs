/*
 * Runs one creature that hides at a HidingSpot, is found by a WoGlo light, lands, and is then led
 * out of the cave. A blinker sits visible at the pop-out point and waves on a timer. Other
 * creatures bob between the hide and pop-out positions with tweens. A visible creature hit by an
 * ON light is launched by physics, fades to full colour and switches sorting layer as it falls. On
 * landing on a Boundary it walks into the central x band if needed, raises OnWasFound and becomes
 * leadable. Lit again, it walks toward the SetExit target, tweens off at an exit collider, raises
 * OnExitedCave and resets.
 */
using DG.Tweening;
using MovementEffects;
using System.Collections.Generic;
using UnityEngine;

public class CaveDweller : MonoBehaviour
{
    public delegate void WasFound(CaveDweller cd);
    public delegate void ExitedCave(CaveDweller cd);

    /// <summary>
    /// A landing x outside [-5, 3] starts a walk to a point within 2 units inside the nearer edge.
    /// </summary>
    private const float MIN_LAND_X = -5f;
    private const float MAX_LAND_X = 3f;

    [SerializeField]
    private Material _LitShader;
    [SerializeField]
    private Material _UnlitShader;
    [SerializeField]
    private Collider2D _LightCollider;
    [SerializeField]
    private Collider2D _MainBodyCollider;
    private Rigidbody2D _Body;
    [SerializeField]
    private SpriteRenderer _BodySprite;
    [SerializeField]
    private SpriteRenderer _EyesSprite;
    [SerializeField]
    private SpriteRenderer _EyelidsSprite;
    [SerializeField]
    private Animator _Animator;

    /// <summary>
    /// Current walk speed, ramped in Update and set to zero when the target is no longer ahead.
    /// </summary>
    private float _Speed;
    private float _MaxSpeed;
    private float _Acceleration;
    private bool _WasFound;
    private WoGlo _WoGlo;
    /// <summary>
    /// Set only by SetExit and zeroed by Reset; both the Update walk and the exit tween read it.
    /// </summary>
    private Vector2 _Target;
    private bool _IsGrounded;
    private bool _IsExiting;
    /// <summary>
    /// True only after landing and any walk-in; the light can grant CanExit only once this is set.
    /// </summary>
    private bool _CanBeLead;
    /// <summary>
    /// Mirrors the sign of localScale.x, where negative means left; Flip and SetHidingSpot keep the
    /// two in step.
    /// </summary>
    private bool _FacingLeft = true;
    private int _SortOrderWhenFound;
    private int _SortLayerWhenHiding;
    private int _SortLayerWhenFound;

    private bool _IsBlinker = true;
    private Tween _ExitTween;

    /// <summary>
    /// Handle of the wave coroutine now running, replaced each cycle so it can be killed.
    /// </summary>
    private IEnumerator<float> _WaveRoutine;

    private Tween _PopUpTween;
    private Color _HideColor = new Color(0.2f, 0.2f, 0.2f, 1f);
    private Color _FoundColor = Color.white;
    /// <summary>
    /// Only a visible creature can be found; the pop cycle turns this on after rising and off as
    /// sinking starts.
    /// </summary>
    private bool _IsVisible;
    private HidingSpot _HidingSpot;
    /// <summary>
    /// Drives the random hiding sound, which plays only while the creature is not found.
    /// </summary>
    private Timer _HidingSFXTimer;

    [Header("SFX")]
    [SerializeField]
    private AudioClip[] _HidingSFX;
    [SerializeField]
    private AudioClip[] _ExitSFX;
    [SerializeField]
    private AudioClip[] _FoundSFX;

    public event WasFound OnWasFound;
    public event ExitedCave OnExitedCave;

    /// <summary>
    /// Write-only; Update applies this sorting order when it moves the sprite to the found layer.
    /// </summary>
    public int SortOrder
    {
        set
        {
            _SortOrderWhenFound = value;
        }
    }

    public bool FacingLeft
    {
        set
        {
            _FacingLeft = value;
        }
    }

    public bool CanExit
    {
        get; set;
    }

    /// <summary>
    /// The main body collider stays off until the found creature starts falling. Speed limits are
    /// drawn once per instance.
    /// </summary>
    void Awake()
    {
        _MainBodyCollider.enabled = false;
        _Body = GetComponent<Rigidbody2D>();
        _MaxSpeed = Random.Range(6f, 10f);
        _Acceleration = Random.Range(1.5f, 3f);
        _SortLayerWhenHiding = SortingLayer.NameToID("Default");
        _SortLayerWhenFound = SortingLayer.NameToID("Characters");
        _HidingSFXTimer = new Timer(GetRandomTime());
        // These are static events, so OnDestroy removes the handlers to keep them from calling a
        // destroyed object.
        TopHUD.OnPause += OnPaused;
        TopHUD.OnUnPause += OnUnPaused;
    }

    private void OnDestroy()
    {
        TopHUD.OnPause -= OnPaused;
        TopHUD.OnUnPause -= OnUnPaused;
    }

    /// <summary>
    /// Pauses only the pop tween; the wave coroutine, exit tween and hiding timer are left alone.
    /// </summary>
    private void OnPaused()
    {
        if (_PopUpTween != null)
        {
            _PopUpTween.Pause();
        }
    }

    private void OnUnPaused()
    {
        if (_PopUpTween != null)
        {
            _PopUpTween.Play();
        }
    }

    /// <summary>
    /// A blinker starts at the pop-out point, visible and waving. Any other creature starts at
    /// HidePos and runs the pop cycle. Scale is copied from the spot, so a spot with x scale -1
    /// makes the creature face left.
    /// </summary>
    public void SetHidingSpot(HidingSpot spot, bool isBlinking)
    {
        _IsBlinker = isBlinking;
        _HidingSpot = spot;

        if (isBlinking)
        {
            transform.position = spot.PopOutPos;
            transform.localRotation = spot.transform.localRotation;
            _IsVisible = true;
            _WaveRoutine = WaveTimer();
            Timing.RunCoroutine(_WaveRoutine);
        }
        else
        {
            transform.position = spot.HidePos;
            transform.localRotation = spot.transform.localRotation;
            _Animator.SetTrigger("ShouldPopUp");
            StartPopUpSequence();
        }

        _BodySprite.color = _HideColor;
        transform.localScale = spot.transform.localScale;
        _FacingLeft = transform.localScale.x < 0f;
    }

    /// <summary>
    /// The WoGlo is looked up on the first light contact and kept until Reset.
    /// </summary>
    private void OnTriggerStay2D(Collider2D col)
    {
        if (col.CompareTag("WoGloLight"))
        {
            if (_WoGlo == null)
            {
                _WoGlo = col.GetComponentInParent<WoGlo>();
            }

            if (_WoGlo.CurrentState == WoGlo.LightState.ON)
            {
                if (_WasFound == false)
                {
                    // Vibration fires on every stay callback while the light is on and the
                    // creature is unfound, even when it is hidden. Only a visible creature is
                    // actually found.
                    Utilities.Vibrate(false);

                    if (_IsVisible)
                    {
                        _WasFound = true;
                        _Animator.SetBool("WasFound", true);
                        Timing.KillCoroutines(_WaveRoutine);
                        _WaveRoutine = null;
                        // The light collider goes off here, and the main body collider is only
                        // switched on in Update once the fall begins.
                        _LightCollider.enabled = false;
                        _Body.isKinematic = false;
                        // With the body no longer kinematic, a push of 100 to 150 up and 3 to 10
                        // to the right launches it, and gravity brings it down.
                        _Body.AddForce(new Vector2(Random.Range(3f, 10f), Random.Range(100f, 150f)));
                        _BodySprite.DOColor(_FoundColor, 1f);
                        transform.DOLocalRotate(new Vector3(0f, 0f, 0f), 1f);
                    }
                }
                else if (_WasFound && _IsGrounded && _CanBeLead && _IsExiting == false)
                {
                    CanExit = true;
                }
            }
        }
        else if (_IsExiting == false && _IsGrounded && col.CompareTag("WoGloExitCollider"))
        {
            ExitCave(col.transform.position.x < 0f);
        }
    }

    /// <summary>
    /// Any new Boundary contact runs this landing logic. Example: landing at x = 4.5 is past 3, so
    /// the target is drawn from [1, 3]. If that gives 2, a right-facing creature flips and walks
    /// left for 2 s before OnWasFound fires.
    /// </summary>
    void OnCollisionEnter2D(Collision2D col)
    {
        if (col.collider.CompareTag("Boundary"))
        {
            _IsGrounded = true;
            _Animator.SetBool("WasFound", false);
            _Animator.SetTrigger("Landed");

            if (transform.position.x < MIN_LAND_X || transform.position.x > MAX_LAND_X)
            {
                float ran = 0f;
                float plus = 2f;
                // The side is chosen by the sign of x, so a landing below -5 walks to a point in
                // [-5, -3].
                if (transform.position.x > 0f)
                {
                    ran = Random.Range(MAX_LAND_X - plus, MAX_LAND_X);
                }
                else
                {
                    ran = Random.Range(MIN_LAND_X, MIN_LAND_X + plus);
                }
                if ((_FacingLeft && ran > transform.position.x) || (!_FacingLeft && ran < transform.position.x))
                {
                    Flip();
                }
                _Animator.SetBool("IsWalking", true);
                transform.DOMoveX(ran, 2f).SetEase(Ease.InCubic).OnComplete(() =>
                {
                    if (OnWasFound != null)
                    {
                        OnWasFound(this);
                    }
                    _CanBeLead = true;
                    _Animator.SetBool("IsWalking", false);
                    _WaveRoutine = WaveTimer();
                    Timing.RunCoroutine(_WaveRoutine);
                });
            }
            else
            {
                if (OnWasFound != null)
                {
                    OnWasFound(this);
                }
                _CanBeLead = true;
                _WaveRoutine = WaveTimer();
                Timing.RunCoroutine(_WaveRoutine);
            }
        }
    }

    public void SetExit(Transform exit)
    {
        // The target lies past the screen on the exit's side at twice the bound, at the current y.
        // For example, a bound of 5 and an exit at -2 give a target of -10.
        float x = exit.position.x < 0f ? -Utilities.ScreenBoundX * 2f : Utilities.ScreenBoundX * 2f;
        _Target = new Vector3(x, transform.position.y);
        Debug.Log("target: " + _Target);
        // Facing is fixed from the target's sign, not from where the target lies relative to the
        // creature.
        if ((_FacingLeft && _Target.x > 0f) || (!_FacingLeft && _Target.x < 0f))
        {
            Flip();
        }
    }

    void Update()
    {
        // The layer check makes this run once, on the first frame the found body moves downward.
        // It sets z to 5, enables the body collider and plays a found sound.
        if (_WasFound && _BodySprite.sortingLayerID != _SortLayerWhenFound)
        {
            if (_Body.velocity.y < 0f)
            {
                _BodySprite.sortingLayerID = _SortLayerWhenFound;
                _BodySprite.sortingOrder = _SortOrderWhenFound;
                transform.position = new Vector3(transform.position.x, transform.position.y, 5f);
                _MainBodyCollider.enabled = true;
                AudioManager.Instance.PlayRandomSFX(_FoundSFX);
            }
        }

        if (CanExit && _WasFound && _IsGrounded && _IsExiting == false)
        {
            // The creature walks only while the target is ahead in its facing direction. Otherwise
            // speed drops to zero, so it stops and must accelerate again.
            if ((_FacingLeft && _Target.x < transform.position.x) || (!_FacingLeft && _Target.x > transform.position.x))
            {
                if (_Speed < _MaxSpeed)
                {
                    _Speed += _Acceleration * Time.deltaTime;
                }
                else
                {
                    _Speed = _MaxSpeed;
                }
                _Animator.SetBool("IsWalking", true);
            }
            else
            {
                _Speed = 0f;
                _Animator.SetBool("IsWalking", false);
            }
            // Speed ramps up by _Acceleration per second to _MaxSpeed, e.g. 2 per second reaches 8
            // after 4 s. The walk keeps the z it was given when found.
            transform.position = Vector3.MoveTowards(transform.position, new Vector3(_Target.x, _Target.y, transform.position.z), _Speed * Time.deltaTime);
        }

        // When CheckTime returns true, a hiding sound plays and a new interval of 10 to 28 s is
        // drawn.
        if (_WasFound == false && _HidingSFXTimer.CheckTime(Time.deltaTime))
        {
            Debug.Log("HIT");
            AudioManager.Instance.PlayRandomSFX(_HidingSFX);
            _HidingSFXTimer.MaxTime = GetRandomTime();
        }
    }

    /// <summary>
    /// Negating x scale mirrors the whole transform, children included, and the flag flips to
    /// match.
    /// </summary>
    private void Flip()
    {
        Vector3 theScale = transform.localScale;
        theScale.x *= -1;
        transform.localScale = theScale;
        _FacingLeft = !_FacingLeft;
    }

    /// <summary>
    /// The tween always lasts 2 s whatever the distance. If SetExit was never called, _Target.x is
    /// 0.
    /// </summary>
    private void ExitCave(bool leftExit)
    {
        if (CanExit)
        {
            _IsExiting = true;
            if ((!_FacingLeft && leftExit) || (_FacingLeft && !leftExit))
            {
                Flip();
            }
            _ExitTween = transform.DOMoveX(_Target.x, 2f).OnComplete(FinishedExit);
            _Animator.SetBool("IsWalking", true);
            AudioManager.Instance.PlayRandomSFX(_ExitSFX);
        }
    }

    /// <summary>
    /// The event fires before Reset, so handlers run while the creature still holds its found
    /// state.
    /// </summary>
    private void FinishedExit()
    {
        if (OnExitedCave != null)
        {
            OnExitedCave(this);
        }
        Reset();
        _Animator.SetBool("IsWalking", false);
    }

    /// <summary>
    /// Brings back the hidden defaults: light collider on, kinematic body at rest, hiding sort
    /// layer. Position, rotation and scale stay as they are; SetHidingSpot sets them again.
    /// </summary>
    private void Reset()
    {
        CanExit = false;
        _WasFound = false;
        _CanBeLead = false;
        _Animator.SetBool("WasFound", false);
        _Animator.SetBool("IsWalking", false);
        _ExitTween.Kill();
        // Stops the self-rescheduling wave, so it neither waves while hidden nor runs twice when
        // the creature is hidden again as a blinker.
        Timing.KillCoroutines(_WaveRoutine);
        _WaveRoutine = null;
        _LightCollider.enabled = true;
        _MainBodyCollider.enabled = false;
        _Body.isKinematic = true;
        _Body.velocity = Vector3.zero;
        _BodySprite.material = _LitShader;
        _WoGlo = null;
        _Target = Vector2.zero;
        _IsGrounded = false;
        _IsExiting = false;
        _IsVisible = false;
        _BodySprite.sortingLayerID = _SortLayerWhenHiding;
        _BodySprite.sortingOrder = 0;
        if (_EyesSprite != null)
        {
            _EyesSprite.sortingLayerID = _SortLayerWhenHiding;
            _EyesSprite.sortingOrder = 0;
        }
        if (_EyelidsSprite != null)
        {
            _EyelidsSprite.sortingLayerID = _SortLayerWhenHiding;
            _EyelidsSprite.sortingOrder = 0;
        }
    }

    private float GetRandomTime()
    {
        return Random.Range(10f, 28f);
    }

    /// <summary>
    /// The int Random.Range excludes its upper bound, so each wave comes after 6 to 9 whole
    /// seconds.
    /// </summary>
    private IEnumerator<float> WaveTimer()
    {
        yield return Timing.WaitForSeconds(Random.Range(6, 10));
        _Animator.SetTrigger("DoWave");
        // Reschedules itself and keeps the newest handle in _WaveRoutine so the found path and
        // Reset can kill the current cycle.
        _WaveRoutine = WaveTimer();
        Timing.RunCoroutine(_WaveRoutine);
    }

    private void StartPopUpSequence()
    {
        DoPopUp();

    }

    /// <summary>
    /// Each pop step checks _WasFound, so the cycle ends once the creature is found.
    /// </summary>
    private void DoPopUp()
    {
        if (!_WasFound)
        {
            _PopUpTween = transform.DOMove(_HidingSpot.PopOutPos, 0.5f).SetEase(Ease.OutBack, 0.8f).OnComplete(PoppedUp);
        }
    }

    private void PoppedUp()
    {
        _IsVisible = true;
        Timing.RunCoroutine(PopUpOrDown(false));
    }

    /// <summary>
    /// Visibility is lost as the sink starts, so a sinking creature cannot be found.
    /// </summary>
    private void DoPopDown()
    {
        _IsVisible = false;
        if (!_WasFound)
        {
            _PopUpTween = transform.DOMove(_HidingSpot.HidePos, 0.5f).SetEase(Ease.InBack, 0.8f).OnComplete(PoppedDown);
        }
    }

    private void PoppedDown()
    {
        Timing.RunCoroutine(PopUpOrDown(true));
    }

    /// <summary>
    /// A full pop cycle is a 0.5 s rise, 3 s visible, a 0.5 s sink and 1 s hidden, about 5 s in
    /// all.
    /// </summary>
    private IEnumerator<float> PopUpOrDown(bool up)
    {
        if (up)
        {
            yield return Timing.WaitForSeconds(1f);
            DoPopUp();
        }
        else
        {
            yield return Timing.WaitForSeconds(3f);
            DoPopDown();
        }
    }
}
