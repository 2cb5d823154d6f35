/*
 * Drives a character whose bolts fire a beam that grows or shrinks a snack one size step at a
 * time. A tap on the lower part of the character, caught by OnMouseDown, lets the next idle Update
 * call ChangeSize. A tap higher up, or a left or right swipe, turns the bolts half a turn, which
 * flips the size direction and the bolt colour. ShootBeam ties the shot effects together: a short
 * hop that pauses the looping idle bob, sound, vibration, an animator trigger, the reusable flare
 * pulse, particles and a brief zap face. A state flag set to ROTATE, while the bolts turn or the
 * tutorial plays, makes Update and OnMouseDown ignore input until it returns to IDLE.
 */
using UnityEngine;
using DG.Tweening;

public class SyzerCharacter : MonoBehaviour
{
    [SerializeField]
    private ParticleSystem _GroundPart;

    [SerializeField]
    private SpriteRenderer _TipFlare;

    [SerializeField]
    private Animator _BeamAnim;

    [SerializeField]
    private GenericWishFace _SyzerFace;

    public GenericWishFace SyzerFace
    {
        get { return _SyzerFace; }
    }

    //Face states
    bool _EyesClosed;

    [SerializeField]
    private GameObject _Snack;

    [SerializeField]
    private SyzerSnack _SnackScript;

	void Awake ()
    {
        _EyesClosed = false;
        _ShootAnimPlaying = false;
        _CanChangeSize = false;

        // OnSwiped only records the swipe type, and Update consumes it through CheckSwipe, so
        // swipes are acted on in the game loop rather than inside the event.
        SwipeGesture.OnSwiped += OnSwiped;
        _SwipeType = SwipeGesture.SwipeType.NONE;

        // Builds the flare sequence once, paused and kept alive, so every ShootBeam can restart it
        // instead of creating a new one.
        SetUpPulsingFlare();
	}

    void OnDestroy()
    {
        // The event is static and holds a reference to this handler, so it must be removed or it
        // would keep calling this component after destruction.
        SwipeGesture.OnSwiped -= OnSwiped;
        // The idle bob loops forever and the flare is never auto-killed, so both are killed here.
        _IdleMoveSeq.Kill();
        _FlarePulseSeq.Kill();
    }

    private enum SyzerState
    {
        IDLE,
        ROTATE
    }

    /// <summary>
    /// Returns to IDLE with the default face; the game manager's reset and the end of
    /// ZapTutorialSnack both go through here. Bolt rotation, colour and size direction are left as
    /// they are.
    /// </summary>
    public void Reset()
    {
        _SyzerFace.Activate();

        _State = SyzerState.IDLE;

        DefaultFace();

        _EyesClosed = false;
    }

    /// <summary>
    /// Plays a scripted demo as one DOTween sequence: the bolts swing to -90 degrees and fire blue,
    /// the snack grows to its big scale, the bolts swing to 90 and fire red, the snack shrinks to
    /// its small scale, then the bolts return to their starting angle. State stays ROTATE
    /// throughout, so player input is ignored until the last step calls Reset, restores the saved
    /// colour and activates the snack.
    /// </summary>
    public void ZapTutorialSnack()
    {
        Sequence tutorialSeq = DOTween.Sequence();

        _State = SyzerState.ROTATE;

        Vector3 newRot = _SyzerBolts.eulerAngles;


        BoltColor oriColor = _BoltColor;


        float burnInTime = 0.6f;
        float newPosTime = 1f;


        float snackMaxTime = SyzerGameManager.Instance.SnackScript.SnackScaleTime;
        float snackDelayTime = SyzerGameManager.Instance.SnackScript.SnackScaleDealyTime;

        float snackSmall = _SnackScript.CurrentSnackSmall;
        float snackBig = _SnackScript.CurrentSnackBig;


        // ShootBeam reads _BoltColor when its callback fires, so the colour is set before each
        // swing: blue here for the first shot, then red set by the grow step for the second.
        _BoltColor = BoltColor.BLUE;
        Vector3 rot3 = _SyzerBolts.eulerAngles;
        rot3.z = -90;

        tutorialSeq.Append(_SyzerBolts.DORotate(rot3, burnInTime).SetEase(Ease.OutBack).OnComplete(() =>
        {
            ShootBeam();
        }));

        //set snack to big size
        Vector3 snackScale = _Snack.transform.localScale;
        snackScale.x = snackBig;
        snackScale.y = snackBig;

        // SetDelay holds this tween inside the sequence, so the snack starts growing
        // snackDelayTime after the shot, and the next swing waits until the growth ends.
        tutorialSeq.Append(_Snack.transform.DOScale(snackScale, snackMaxTime).SetDelay(snackDelayTime).SetEase(Ease.OutSine).OnComplete(() =>
        {
            _SyzerFace.EyeTransition("Neutral");

            _BoltColor = BoltColor.RED;
        }));

        rot3.z = 90;


        tutorialSeq.Append(_SyzerBolts.DORotate(rot3, burnInTime).SetEase(Ease.OutBack).OnComplete(() =>
        {
            ShootBeam();
        }));

        //set snack to small size
        snackScale.x = snackSmall;
        snackScale.y = snackSmall;

        tutorialSeq.Append(_Snack.transform.DOScale(snackScale, snackMaxTime).SetDelay(snackDelayTime).SetEase(Ease.OutSine).OnComplete(() =>
         {
             _SyzerFace.EyeTransition("Neutral");

             _BoltColor = BoltColor.BLUE;
         }));



        // newRot was captured before any step ran, so the bolts end at the angle the tutorial
        // found them in.
        tutorialSeq.Append(_SyzerBolts.DORotate(newRot, newPosTime).SetEase(Ease.OutBack).OnComplete(() =>
        {
            Reset();

            _BoltColor = oriColor;

            SyzerGameManager.Instance.SnackScript.SetActive();
        }));


    }

	// Use this for initialization
	void Start () 
    {
        Reset();

        // Starting at +1 means the first tapped shot grows the snack, for example from size 1 to
        // 2.
        _SizeDir = 1;
        _BoltColor = BoltColor.BLUE;

        SetPartSysColors();

        _PrevBoltPos = _SyzerBolts.eulerAngles;

        // The bob is built from the current position, so it oscillates around where the character
        // sits at Start.
        InitIdleMove();
	}

    /// <summary>
    /// Largest snack size; ChangeSize keeps sizes between 1 and this value.
    /// </summary>
    const int MAX_SIZE = 3;

    private SyzerState _State;
    
	void Update () 
    {
        // ShootBeam sets this flag, so the zap face is requested on the shot and the default face
        // on the following Update frame.
        if (_EyesClosed)
        {
            DefaultFace();
            _EyesClosed = false;
        }

        ControlFlare();

        if (!SyzerGameManager.Instance.Paused)
        {
            switch (_State)
            {
                case SyzerState.IDLE:
                    // Copies the snack's size every idle frame so ChangeSize steps from the
                    // snack's current value.
                    _SizeSet = _SnackScript.Size;

                    // CheckSwipe returns false on a frame where a swipe turned the bolts; a
                    // pending tap then waits, because _CanChangeSize stays set until the state is
                    // IDLE again.
                    if (CheckSwipe())
                    {                        

                        if (_CanChangeSize)
                        {
                            ChangeSize();
                        }
                    }
                    break;

                case SyzerState.ROTATE:
                    break;
            }
        }
	}

    private Color _PartRed = new Color(1, 0, 0, 1);
    private Color _PartBlue = new Color(0, 0.3f, 1, 1);

    private Color _TipBlue = new Color(0.28f, 0.47f, 1, 1);
    private Color _TipRed = new Color(1, 0.14f, 0.14f);


    private enum BoltColor
    {
        BLUE,
        RED
    }

    /// <summary>
    /// Working copy of the snack's Size, overwritten from the snack every IDLE frame and written
    /// back after each successful shot.
    /// </summary>
    [SerializeField]
    private int _SizeSet;
    /// <summary>
    /// Size step applied by the next shot, +1 or -1, negated on every bolt rotation.
    /// </summary>
    private int _SizeDir;
    private Sequence _IdleMoveSeq;
    /// <summary>
    /// True from the start of the hop in MoveSyzerBeam until its sequence completes; a shot in
    /// between skips the hop.
    /// </summary>
    private bool _ShootAnimPlaying;
    [SerializeField]
    private Transform _SyzerBolts;
    private Vector3 _PrevBoltPos;

    [SerializeField]
    private BoltColor _BoltColor;


    /// <summary>
    /// Splits a tap by height: mousePosY is the tap's world y minus the character's y, and the
    /// threshold is 1.5 - 3.3 = -1.8. A tap 0.5 above the character gives 0.5 &gt; -1.8 and turns
    /// the bolts; a tap 2 below gives -2 and arms a size change for Update.
    /// </summary>
    private void OnMouseDown()
    {//swipe or tap bolts
        if (!SyzerGameManager.Instance.Paused)
        {
            switch (_State)
            {
                case SyzerState.IDLE:
                    if (_SnackScript.IsActive)
                    {
                        //rotate bolts
                        float mousePosY = Camera.main.ScreenToWorldPoint(Input.mousePosition).y - transform.position.y;
                        // The y offset and boltsBox are both relative to the character, so the
                        // split point between "rotate" and "zap" moves with the character's height.
                        float boltsBox = 1.5f;

                        Debug.Log(mousePosY + " > " + boltsBox);

                        // Set on every accepted tap so the next pending swipe is discarded in
                        // CheckSwipe instead of turning the bolts.
                        _BlockSwipe = true;

                            if (mousePosY > boltsBox - 3.3f)
                            {
                                RotateBolts();
                            }
                            else
                            {
                                _CanChangeSize = true;
                            }

                    }

                    break;

                case SyzerState.ROTATE:
                    break;
            }
        }
    }

    private bool _CanChangeSize;
    /// <summary>
    /// Acts only when no beam animation is playing; otherwise _CanChangeSize stays set and the tap
    /// is retried on later frames. Sizes stay within 1 to MAX_SIZE: with size 3 and direction +1, 4
    /// is out of range, so no shot fires and the bolts turn instead, making the direction -1 for
    /// the next tap. With size 2 and direction +1 it fires and writes 3 to the snack.
    /// </summary>
    private void ChangeSize()
    {
        if (!IsBeamAnimPlaying())
        {
            _CanChangeSize = false;
            //only chance the size of all is okay
            if (_SizeSet + _SizeDir > MAX_SIZE || _SizeSet + _SizeDir <= 0)
            {
                //else rotate back
                RotateBolts();
            }
            else
            {
                ShootBeam();

                _SizeSet += _SizeDir;
                _SnackScript.Size = _SizeSet;
                _SnackScript.SetSnackScale();
            }
        }
    }

    /// <summary>
    /// Tap-driven half turn: negates the size direction, locks input with ROTATE, and swaps the
    /// colour only when the 0.8 second rotation completes. Does nothing while a beam animation
    /// plays.
    /// </summary>
    private void RotateBolts()
    {
        if (!IsBeamAnimPlaying())
        {
            _SizeDir *= -1;

            _State = SyzerState.ROTATE;

            Vector3 rot = _SyzerBolts.eulerAngles;
            
            rot.z += 180;

            _SyzerBolts.DORotate(rot, 0.8f).SetEase(Ease.OutBack).OnComplete(() =>
            {
                BeamColorControl();

                SetStateIdle();
            });
        }
    }

    private bool _BlockSwipe;
    private SwipeGesture.SwipeType _SwipeType;

    private Sequence _FlarePulseSeq;

    /// <summary>
    /// Swipe-driven half turn in the swipe's direction. The first tween goes one degree past 180
    /// and a 0.01 second tween settles on exactly 180 from the start angle; the unknown-type branch
    /// stops one degree short instead. Unlike the tap version, the colour swaps as soon as the turn
    /// begins, and IDLE returns only when the settling tween ends.
    /// </summary>
    private void RotateBolts(SwipeGesture.SwipeType swipe)
    {
        if (!IsBeamAnimPlaying())
        {
            _SizeDir *= -1;

            _State = SyzerState.ROTATE;

            Vector3 rot = _SyzerBolts.eulerAngles;

            Vector3 realRot = _SyzerBolts.eulerAngles;

            Sequence seqRotate = DOTween.Sequence();

            switch (swipe)
            {
                case SwipeGesture.SwipeType.LTR:
                    realRot.z += 181;
                    rot.z += 180;
                    break;

                case SwipeGesture.SwipeType.RTL:
                    realRot.z -= 181;
                    rot.z -= 180;
                    break;

                default:
                    realRot.z += 179;
                    rot.z += 180;
                    Debug.Log("RotateBolts with SwipeGestures broke!");
                    break;
            }

            seqRotate.Append(_SyzerBolts.DORotate(realRot, 0.8f).SetEase(Ease.OutBack));

            seqRotate.Append(_SyzerBolts.DORotate(rot, 0.01f).SetEase(Ease.Linear).OnComplete(SetStateIdle));

            BeamColorControl();
        }
    }

    /// <summary>
    /// Toggles between the two colours; the ground particles are stopped here and play again only
    /// on the next ShootBeam, in the new colour.
    /// </summary>
    private void BeamColorControl()
    {
        _BoltColor = (_BoltColor == BoltColor.BLUE) ? BoltColor.RED : BoltColor.BLUE;

        StopPartSystems();

        SetPartSysColors();
    }

    private void SetStateIdle()
    {
        _State = SyzerState.IDLE;
        _PrevBoltPos = _SyzerBolts.eulerAngles;
    }    

    /// <summary>
    /// Endless bob: up 0.04, back, down 0.04, back, each leg 1 second, so one loop takes 4 seconds.
    /// Each leg targets fixed world y values taken here.
    /// </summary>
    private void InitIdleMove()
    {
        float amount = 0.04f;

        float idleMinY = transform.position.y - amount;
        float idleMaxY = transform.position.y + amount;

        float maxTime = 1;

        float oriPosY = transform.position.y;

        Ease outSine = Ease.OutSine;
        Ease linear = Ease.Linear;

        _IdleMoveSeq = DOTween.Sequence();

        _IdleMoveSeq.SetLoops(-1);

        _IdleMoveSeq.Append(transform.DOMoveY(idleMaxY, maxTime).SetEase(outSine));

        _IdleMoveSeq.Append(transform.DOMoveY(oriPosY, maxTime).SetEase(linear));

        _IdleMoveSeq.Append(transform.DOMoveY(idleMinY, maxTime).SetEase(outSine));

        _IdleMoveSeq.Append(transform.DOMoveY(oriPosY, maxTime).SetEase(linear));
    }

    /// <summary>
    /// Recoil hop for a shot: pauses the idle bob, rises 0.25 in 0.3 seconds, holds 0.2 seconds,
    /// then returns in 0.1 seconds to the position captured here. The _ShootAnimPlaying guard keeps
    /// a second hop from capturing a raised position as its return point.
    /// </summary>
    private void MoveSyzerBeam()
    {
        if (!_ShootAnimPlaying)
        {
            _BlockSwipe = true;
            _ShootAnimPlaying = true;

            //stop looping idle
            _IdleMoveSeq.Pause();

            Vector3 oriPos = transform.position;

            float amount = 0.25f;

            float maxPosY = oriPos.y + amount;

            float maxTime = 0.3f;


            Ease outBack = Ease.OutBack;

            Sequence seqBolt = DOTween.Sequence();

            seqBolt.Append(transform.DOMoveY(maxPosY, maxTime).SetEase(outBack));

            float returnTime = 0.1f;
            float delayTime = 0.2f;
            Ease outSine = Ease.OutSine;

            // OnComplete is attached to the whole sequence, so the idle bob and swipes resume only
            // after the return move ends.
            seqBolt.Append(transform.DOMove(oriPos, returnTime).SetEase(outSine).SetDelay(delayTime)).OnComplete(() =>
            {
                _ShootAnimPlaying = false;

                //Start idle again
                _IdleMoveSeq.Play();

                _BlockSwipe = false;
            });

            seqBolt.Play();
        }
    }

    private void OnSwiped(SwipeGesture.Swipe swipe, SwipeGesture.SwipeType type)
    {//This condition is to avoid detecting the swipe when it started on the UI, pause and restart button messes up
        if (swipe.startPos.y >= 0 && swipe.endPos.y >= 0)
        {
            // A later swipe before the next Update overwrites an earlier one, so only the last
            // type is handled.
            _SwipeType = type;
        }
    }

    /// <summary>
    /// Consumes at most one pending swipe per call and always clears it. Returns false only when a
    /// swipe was handled or had an unknown type; a swipe swallowed by _BlockSwipe, or no swipe at
    /// all, returns true so a tap's size change can go ahead in the same frame.
    /// </summary>
    private bool CheckSwipe()
    {
        bool canSwipe = true;

        if (_SwipeType != SwipeGesture.SwipeType.NONE)
        {
            if(_BlockSwipe)
            {//avoid swiping immediately after tapping the snack
                _BlockSwipe = false;
            }
            else
            {
                switch (_SwipeType)
                {
                    case SwipeGesture.SwipeType.LTR:
                        RotateBolts(SwipeGesture.SwipeType.LTR);
                        canSwipe = false;
                        break;

                    case SwipeGesture.SwipeType.RTL:
                        RotateBolts(SwipeGesture.SwipeType.RTL);
                        canSwipe = false;
                        break;

                    default:
                        Debug.Log("SyzerCharacter CheckSwipe broke!");
                        canSwipe = false;
                        break;
                }
            }           

            _SwipeType = SwipeGesture.SwipeType.NONE;
        }

        return canSwipe;
    }

    private void PlayPartSystems()
    {
        _GroundPart.Play();
    }

    private void StopPartSystems()
    {
        _GroundPart.Stop();
    }

    /// <summary>
    /// Applies the current colour to the particles' start colour and the flare tint; any value
    /// other than BLUE falls back to red.
    /// </summary>
    private void SetPartSysColors()
    {
        Color partColor;
        Color flareColor;

        switch (_BoltColor)
        {
            case BoltColor.RED:
                partColor = _PartRed;
                flareColor = _TipRed;
                break;

            case BoltColor.BLUE:
                partColor = _PartBlue;
                flareColor = _TipBlue;
                break;

            default:
                partColor = _PartRed;
                flareColor = _TipRed;
                break;
        }

        ParticleSystem.MainModule main = _GroundPart.main;

        main.startColor = new ParticleSystem.MinMaxGradient(partColor);

        _TipFlare.color = flareColor;
    }

    /// <summary>
    /// The flare stays hidden at zero scale until ShootBeam restarts the sequence: four pulses
    /// between 0.8 times and full size, then a shrink back to zero, nine 0.15 second steps or 1.35
    /// seconds in all. AutoKill is off so the finished sequence can be restarted.
    /// </summary>
    private void SetUpPulsingFlare()
    {
        Vector3 ogScale = _TipFlare.transform.localScale;

        //Set scale to zero
        Vector3 scale = ogScale;
        scale.x = 0;
        scale.y = 0;

        _TipFlare.transform.localScale = scale;

        Vector3 highScale = ogScale;
        highScale.x *= 0.8f;
        highScale.y *= 0.8f;


        float pulseTime = 0.15f;

        int pulseTimes = 4;

        Ease outSine = Ease.OutSine;
        Ease linear = Ease.Linear;

        _FlarePulseSeq = DOTween.Sequence();

        _FlarePulseSeq.SetAutoKill(false);

        _FlarePulseSeq.Pause();

        for(int i = 0; i < pulseTimes; ++i)
        {
            _FlarePulseSeq.Append(_TipFlare.transform.DOScale(highScale, pulseTime).SetEase(outSine));
            _FlarePulseSeq.Append(_TipFlare.transform.DOScale(ogScale, pulseTime).SetEase(linear));
        }

        _FlarePulseSeq.Append(_TipFlare.transform.DOScale(scale, pulseTime).SetEase(outSine));
    }

    /// <summary>
    /// Fires one shot in the current colour. Stopping the clip before playing it restarts the sound
    /// on rapid shots, and the animator trigger is skipped when layer 0 is already in that colour's
    /// beam state.
    /// </summary>
    private void ShootBeam()
    {
        MoveSyzerBeam();

        AudioManager.Instance.StopSFX(_BeamSFX);
        AudioManager.Instance.PlaySingleSFX(_BeamSFX);

        Utilities.Vibrate(false);

        switch (_BoltColor)
        {
            case BoltColor.BLUE:

                if (!_BeamAnim.GetCurrentAnimatorStateInfo(0).IsName("BlueBeam"))
                {
                    _BeamAnim.SetTrigger("Blue");
                }

                break;

            case BoltColor.RED:

                if (!_BeamAnim.GetCurrentAnimatorStateInfo(0).IsName("RedBeam"))
                {
                    _BeamAnim.SetTrigger("Red");
                }

                break;
        }



        // Restart rewinds the kept-alive flare sequence and plays it again from the beginning.
        _FlarePulseSeq.Restart(true);
        SetPartSysColors();
        PlayPartSystems();

        ZapFace();

        _EyesClosed = true;
    }

    [Header("SFX")]
    [SerializeField]
    private AudioClip _BeamSFX;

    private void ControlFlare()
    {
        if (!IsBeamAnimPlaying())
        {
        }
    }

    /// <summary>
    /// A beam counts as playing while animator layer 0 is in the BlueBeam or RedBeam state;
    /// ChangeSize and both RotateBolts versions hold off input during that time.
    /// </summary>
    private bool IsBeamAnimPlaying()
    {
        bool isPlaying = false;

        if (_BeamAnim.GetCurrentAnimatorStateInfo(0).IsName("BlueBeam") 
            || _BeamAnim.GetCurrentAnimatorStateInfo(0).IsName("RedBeam"))
        {
            isPlaying = true;
        }

        return isPlaying;
    }

    private void DefaultFace()
    {
        _SyzerFace.EyeTransition("Neutral");
        _SyzerFace.MouthTransition("Default");
    }

    private void ZapFace()
    {
        _SyzerFace.EyeTransition("Crunch");
        _SyzerFace.MouthTransition("Smile");
    }

}
