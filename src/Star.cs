/*
 * Drives one star through its round: DropIn tweens it down to the drop height, and Update plays a
 * one-time splash as it passes that height. When the tween completes, the star swaps to the
 * cut-off sprite on the ice sorting layer. Once ShouldCheckFreedom is set, Update counts
 * overlapping ice sections each frame and releases the star to bob when fewer than two remain.
 * Whompit triggers move the sprites to a separate layer and register a boundary with the whompit.
 * The star leaves through the LassoOut coroutine or the DriftAway tween, and each exit raises its
 * own event. Reset rebuilds the starting state for reuse.
 */
using UnityEngine;
using System.Collections;
using DG.Tweening;
using System.Collections.Generic;

public class Star : MonoBehaviour
{
    public delegate void DroppedIn(Star star);
    public event DroppedIn OnDroppedIn;

    public delegate void LassoedOut(Star star);
    public event LassoedOut OnLassoedOut;

    public delegate void DriftedAway(Star star);
    public event DriftedAway OnDriftedAway;

    /// <summary>
    /// While true, Update repeats the ice-overlap query every frame until the star is freed.
    /// </summary>
    bool _ShouldCheckFreedom;

    [SerializeField]
    CircleCollider2D _Collider;

    [SerializeField]
    BoxCollider2D _WhompitCollider;

    [SerializeField]
    PolygonCollider2D _TapCollider;

    [SerializeField]
    Transform _Bottom;

    GenericWishFace _Face;

    [SerializeField]
    Sprite _NormalSprite;

    [SerializeField]
    Sprite _CutOffSprite;

    [SerializeField]
    SpriteRenderer _Lasso;

    [SerializeField]
    SpriteRenderer _SpriteRenderer;

    [SerializeField]
    SpriteRenderer _LeftEye;

    [SerializeField]
    SpriteRenderer _RightEye;

    [SerializeField]
    SpriteRenderer _Mouth;

    [SerializeField]
    int _SpriteLayerOnIce;

    [SerializeField]
    int _SpriteLayerOnWhompit;
    /// <summary>
    /// Read from the renderer in Awake, so the scene's own sorting order is what freeing and Reset
    /// return to.
    /// </summary>
    int _SpriteLayerNormal;

    BobbingItem _Bobber;
    Tween _EnterExitTween;
    /// <summary>
    /// True only while this script has the bobber running, so pause, unpause and Reset touch the
    /// bobber only in that case.
    /// </summary>
    bool _WasBobbing;
    /// <summary>
    /// Recorded in Awake before anything moves the star; Reset restores all of it,
    /// BringBackUnderWater only its z.
    /// </summary>
    Vector3 _OriginalPosition;
    StarDropInfo _DropInfo;

    [SerializeField]
    GameObject _Splash;
    Vector3 _OriginalSplashLocation;
    /// <summary>
    /// Lets the splash fire once per drop; only Reset clears it.
    /// </summary>
    bool _Splashed;

    [SerializeField]
    Transform _WhompitBoundary;
    /// <summary>
    /// Pairs each enter with one exit, so the whompit's BehindStarCount and boundary list are
    /// changed symmetrically.
    /// </summary>
    bool _AddedBoundary;

    FaceTracker _FaceTracker;

    [SerializeField]
    SpriteRenderer _CrackFX;

    [Header("SFX")]
    [SerializeField]
    AudioClip _SplashSFX;

    [SerializeField]
    AudioClip _BlinkSFX;

    [SerializeField]
    AudioClip _TouchSFX;

    public bool LassoTouched { get; set; }
    public bool ShouldCheckFreedom { set { _ShouldCheckFreedom = value; Debug.Log("I should check if I'm free"); } }
    /// <summary>
    /// Uses the sprite's unscaled bounds, so transform scale does not change it.
    /// </summary>
    public float StarHeight { get { return _SpriteRenderer.sprite.bounds.size.y; } }
    public float StarBottom { get { return _Bottom.position.y; } }
    public bool CanShake { get; set; }

    void Awake()
    {
        _OriginalPosition = transform.position;
        _OriginalSplashLocation = _Splash.transform.localPosition;
        _SpriteLayerNormal = _SpriteRenderer.sortingOrder;
        _DropInfo = GetComponent<StarDropInfo>();
        _Bobber = GetComponent<BobbingItem>();
        _FaceTracker = GetComponentInChildren<FaceTracker>();
        _FaceTracker.IsTracking = true;
        _Face = GetComponentInChildren<GenericWishFace>();
        _Face.Activate();

        // TopHUD events are static, so OnDestroy must remove these handlers or a destroyed star
        // would still be called.
        TopHUD.OnPause     += OnPause;
        TopHUD.OnUnPause   += OnUnpause;
    }
    void OnDestroy()
    {
        TopHUD.OnPause     -= OnPause;
        TopHUD.OnUnPause   -= OnUnpause;
    }
    void OnPause()
    {
        if(_WasBobbing)
            _Bobber.Stop();
        // Only drop and drift tweens are stored here; the surfacing z tween is not paused.
        if(_EnterExitTween!=null)
            _EnterExitTween.Pause();
    }
    void OnUnpause()
    {
        if(_WasBobbing)
            _Bobber.Bob();
        if(_EnterExitTween!=null)
            _EnterExitTween.Play();
    }

    // Update is called once per frame
    void Update()
    {
        if(CanShake && Input.GetMouseButtonDown(0))
        {
            Vector3 cursorPosition = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            // The tap is tested against the polygon in world space, after converting the mouse
            // position through the main camera.
            if (_TapCollider.OverlapPoint(cursorPosition))
            {
                Debug.Log("Clicked on star");
                // Crack overlay fades in over 0.3 s, then fades out over 2 s with a slow start.
                _CrackFX.DOFade(1f, 0.3f).OnComplete(() =>
                {
                   _CrackFX.DOFade(0f, 2f).SetEase(Ease.InExpo);
                });
                transform.DOShakePosition(1.5f, 0.03f, 10, 5f, false, true);
                AudioManager.Instance.PlaySFX(_TouchSFX);
            }

        }
        // The face raises Blinked; clearing it here plays the blink sound once per blink, 0.8 s
        // late.
        if(_Face.Blinked)
        {
            Debug.Log("????");
            AudioManager.Instance.PlaySFXDelay(_BlinkSFX, 0.8f);
            _Face.Blinked = false;
        }
        if(!_Splashed)
        {
            if(transform.position.y < _DropInfo.dropPos)
            {
                // Detaching the splash keeps it at the surface while the elastic tween keeps
                // moving the star.
                _Splash.transform.parent = null;
                Vector3 newLocation = _Splash.transform.position;
                // Surface height plus the scaled local offset; with dropPos -2, offset 0.5 and y
                // scale 1, the splash sits at -1.5.
                newLocation.y = _DropInfo.dropPos + _OriginalSplashLocation.y * transform.localScale.y;
                _Splash.transform.position = newLocation;
                _Splash.SetActive(true);
                _Splashed = true;
                AudioManager.Instance.PlaySFX(_SplashSFX);
            }
        }
        if(_ShouldCheckFreedom)
        {
            int iceCount = 0;
            // The query radius follows the size of the x scale, so a star flipped to a scale of -1
            // still looks as far as an unflipped one.
            Collider2D[] collisions = Physics2D.OverlapCircleAll(transform.position, _Collider.radius * Mathf.Abs(transform.localScale.x));
            for (int i = 0; i < collisions.Length; i++)
            {
                if(collisions[i].GetComponent<IceSection>() != null)
                {
                    // Only ice sections whose z is greater than the star's own z are counted.
                    if(collisions[i].transform.position.z > transform.position.z)
                    {
                        iceCount += 1;
                    }
                }
            }
            // With zero or one such section the star counts as free: it returns to its original z,
            // normal sprite and layer, stops checking and starts bobbing.
            if (iceCount < 2)
            {
                Debug.Log("I'M FREE");
                BringBackUnderWater();
                _SpriteRenderer.sortingOrder = _Mouth.sortingOrder = _RightEye.sortingOrder = _LeftEye.sortingOrder = _SpriteLayerNormal;
                _SpriteRenderer.sprite = _NormalSprite;
                _Mouth.flipY = false;
                _ShouldCheckFreedom = false;
                _Bobber.Bob();
                _WasBobbing = true;
            }
        }

    }

    public void BringBackUnderWater()
    {
        // Keeps x and y and restores only z, undoing BringStarAboveWater.
        transform.position = new Vector3(transform.position.x, transform.position.y, _OriginalPosition.z);
    }

    void CheckForWhompit(Collider2D col)
    {
        Whompit whompit = col.GetComponent<Whompit>();
        Debug.Log("LandingPoint: " + whompit.LandingPoint);
        Debug.Log("StarBottom: " + (_WhompitCollider.bounds.center.y - _WhompitCollider.bounds.extents.y));
        Debug.Log("Airborne: " + whompit.Airborne);
        Debug.DrawLine(new Vector2(whompit.transform.position.x, whompit.LandingPoint), _Bottom.position, Color.yellow);
        // Since && binds tighter than ||, this passes when the whompit is grounded, or when it is
        // airborne with a landing point above the star's bottom.
        if (whompit.Airborne && whompit.LandingPoint > _Bottom.position.y || !whompit.Airborne)
        {
            // Passes if the whompit sticks out past either side of the star collider and its top
            // is above the collider centre minus half the sprite height, or if its top clears the
            // collider top.
            if ((col.bounds.center.x - col.bounds.extents.x < _WhompitCollider.bounds.center.x - _WhompitCollider.bounds.extents.x ||
            col.bounds.center.x + col.bounds.extents.x > _WhompitCollider.bounds.center.x + _WhompitCollider.bounds.extents.x) &&
            col.bounds.center.y + col.bounds.extents.y >
                _WhompitCollider.bounds.center.y - _SpriteRenderer.sprite.bounds.extents.y
                || col.bounds.center.y + col.bounds.extents.y >
                _WhompitCollider.bounds.center.y + _WhompitCollider.bounds.extents.y)
            {
                _SpriteRenderer.sortingOrder = _Mouth.sortingOrder = _RightEye.sortingOrder = _LeftEye.sortingOrder = _SpriteLayerOnWhompit;
                whompit.BehindStarCount += 1;
                whompit.AddStarBoundary(_WhompitBoundary);
                _WhompitBoundary.gameObject.SetActive(true);
                _AddedBoundary = true;
            }
        }
    }
    void OnTriggerEnter2D(Collider2D col)
    {
        if (!_AddedBoundary)
        {
            // Triggers are ignored while a drop or drift tween is actively playing.
            if(_EnterExitTween != null && !_EnterExitTween.IsPlaying() || _EnterExitTween == null)
            {
                if (col.CompareTag("Whompit"))
                {
                    CheckForWhompit(col);
                }
            }
        }
    }

    void OnTriggerExit2D(Collider2D col)
    {
        if (_AddedBoundary)
        {
            if (_EnterExitTween != null && !_EnterExitTween.IsPlaying() || _EnterExitTween == null)
            {
                if (col.CompareTag("Whompit"))
                {
                    Whompit whompit = col.GetComponent<Whompit>();
                    // Leaving a whompit drops the sprites to the ice layer, not the normal one.
                    _SpriteRenderer.sortingOrder = _Mouth.sortingOrder = _RightEye.sortingOrder = _LeftEye.sortingOrder = _SpriteLayerOnIce;
                    whompit.BehindStarCount -= 1;
                    whompit.RemoveStarBoundary(_WhompitBoundary);
                    _WhompitBoundary.gameObject.SetActive(false);
                    _AddedBoundary = false;
                }
            }
        }
    }

    public void Reset()
    {
        _AddedBoundary = false;
        if (_Bobber != null && _WasBobbing)
        {
            _Bobber.Stop();
            _WasBobbing = false;
        }
        transform.position = _OriginalPosition;
        _ShouldCheckFreedom = false;
        _Splashed = false;
        // Scale is forced to ±1; x of -1 mirrors the star, and the freedom radius and drift
        // distance use its absolute value.
        if (_DropInfo.flipped)
            transform.localScale = new Vector3(-1f, 1f, 1f);
        else
            transform.localScale = new Vector3(1f, 1f, 1f);
        _Splash.SetActive(false);
        gameObject.SetActive(true);
        _Lasso.gameObject.SetActive(false);
        _Lasso.transform.rotation = Quaternion.identity;
        LassoTouched = false;
        _SpriteRenderer.sortingOrder = _Mouth.sortingOrder = _RightEye.sortingOrder = _LeftEye.sortingOrder = _SpriteLayerNormal;
        _WhompitBoundary.gameObject.SetActive(false);
    }


    public void DropIn()
    {
        // The tween is stored so pause can halt it and triggers wait for it to finish.
        _EnterExitTween = transform.DOMoveY(_DropInfo.dropPos, 2.5f).SetEase(Ease.OutElastic, 0.1f).OnComplete(StarDroppedIn);
    }

    void StarDroppedIn()
    {
        // Listeners hear about the drop before the sprite and layers change.
        if (OnDroppedIn != null)
            OnDroppedIn.Invoke(this);
        _SpriteRenderer.sprite = _CutOffSprite;
        _SpriteRenderer.sortingOrder = _Mouth.sortingOrder = _RightEye.sortingOrder = _LeftEye.sortingOrder = _SpriteLayerOnIce;
        _Mouth.flipY = true;
        // Clearing the tween lets whompit triggers be handled again.
        _EnterExitTween = null;
    }

    public void BringStarAboveWater()
    {
        transform.DOMoveZ(_DropInfo.tweenToZ, 0.18f);
    }

    public IEnumerator<float> LassoOut()
    {
        // The lasso starts just above the screen top, at the star's x and z.
        _Lasso.transform.position = new Vector3(this.transform.position.x, Utilities.ScreenBoundY + _Lasso.sprite.bounds.size.y * 0.5f, this.transform.position.z);
        _Lasso.gameObject.SetActive(true);
        // Moves 0.15 units per yielded frame until another component sets LassoTouched.
        while (!LassoTouched)
        {
            _Lasso.transform.Translate(0, -0.15f, 0, Space.World);
            yield return 0f;
        }
        // With ScreenBoundY 5 and a star height of 2, the star rises until y reaches 6.5.
        float exitHeight = Utilities.ScreenBoundY + StarHeight*0.75f;
        while(transform.position.y < exitHeight)
        {
            transform.Translate(0, 0.15f, 0, Space.World);
            yield return 0f;
        }
        if (OnLassoedOut != null)
            OnLassoedOut.Invoke(this);
        _Lasso.gameObject.SetActive(false);
    }
    public void DriftAway()
    {
        // Off-screen x on the star's own side; with ScreenBoundX 8, width 2 and scale -1 it is 9,
        // or -9 left of centre. A star at exactly x 0 drifts right.
        float driftX = Utilities.ScreenBoundX + _SpriteRenderer.sprite.bounds.size.x * 0.5f * Mathf.Abs(transform.localScale.x);
        if (transform.position.x < 0)
            driftX *= -1f;
        _EnterExitTween = transform.DOMoveX(driftX, 2.5f).SetEase(Ease.Linear).OnComplete(OnDrifted);
    }
    void OnDrifted()
    {
        if (OnDriftedAway != null)
            OnDriftedAway.Invoke(this);
        // The bobber stops only once the star is off screen.
        _Bobber.Stop();
        _WasBobbing = false;
        _EnterExitTween = null;
    }

    public void CutEffects()
    {
        // Kills every tween on the star's transform and on the crack overlay, then hides the
        // crack.
        transform.DOKill();
        _CrackFX.DOKill();
        _CrackFX.color = new Color(1f, 1f, 1f, 0f);
    }
}
