/*
 * Runs a character the player drags with the pointer. While its bottom edge is below the ice line
 * it pounds the ice with alternating fist swings; above that line it is flung or dropped under 2D
 * physics. OnMouseDrag moves and clamps the body each frame, sets the fists' smash level from how
 * far it moved since the last frame, and switches between the fist loop and shadow tracking.
 * OnMouseUp either flicks the body with a force or lets it fall. PrepForFall moves the shared
 * LandingHeight collider to _LandingPoint, Update flags the downward phase, and the collision
 * callbacks hit the ice sections and settle the body through OnLanding. Scale grows with distance
 * from the ice line, and the shadow marks the landing point.
 */
using DG.Tweening;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using MovementEffects;

public class Whompit : MonoBehaviour
{
    /// <summary>
    /// Turns the release drag vector into a force: a drag difference of (0, 2) world units pushes
    /// with (0, 300).
    /// </summary>
    private const float FORCE_MULTIPLIER = 150f; // What we apply to add force to the rigidbody when we let go

    /// <summary>
    /// While true, drags are ignored and the fist loop stops after its current pair of swings;
    /// pausing forces it true and unpausing restores the saved value.
    /// </summary>
    private bool _BlockedInput;

    [SerializeField]
    private SpriteRenderer _BodySprite;

    [SerializeField]
    private SpriteRenderer _SpriteRenderer;

    [SerializeField]
    private WhompitFist _LeftFist;

    [SerializeField]
    private WhompitFist _RightFist;

    /// <summary>
    /// Set at the start of AnimateFists and cleared only in StopAnimatingFists, so it also decides
    /// whether a new fist loop may start.
    /// </summary>
    private bool _IsSmashing; // If we're taking a swing...
    private bool _IsAirborne; // If we're falling or flying through the air

    private bool _ShouldFlick; // Should we flick on mouse up

    private WhompitShadow _Shadow;
    private Vector3 _OriginalShadowScale;

    private WhompitGameFlow _GameController;

    private Vector3 _OriginalPos;

    private Sequence _IdleSequence;
    private Sequence _ReturnToStartSequence;

    /// <summary>
    /// Handle to the current pass of the fist loop on the Timing scheduler; each pass replaces it
    /// with the next one so StopAnimatingFists kills whichever pass is live.
    /// </summary>
    IEnumerator<float> _AnimateFists;

    /// <summary>
    /// Unity coroutines for the two swings, kept so they can be stopped before the fists are reset.
    /// </summary>
    IEnumerator _SmashLeft;
    IEnumerator _SmashRight;

    /// <summary>
    /// Set on the first qualifying drag frame and cleared on release or input block, so the
    /// drag-start setup runs once per press.
    /// </summary>
    private bool _StartedDrag; // When we initially clicked on Whompit

    private BoxCollider2D _Collider;
    private Rigidbody2D _Rigidbody;

    /// <summary>
    /// Lower limit for each axis of the shadow's scale while it is detached.
    /// </summary>
    private float _MinShadowScale = 0.425f;

    private float _LandingPoint;   // The point on the ice for us to fall to. This point updates continuously.

    private Vector3 _StartDragPoint = Vector3.zero; // Where we clicked Whompit
    private Vector3 _EndDragPoint = Vector3.zero;   // Where we are when we let go of what we clicked on

    /// <summary>
    /// A per-frame drag move shorter than this, in world units, counts as standing still.
    /// </summary>
    private float _MinDistToWhomp = 0.05f;
    
    /// <summary>
    /// Milliseconds the hold has stayed still; _CheckedMove marks that _TimeStoppedMoving holds the
    /// start of the current still period.
    /// </summary>
    private double _TimeNotMoving = 0d;
    private DateTime _TimeStoppedMoving;
    private bool _CheckedMove;
    /// <summary>
    /// Milliseconds of standing still after which a drag frame no longer runs the drag-start setup.
    /// </summary>
    private float _TimeToStopWhomp = 400f;

    /// <summary>
    /// Time of the last drag frame and that frame's move distance; OnMouseUp reads both to decide
    /// on a flick.
    /// </summary>
    private DateTime _LastDragTime;
    private float _DistBetweenDrag;

    private CameraSmashZoomEffect _CamZoomEffect;

    /// <summary>
    /// State saved by OnPaused and put back by OnUnPaused.
    /// </summary>
    private Vector3 _VelocityOnPause;
    private bool _WasKinematicOnPause;
    private bool _WasInputBlocked;

    [SerializeField]
    private float _MaxScale;

    [SerializeField]
    private float _MinScale;

    /// <summary>
    /// Range that AdjustScale spreads over the distance to the ice line.
    /// </summary>
    private float _TotalScaleAmount;

    private float _MaxDistFromHorizon; // Max distance from whompit horizon and the screen bounds

    /// <summary>
    /// World units the last drag frame must cover for a release to count as a flick.
    /// </summary>
    [SerializeField]
    private float _MinDistForFlick = 1f;

    /// <summary>
    /// Most milliseconds allowed between the last drag frame and release for a flick.
    /// </summary>
    [SerializeField]
    private float _MinTimeForFlick = 70f;

    private CrackEffects _CrackFX;

    /// <summary>
    /// True from the first downward frame of a fall until the whomp or OnLanding, so a fall whomps
    /// once.
    /// </summary>
    private bool _IsGoingDown = false;

    /// <summary>
    /// Kept apart from _BlockingStarBoundaries; the setter clamps negatives to 0, and a nonzero
    /// count turns on the star floor in CheckBoundaries and GetLandingPoint.
    /// </summary>
    private int _BehindStarCount;

    private List<Transform> _BlockingStarBoundaries; // All of the stars blocking Whompit from the ice

    [SerializeField]
    private GenericWishFace _WhompitFace;

    // SFX
    [Header("SFX")]
    [SerializeField]
    private AudioClip _BigWhompSFX;

    private int _SoftHit = 1;
    private int _HardHit = 12;

    // Determining smash level
    private float _Level1Max = 0.05f;
    /// <summary>
    /// Per-frame drag distance in world units: above _Level1Max gives level 2, above _Level2Max
    /// level 3, above _Level3Max level 4.
    /// </summary>
    private float _Level2Max = 0.11f;
    private float _Level3Max = 0.25f;

    private float _AirDragScaleIncrement = 0.05f;

    public GenericWishFace WhompitFace { get { return _WhompitFace; } }

    public int SoftHit { get { return _SoftHit; } }
    public int HardHit { get { return _HardHit; } }

    public WhompitFist LeftFist { get { return _LeftFist; } }
    public WhompitFist RightFist { get { return _RightFist; } }

    public float LandingPoint { get { return _LandingPoint; } }

    public bool Airborne { get { return _IsAirborne; } }

    public int BehindStarCount
    {
        get { return _BehindStarCount; }
        set { _BehindStarCount = Mathf.Max(0, value); }
    }

    /// <summary>
    /// Half the body sprite's height at the current scale; position.y minus this is the bottom edge
    /// tested against the ice line.
    /// </summary>
    private float HalfHeight { get { return _BodySprite.sprite.bounds.extents.y * transform.localScale.y; } }

    private void Awake()
    {
        _Collider = GetComponent<BoxCollider2D>();
        _Rigidbody = GetComponent<Rigidbody2D>();

        _GameController = FindObjectOfType<WhompitGameFlow>();
        _Shadow = GetComponentInChildren<WhompitShadow>();

        _CamZoomEffect = FindObjectOfType<CameraSmashZoomEffect>();

        _CrackFX = FindObjectOfType<CrackEffects>();

        _OriginalShadowScale = _Shadow.transform.localScale;

        _OriginalPos = transform.position;

        _BlockingStarBoundaries = new List<Transform>(); // Initialize our star boundaries' list

        // Distance from the ice line to the top screen bound; dividing a height by it gives the
        // fraction used for scaling.
        _MaxDistFromHorizon = Mathf.Abs(_GameController.IceHeight.position.y - Utilities.ScreenBoundY);
        _TotalScaleAmount = _MaxScale - _MinScale;

        // Uses the centre's distance, while AdjustScale uses the bottom edge; with _MinScale 0.5,
        // _MaxScale 1 and the centre a quarter of the range from the ice, scale is 0.625.
        float distance = Mathf.Abs(transform.position.y - _GameController.IceHeight.position.y);
        float X = distance / _MaxDistFromHorizon;                                   // Percentage of data we use
        float newScale = _MinScale + _TotalScaleAmount * X;

        transform.localScale = new Vector3(newScale, newScale, 1);

        // Removed again in OnDestroy so the static events stop calling a destroyed object.
        TopHUD.OnPause += OnPaused;
        TopHUD.OnUnPause += OnUnPaused;

        CreateIdleSequence();

        _WhompitFace.Activate();
        _WhompitFace.MouthTransition("Default");
    }

    private void OnDestroy()
    {
        TopHUD.OnPause -= OnPaused;
        TopHUD.OnUnPause -= OnUnPaused;
    }

    private void OnPaused()
    {
        // Saves physics and input state before freezing, so OnUnPaused resumes a throw mid-flight
        // with the same velocity.
        _WasKinematicOnPause = _Rigidbody.isKinematic;
        _VelocityOnPause = _Rigidbody.velocity;

        _Rigidbody.isKinematic = true;
        _Rigidbody.velocity = Vector2.zero;

        _WasInputBlocked = _BlockedInput;
        _BlockedInput = true;
    }

    private void OnUnPaused()
    {
        _Rigidbody.isKinematic = _WasKinematicOnPause;
        _Rigidbody.velocity = _VelocityOnPause;
        _BlockedInput = _WasInputBlocked;
    }

    /// <summary>
    /// Builds an endless bob: down 0.2 units, back, up 0.2, back, one second each, around the local
    /// y at creation. The first drag pauses it, and only ReturnedToStartPos plays it again.
    /// </summary>
    private void CreateIdleSequence()
    {
        float pause = 1;
        float yPos = transform.localPosition.y;

        _IdleSequence = DOTween.Sequence();

        _IdleSequence.SetLoops(-1);
        _IdleSequence.Append(transform.DOLocalMoveY(transform.localPosition.y - 0.2f, pause).SetEase(Ease.Linear));
        _IdleSequence.Append(transform.DOLocalMoveY(yPos, pause).SetEase(Ease.Linear));
        _IdleSequence.Append(transform.DOLocalMoveY(transform.localPosition.y + 0.2f, pause).SetEase(Ease.Linear));
        _IdleSequence.Append(transform.DOLocalMoveY(yPos, pause).SetEase(Ease.Linear));
    }

    /// <summary>
    /// Waits until the right fist is high enough, swings the left, waits for the left, swings the
    /// right, then chains a fresh pass stored in _AnimateFists; if input is blocked by then, it
    /// stops instead.
    /// </summary>
    private IEnumerator<float> AnimateFists()
    {
        _IsSmashing = true;

        while (!_RightFist.HighEnough)
        {
            yield return 0f;
        }

        _SmashLeft = _LeftFist.SmashFist();
        StartCoroutine(_SmashLeft);

        while (!_LeftFist.HighEnough)
        {
            yield return 0f;
        }

        _SmashRight = _RightFist.SmashFist();
        StartCoroutine(_SmashRight);

        if (!_BlockedInput)
        {
            _AnimateFists = AnimateFists();
            Timing.RunCoroutine(_AnimateFists);
        }
        else
        {
            StopAnimatingFists();
        }
    }

    /// <summary>
    /// Acts only while a loop runs. Both swing coroutines are stopped before the fists reset so no
    /// swing keeps moving a reset fist; then the current pass is killed.
    /// </summary>
    private void StopAnimatingFists()
    {
        if (_IsSmashing)
        {
            _IsSmashing = false;

            if (_SmashLeft != null)
            {
                StopCoroutine(_SmashLeft);
                _SmashLeft = null;
            }

            if(_SmashRight != null)
            {
                StopCoroutine(_SmashRight);
                _SmashRight = null;
            }

            _LeftFist.Reset();
            _RightFist.Reset();

            if(_AnimateFists != null)
            {
                Timing.KillCoroutines(_AnimateFists);
                _AnimateFists = null;
            }
        }
    }

    /// <summary>
    /// Tell whompit how many star boundaries it's affected by
    /// </summary>
    public void AddStarBoundary(Transform t)
    {
        // Duplicates are kept; each RemoveStarBoundary call drops one occurrence.
        _BlockingStarBoundaries.Add(t);
    }

    /// <summary>
    /// Tell whompit how many star boundaries it's affected by
    /// </summary>
    public void RemoveStarBoundary(Transform t)
    {
        _BlockingStarBoundaries.Remove(t);
    }

    /// <summary>
    /// Hands the body to physics: non-kinematic with a solid collider, fists detached, shadow
    /// tweened to _LandingPoint, and the LandingHeight collider moved to that y and enabled as a
    /// floor. _LandingPoint must already be set.
    /// </summary>
    private void PrepForFall()
    {
        AirborneFace();

        AdjustScale();

        _Rigidbody.isKinematic = false;
        _Collider.isTrigger = false;

        _IsAirborne = true;

        _LeftFist.Disconnect();
        _RightFist.Disconnect();

        _Shadow.TweenToLanding(_LandingPoint);

        Vector3 pos = _GameController.LandingHeight.transform.position;
        pos.y = _LandingPoint;

        _GameController.LandingHeight.transform.position = pos;
        _GameController.LandingHeight.enabled = true;
    }

    /// <summary>
    /// Back to drag mode: kinematic, trigger collider, no velocity, landing floor off, fists
    /// reattached and reset; clearing _IsGoingDown stops a later contact from whomping again.
    /// </summary>
    private void OnLanding()
    {
        _Rigidbody.isKinematic = true;
        _Collider.isTrigger = true;

        _Rigidbody.velocity = Vector2.zero;

        _GameController.LandingHeight.enabled = false;

        _IsAirborne = false;

        _LeftFist.Reconnect();
        _RightFist.Reconnect();

        _IsGoingDown = false;

        _LeftFist.Reset();
        _RightFist.Reset();
    }

    private void OnCollisionEnter2D(Collision2D col)
    {
        if(col.collider.CompareTag("IceLandingHeight") || col.collider.CompareTag("WhompitStarBoundary"))
        {
            // Only the downward part of a fall whomps; Update sets the flag once an airborne body
            // starts moving down.
            if (_IsGoingDown)
            {
                // Hits each IceSection whose collider lies within 0.3 units of the bottom edge.
                Collider2D[] cols = Physics2D.OverlapCircleAll(new Vector2(transform.position.x, transform.position.y - HalfHeight), 0.3f);

                for(int i = 0; i < cols.Length; i++)
                {
                    IceSection newSection = cols[i].GetComponent<IceSection>();
                    if(newSection != null)
                    {
                        Debug.Log("Hit ice: " + newSection.gameObject.name);

                        newSection.HitHard();
                    }
                }

                WhompFace();
                Timing.RunCoroutine(WaitAndGoToNeutralFace());

                _CamZoomEffect.SmashZoom();

                if (!_Shadow.IsConnected)
                {
                    _Shadow.Reconnect();
                    _Shadow.transform.localScale = _OriginalShadowScale;
                }

                // Cracks go at the shadow's height, the ice point under the body.
                _CrackFX.Show(new Vector3(transform.position.x, _Shadow.transform.position.y, transform.position.z));

                Utilities.Vibrate(false);

                // Stopping first restarts the sound rather than layering it.
                AudioManager.Instance.StopSFX(_BigWhompSFX);
                AudioManager.Instance.PlaySFX(_BigWhompSFX);

                Debug.Log("WHOMP");

                _IsGoingDown = false;
            }
        }
    }

    private void OnCollisionStay2D(Collision2D col)
    {
        if (col.collider.CompareTag("IceLandingHeight") || col.collider.CompareTag("WhompitStarBoundary"))
        {
            // Settles once not rising faster than 0.1 units per second, which includes any
            // downward speed.
            if(_Rigidbody.velocity.y < 0.1f)
            {
                OnLanding();
            }
        }
    }

    /// <summary>
    /// Release always stops the fists, zeroes velocity and resets the face; the throw logic runs
    /// only when a drag has paused the idle bob and no return tween exists.
    /// </summary>
    private void OnMouseUp()
    {
        StopAnimatingFists();
        _StartedDrag = false;

        _Rigidbody.velocity = Vector2.zero;

        DefaultFace();

        if (!_IdleSequence.IsPlaying() && _ReturnToStartSequence == null)
        {
            DateTime now = DateTime.Now;
            // The whole gap in milliseconds, so a gap of 1.05 seconds reads as 1050.
            float timeBetween = (float)(now - _LastDragTime).TotalMilliseconds;

            Debug.Log("Time for flick: " + _MinTimeForFlick);

            Debug.Log("Time Between: " + timeBetween);
            Debug.Log("Dist for flick: " + _MinDistForFlick);
            Debug.Log("Dist Between: " + _DistBetweenDrag);

            // Where are we now?
            _EndDragPoint = Camera.main.ScreenToWorldPoint(Input.mousePosition);

            // _StartDragPoint here is the body's position after the last drag frame. With 70 ms
            // and 1 unit, a last frame that moved 1.4 units, released 40 ms later above that
            // point, flicks; at 90 ms it does not.
            _ShouldFlick = _EndDragPoint.y > _StartDragPoint.y && timeBetween < _MinTimeForFlick && _DistBetweenDrag > _MinDistForFlick;

            if (_ShouldFlick)
            {
                if (_Shadow.IsConnected)
                {
                    _Shadow.Disconnect();
                }

                Vector3 differenceVec = _EndDragPoint - _StartDragPoint; // The difference between both points

                float dist = differenceVec.magnitude; // The difference in positions between our two clicks

                // The vector from the last drag position to the release point must also exceed the
                // minimum before force is added.
                if (dist > _MinDistForFlick)
                {
                    // Above the ice line the landing point mirrors the height below the line;
                    // otherwise the body lands at its own bottom edge.
                    if(transform.position.y > _GameController.IceHeight.position.y)
                    {
                        if (_Shadow.IsConnected)
                        {
                            _Shadow.Disconnect();
                        }

                        // Determine where we will land
                        GetLandingPoint();
                    }
                    else
                    {
                        _LandingPoint = transform.position.y - HalfHeight;
                    }

                    // Set us up for the falling motions
                    PrepForFall();

                    // Added after PrepForFall has made the body non-kinematic, so the force takes
                    // effect.
                    _Rigidbody.AddForce(differenceVec * FORCE_MULTIPLIER);
                }
            }
            else
            {
                // Without a flick, a body whose bottom edge is above the ice line drops to
                // _LandingPoint as last set during the drag.
                if (transform.position.y - HalfHeight > _GameController.IceHeight.position.y)
                {
                    PrepForFall();
                }
            }
        }
    }

    /// <summary>
    /// Called per frame that we are holding down and dragging Whompit.
    /// </summary>
    private void OnMouseDrag()
    {
        // Can't be dragged if we're blocked
        if (_BlockedInput) return;

        // Get which position we're currently over on the screen
        Vector3 pos = Camera.main.ScreenToWorldPoint(Input.mousePosition);

        // Force Z to remain the same
        pos.z = transform.position.z;

        // Measured from the previous frame's clamped position, since _StartDragPoint is
        // overwritten each frame, so it acts as drag speed per frame.
        _DistBetweenDrag = (pos - _StartDragPoint).magnitude;

        transform.position = pos;           // Set ourselves to that position

        CheckBoundaries();

        _StartDragPoint = transform.position; // Set our new spot as the one we clicked down on

        DateTime now = DateTime.Now;

        // Times how long each frame's move stays under _MinDistToWhomp; any larger move resets the
        // timer.
        if (_DistBetweenDrag < _MinDistToWhomp)
        {
            if (!_CheckedMove)
            {
                _CheckedMove = true;
                _TimeStoppedMoving = now;
            }

            _TimeNotMoving = (now - _TimeStoppedMoving).TotalMilliseconds;
        }
        else
        {
            _TimeNotMoving = 0;
            _CheckedMove = false;
        }

        _LastDragTime = now;

        // If this is the first time we're dragging Whompit
        if(!_StartedDrag && _TimeNotMoving < _TimeToStopWhomp)
        {
            _StartedDrag = true;
            
            // Fists start only when the bottom edge is below the ice line and no loop runs.
            if(transform.position.y - HalfHeight < _GameController.IceHeight.position.y && !_IsSmashing)
            {
                // Animate fists
                WhompFace();

                _AnimateFists = AnimateFists();
                Debug.Log("========================= 2");
                Timing.RunCoroutine(_AnimateFists);
            }

            _StartDragPoint = new Vector3(pos.x, pos.y, transform.position.z);

            _IdleSequence.Pause();
        }

        // Checks the highest threshold first, skipping a level the left fist already has; a move
        // of 0.12 with the fist at level 1 sets level 3 on both fists.
        if(_LeftFist.CurrentSmashLevel != WhompitFist.SmashLevel.LEVEL4 && _DistBetweenDrag > _Level3Max) // Level 4 smash
        {
            _LeftFist.NextSmashLevel = WhompitFist.SmashLevel.LEVEL4;
            _RightFist.NextSmashLevel = WhompitFist.SmashLevel.LEVEL4;
        }
        else if(_LeftFist.CurrentSmashLevel != WhompitFist.SmashLevel.LEVEL3 && _DistBetweenDrag > _Level2Max) // Level 3 smash
        {
            _LeftFist.NextSmashLevel = WhompitFist.SmashLevel.LEVEL3;
            _RightFist.NextSmashLevel = WhompitFist.SmashLevel.LEVEL3;
        }
        else if (_LeftFist.CurrentSmashLevel != WhompitFist.SmashLevel.LEVEL2 && _DistBetweenDrag > _Level1Max) // Level 2 smash
        {
            _LeftFist.NextSmashLevel = WhompitFist.SmashLevel.LEVEL2;
            _RightFist.NextSmashLevel = WhompitFist.SmashLevel.LEVEL2;
        }
        else if (_LeftFist.CurrentSmashLevel != WhompitFist.SmashLevel.LEVEL1) // Level 1 smash
        {
            _LeftFist.NextSmashLevel = WhompitFist.SmashLevel.LEVEL1;
            _RightFist.NextSmashLevel = WhompitFist.SmashLevel.LEVEL1;
        }

        // If we're in the air..
        if (transform.position.y - HalfHeight > _GameController.IceHeight.position.y)
        {
            if (_IsSmashing)
            {
                StopAnimatingFists();

                DefaultFace();
            }

            if (_Shadow.IsConnected)
            {
                _Shadow.Disconnect();
            }

            GetLandingPoint();

            _Shadow.MoveToLandingImmediately(_LandingPoint);
        }
        // If we're on the ice
        else if (transform.position.y - HalfHeight < _GameController.IceHeight.position.y)
        {
            if (!_IsSmashing)
            {
                OnLanding();

                if (!_BlockedInput)
                {
                    _AnimateFists = AnimateFists();
                    Debug.Log("========================= 3");
                    Timing.RunCoroutine(_AnimateFists);

                    WhompFace();
                }
            }

            if (!_Shadow.IsConnected)
            {
                _Shadow.Reconnect();
                _Shadow.transform.localScale = _OriginalShadowScale;
            }
        }

        AdjustScale();
    }

    /// <summary>
    /// Linear in the bottom edge's distance from the ice line on either side: _MinScale 0.5,
    /// _MaxScale 1.5 and half of _MaxDistFromHorizon give 1.0. Nothing clamps it, so farther
    /// distances exceed _MaxScale.
    /// </summary>
    private void AdjustScale()
    {
        float distance = Mathf.Abs(transform.position.y - HalfHeight - _GameController.IceHeight.position.y);

        float X = distance / _MaxDistFromHorizon;                                   // Percentage of data we use

        float newScale = _MinScale + _TotalScaleAmount * X;

        transform.localScale = new Vector3(newScale, newScale, 1);
    }

    /// <summary>
    /// Mirrors the centre's height above the ice line to the same depth below it, then lifts it to
    /// the nearest blocking star and the bottom screen bound; ice at 0 and centre at 2 give -2, and
    /// a star at -1 raises it to -1. A centre below the line lands on the line.
    /// </summary>
    private void GetLandingPoint()
    {
        float distance = transform.position.y - _GameController.IceHeight.position.y;                 // How far past the board we are

        if(distance < 0)
        {
            _LandingPoint = _GameController.IceHeight.position.y;
        }
        else
        {
            _LandingPoint = _GameController.IceHeight.position.y - distance; // Our landing height

            if(_BehindStarCount > 0)
            {
                Transform starBoundary = GetClosestStarBoundary();

                if(_LandingPoint < starBoundary.transform.position.y)
                {
                    _LandingPoint = starBoundary.transform.position.y;
                }
            }

            if(_LandingPoint < -Utilities.ScreenBoundY)
            {
                _LandingPoint = -Utilities.ScreenBoundY;
            }
        }
    }

    private void Update()
    {
        // Flags the downward phase once velocity in the body's local frame points down.
        if (_IsAirborne && !_IsGoingDown)
        {
            if(transform.InverseTransformDirection(_Rigidbody.velocity).y < 0)
            {
                _IsGoingDown = true;
            }
        }

        // If we're on screen but not touching the screen..
        if (_IdleSequence.IsPlaying() || (_ReturnToStartSequence != null && _ReturnToStartSequence.IsPlaying()))
        {
            // Ensure our shadow is at the right place
            if (transform.position.y - HalfHeight > _GameController.IceHeight.position.y)
            {
                // During the idle bob or return tween the shadow follows the mirrored point,
                // without the star and screen limits GetLandingPoint applies.
                float distance = Mathf.Abs(transform.position.y - _GameController.IceHeight.position.y);         // How far past the board we are

                _LandingPoint = _GameController.IceHeight.position.y - distance;     // Our landing height

                _Shadow.MoveToLandingImmediately(_LandingPoint);
            }
        }

        // A detached shadow grows as the body nears the ice, never shrinking while moving and
        // never below _MinShadowScale; body scale 1 at 40% of the range gives 0.6 times the
        // original scale.
        if (!_Shadow.IsConnected)
        {
            float distance = Mathf.Abs(transform.position.y - _GameController.IceHeight.position.y);
            float X = distance / _MaxDistFromHorizon;  // Percentage of data we use

            float initialValue = Mathf.Min(1, transform.localScale.x * (1f - X)); // Our current smallest allowable scale value

            Vector3 newScale = new Vector3(
                Mathf.Max(_OriginalShadowScale.x * initialValue, _MinShadowScale),
                Mathf.Max(_OriginalShadowScale.y * initialValue, _MinShadowScale),
                1);

            // Only adjust the scale if we're actually moving
            if(_Rigidbody.velocity.magnitude > 0)
            {
                // Ensure that our new scale is at least bigger than our old scale
                if (newScale.x > _Shadow.transform.localScale.x)
                {
                    _Shadow.transform.localScale = newScale;
                }
            }
        }      

        // Draws a line where Whompit's landing point is
        Debug.DrawLine(new Vector2(transform.position.x, _LandingPoint) - Vector2.right, new Vector2(transform.position.x, _LandingPoint) + Vector2.right, Color.red);
    }

    /// <summary>
    /// Returns the closest star boundary that is blocking whompit from falling as far as it would like
    /// </summary>
    private Transform GetClosestStarBoundary()
    {
        // A count of 1 returns the first entry unchecked. Otherwise the nearest entry by 2D
        // distance wins, only entries closer than 1000 units qualify, and null comes back if none
        // do.
        if (_BehindStarCount == 1)
        {
            return _BlockingStarBoundaries[0];
        }

        float curDistance = 1000f;
        Transform closestBoundary = null;

        for(int i = 0; i < _BlockingStarBoundaries.Count; i++)
        {
            float newDistance = Vector2.Distance(transform.position, _BlockingStarBoundaries[i].position);

            if(newDistance < curDistance)
            {
                closestBoundary = _BlockingStarBoundaries[i];
                curDistance = newDistance;
            }
        }

        return closestBoundary;
    }

    /// <summary>
    /// Blocks Whompit's input
    /// </summary>
    public void BlockInput(bool block)
    {
        // OnMouse callbacks need an enabled collider, so this also stops drags and clicks.
        _Collider.enabled = !block;

        _BlockedInput = block;

        // Blocking ends any drag and fist loop and drops physics via OnLanding; unblocking only
        // clears velocity and the flick flag.
        if (block)
        {
            StopAnimatingFists();

            _StartedDrag = false;

            OnLanding();
        }

        _Rigidbody.velocity = Vector3.zero;
        _ShouldFlick = false;
    }

    private void CheckBoundaries()
    {
        // Ensure we always stay in bounds in X direction
        if (transform.position.x - _SpriteRenderer.sprite.bounds.size.x * 0.4f * transform.localScale.x < -Utilities.ScreenBoundX)
        {
            // Uses 40% of the scaled width, so up to a tenth of the sprite's width can pass the
            // screen edge.
            transform.position = new Vector3(-Utilities.ScreenBoundX + _SpriteRenderer.sprite.bounds.size.x * 0.4f * transform.localScale.x, transform.position.y, transform.position.z);
        }
        else if (transform.position.x + _SpriteRenderer.sprite.bounds.size.x * 0.4f * transform.localScale.x > Utilities.ScreenBoundX)
        {
            transform.position = new Vector3(Utilities.ScreenBoundX - _SpriteRenderer.sprite.bounds.size.x * 0.4f * transform.localScale.x, transform.position.y, transform.position.z);
        }

        // Ensure we always stay in bounds in Y direction
        if (_BehindStarCount > 0) // Bottom horizontal
        {
            // Get the star that's blocking us from falling properly
            Transform closestStarBoundary = GetClosestStarBoundary();

            // Behind a star the bottom edge is held at the nearest boundary, and the screen Y
            // bounds go unchecked.
            if (transform.position.y - _SpriteRenderer.sprite.bounds.size.y * 0.5f * transform.localScale.y < closestStarBoundary.position.y)
            {
                transform.position = new Vector3(transform.position.x, closestStarBoundary.position.y + _SpriteRenderer.sprite.bounds.size.y * 0.5f * transform.localScale.y, transform.position.z);
            }
        }
        else if (transform.position.y - _SpriteRenderer.sprite.bounds.size.y * 0.5f * transform.localScale.y < -Utilities.ScreenBoundY)    // Bottom horizon
        {
            transform.position = new Vector3(transform.position.x, -Utilities.ScreenBoundY + _SpriteRenderer.sprite.bounds.size.y * 0.5f * transform.localScale.y, transform.position.z);
        }
        else if (transform.position.y + _SpriteRenderer.sprite.bounds.size.y * 0.5f * transform.localScale.y > Utilities.ScreenBoundY)     // Top horizon
        {
            transform.position = new Vector3(transform.position.x, Utilities.ScreenBoundY - _SpriteRenderer.sprite.bounds.size.y * 0.5f * transform.localScale.y, transform.position.z);
        }
    }

    /// <summary>
    /// Animates Whompit back to balance before each level
    /// </summary>
    public void ReturnToStartPos()
    {
        if (_IsSmashing)
        {
            StopAnimatingFists();
        }

        // Fists are reattached and reset before the tween so the body returns in drag mode.
        _LeftFist.Reconnect();
        _RightFist.Reconnect();

        _LeftFist.Reset();
        _RightFist.Reset();

        // Target scale for the start position, from its bottom edge as in AdjustScale, though
        // HalfHeight uses the current scale.
        float distance = Mathf.Abs(_OriginalPos.y - HalfHeight - _GameController.IceHeight.position.y);
        float X = distance / _MaxDistFromHorizon;  // Percentage of data we use

        float newScale = _MinScale + _TotalScaleAmount * X;

        _ReturnToStartSequence = DOTween.Sequence();

        _ReturnToStartSequence.Append(transform.DOMove(_OriginalPos, 2f).SetEase(Ease.InOutSine, 6, 4));
        _ReturnToStartSequence.Join(transform.DOScale(newScale, 2f));

        // _ReturnToStartSequence stays non-null until ReturnedToStartPos, which keeps OnMouseUp
        // from throwing during the tween.
        _ReturnToStartSequence.Play().OnComplete(ReturnedToStartPos);
    }

    /// <summary>
    /// Called when we're done returning to the start position
    /// </summary>
    private void ReturnedToStartPos()
    {
        OnLanding();
        DefaultFace();

        _IdleSequence.Play();
        _ReturnToStartSequence = null;

        // The body is back at its start, so star blocking is cleared.
        _BehindStarCount = 0;
        _BlockingStarBoundaries.Clear();
    }

    private IEnumerator<float> WaitAndGoToNeutralFace()
    {
        // Restores the neutral face one second after a whomp.
        yield return Timing.WaitForSeconds(1f);

        DefaultFace();
    }

    private void DefaultFace()
    {
        _WhompitFace.EyeTransition("Neutral");
        _WhompitFace.MouthTransition("Default");
    }

    private void WhompFace()
    {
        _WhompitFace.EyeTransition("Crunch");
        _WhompitFace.MouthTransition("Happy");
    }

    private void AirborneFace()
    {
        _WhompitFace.EyeTransition("Excited");
        _WhompitFace.MouthTransition("Smile");
    }
}
