/*
 * Runs the repeating round of the ice-smashing game. Each round drops one to four stars and
 * freezes them under reformed ice. The round ends when every breakable piece has broken, all ice
 * drifts off, and the stars drift away. A new round then starts a second later. Progress is kept
 * by counters that each event handler increments and compares to the star or piece total. Handlers
 * unsubscribe as they fire, and OnStarDropped zeroes all the counters at the start of each round.
 * Input on the player object is blocked while ice drifts and freed once all ice has reformed,
 * unless the game is paused.
 */
using UnityEngine;
using System.Collections;
using MovementEffects;
using System.Collections.Generic;
using DG.Tweening;

public class WhompitGameFlow : MonoBehaviour
{
    private const int MAX_STARS = 4;

    [SerializeField]
    private Transform _IceHeight;
    public Transform IceHeight
    {
        get { return _IceHeight; }
    }

    [SerializeField]
    private Collider2D _LandingHeight;
    public Collider2D LandingHeight
    {
        get { return _LandingHeight; }
    }

    private IceSection[] _IcePieces;
    [SerializeField]
    private SpriteRenderer _IceBalkRenderer;
    private int _NumOfBreakablePieces;

    [SerializeField]
    private GameObject _StarPrefab;
    private Star[] _Stars;
    private int _ActiveStars;
    
    [SerializeField]
    private Whompit _Whompit;

    private int _PreviousStarAmount = -1;

    private int _TotalStarsDropped;
    private int _TotalStarsRemoved;
    private int _TotalIcePiecesBroken;
    private int _TotalIcePiecesDrifted;
    private int _TotalIcePiecesReformed;

#region SFX
    [Header("SFX")]
    [SerializeField]
    private AudioClip _IceFreeze;
    [SerializeField]
    private AudioClip _StarsDrift;
    [SerializeField]
    private AudioClip _AllIceBroken;
#endregion

    private MidGameEffect _MidGameEffect;

    /// <summary>
    /// Counts breakable ice once at start. The break check in OnIceBroken compares against this
    /// fixed total.
    /// </summary>
    private void Start()
    {
        _MidGameEffect = FindObjectOfType<MidGameEffect>();

        _Stars = GetComponentsInChildren<Star>();

        _IcePieces = FindObjectsOfType<IceSection>();
        for (int i = 0; i < _IcePieces.Length; i++)
        {
            if (_IcePieces[i].CanBreak)
            {
                _NumOfBreakablePieces++;
            }
        }

        StartCoroutine(StartGameAfterLoad());
    }

    /// <summary>
    /// Waits until scene loading ends before the first round.
    /// </summary>
    private IEnumerator StartGameAfterLoad()
    {
        while (LoadToScene.IsLoading)
        {
            yield return null;
        }
        RestartGame();
    }
    
    private void OnIceBroken(IceSection section)
    {
        section.OnBroke -= OnIceBroken;
        _TotalIcePiecesBroken++;
        // For example, with 10 breakable pieces, the ninth break ends the round.
        if (_TotalIcePiecesBroken >= _NumOfBreakablePieces-1) //-1 as one broke off earlier
        {
            for (int i = 0; i < _Stars.Length; i++)
            {
                _Stars[i].CutEffects();
                _Stars[i].ShouldCheckFreedom = true;
                _Stars[i].CanShake = false;
            }
            // Blocks input and sends the player object back before the ice drifts, so no more
            // smashes land during the cleanup.
            _Whompit.BlockInput(true);
            _Whompit.ReturnToStartPos();
            AudioManager.Instance.PlaySFX(_AllIceBroken);

            TellIceToDrift();
        }
    }

    private void TellIceToDrift()
    {
        _IceBalkRenderer.DOFade(0f, 4f);
        for (int i = 0; i < _IcePieces.Length; i++)
        {
            // Detaches break handlers only from pieces still attached. Pieces already broken off
            // unsubscribed themselves in OnIceBroken.
            if (!_IcePieces[i].IsBrokenOff)
            {
                _IcePieces[i].OnBroke -= OnIceBroken;
            }
            _IcePieces[i].OnDrifted += OnIceDrifted;
            _IcePieces[i].StartDrifting();
        }
    }

    private void OnIceDrifted(IceSection section)
    {
        section.OnDrifted -= OnIceDrifted;
        _TotalIcePiecesDrifted++;
        // Stars drift off only after every ice section, breakable or not, has reported drifting.
        if (_TotalIcePiecesDrifted == _IcePieces.Length)
        {
            Timing.RunCoroutine(DriftStarsAway());
        }
    }

    private IEnumerator<float> LassoStarsBack()
    {
        for (int i = 0; i < _ActiveStars; i++)
        {
            Timing.RunCoroutine(_Stars[i].LassoOut());
            _Stars[i].OnLassoedOut += OnStarLassoed;
            yield return Timing.WaitForSeconds(.2f);
        }
    }

    private void OnStarLassoed(Star star)
    {
        star.OnLassoedOut -= OnStarLassoed;
        _TotalStarsRemoved++;
        if (_TotalStarsRemoved == _ActiveStars)
        {
            Timing.RunCoroutine(StartResetTimer());
        }
    }

    private IEnumerator<float> DriftStarsAway()
    {
        AudioManager.Instance.PlaySFX(_StarsDrift);
        for (int i = 0; i < _Stars.Length; i++)
        {
            // With two stars, slots 1 and 2 are used instead of 0 and 1. Any other count uses
            // slots 0 to count minus one. DropStars and OnStarDropped repeat the same slot test.
            if (_ActiveStars == 2 && (i == 0 || i > 2) || _ActiveStars != 2 && (i > _ActiveStars - 1))
            {
                continue;
            }
            _Stars[i].DriftAway();
            _Stars[i].OnDriftedAway += OnStarDrifted;
            yield return Timing.WaitForSeconds(.2f);
        }
    }

    private void OnStarDrifted(Star star)
    {
        star.OnDriftedAway -= OnStarDrifted;
        _TotalStarsRemoved++;
        // Drifting is the normal round end and adds a round to the mid-game effect; the lasso path
        // does not.
        if (_TotalStarsRemoved == _ActiveStars)
        {
            _MidGameEffect.AddRound();
            Timing.RunCoroutine(StartResetTimer());
        }
    }

    private IEnumerator<float> StartResetTimer()
    {
        yield return Timing.WaitForSeconds(1f);
        RestartGame();
    }

    private void RestartGame()
    {
        CreateAndDropStars();
    }

    private void OnIceReformed(IceSection section)
    {
        section.OnReformed -= OnIceReformed;
        _TotalIcePiecesReformed++;
        if (_TotalIcePiecesReformed == _IcePieces.Length)
        {
            if (!TopHUD.IsPaused)
            {
                _Whompit.BlockInput(false);
            }

            for (int i = 0; i < _Stars.Length; i++)
            {
                _Stars[i].CanShake = true;
            }
        }
    }

    private void CreateAndDropStars()
    {
        // Picks from one to MAX_STARS, rerolling until the count differs from the last round. The
        // -1 start value means the first pick never rerolls.
        _ActiveStars = Random.Range(1, MAX_STARS + 1);
        while (_ActiveStars == _PreviousStarAmount)
        {
            _ActiveStars = Random.Range(1, MAX_STARS + 1);
        }
        _PreviousStarAmount = _ActiveStars;
        Timing.RunCoroutine(DropStars());
    }

    private IEnumerator<float> DropStars()
    {
        // Holds the drop while loading, paused, before the tutorial is ready, or while the
        // mid-game effect plays.
        while (LoadToScene.IsLoading || TopHUD.IsPaused || !TopHUD.TutorialInit || _MidGameEffect.IsPlaying)
        {
            yield return 0f;
        }

        for (int i = 0; i < _Stars.Length; i++)
        {
            _Stars[i].Reset();

            if (_ActiveStars == 2 && (i == 0 || i > 2) || _ActiveStars != 2 && (i > _ActiveStars - 1))
            {
                _Stars[i].gameObject.SetActive(false);
            }
            else
            {
                _Stars[i].gameObject.SetActive(true);

                //Possible size multiplier
                _Stars[i].transform.localScale *= (1f - (0.2f) * (_ActiveStars - 1) * (0.9f - (i * 0.2f)));

                _Stars[i].DropIn();
                _Stars[i].OnDroppedIn += OnStarDropped;
                yield return Timing.WaitForSeconds(.3f);
            }
        }
    }

    private void OnStarDropped(Star star)
    {

        AudioManager.Instance.PlaySingleSFX(_IceFreeze);
        star.OnDroppedIn -= OnStarDropped;
        _TotalStarsDropped++;
        // Once every active star has landed, the stars rise and all ice reforms. Breaks are
        // counted again from here, and each piece is told the star count.
        if (_TotalStarsDropped >= _ActiveStars)
        {
             
            for (int i = 0; i < _Stars.Length; i++)
            {
                if (_ActiveStars == 2 && (i == 0 || i > 2) || _ActiveStars != 2 && (i > _ActiveStars - 1))
                {
                    continue;
                }
                _Stars[i].BringStarAboveWater();
            }

            for (int i = 0; i < _IcePieces.Length; i++)
            {
                _IcePieces[i].OnBroke += OnIceBroken;
                Timing.RunCoroutine(_IcePieces[i].Reform());
                _IcePieces[i].OnReformed += OnIceReformed;
                _IceBalkRenderer.DOFade(1f, 4f);

                _IcePieces[i].StarSizeMultiplier = _ActiveStars;
            }

            // Counters are cleared only here, at the start of a round, so handlers from the
            // previous round have all fired by now.
            _TotalIcePiecesBroken = 0;
            _TotalIcePiecesDrifted = 0;
            _TotalIcePiecesReformed = 0;

            _TotalStarsDropped = 0;
            _TotalStarsRemoved = 0;
        }
    }
}
