/*
 * Animates a character that walks in and out beside the stack. StartMoveIn activates it, waits
 * until TopHUD is not paused, then fires the WalkIn animator trigger and a delayed enter sound.
 * FinishedWalkIn and FinishedWalkOut raise the walked-in and walked-out events. The walk-out
 * handler also hides the character and restores its start position, scale and lowered eyes. Jump
 * and WalkOut move the transform directly in small timed steps, holding still while paused.
 * ChangeEyeLevel picks one of three eye sprites by sort order.
 */
using System.Collections.Generic;
using MovementEffects;
using UnityEngine;
using UnityEngine.SceneManagement;

public class TipTopCharacter : MonoBehaviour
{
    public enum EyeLevel
    {
        DOWN,
        MID,
        UP
    }

    public delegate void WalkedIn();
    public event WalkedIn OnWalkedIn;

    public delegate void WalkedOut();
    public event WalkedOut OnWalkedOut;

    [SerializeField] Transform _StopSpot;
    [SerializeField] SpriteRenderer _Sprite;
    [SerializeField] Transform _Top;
    /// <summary>
    /// World y of the _Top marker transform.
    /// </summary>
    public float Top { get { return _Top.position.y; } }

    /// <summary>
    /// Sprite height times the sprite child's y scale; the root's scale is not included.
    /// </summary>
    public float Height { get { return _Sprite.sprite.bounds.size.y * _Sprite.transform.localScale.y; } }

    private Vector3 _OriginalScale;
    private Vector3 _StartPos;

    [SerializeField] bool _UsingSeparateEyeHeights = false;
    [SerializeField] SpriteRenderer _DownEyes = null;
    [SerializeField] SpriteRenderer _MidEyes = null;
    [SerializeField] SpriteRenderer _UpEyes = null;

    /// <summary>
    /// Unchosen eye sprites get this order and the chosen one gets 0, so the chosen set draws in
    /// front.
    /// </summary>
    private int _SortOrderForUnseenEyes = -1;

    private Animator _Animator = null;

    private void Awake()
    {
        // Recorded as the ground line for jumps and the stopping x for walking out.
        _StartPos = transform.position;
        _Animator = GetComponent<Animator>();
        _OriginalScale = transform.localScale;

        ChangeEyeLevel(EyeLevel.DOWN);
    }

    public void StartMoveIn()
    {
        gameObject.SetActive(true);
        Timing.RunCoroutine(WalkIn());
    }

    IEnumerator<float> WalkIn()
    {
        // Checked once per frame, so the walk starts on the first unpaused frame.
        while (TopHUD.IsPaused)
        {
            yield return 0.0f;
        }

        _Animator.SetTrigger("WalkIn");
        AudioManager.Instance.PlaySFXDelay(_EnterSFX, _EnterSFXDelay);
    }

    void FinishedWalkIn()
    {
        Debug.Log("I walked in");
        if (OnWalkedIn != null)
        {
            OnWalkedIn();
        }
    }

    /// <summary>
    /// Starts the exit sound on its delay and fires the ReachedHeight animator trigger.
    /// </summary>
    public void JumpAndWalkOut()
    {
        AudioManager.Instance.PlaySFXDelay(_ExitSFX, _ExitSFXDelay);
        _Animator.SetTrigger("ReachedHeight");
    }

    /// <summary>
    /// Rises 0.5 / 3, about 0.167 per step, every 0.01 s until it is 0.5 above the start height,
    /// then snaps there. It then falls 0.25 per step and snaps back to the start. With doubleJump
    /// it jumps once more before walking out.
    /// </summary>
    IEnumerator<float> Jump(bool doubleJump)
    {
        float jumpAddition = 0.5f;
        float jumpHeight = _StartPos.y + jumpAddition;

        while (transform.position.y < jumpHeight)
        {
            while (TopHUD.IsPaused)
            {
                yield return 0.0f;
            }

            transform.Translate(0.0f, jumpAddition / 3.0f, 0.0f);

            yield return Timing.WaitForSeconds(0.01f);
        }

        transform.position = new Vector3(transform.position.x, jumpHeight, transform.position.z);

        while (transform.position.y > _StartPos.y)
        {
            while (TopHUD.IsPaused)
            {
                yield return 0.0f;
            }

            transform.Translate(0.0f, -jumpAddition / 2.0f, 0.0f);

            yield return Timing.WaitForSeconds(0.01f);
        }

        transform.position = new Vector3(transform.position.x, _StartPos.y, transform.position.z);

        if (doubleJump)
        {
            Timing.RunCoroutine(Jump(false));
        }
        else
        {
            Timing.RunCoroutine(WalkOut());
        }
    }

    /// <summary>
    /// Negates the x scale to face the other way, then steps 0.05 along the local x axis every 0.01
    /// s until x reaches the start x. It raises OnWalkedOut and hides the character, leaving the
    /// position and flipped scale as they are.
    /// </summary>
    IEnumerator<float> WalkOut()
    {
        Vector3 newSize = transform.localScale;
        newSize.x *= -1.0f;
        transform.localScale = newSize;

        while (transform.position.x > _StartPos.x)
        {
            while (TopHUD.IsPaused)
            {
                yield return 0.0f;
            }

            transform.Translate(-0.05f, 0.0f, 0.0f);

            yield return Timing.WaitForSeconds(0.01f);
        }

        if (OnWalkedOut != null)
        {
            OnWalkedOut();
        }

        gameObject.SetActive(false);
    }

    void FinishedWalkOut()
    {
        if(OnWalkedOut != null)
        {
            OnWalkedOut();
        }

        gameObject.SetActive(false);
        transform.position = _StartPos;
        transform.localScale = _OriginalScale;

        ChangeEyeLevel(EyeLevel.DOWN);
    }

    public void ChangeEyeLevel(EyeLevel level)
    {
        // Does nothing unless separate eye heights are enabled; the default case matches DOWN.
        if (_UsingSeparateEyeHeights)
        {
            switch (level)
            {
                case EyeLevel.DOWN:
                    _DownEyes.sortingOrder = 0;
                    _MidEyes.sortingOrder = _SortOrderForUnseenEyes;
                    _UpEyes.sortingOrder = _SortOrderForUnseenEyes;
                    break;
                case EyeLevel.MID:
                    _DownEyes.sortingOrder = _SortOrderForUnseenEyes;
                    _MidEyes.sortingOrder = 0;
                    _UpEyes.sortingOrder = _SortOrderForUnseenEyes;
                    break;
                case EyeLevel.UP:
                    _DownEyes.sortingOrder = _SortOrderForUnseenEyes;
                    _MidEyes.sortingOrder = _SortOrderForUnseenEyes;
                    _UpEyes.sortingOrder = 0;
                    break;
                default:
                    _DownEyes.sortingOrder = 0;
                    _MidEyes.sortingOrder = _SortOrderForUnseenEyes;
                    _UpEyes.sortingOrder = _SortOrderForUnseenEyes;
                    break;
            }
        }
    }

    public AudioClip IdleSFX { get { return _IdleSFX; } }

    [SerializeField] float _EnterSFXDelay;
    [SerializeField] float _ExitSFXDelay;

    [Header("SFX")]

    [SerializeField] AudioClip _EnterSFX;
    [SerializeField] AudioClip _ExitSFX;
    [SerializeField] AudioClip _IdleSFX;
}
