/*
 * Runs a sleeping wish on the main menu. It blinks at random intervals, makes surprised noises
 * while the menu physics has it moving, and wakes once when a press or touch lands on its
 * collider. Awake adds it to MainMenuPhysics.NumDormantWishes and subscribes to that object's
 * movement start and stop events. CheckWakeUp takes it back out of the count and calls
 * TransformWish, which squashes the dormant sprite away while the inner wish grows. When that
 * shrink completes, TweenInnerWish plays particles, silences the current sound effects, chains the
 * wish and activation clips, and hands control to MenuWish.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening.Core;
using DG.Tweening.Plugins.Options;
using MovementEffects;

public class DormantWish : MonoBehaviour
{
    /// <summary>
    /// Bounds in seconds for the random blink interval; the float Random.Range includes both ends,
    /// so each wait falls between 5 and 9 s.
    /// </summary>
    private const float MIN_BLINK_TIME = 5f;
    private const float MAX_BLINK_TIME = 9f;

    [SerializeField] private ParticleSystem _ParticleSystem;
    [SerializeField] private ParticleSystem _IdleParticles;
    [SerializeField] private SpriteRenderer _Renderer;
    [SerializeField] private BoxCollider2D _Collider;

    [SerializeField] private AudioClip _ActivatedClip;
    [SerializeField] private AudioClip _WishSound;

    [SerializeField] private GameObject _Wish;
    private SpriteRenderer[] _WishRenderer;
    [SerializeField] private MenuWish _WishScript;
    /// <summary>
    /// Advanced every frame in Update with the frame delta; after it fires, its MaxTime gets a
    /// fresh random interval.
    /// </summary>
    private Timer _BlinkTimer;

    [SerializeField] private Animator _DormantWishBody;

    // Start of the wish and also serves as the base hover Y value
    private Vector2 _StartPos;

    /// <summary>
    /// Set true only on wake-up and never cleared afterwards, so it blocks a second wake, further
    /// surprised noises and any reaction to physics events.
    /// </summary>
    private bool _Activated;

    private Color _PseudoWhite = new Color(254, 254, 254);
    private Sequence _IdleMoveSeq;
    private float _SecondMovePos;
    private float _FirstMovePos;
    private float _HoverDis;
    private float _HoverTime;


    private MainMenuPhysics _MenuPhysics;

    [SerializeField] private AudioClip[] _SurprisedNoises;
    [SerializeField] private Rigidbody2D _Body;
    private float _MinSpeedForNoises = .9f;
    private float _MaxSpeedForVolume = 1f;
    private float _TotalSpeedDiff;
    /// <summary>
    /// Kept so PhysicsStopped can kill a pending cooldown before it reopens _CanPlayNextSound.
    /// </summary>
    private IEnumerator<float> _PlayNextSoundRoutine;
    /// <summary>
    /// Per-clip cooldown flag, cleared when a clip starts and restored by PlayNextSurprisedSound.
    /// </summary>
    private bool _CanPlayNextSound;

    /// <summary>
    /// True only between a physics start event and the next stop event.
    /// </summary>
    private bool _CanMakeNoise;


    /// <summary>
    /// Parameterless callback type for the static Activated event raised from OnMouseDown.
    /// </summary>
    public delegate void Activity();

    // Detect when the wish is launched
    public static event Activity Activated;

	//Init a blink timer and store initial pos
    private void Awake()
    {
        _Activated = false;
        _StartPos = transform.position;

        // The first blink comes 5 to 9 s after the object loads.
        float blinkInitTime = Random.Range(MIN_BLINK_TIME, MAX_BLINK_TIME);
        _BlinkTimer = new Timer(blinkInitTime);

        // A MainMenuPhysics must exist in the scene, or the subscription on the next line throws.
        _MenuPhysics = FindObjectOfType<MainMenuPhysics>();
        _MenuPhysics.OnMovementStarted += PhysicsStarted;
        _MenuPhysics.OnMovementStopped += PhysicsStopped;

        // Uncounted again when woken in CheckWakeUp.
        _MenuPhysics.NumDormantWishes++;

        // Replaces whatever _Body was serialized with the Rigidbody2D on this object.
        _Body = GetComponent<Rigidbody2D>();

        // With the current values this is 1 - 0.9 = 0.1.
        _TotalSpeedDiff = _MaxSpeedForVolume - _MinSpeedForNoises;
    }

    private void Start()
    {
    }

    private void OnDestroy()
    {
        // Unsubscribing stops the physics object from calling handlers on a destroyed wish.
        _MenuPhysics.OnMovementStarted -= PhysicsStarted;
        _MenuPhysics.OnMovementStopped -= PhysicsStopped;
    }

    // Blink at random time interval
    private void Update()
    {
        if (_BlinkTimer.CheckTime(Time.deltaTime))
        {
			// The body Animator is optional; with none assigned, the timer still rerolls but
			// nothing blinks.
			if (_DormantWishBody != null)
			{
              _DormantWishBody.SetTrigger("Blink");
            }

            float time = Random.Range(MIN_BLINK_TIME, MAX_BLINK_TIME);
            // Sets the interval used for the next blink; for example, a roll of 6.3 schedules the
            // following blink on a 6.3 s interval.
            _BlinkTimer.MaxTime = time;
        }

        // Wish is activated by a press or touch and is ignored when menu is about to switch
        CheckWakeUp();
        // Runs after the wake check, so on the frame the wish wakes, _Activated is already true
        // and no noise plays.
        HandleSurprisedNoises();
    }

    // For the editor's benefit
    private void OnMouseDown()
    {
        // Only raises the static event; it neither sets _Activated nor transforms the wish, which
        // happens only in CheckWakeUp.
        if (!MenuWish.PrepLeave && !_Activated)
        {
            if (Activated != null)
            {
                Activated();
            }
        }
    }

    // Detect if wish was touched
    private void CheckWakeUp()
    {
        if (!_Activated && !MenuWish.PrepLeave)
        {
            bool touchPhase = false;
            Vector2 inputWorldPos = Vector2.zero;
            
            // GetMouseButton is true on every frame the button is held, so dragging onto the wish
            // with the button down wakes it.
            if (Input.GetMouseButton(0))
            {
                touchPhase = true;
                inputWorldPos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            }

            // A touch counts only on its Began frame, and when present its position overrides the
            // mouse position.
            if (Input.touchCount > 0)
            {
                if (Input.GetTouch(0).phase == TouchPhase.Began)
                {
                    touchPhase = true;
                    inputWorldPos = Camera.main.ScreenToWorldPoint(Input.GetTouch(0).position);
                }
            }

            if (touchPhase)
            {
                // The Vector3 from ScreenToWorldPoint was narrowed to Vector2, so only x and y are
                // tested against the collider.
                if (_Collider.OverlapPoint(inputWorldPos))
                {
                    _Activated = true;
                    // Balances the increment made in Awake, exactly once because _Activated now
                    // blocks this branch.
                    _MenuPhysics.NumDormantWishes--;
                    TransformWish();

                    Utilities.Vibrate(false);
                }
            }
        }
    }

    private void HandleSurprisedNoises()
    {
        if (!_Activated)
        {
            float speed = _Body.velocity.magnitude;

            // Noises need a speed of at least 0.9 world units per second.
            if (speed >= _MinSpeedForNoises)
            {
				if (_CanPlayNextSound && _CanMakeNoise)
				{
                  // The int overload of Random.Range excludes its maximum, so any clip index can
                  // be picked; the array needs at least one clip.
                  AudioClip clip = _SurprisedNoises[Random.Range(0, _SurprisedNoises.Length)];
                  AudioManager.Instance.PlaySFX(clip);

                  // For example, a 1.5 s clip plus a roll of 3 reopens the cooldown 4.5 s after
                  // the clip starts.
                  _PlayNextSoundRoutine = PlayNextSurprisedSound(clip.length + Random.Range(2f, 4));

                  // Cleared before the coroutine starts, so every later frame skips until the wait
                  // ends.
                  _CanPlayNextSound = false;
                  Timing.RunCoroutine(_PlayNextSoundRoutine);
                }
            }
        }
    }

    /// <summary>
    /// MEC coroutine that waits the given seconds, then lets the next surprised noise play.
    /// </summary>
    private IEnumerator<float> PlayNextSurprisedSound(float waitTime)
    {
        yield return Timing.WaitForSeconds(waitTime);

        _CanPlayNextSound = true;
    }

    private void PhysicsStarted()
    {
        if (!_Activated)
        {
            _CanMakeNoise = true;
            // Both gates open at once, so the first frame fast enough after movement starts can
            // play a noise.
            _CanPlayNextSound = true;
        }
    }

    private void PhysicsStopped()
    {
        if (!_Activated)
        {
            _CanMakeNoise = false;
            _CanPlayNextSound = false;
            // Killing the pending wait keeps a late callback from reopening the cooldown while the
            // physics is stopped.
            Timing.KillCoroutines(_PlayNextSoundRoutine);
            _PlayNextSoundRoutine = null;
        }
    }

    private void TransformWish()
    {
        MenuTrue.Instance.ResetHintTimer();

        _IdleParticles.Stop();

        // Stretches tall for 0.2 s, flattens for 0.15 s and shrinks to zero in 0.1 s;
        // TweenInnerWish runs only after the full 0.45 s.
        Sequence activationSeq = DOTween.Sequence();
        activationSeq.Append(_Renderer.transform.DOScale(new Vector2(.8f, 1.5f), 0.2f).SetEase(Ease.OutBack));
        activationSeq.Append(_Renderer.transform.DOScale(new Vector2(1.4f, 0.2f), 0.15f).SetEase(Ease.OutBack));
        activationSeq.Append(_Renderer.transform.DOScale(0f, 0.1f).SetEase(Ease.Linear).OnComplete(TweenInnerWish));

        // Runs in parallel with the squash: it shrinks to 0.2, squashes to 1.2 by 0.3, then
        // springs to full size, 1.05 s in all.
        Sequence wishSeq = DOTween.Sequence();
        wishSeq.Append(_Wish.transform.DOScale(0.2f, 0.3f));
        wishSeq.Append(_Wish.transform.DOScale(new Vector2(1.2f, 0.3f), 0.15f));
        wishSeq.Append(_Wish.transform.DOScale(1f, 0.6f).SetEase(Ease.OutElastic));
    }

    private void TweenInnerWish()
    {
        _ParticleSystem.Play();
        // With the collider off, no later input can hit this wish.
        _Collider.enabled = false;

        MenuTrue.Instance.Talking = false;

        // All sound effects stop, but dialogue is killed and the mouth animation stopped only when
        // the menu is not about to leave.
        AudioManager.Instance.StopAllSFX();
		if (!MenuWish.PrepLeave)
		{
          AudioManager.Instance.KillDialogue();

          MenuTrue.Instance.SetMouthAnim(false);
        }

        if (_WishSound != null)
        {
            // Chained callbacks: after the wish sound, audio fades to 0.4 and the mouth animates
            // through the activated clip, then audio returns to 1 and the mouth stops.
            AudioManager.Instance.PlaySFX(_WishSound, () =>
            {
                AudioManager.Instance.FadeAudio(0.4f);
                MenuTrue.Instance.SetMouth(true, false);
                MenuTrue.Instance.SetMouthAnim(true);

                AudioManager.Instance.PlaySFX(_ActivatedClip, () =>
                {
                    AudioManager.Instance.FadeAudio(1);
                    MenuTrue.Instance.SetMouthAnim(false);
                });
            });
        }
        else
        {
            AudioManager.Instance.PlaySFX(_ActivatedClip);
        }

        _Renderer.transform.DOScale(0f, 0.15f).SetEase(Ease.Linear);

        // Hands the woken wish over to its MenuWish script.
        _WishScript.IsActive = true;
    }

    // Wish will hover up and down around its start position
    private void InitIdleMove()
    {
        // Random range determines how far the wish moves
        _HoverTime = Random.Range(2f, 4f);
        // Hover distance is 0.1 to 0.2 world units each side of the start height.
        _HoverDis = Random.Range(0.1f, 0.2f);

        int randMin = -1;
        int randMax = 1;
        int randDir;

        do
        {
            // The int range -1 to 1 includes 0, so the loop rerolls until the direction is -1 or
            // 1.
            randDir = Random.Range(randMin, randMax+1);
        } while (randDir == 0);

        // For example, start y 2, distance 0.15 and direction -1 give a first stop at 1.85 and a
        // second at 2.15.
        _FirstMovePos = _StartPos.y + (randDir * _HoverDis);
        randDir *= -1;
        _SecondMovePos = _StartPos.y + (randDir * _HoverDis);

        _IdleMoveSeq = DOTween.Sequence();
        // A loop count of -1 repeats forever; one cycle is four legs of _HoverTime, so 2.5 gives
        // 10 s.
        _IdleMoveSeq.SetLoops(-1);

        Ease easeIn = Ease.OutSine;
        Ease easeOut = Ease.InSine;

        _IdleMoveSeq.Append(transform.DOMoveY(_FirstMovePos, _HoverTime).SetEase(easeIn));
        _IdleMoveSeq.Append(transform.DOMoveY(_StartPos.y, _HoverTime).SetEase(easeOut));
        _IdleMoveSeq.Append(transform.DOMoveY(_SecondMovePos, _HoverTime).SetEase(easeIn));
        _IdleMoveSeq.Append(transform.DOMoveY(_StartPos.y, _HoverTime).SetEase(easeOut));
    }

    // Wish will bob up and down slightly
    private void BobWish()
    {
        // Needs _IdleMoveSeq built by InitIdleMove; this toggle and the one on completion leave
        // the idle loop in its earlier state.
        _IdleMoveSeq.TogglePause();             // Pause the idle loop
        float moveDis = .15f;
        float baseYVal = transform.localPosition.y;
        float upYVal = transform.localPosition.y + moveDis; // Move up above the base point 
        float downYVal = transform.localPosition.y - moveDis;   // Move down below the base point
        Ease easeWishFinishBobUp = Ease.OutElastic;
        Ease easeWishFinish = Ease.Linear;
        float movePosToUpTime = .05f;

        // Four 0.05 s legs, 0.2 s in all; from local y 1 the wish goes to 1.15, 1, 0.85, then back
        // to 1.
        Sequence bobSeq = DOTween.Sequence();

        bobSeq.Append(transform.DOLocalMoveY(upYVal, movePosToUpTime).SetEase(easeWishFinishBobUp));    // Move up slightly
        bobSeq.Append(transform.DOLocalMoveY(baseYVal, movePosToUpTime).SetEase(easeWishFinish));       // Return to base point
        bobSeq.Append(transform.DOLocalMoveY(downYVal, movePosToUpTime).SetEase(easeWishFinishBobUp));  // Slightly lower
        bobSeq.Append(transform.DOLocalMoveY(baseYVal, movePosToUpTime).SetEase(easeWishFinish));       // Return to base point

		// Callback where the wish begins to lazily hover again
        bobSeq.OnComplete(() => { _IdleMoveSeq.TogglePause(); });
    }
}
