/*
 * Waits until a stacked, stable piece that is not being dragged has stayed in this trigger for
 * half a second, then raises OnWasReached and puts its body to sleep until Reset. Entering starts
 * the timer; leaving the trigger or the piece turning unstable cancels it.
 */
using UnityEngine;
using MovementEffects;

public class TipTopHeightCheck : MonoBehaviour
{
    private bool _WasReached;
    private bool _IsTiming;
    private Rigidbody2D _Body;
    private Collider2D _ColliderToCheck;
    private float _CheckTime;
    private float _TotalCheckTime = 0.5f;
    private TipTop _CollidingTiptop;
    [SerializeField]
    private GameObject _DottedLine;

    public delegate void WasReached();
    public event WasReached OnWasReached;

    private void Awake()
    {
        _Body = GetComponent<Rigidbody2D>();
        _DottedLine.SetActive(false);
    }

    private void OnTriggerStay2D(Collider2D other)
    {
        // Only one piece is timed at a time, and _WasReached blocks further checks until Reset.
        if (!_WasReached && !_IsTiming && other.CompareTag("TipTopHeightCheckCollider"))
        {
            TipTop tipTop = other.GetComponentInParent<TipTop>();
            if (tipTop != null && tipTop.IsStacked && !tipTop.IsDragging && tipTop.IsStable)
            {
                tipTop.PlayReachedEffect();
                _CheckTime = 0;
                _IsTiming = true;
                _ColliderToCheck = other;
                _CollidingTiptop = tipTop;
            }
        }
    }

    private void OnTriggerExit2D(Collider2D other)
    {
        // Only the collider being timed cancels the check; other pieces leaving are ignored.
        if (!_WasReached && _ColliderToCheck == other)
        {
            _ColliderToCheck = null;
            _IsTiming = false;
            _CheckTime = 0;
        }
    }

    private void Update()
    {
        if (_IsTiming && !TopHUD.IsPaused)
        {
            _CheckTime += Time.deltaTime;
            // The piece has to stay in the trigger, stable, for the whole check time.
            if(_CheckTime >= _TotalCheckTime)
            {
                _WasReached = true;
                _Body.Sleep();
                if(OnWasReached != null)
                {
                    OnWasReached.Invoke();
                }
                _CheckTime = 0;
                _IsTiming = false;
                _ColliderToCheck = null;
                _DottedLine.SetActive(false);
            }

            // Runs after the success check, so a piece that completes its time in the same frame
            // it turns unstable still counts.
            if(_CollidingTiptop != null && !_CollidingTiptop.IsStable)
            {
                _CheckTime = 0;
                _IsTiming = false;
                _ColliderToCheck = null;
                _CollidingTiptop = null;
            }
        }
    }

    /// <summary>
    /// Clears state and wakes the body, but only turns the line on; a successful reach is what
    /// hides it.
    /// </summary>
    public void Reset(bool showLine)
    {
        _WasReached = false;
        _Body.WakeUp();
        _ColliderToCheck = null;
        _IsTiming = false;
        _CheckTime = 0;
        if (showLine)
        {
            _DottedLine.SetActive(true);
        }
    }
}
