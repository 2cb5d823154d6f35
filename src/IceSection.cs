/*
 * Models a breakable ice piece that loses health on soft or hard hits and raises OnBroke once
 * health reaches zero. When told to drift, it slides off toward the screen side it sits on, hides
 * itself and raises OnDrifted. Reform puts it back at its starting position, fades it in, raises
 * OnReformed and then restores health. A shaking DOTween sequence plays on hits, and TopHUD pause
 * events stop and restart the BobbingItem while _WasBobbing is set.
 */
using UnityEngine;
using System.Collections;
using MovementEffects;
using System.Collections.Generic;
using DG.Tweening;

public class IceSection : MonoBehaviour
{
    public delegate void Broke(IceSection section);
    public event Broke OnBroke;

    public delegate void Drifted(IceSection section);
    public event Drifted OnDrifted;

    public delegate void Reformed(IceSection section);
    public event Reformed OnReformed;

    [SerializeField]
    private int _MaxHits = 12;
    /// <summary>
    /// Starts at _MaxHits in Awake and again at the end of Reform; hits subtract from it, and it is
    /// clamped at zero when the piece breaks.
    /// </summary>
    private int _Health;

    [SerializeField]
    private bool _CanBreak;

    public bool CanBreak { get { return _CanBreak; } }

    public bool IsBrokenOff { get; set; }

    private BobbingItem _Bobber;
    private bool _WasBobbing;

    /// <summary>
    /// Scales soft-hit damage; until it is set from outside it stays zero, so soft hits deal no
    /// damage.
    /// </summary>
    private int _StarSizeMultiplier;

    public int StarSizeMultiplier { set { _StarSizeMultiplier = value; } }

    private Sequence _HitFX;

    [SerializeField]
    private Whompit _Whompit;

    private Collider2D _Collider;
    private SpriteRenderer _Renderer;
    private Sprite _Sprite;
    private Vector3 _OriginalPosition;
    private Vector3 _OriginalScale;

    private void Awake()
    {
        _Health = _MaxHits;
        _Collider = GetComponent<Collider2D>();
        _Renderer = GetComponent<SpriteRenderer>();
        _Sprite = _Renderer.sprite;
        _OriginalPosition = transform.position;
        _OriginalScale = transform.localScale;
        _Bobber = GetComponent<BobbingItem>();

        // Starts fully transparent, so the piece stays invisible until Reform fades its alpha back
        // up.
        _Renderer.color = new Color(_Renderer.color.r, _Renderer.color.g, _Renderer.color.b, 0);

        // These are static events that outlive this object, so OnDestroy removes the handlers;
        // otherwise TopHUD would keep calling into a destroyed component.
        TopHUD.OnPause += OnPause;
        TopHUD.OnUnPause += OnUnpause;
    }

    private void OnDestroy()
    {
        TopHUD.OnPause -= OnPause;
        TopHUD.OnUnPause -= OnUnpause;
    }

    private void OnPause()
    {
        if(_WasBobbing)
        {
            _Bobber.Stop();
        }
    }

    private void OnUnpause()
    {
        if(_WasBobbing)
        {
            _Bobber.Bob();
        }
    }

    private void CreateHitFX()
    {
        float dur = 0.2f;
        // Every step returns to the Y captured here, so the shake always settles back where it
        // started.
        float originalYPos = transform.localPosition.y;
        _HitFX = DOTween.Sequence();

        // The offset is 5% of sprite height and halves on each of the six cycles: for a 2-unit
        // sprite that is 0.1, 0.05, 0.025 and so on, over 24 tweens of 0.2 s, 4.8 s in all.
        float bobDist = _Sprite.bounds.size.y * 0.05f;
        Debug.Log("Bob Dist: " + bobDist);

        for (int i = 0; i < 6; i++)
        {
            //Going down
            _HitFX.Append(transform.DOLocalMoveY(transform.localPosition.y - bobDist, dur).SetEase(Ease.Linear));
            _HitFX.Append(transform.DOLocalMoveY(originalYPos, dur).SetEase(Ease.Linear));
            //Going up
            _HitFX.Append(transform.DOLocalMoveY(transform.localPosition.y + bobDist, dur).SetEase(Ease.Linear));
            _HitFX.Append(transform.DOLocalMoveY(originalYPos, dur).SetEase(Ease.Linear));

            bobDist *= .5f;
        }

        _HitFX.Play();
    }

    public void HitSoftly(WhompitFist.SmashLevel level)
    {
        if(!IsBrokenOff)
        {
            // Damage grows with smash level and star size: if SoftHit were 1, level index 2 and
            // multiplier 2 would take 1 × 3 × 2 = 6 of the default 12 health.
            _Health -= _Whompit.SoftHit * ((int)level + 1) * _StarSizeMultiplier;
            if (_Health <= 0)
            {
                _Health = 0;
                // Shrinks uniformly to 90% of the current X scale over 0.3 s; DriftAway later
                // restores the scale cached in Awake.
                transform.DOScale(transform.localScale.x * 0.9f, 0.3f);
                IsBrokenOff = true;
                if (OnBroke != null)
                {
                    OnBroke.Invoke(this);
                }

                // A new shake is built only when none exists or the last has finished, so repeated
                // hits don't stack overlapping sequences.
                if ((_HitFX != null && !_HitFX.IsPlaying()) || _HitFX == null)
                {
                    CreateHitFX();
                }
            }
        }
        else
        {
            // Once broken off, further hits only shake the piece and leave health unchanged.
            if ((_HitFX != null && !_HitFX.IsPlaying()) || _HitFX == null)
            {
                CreateHitFX();
            }
        }
    }

    /// <summary>
    /// Follows the same flow as HitSoftly but subtracts the flat _Whompit.HardHit, ignoring level
    /// and star size.
    /// </summary>
    public void HitHard()
    {
        if (!IsBrokenOff)
        {
            _Health -= _Whompit.HardHit;
            if (_Health <= 0)
            {
                _Health = 0;
                transform.DOScale(transform.localScale.x * 0.9f, 0.3f);
                IsBrokenOff = true;
                if (OnBroke != null)
                {
                    OnBroke.Invoke(this);
                }

                if ((_HitFX != null && !_HitFX.IsPlaying()) || _HitFX == null)
                {
                    CreateHitFX();
                }
            }
        }
        else
        {
            if ((_HitFX != null && !_HitFX.IsPlaying()) || _HitFX == null)
            {
                CreateHitFX();
            }
        }
    }

    /// <summary>
    /// Kills the shake and all transform tweens first, so nothing fights the per-frame Translate in
    /// DriftAway.
    /// </summary>
    public void StartDrifting()
    {
        if (_HitFX != null)
        {
            _HitFX.Kill();
            _HitFX = null;
        }

        _Bobber.Stop();
        _WasBobbing = false;
        transform.DOKill();
        Timing.RunCoroutine(DriftAway());
    }

    private IEnumerator<float> DriftAway()
    {
        bool goingLeft = false;
        // At exactly x = 0 the direction is a coin flip; otherwise the piece drifts toward the
        // side it is already on.
        if(transform.position.x == 0)
        {
            goingLeft = Random.Range(0, 2) == 0;
        }
        else
        {
            goingLeft = transform.position.x < 0;
        }

        // If the sprite is already wholly past either screen bound, it finishes at once without
        // moving: hidden, OnDrifted raised and scale restored.
        if (transform.position.x + (_Sprite.bounds.size.x * 0.5f) < -Utilities.ScreenBoundX ||
            transform.position.x - (_Sprite.bounds.size.x * 0.5f) > Utilities.ScreenBoundX)
        {
            _Renderer.color = new Color(_Renderer.color.r, _Renderer.color.g, _Renderer.color.b, 0);
            _Bobber.Stop();
            _WasBobbing = false;
            if(OnDrifted != null)
            {
                OnDrifted.Invoke(this);
            }

            transform.DOKill();
            transform.localScale = _OriginalScale;
        }
        else
        {
            if(goingLeft)
            {
                while(transform.position.x + (_Sprite.bounds.size.x * 0.5f) > -Utilities.ScreenBoundX)
                {
                    // While paused, the loop yields without moving, so the drift resumes where it
                    // stopped.
                    while(TopHUD.IsPaused)
                    {
                        yield return 0f;
                    }
                    // Moves 0.08 units per frame, so speed follows the frame rate; the loop ends
                    // once the trailing edge crosses the bound and the sprite is fully off screen.
                    transform.Translate(-0.08f, 0, 0);
                    yield return 0f;
                }
            }
            else
            {
                while (transform.position.x - (_Sprite.bounds.size.x * 0.5f) < Utilities.ScreenBoundX)
                {
                    while (TopHUD.IsPaused)
                    {
                        yield return 0f;
                    }
                    transform.Translate(0.08f, 0, 0);
                    yield return 0f;
                }
            }


            // Alpha 0 hides the piece so that Reform can fade it in from zero.
            _Renderer.color = new Color(_Renderer.color.r, _Renderer.color.g, _Renderer.color.b, 0);
            _Bobber.Stop();
            _WasBobbing = false;
            if (OnDrifted != null)
            {
                OnDrifted.Invoke(this);
            }
            transform.localScale = _OriginalScale;
        }
    }

    public IEnumerator<float> Reform()
    {
        transform.position = _OriginalPosition;

        Color tempColor = _Renderer.color;

        // Adds 0.02 alpha per frame, so a fade from 0 takes 50 frames; OnReformed fires before
        // health and IsBrokenOff are reset, so listeners still see the piece as broken.
        while (_Renderer.color.a < 1)
        {
            tempColor.a += 0.02f;
            _Renderer.color = tempColor;
            yield return 0f;
        }

        if(OnReformed != null)
        {
            OnReformed.Invoke(this);
        }

        _Health = _MaxHits;
        IsBrokenOff = false;
    }
}
