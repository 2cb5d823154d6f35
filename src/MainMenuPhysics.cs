/*
 * Tilts 2D physics gravity to follow the device's accelerometer on the menu. While
 * NumDormantWishes is above zero, it also turns step-to-step changes in gravity strength into
 * start and stop signals. Awake saves the scene's vertical gravity and zeroes gravity. FixedUpdate
 * rewrites gravity on every physics step from Input.acceleration scaled by 8, and OnDestroy
 * restores only the saved vertical part. A change above 0.7 raises OnMovementStarted once; after
 * that, changes below 0.1 that last a full 2 seconds raise OnMovementStopped, play a laugh and
 * re-arm the start signal.
 */
using UnityEngine;

public class MainMenuPhysics : MonoBehaviour
{
    // change gravity on main menu

    private float _MinGravityForMovement = 0.7f;

    private float _MinGravityForStop = 0.1f;

    private float _TimeToStopMovement = 2f;

    private float _GravityX;

    private float _GravityY;

    private float _OriginalGravityY;

    /// <summary>
    /// Magnitude from the last tracked step; it is only updated while dormant wishes remain, so the
    /// first step after tracking resumes compares against an older value.
    /// </summary>
    private float _PreviousGravityMag;

    /// <summary>
    /// Seconds of continuous stillness since movement started; any step whose change exceeds
    /// _MinGravityForMovement sets it back to zero.
    /// </summary>
    private float _StopTimer;

    private bool _Stopped;

    private bool _Started;

    [SerializeField]
    private AudioClip _LaughterAfterMovement;

    public delegate void MovementStarted();

    public event MovementStarted OnMovementStarted;

    public delegate void MovementStopped();

    public event MovementStopped OnMovementStopped;

    public int NumDormantWishes { get; set; }

    private void Awake()
    {
        _OriginalGravityY = Physics2D.gravity.y;
        Physics2D.gravity = Vector2.zero;
    }

    private void OnDestroy()
    {
        Physics2D.gravity = new Vector2(0, _OriginalGravityY);
    }

    private void FixedUpdate()
    {
        _GravityX = Input.acceleration.x;
        _GravityY = Input.acceleration.y;
        // Input.acceleration is in units of g, so a phone held upright with y near -1 gives
        // gravity of about (0, -8).
        Physics2D.gravity = new Vector2(_GravityX * 8, _GravityY * 8);

        // Motion is tracked while at least one wish is still dormant.
        if (NumDormantWishes > 0)
        {
            float currentGravity = Physics2D.gravity.magnitude;

            Debug.Log("current gravity: " + currentGravity);
            Debug.Log("previous gravity: " + _PreviousGravityMag);
            Debug.Log("gravity diff: " + Mathf.Abs(currentGravity - _PreviousGravityMag));

            // Changes between 0.1 and 0.7 match neither branch, so they neither advance nor reset
            // the stop timer. With a 0.02-second fixed step, 100 consecutive still steps are
            // needed to reach 2 seconds.
            if (Mathf.Abs(currentGravity - _PreviousGravityMag) < _MinGravityForStop)
            {
                // Stillness counts only after a start event, and _Stopped blocks a second stop
                // until a new start clears it.
                if (!_Stopped && _Started)
                {
                    _StopTimer += Time.fixedDeltaTime;
                    Debug.Log("Timer: " + _StopTimer);

                    if (_StopTimer >= _TimeToStopMovement)
                    {
                        Debug.Log("Stop the movement!!!");

                        // stop movement true laugh
                        if (OnMovementStopped != null)
                        {
                            OnMovementStopped();
                        }
                        AudioManager.Instance.PlaySFX(_LaughterAfterMovement);

                        _Stopped = true;
                        _Started = false;
                    }
                }
            } else if (Mathf.Abs(currentGravity - _PreviousGravityMag) > _MinGravityForMovement)
            {
                // movement, reset the stopTimer
                _StopTimer = 0;

                if (!_Started)
                {
                    _Started = true;
                    _Stopped = false;

                    // start movement true vo
                    if (OnMovementStarted != null)
                    {
                        OnMovementStarted();
                    }
                }
            }

            _PreviousGravityMag = currentGravity;
        }
    }
}
