/*
 * Drives the character through one round: it walks in from a side, jumps along a curved path
 * toward the chosen lightbulb, and then either lands on the CuBiggly or falls to the ground. If it
 * lands on the CuBiggly, it is launched to the crystal above, and hitting a Pipe there attaches it
 * to that crystal. DOTween moves it, and the three handles _EnterExitTween, _JumpSequence and
 * _JumpTimer hold whatever motion or wait is pending. Taps, trigger contacts, tween callbacks and
 * pause events all read and replace these handles. _LandedOnCubiggly records the outcome and is
 * reported through OnExitedScene before it is cleared, while OnTouchedCrystal tells listeners the
 * crystal was reached.
 */
using System.Collections.Generic;
using MovementEffects;
using UnityEngine;
using DG.Tweening;

public class CuBigglyCharacter : MonoBehaviour
{
    /// <summary>
    /// goodExit carries the value _LandedOnCubiggly holds when OnExited runs.
    /// </summary>
    public delegate void ExitedScene(bool goodExit);
    public event ExitedScene OnExitedScene;
    public delegate void TouchedCrystal();
    /// <summary>
    /// Raised from OnTriggerEnter2D when a Pipe is hit during the launch that follows landing on
    /// the CuBiggly.
    /// </summary>
    public event TouchedCrystal OnTouchedCrystal;

    /// <summary>
    /// When this is false, the Color setter below drops every assignment, so the character keeps
    /// its last color.
    /// </summary>
    public bool ShouldChangeColor { get { return _ShouldChangeColor; } set { _ShouldChangeColor = value; Debug.Log("Should change color: " + value); } }
    /// <summary>
    /// Half the collider's world height; CheckPowerJump adds it to its distance threshold.
    /// </summary>
    public float Size { get { return _Collider.bounds.extents.y; } }
    public bool Landed { get; set; }
    /// <summary>
    /// An assignment made while _ShouldChangeColor is false is ignored, and the getter keeps
    /// returning the previous color.
    /// </summary>
    public Color Color { get { return _Color; } set { if (_ShouldChangeColor) { _Color = value; _SpriteRenderer.color = _Color; } } }
	private Color _Color;

	private CuBiggly _CuBiggly;
	private Lightbulb _CurrentLightbulb;
	private Collider2D _Collider;

	private Animator _Animator;

	[SerializeField]
	private float _JumpZ;
	[SerializeField]
	private Transform _Shadow;
	/// <summary>
	/// Captured in Awake and restored whenever the detached shadow is re-parented to the character.
	/// </summary>
	private Vector3 _OriginalShadowScale;
	private Tween _ShadowTween;
	/// <summary>
	/// False while the shadow is unparented during a jump; while false, Update moves and scales the
	/// shadow every frame.
	/// </summary>
	private bool _ShadowConnected = true;
	private Vector3 _OriginalShadowPos;

	[SerializeField]
    private ParticleSystem[] _SuperJumpParticles;

	[SerializeField]
	private SpriteRenderer _SpriteRenderer;

    private Vector3 _StartPos;
    private bool _FacingLeft;
    private Vector3 _TargetSideStart;
    private Vector3 _TargetSideEnd;
    private Tweener _EnterExitTween;

    /// <summary>
    /// The 20 positions sampled along the current jump curve.
    /// </summary>
    private Vector3[] points;
    private Sequence _JumpSequence;
    /// <summary>
    /// Handle of the pending automatic jump; it is set in OnEntered and cleared by JumpTo or by a
    /// tap.
    /// </summary>
    private IEnumerator<float> _JumpTimer;
    /// <summary>
    /// Set on contact with the CuBiggly and cleared only in OnExited; it picks the good or bad
    /// outcome for the round.
    /// </summary>
    private bool _LandedOnCubiggly;
    private bool _ShouldChangeColor = true;
    /// <summary>
    /// Queued by SuperJump when no launch tween exists yet; OnJumpedToLightbulb consumes it, and
    /// OnExited resets it.
    /// </summary>
    private bool _ShouldPowerJump;

	/// <summary>
	/// True from MakeEntrance until a jump starts; only while it is true does a tap trigger a jump.
	/// </summary>
	private bool _IsWalking;

    [SerializeField, Header("SFX")]
    private AudioClip _GrizEnterSFX;
    [SerializeField]
    private AudioClip[] _GrizJumpSFX;
    [SerializeField]
    private AudioClip _GrizMissSFX;
    [SerializeField]
    private AudioClip _GrizFailSFX;
    [SerializeField]
    private AudioClip _GrizWinSFX;
    [SerializeField]
    private AudioClip _SuperJumpSFX;

	void Awake()
	{
		_Animator = GetComponent<Animator>();
		// The shadow's resting offset and scale are read here, before any jump can unparent it.
		_OriginalShadowPos = _Shadow.localPosition;
		_OriginalShadowScale = _Shadow.localScale;

        // These are static events, so OnDestroy removes the handlers again to keep them from
        // reaching a destroyed object.
        TopHUD.OnPause += OnPaused;
		TopHUD.OnUnPause += OnUnPaused;
	}

	void Start()
	{
		_CuBiggly = FindObjectOfType<CuBiggly>();
		_Collider = GetComponent<Collider2D>();
	}

    void OnDestroy()
    {
        TopHUD.OnPause -= OnPaused;
		TopHUD.OnUnPause -= OnUnPaused;
    }

    void OnPaused()
    {
        // Only the three tween handles are paused here; the coroutines instead poll
        // TopHUD.IsPaused themselves.
        if (_EnterExitTween != null)
        {
            _EnterExitTween.Pause();
        }

		if (_ShadowTween != null)
		{
			_ShadowTween.Pause();
		}

        if (_JumpSequence != null)
        {
            _JumpSequence.Pause();
        }
    }

    void OnUnPaused()
    {
        if (_EnterExitTween != null)
        {
            _EnterExitTween.Play();
        }

		if (_ShadowTween != null)
		{
			_ShadowTween.Play();
		}

        if (_JumpSequence != null)
        {
            _JumpSequence.Play();
        }
    }

    /// <summary>
    /// Resets the per-round state and snaps the character to startPos. It then walks to startEnd
    /// over 2.5 s, and OnEntered follows.
    /// </summary>
    public void MakeEntrance(Vector3 startPos, Vector3 startEnd, Vector3 targetStart, Vector3 targetEnd, Lightbulb targetLightbulb)
    {
		Landed = false;
		_IsWalking = true;

        transform.localRotation = Quaternion.identity;
        _CurrentLightbulb = targetLightbulb;
        _TargetSideEnd = targetEnd;
        _TargetSideStart = targetStart;
        transform.position = startPos;
        _StartPos = startPos;
        // A start at x = -8 while facing left flips the character, and so does a start at x = 8
        // while facing right; at x = 0 the orientation is left unchanged.
        if (transform.position.x < 0 && _FacingLeft)
        {
            Flip();
        }
        else if (transform.position.x > 0 && !_FacingLeft)
        {
            Flip();
        }

        // The tween is kept so that pausing and a tap during the walk can reach it.
        _EnterExitTween = transform.DOMove(startEnd, 2.5f).SetEase(Ease.OutSine).OnComplete(OnEntered);

		_Animator.SetBool("IsWalking", true);
    }

    void Flip()
    {
        var localScale = transform.localScale;
        localScale.x *= -1;
        transform.localScale = localScale;
        _FacingLeft = !_FacingLeft;
    }

    void OnMouseDown()
    {
		if (_IsWalking)
		{
			Debug.Log("Hey Grizmo");

			// A tap after arrival cancels the pending automatic jump. A tap during the walk kills
			// the walk instead and does here what OnEntered would have done.
			if (_JumpTimer != null)
			{
				Timing.KillCoroutines(_JumpTimer);
				_JumpTimer = null;
			}
			else if (_EnterExitTween != null)
			{
				_EnterExitTween.Kill();

				// jump! :)
				AudioManager.Instance.PlaySFX(_GrizEnterSFX);
				_CuBiggly.ShouldTrack(true);
				_Animator.SetBool("IsWalking", false);
				_EnterExitTween = null;
			}

			Vector3 jumpTarget = _CurrentLightbulb.TargetPos;
			// Raising the target by half the sprite height places the sprite's centre that far
			// above the bulb's TargetPos.
			jumpTarget.y += _SpriteRenderer.bounds.extents.y;
			_Animator.SetTrigger("Jump");
			JumpTo(jumpTarget, OnJumpedToLightbulb);

			_IsWalking = false;
		}
    }

    void OnEntered()
    {
        AudioManager.Instance.PlaySFX(_GrizEnterSFX);
        _CuBiggly.ShouldTrack(true);
        _JumpTimer = WaitAndJumpToLightbulb();
        _Animator.SetBool("IsWalking", false);
        Timing.RunCoroutine(_JumpTimer);

        _EnterExitTween = null;
    }

    // enemy AI
    IEnumerator<float> WaitAndJumpToCuBiggly()
    {
        yield return Timing.WaitForSeconds(UnityEngine.Random.Range(1.5f, 3));

        // While the game is paused, this holds the jump back by checking once per frame.
        while (TopHUD.IsPaused)
        {
            yield return 0;
        }

        Vector3 target = _CuBiggly.transform.position;
        target.y += _CuBiggly.Height * .5f + _SpriteRenderer.bounds.size.y * .5f;

        _Animator.SetTrigger("Jump");
        JumpTo(target, OnJumpedToCuBiggly);
    }

    // enemy AI
    IEnumerator<float> WaitAndJumpToLightbulb()
    {
        yield return Timing.WaitForSeconds(UnityEngine.Random.Range(1.5f, 3));

        while (TopHUD.IsPaused)
        {
            yield return 0;
        }

        Vector3 target = _CurrentLightbulb.TargetPos;
        target.y += _SpriteRenderer.bounds.extents.y;

        _Animator.SetTrigger("Jump");
        JumpTo(target, OnJumpedToLightbulb);
    }

    /// <summary>
    /// Builds a curve from the current position to the target. The two inner control points lie at
    /// 25% and 75% of the straight path, raised 5 units: from (0,0) to (8,0) they are (2,5) and
    /// (6,5).
    /// </summary>
    void JumpTo(Vector3 target, TweenCallback callback)
    {
        _JumpTimer = null;

		_IsWalking = false;

        var origStart = transform.position;
        var origDir = (target - transform.position).normalized;
        var origDist = (target - transform.position).magnitude;
        var peak1 = transform.position + origDir * (origDist * .25f) + Vector3.up * 5;
        var peak2 = transform.position + origDir * (origDist * .75f) + Vector3.up * 5;
        var end = target;
        // Point 0 keeps the current depth; from i = 1 onward all four points use _JumpZ, so the
        // character moves onto the jump depth along the curve.
        end.z = peak2.z = peak1.z = transform.position.z;

		_JumpSequence = DOTween.Sequence();
		float t = 2f;
		points = new Vector3[20];
		for (int i = 0; i < points.Length; i++)
		{
			if (i > 0)
			{
				end.z = origStart.z = peak2.z = peak1.z = _JumpZ;
			}

			points[i] = Utilities.CalculateBezierPoint(i / (float)(points.Length - 1), origStart, peak1, peak2, end);

			if (i > 0)
			{
				Debug.DrawLine(points[i - 1], points[i], new Color(UnityEngine.Random.Range(0, 1.0f), UnityEngine.Random.Range(0f, 1.0f), UnityEngine.Random.Range(0f, 1.0f)));
			}

			// Each of the 20 segments lasts t / 20 = 0.1 s, so the whole curve takes 2 s.
			_JumpSequence.Append(transform.DOMove(points[i], t / points.Length).SetEase(Ease.OutSine));
		}

		// Unparenting keeps the shadow from rising with the body. Over 0.6 s it slides to the
		// bulb's height plus half the sprite height plus half its resting offset, at z = -2.
		_Shadow.parent = null;
		_ShadowTween = _Shadow.DOMove(new Vector3(_Shadow.position.x, _CurrentLightbulb.TargetPos.y + _SpriteRenderer.bounds.extents.y + (_OriginalShadowPos.y * .5f), -2f), t * .3f);
		_ShadowConnected = false;

        if (callback != null)
        {
            // The completion callback is attached only when one was given.
            _JumpSequence.Play().OnComplete(callback);
        }
        else
        {
            _JumpSequence.Play();
        }

        AudioManager.Instance.PlayRandomSFX(_GrizJumpSFX);
    }

    void OnJumpedToCuBiggly()
    {
        Debug.Log("I jumped to cubiggly!");

        // A color match continues the jump to the far side; a mismatch drops the character to
        // ground level, at the CuBiggly's y.
        if (_CuBiggly.CheckColor(_Color))
        {
            JumpTo(_TargetSideStart, OnJumpedToOtherEntrance);
        }
        else
        {
            Vector3 jumpEnd = _TargetSideStart;
            jumpEnd.y = _CuBiggly.transform.position.y;
            JumpTo(jumpEnd, OnJumpedToGround);
        }
    }

    /// <summary>
    /// Reached either when the curve ends or directly from the CuBiggly trigger. The
    /// _EnterExitTween check keeps a second call from starting another launch.
    /// </summary>
    void OnJumpedToLightbulb()
    {
        Debug.Log("I jumped to lightbulb!");

        if (_LandedOnCubiggly)
        {
            AudioManager.Instance.PlaySFX(_GrizWinSFX);
            if (_EnterExitTween == null)
            {
                Vector3 jumpEnd = _CurrentLightbulb.MyCrystal.transform.position;
                // The launch goal is 1.5 crystal heights below the crystal's position.
                jumpEnd.y -= _CurrentLightbulb.MyCrystal.Height * 1.5f;
                jumpEnd.z = _JumpZ;

                float duration = 1f;
                // A queued power jump halves the launch to 0.5 s and starts the particles.
                if (_ShouldPowerJump)
                {
                    AudioManager.Instance.PlaySFX(_SuperJumpSFX);
                    
                    duration *= .5f;
                    for (int i = 0; i < _SuperJumpParticles.Length; i++)
                    {
                        _SuperJumpParticles[i].Play();
                    }
                }
                Utilities.Vibrate(_ShouldPowerJump);

                _EnterExitTween = transform.DOMove(jumpEnd, duration).OnComplete(OnJumpedToOtherEntrance);
            }
        }
        else
        {
            // The curve ended without touching the CuBiggly, so the collider is turned off to stop
            // further trigger contacts.
            _Collider.enabled = false;
            SetLanded();
        }
    }

    /// <summary>
    /// If a launch is already running, it is restarted from the current position as a 0.5 s move;
    /// otherwise the request waits in _ShouldPowerJump.
    /// </summary>
    public void SuperJump()
    {
        if (_EnterExitTween != null)
        {
            _EnterExitTween.Kill();

            Vector3 jumpEnd = _CurrentLightbulb.MyCrystal.transform.position;
            jumpEnd.y -= _CurrentLightbulb.MyCrystal.Height * 1.5f;
            jumpEnd.z = _JumpZ;

            _EnterExitTween = transform.DOMove(jumpEnd, .5f).OnComplete(OnJumpedToOtherEntrance);
            for (int i = 0; i < _SuperJumpParticles.Length; i++)
            {
                _SuperJumpParticles[i].Play();
            }
        }
        else
        {
            _ShouldPowerJump = true;
        }
    }

    void OnTriggerEnter2D(Collider2D other)
    {
        Debug.Log("Hit something: " + other.tag);

        if (other.CompareTag("CuBiggly"))
        {
            Debug.Log("I landed on Cubiggly!");
            
            _LandedOnCubiggly = true;
			_Animator.SetTrigger("LandedOnCubiggly");

			// Killing the curve keeps its remaining segments from fighting the launch tween that
			// OnJumpedToLightbulb starts.
			if (_JumpSequence != null)
			{
				_JumpSequence.Pause();
				_JumpSequence.Kill();
				_JumpSequence = null;
			}

			OnJumpedToLightbulb();
			_CuBiggly.Bounce();
        }
        else if (other.CompareTag("Pipe"))
        {
            // Pipes count only during the launch after landing. Turning the collider off keeps one
            // crystal from being hit twice, and parenting makes the character ride on the crystal.
            if (_LandedOnCubiggly)
            {
                _EnterExitTween.Kill();

                Debug.Log("Hit a pipe");
                _Collider.enabled = false;

                _CurrentLightbulb.MyCrystal.WasHit();

                transform.SetParent(_CurrentLightbulb.MyCrystal.transform);
				transform.DOLocalMove(new Vector3(0f, 2.25f, transform.localPosition.z), .2f);

                _CurrentLightbulb.MyCrystal.Grizmo = this;

                ShouldChangeColor = true;

                if (OnTouchedCrystal != null)
                {
                    OnTouchedCrystal();
                }
            }
        }
		else if (other.CompareTag("GrizmoBellyFlopZone") && !_LandedOnCubiggly)
		{
			_Animator.SetTrigger("BellyFlopStart");
		}
    }

	/// <summary>
	/// Puts the shadow back under the character with its resting offset and scale, and clears the
	/// enter/exit tween handle.
	/// </summary>
	void SetLanded()
	{
		Landed = true;
        AudioManager.Instance.PlaySFX(_GrizFailSFX);

        _Shadow.SetParent(transform);
        _Shadow.localPosition = _OriginalShadowPos;
		_Shadow.localScale = _OriginalShadowScale;
		_ShadowConnected = true;

		_Animator.SetTrigger("Landed");
		_EnterExitTween = null;
	}

    void OnJumpedToOtherEntrance()
    {
		Debug.Log("I jumped to the other entrance!");
        _EnterExitTween = null;

        // Stops any super-jump particles that are still playing once the launch ends.
        for (int i = 0; i < _SuperJumpParticles.Length; i++)
        {
            if (_SuperJumpParticles[i].isPlaying)
            {
                _SuperJumpParticles[i].Stop();
            }
        }
    }

    void MakeGoodExit()
    {
        ShouldChangeColor = true;

        _EnterExitTween.Kill();
        Vector3 jumpEnd = _CurrentLightbulb.TargetPos;
        jumpEnd.y += _SpriteRenderer.bounds.extents.y;
        jumpEnd.z = _JumpZ;
        // Moves the character linearly over 1 s back to the bulb's target height at jump depth,
        // and SetLanded follows.
        _EnterExitTween = transform.DOMove(jumpEnd, 1f).SetEase(Ease.Linear).OnComplete(SetLanded);
    }

    void OnContinueGoodExit()
    {
        Vector3 end = _StartPos;
        // Mirrors the start across x = 0, so a start at x = -8 walks off at x = 8; the character
        // keeps its current height.
        end.x = -_StartPos.x;
        end.y = transform.position.y;
        end.z = _JumpZ;

        _Animator.SetBool("IsWalking", true);
        _EnterExitTween = transform.DOMove(end, 2.5f).SetEase(Ease.Linear).OnComplete(OnExited);
    }

    void OnJumpedToGround()
    {
		Debug.Log("I jumped to the ground!");

        SetLanded();
    }

    void MakeBadExit()
    {
        AudioManager.Instance.PlaySFX(_GrizMissSFX);
        // Turning color change off makes the next StartGame keep this round's color and layout.
        ShouldChangeColor = false;

        Vector3 end = _StartPos;
        end.y = transform.position.y;
        end.z = _JumpZ;

        // The character turns around to walk back the way it came.
        Flip();

        _Animator.SetBool("IsWalking", true);
        _EnterExitTween = transform.DOMove(end, 2.5f).SetEase(Ease.Linear).OnComplete(OnExited);
    }

	/// <summary>
	/// Teleports the character to _StartPos with its shadow reattached and finishes the round
	/// without walking.
	/// </summary>
	public void Exited()
	{
		transform.parent = null;
		_Animator.SetTrigger("LeftScene");
		_Shadow.SetParent(transform);
		_Shadow.localPosition = _OriginalShadowPos;
		_Shadow.localScale = _OriginalShadowScale;
		transform.position = _StartPos;
		_ShadowConnected = true;
		OnExited();
	}

    void OnExited()
    {
        Debug.Log("I exited");

        _Animator.SetBool("IsWalking", false);

        _CurrentLightbulb = null;

        _JumpSequence.Kill();
        _JumpSequence = null;
        _Collider.enabled = true;

        if (OnExitedScene != null)
        {
            // The outcome is reported before _LandedOnCubiggly is reset below.
            OnExitedScene(_LandedOnCubiggly);
        }

        _CuBiggly.ShouldTrack(false);
        _LandedOnCubiggly = false;
        _EnterExitTween = null;
        _ShouldPowerJump = false;
    }

    void MakeAppropriateExit()
    {
        // A landing on the CuBiggly walks on to the far side; otherwise the character walks back.
        if (_LandedOnCubiggly)
        {
            OnContinueGoodExit();
        }
        else
        {
            MakeBadExit();
        }
    }

	void Update()
	{
		if (!_ShadowConnected)
		{
			_Shadow.position = new Vector3(transform.position.x, _Shadow.position.y, _Shadow.position.z);
			// The shadow shrinks as the character rises. With a resting offset of -1 and a 4-unit
			// gap, the ratio is 0.25; with a 0.5-unit gap, it is 2.
			float ratio = Mathf.Abs(_OriginalShadowPos.y) / Mathf.Abs(transform.position.y - _Shadow.position.y);
			_Shadow.localScale = _OriginalShadowScale * ratio;
		}
	}
}
