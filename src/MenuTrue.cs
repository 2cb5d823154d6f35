/*
 * Drives the menu character. Awake plays an intro voice line, and once that dialogue ends, Update
 * runs idle behaviour every frame: timed hints, random blinks, turning toward presses and toggling
 * the mouth. One static instance is kept and reached through Instance by other menu code. _Talking
 * blocks all per-frame behaviour and taps on the character; it is cleared by TalkingFinished or
 * through the Talking setter. _Dir selects which mouth object and mouth animator are driven, and
 * the animator states "TrueMenuFaceLeft" and "TrueMenuFaceRight" decide when a turn may begin.
 */
using UnityEngine;

public class MenuTrue : MonoBehaviour
{
    /// <summary>
    /// Each hint delay is drawn uniformly between 13 and 22 seconds, both at start and after every
    /// hint finishes.
    /// </summary>
    private const float MIN_HINT_TIME = 13f;

    private const float MAX_HINT_TIME = 22f;

    /// <summary>
    /// Blink intervals are redrawn between 4 and 6 seconds after every blink.
    /// </summary>
    private const float MIN_BLINK_TIME = 4f;

    private const float MAX_BLINK_TIME = 6f;

    /// <summary>
    /// Set by the first Awake; any later copy destroys its own GameObject and keeps this reference.
    /// </summary>
    private static MenuTrue _Instance = null;

    [SerializeField]
    private Animator _TrueAnim;

    [SerializeField]
    private GameObject _MouthLeft;

    [SerializeField]
    private Animator _MouthLeftAnim;

    [SerializeField]
    private GameObject _MouthRight;

    [SerializeField]
    private Animator _MouthRightAnim;

    [SerializeField]
    private AudioClip[] _TrueVoice;

    [SerializeField]
    private AudioClip[] _Giggles;

    /// <summary>
    /// Clip for the next hint: it starts as _TrueVoice[0] and becomes _TrueVoice[1] once a dormant
    /// wish activates, so _TrueVoice needs at least two entries.
    /// </summary>
    private AudioClip _HintClip;

    [SerializeField]
    private AudioClip _MenuMusic;

    private Timer _HintTimer;

    private bool _Turning;

    private bool _Talking;

    private Timer _BlinkTimer;

    private enum Facing
    {
        LEFT = 0,
        RIGHT = 1
    };

    private Facing _Dir;

    /// <summary>
    /// Set when a turn hides the mouth; CheckMouthCancel clears it and shows the mouth again once
    /// the turn animation is over, provided dialogue is still playing.
    /// </summary>
    private bool _TalkingCancelled;

    private static bool _MadeIntro = false;

    public static MenuTrue Instance
    {
        get
        {
            return _Instance;
        }
    }

    public bool Talking
    {
        get
        {
            return _Talking;
        }

        set
        {
            this._Talking = value;
        }
    }

    /// <summary>
    /// Shows or hides the mouth on the side _Dir faces; with other set, the opposite mouth gets the
    /// inverse state. Example: facing RIGHT, SetMouth(true, true) shows the right mouth and hides
    /// the left one.
    /// </summary>
    public void SetMouth(bool state, bool other = false)
    {
        switch (_Dir)
        {
            case Facing.LEFT:
                _MouthLeft.SetActive(state);
                if (other)
                {
                    _MouthRight.SetActive(!state);
                }
                break;
            case Facing.RIGHT:
                _MouthRight.SetActive(state);
                if (other)
                {
                    _MouthLeft.SetActive(!state);
                }
                break;
            default:
                _MouthLeft.SetActive(state);
                if (other)
                {
                    _MouthRight.SetActive(!state);
                }
                Debug.Log("SetMouth Broke in MenuTrue!");
                break;
        }
    }

    public void PauseAllTimers()
    {
        _HintTimer.Paused = true;
        _BlinkTimer.Paused = true;
    }

    public void ResetHintTimer()
    {
        _HintTimer.CurrentTime = 0;
    }

    /// <summary>
    /// Clears the opposite trigger before setting the new one, because an Animator trigger stays
    /// set until consumed and a stale one could fire after this call.
    /// </summary>
    public void SetMouthAnim(bool talk = true)
    {
        if(talk)
        {
            if (_Dir == Facing.LEFT)
            {
                _MouthLeftAnim.ResetTrigger("Wait");
                _MouthLeftAnim.SetTrigger("Talk");
            }
            else
            {
                _MouthRightAnim.ResetTrigger("Wait");
                _MouthRightAnim.SetTrigger("Talk");
            }
        } else
        {
            if (_Dir == Facing.LEFT)
            {
                _MouthLeftAnim.ResetTrigger("Talk");
                _MouthLeftAnim.SetTrigger("Wait");
            }
            else
            {
                _MouthRightAnim.ResetTrigger("Talk");
                _MouthRightAnim.SetTrigger("Wait");
            }
        }
    }

    // Use this for initialization
    void Awake ()
    {
        // A duplicate instance removes its whole GameObject and returns before creating timers,
        // starting music or subscribing to events.
        if (_Instance != null && _Instance != this)
        {
            Destroy(this.gameObject);
            return;
        } else
        {
            _Instance = this;
        }

        _HintTimer = new Timer(Random.Range(MIN_HINT_TIME, MAX_HINT_TIME));
        _HintClip = _TrueVoice[0];

        AudioManager.Instance.PlayMusic(_MenuMusic, true);

        if (!_MadeIntro)
        {
            _MadeIntro = true;
        }

        // Update does nothing until the intro dialogue's callback, TalkingFinished, clears this
        // flag.
        _Talking = true;
        _Dir = Facing.RIGHT;
        _TalkingCancelled = false;
        _Turning = false;

        // Music goes to 0.4 while the voice plays; TalkingFinished and the hint callback raise it
        // back to 1.
        AudioManager.Instance.FadeAudio(0.4f);
        AudioManager.Instance.QueueDialogue
        (
            new AudioClip[]
            {
                _TrueVoice[0],
            }
        );
        AudioManager.Instance.StartDialogue(TalkingFinished);

        // Because _Dir was just set to RIGHT, this shows the right mouth and hides the left one.
        SetMouth(true, true);
        SetMouthAnim(true);

        // Subscribes to a static event; OnDestroy removes the handler.
        DormantWish.Activated += Activity;

        _BlinkTimer = new Timer(Random.Range(MIN_BLINK_TIME, MAX_BLINK_TIME));
    }

    void OnDestroy()
    {
        DormantWish.Activated -= Activity;
    }

    // Update is called once per frame
    void Update ()
    {
        if (!_Talking)
        {
            TrueHintControl();
            TrueFaceDirection();
            TrueBlinkControl();
            CheckMouthCancel();
            CheckTuring();
        }
    }

    /// <summary>
    /// Unity calls this when a click lands on the character's collider. A turn starts only while
    /// the animator rests in the face state for the current direction, so taps during a turn are
    /// ignored; passing giggle cuts the current dialogue and plays a random giggle.
    /// </summary>
    void OnMouseDown()
    {
        if(!_Talking)
        {
            if(_Dir == Facing.LEFT)
            {
                if (_TrueAnim.GetCurrentAnimatorStateInfo(0).IsName("TrueMenuFaceLeft"))
                {
                    // play silly sound and face her
                    TurnTrue(Facing.RIGHT, true);
                }
            } else if (_Dir == Facing.RIGHT)
            {
                if (_TrueAnim.GetCurrentAnimatorStateInfo(0).IsName("TrueMenuFaceRight"))
                {
                    // play silly sound and face her
                    TurnTrue(Facing.LEFT, true);
                }
            }
        }
    }

    private void TalkingFinished()
    {
        SetMouthAnim(false);
        AudioManager.Instance.FadeAudio(1f);
        _Talking = false;
    }

    private void Activity()
    {
        _HintTimer.CurrentTime = 0;
        _HintClip = _TrueVoice[1];
    }

    private void TrueHintControl()
    {
        // When the countdown expires, the timer is paused for the length of the hint, and the
        // dialogue callback unpauses it and draws a new random length.
        if(_HintTimer.CheckTime(Time.deltaTime))
        {
            _HintTimer.TogglePause();
            AudioManager.Instance.QueueDialogue
            (
                new AudioClip[]
                {
                    _HintClip
                }
            );
            AudioManager.Instance.FadeAudio(0.4f);
            SetMouth(true, true);
            SetMouthAnim(true);
            AudioManager.Instance.StartDialogue(() =>
             {
                 _HintTimer.TogglePause();
                 _HintTimer.MaxTime = Random.Range(MIN_HINT_TIME, MAX_HINT_TIME);
                 AudioManager.Instance.FadeAudio(1f);
                 SetMouthAnim(false);
             });
        }
    }

    private void TrueBlinkControl()
    {
        if(_BlinkTimer.CheckTime(Time.deltaTime))
        {
            _TrueAnim.SetTrigger("Blink");
            _BlinkTimer.MaxTime = Random.Range(MIN_BLINK_TIME, MAX_BLINK_TIME);
        }
    }

    private void CheckTuring()
    {
        // Once the turn animation settles, the mouth on the new side is shown and set to its
        // waiting animation.
        if (!CheckAnimPlaying() && _Turning)
        {
            _Turning = false;
            SetMouth(true, false);
            SetMouthAnim(false);
        }
    }

    /// <summary>
    /// Fires on a click and on every frame a touch is held. It turns the character toward presses
    /// at least 170 screen pixels from her position. Example: with the character at screen (400,
    /// 300) and a press at (700, 300), the distance is 300 and p.x is greater than t.x, so she
    /// turns right if she is in the face-left state.
    /// </summary>
    private void TrueFaceDirection()
    {
        if (Input.GetMouseButtonDown(0) || Input.touchCount > 0)
        {
            Camera cam = Camera.main;
            Vector3 p = Input.mousePosition;
            Vector3 t = transform.position;
            t = cam.WorldToScreenPoint(t);
            float maxSenseDist = 170f;
            float dist = Vector2.Distance(p, t);

            if (dist >= maxSenseDist)
            {
                if (p.x > t.x)
                {
                    if (_TrueAnim.GetCurrentAnimatorStateInfo(0).IsName("TrueMenuFaceLeft"))
                    {
                        TurnTrue(Facing.RIGHT);
                    }
                }
                else if (p.x < t.x)
                {
                    if (_TrueAnim.GetCurrentAnimatorStateInfo(0).IsName("TrueMenuFaceRight"))
                    {
                        TurnTrue(Facing.LEFT);
                    }
                }
            }
        }
    }

    private void TurnTrue(Facing dir, bool giggle = false)
    {
        // Ignored when already facing dir. The mouth is hidden before _Dir changes, so the old
        // side's mouth goes dark, and _Turning lets CheckTuring restore the new side afterward.
        if (_Dir != dir)
        {
            SetMouth(false);
            _TalkingCancelled = true;
            _Dir = dir;
            _TrueAnim.SetTrigger("Turn");
            _Turning = true;

            if(giggle)
            {
                AudioManager.Instance.KillDialogue();
                AudioManager.Instance.PlayRandomSFX(_Giggles);
            }
        }
    }

    /// <summary>
    /// Returns true while the turn toward _Dir is unfinished. Example: after turning to LEFT, it is
    /// true in TrueMenuFaceRight or TrueMenuTurnLeft and false once TrueMenuFaceLeft is reached.
    /// </summary>
    private bool CheckAnimPlaying()
    {
        bool isPlaying;

        switch (_Dir)
        {
            case Facing.LEFT:
                isPlaying = _TrueAnim.GetCurrentAnimatorStateInfo(0).IsName("TrueMenuFaceRight") || _TrueAnim.GetCurrentAnimatorStateInfo(0).IsName("TrueMenuTurnLeft");
                break;
            case Facing.RIGHT:
                isPlaying = _TrueAnim.GetCurrentAnimatorStateInfo(0).IsName("TrueMenuTurnRight") || _TrueAnim.GetCurrentAnimatorStateInfo(0).IsName("TrueMenuFaceLeft");
                break;
            default:
                Debug.Log("CheckAnimPlaying int MenuTrue broke!");
                isPlaying = false;
                break;
        }

        return isPlaying;
    }

    private void CheckMouthCancel()
    {
        if(_TalkingCancelled)
        {
            if(!CheckAnimPlaying())
            {
                // If no dialogue is playing, the flag stays set and this check repeats every
                // frame.
                if (AudioManager.Instance.DialogueIsPlaying())
                {
                    _TalkingCancelled = false;
                    SetMouth(true);
                }
            }
        }
    }
}
