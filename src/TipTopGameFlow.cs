/*
 * Runs rounds of a stacking game. After scene loading the master piece walks in, and each round a
 * character walks in, the height checker reports when the stack reaches its top, and the character
 * walks out. After a win, device tilt steers gravity until the stack empties, which starts the
 * next round. An idle sound plays on a Timer with a random 15–35 s interval, and an idle timer
 * triggers AutoPoof while it is allowed.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using MovementEffects;
using UnityEngine.Analytics;

public class TipTopGameFlow : MonoBehaviour
{
    [SerializeField]
    private TipTopCharacter[] _CharsToMatch;
    private TipTopCharacter _CurrentChar;

    [SerializeField]
    private int _StartingChar;

    [SerializeField]
    private TipTopHeightCheck _DesiredHeight;

    [SerializeField]
    private TipTopStack _Stack;

    private Timer _SFXTimer;
    private float _TimeTillAutoTopple = 5.0f;
    private float _TimeTillAutoPoof = 3.0f;
    private float _IdleTimer;
    private bool _ShouldCheckAutoPoof;
    private bool _IsWaitingForPoof;
    private int _PreviousChar = -1;
    private int _RoundsWon;

    private float _GravityX;
    private float _GravityY;
    private float _OriginalGravityY;

    private const float MIN = 15.0f;
    private const float MAX = 35.0f;

    private MidGameEffect _MidGameEffect;

    private void Awake()
    {
        _MidGameEffect = FindObjectOfType<MidGameEffect>();
        _DesiredHeight.OnWasReached += OnHeightReached;
        _Stack.OnDestroyed += OnStackToppled;
        // The interval is drawn once here; StartGame unpauses the timer, and OnHeightReached
        // pauses it and zeroes its time.
        _SFXTimer = new Timer(Random.Range(MIN, MAX));
    }

    private void OnDestroy()
    {
        Physics2D.gravity = new Vector2(0f, _OriginalGravityY);
        _DesiredHeight.OnWasReached -= OnHeightReached;
        _Stack.OnDestroyed -= OnStackToppled;
    }

    private void Start()
    {
        StartCoroutine(StartGameAfterLoad());
    }

    private IEnumerator<float> StartGame()
    {
        yield return Timing.WaitForSeconds(1f);
        while (_MidGameEffect.IsPlaying)
        {
            yield return 0f;
        }

        _Stack.BlockInput(true, true);
        _Stack.CanAutoTopple = false;
        _Stack.CanAutoPoof = false;
        _IdleTimer = 0f;
        _IsWaitingForPoof = false;
        Physics2D.gravity = new Vector2(0f, _OriginalGravityY);
        // The first round always uses _StartingChar; later rounds pick at random, and the loop
        // re-rolls until the pick differs from last round's.
        int rand = _RoundsWon == 0 ? _StartingChar : Random.Range(0, _CharsToMatch.Length);
        while (rand == _PreviousChar)
        {
            rand = Random.Range(0, _CharsToMatch.Length);
        }
        _PreviousChar = rand;
        _CurrentChar = _CharsToMatch[rand];
        _CurrentChar.StartMoveIn();
        // OnCharWalkedIn unsubscribes itself, so each round adds a single handler.
        _CurrentChar.OnWalkedIn += OnCharWalkedIn;
        _SFXTimer.Paused = false;
    }

    public void Update()
    {
        if (TopHUD.IsPaused)
        {
            return;
        }

        // Update returns early while paused, so neither the SFX timer nor the idle timer advances.
        if (_SFXTimer.CheckTime(Time.deltaTime))
        {
            if (_CurrentChar.IdleSFX != null)
            {
                AudioManager.Instance.PlaySFX(_CurrentChar.IdleSFX);
            }
        }

        if (_Stack.CanAutoPoof)
        {
            // Holding the button resets the idle count; after 3 s without a press AutoPoof runs
            // and the count restarts.
            if (Input.GetMouseButton(0))
            {
                _IdleTimer = 0f;
            }

            _IdleTimer += Time.deltaTime;

            if (_IdleTimer > _TimeTillAutoPoof)
            {
                _Stack.AutoPoof();
                _IdleTimer = 0f;
            }
        }
    }

    private void FixedUpdate()
    {
        if (_IsWaitingForPoof)
        {

            // Scaled device acceleration replaces gravity on each physics step: a reading of (0.5,
            // -1) gives gravity (4, -8).
            _GravityX = Input.acceleration.x;
            _GravityY = Input.acceleration.y;
            Physics2D.gravity = new Vector2(_GravityX * 8f, _GravityY * 8f);
        }
    }

    private void OnHeightReached()
    {
        Debug.Log("YOU DID IT");

        // Every piece is blocked while the character leaves, and the idle sound is stopped with
        // its timer paused and zeroed.
        _Stack.BlockInput(true, true);
        _CurrentChar.JumpAndWalkOut();
        _CurrentChar.OnWalkedOut += OnCharWalkedOut;
        AudioManager.Instance.StopSFX(_CurrentChar.IdleSFX);
        _SFXTimer.Paused = true;
        _SFXTimer.CurrentTime = 0f;
    }

    private void OnCharWalkedIn()
    {
        _CurrentChar.OnWalkedIn -= OnCharWalkedIn;
        _Stack.BlockInput(false, false);
        Vector3 position = _DesiredHeight.transform.position;
        // The target moves to the new character's Top, and its dotted line shows only while fewer
        // than three rounds are won (0, 1 or 2).
        position.y = _CurrentChar.Top;
        _DesiredHeight.transform.position = position;
        _DesiredHeight.Reset(_RoundsWon < 3);
    }

    private void OnCharWalkedOut()
    {
        _CurrentChar.OnWalkedOut -= OnCharWalkedOut;
        // Spawned pieces are unblocked while the master stays blocked; _IsWaitingForPoof lets
        // FixedUpdate tilt gravity until StartGame clears it and resets gravity.
        _Stack.BlockInput(false, true);
        _CurrentChar = null;
        _Stack.CanBeToppled(true);
        _IsWaitingForPoof = true;
        _RoundsWon++;
        _MidGameEffect.AddRound();
    }

    private void OnStackToppled()
    {
        Timing.RunCoroutine(StartGame());
    }

    private IEnumerator StartGameAfterLoad()
    {
        while (LoadToScene.IsLoading)
        {
            yield return null;
        }

        // Gravity is captured after loading and before any tilt, so StartGame and OnDestroy can
        // restore it.
        _OriginalGravityY = Physics2D.gravity.y;
        _Stack.MasterTipTop.WalkIn(_Stack.StackLocation.localPosition);
        _Stack.MasterTipTop.OnFinishedWalking += MasterTipTopWalkedIn;
    }

    private void MasterTipTopWalkedIn()
    {
        Timing.RunCoroutine(StartGame());
    }
}
