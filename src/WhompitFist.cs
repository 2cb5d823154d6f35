/*
 * Drives a fist that smashes down to a rest height and climbs back up to a height set by its smash
 * level. SmashFist lowers it frame by frame, then starts BringFistBack, damages every ice section
 * under it and plays a hit sound scaled by level. A new level set through NextSmashLevel takes
 * effect only when the climb begins. Disconnect unparents the fist, and Update then chases its
 * rest point each frame until Reconnect reattaches it. Reset and Disconnect act only while
 * connected, and Reconnect only while disconnected.
 */
using UnityEngine;
using DG.Tweening;
using System.Collections;

public class WhompitFist : MonoBehaviour
{
    public delegate void Smashed(Collider2D collider);

    public enum SmashLevel
    {
        LEVEL1, LEVEL2, LEVEL3, LEVEL4, MAX
    }

    [SerializeField]
    private SmashLevel _CurrentSmashLevel;
    private SmashLevel _NextSmashLevel;

    [SerializeField]
    private Transform[] _SmashHeights;
    private Vector3 _CurrentSmashHeight;

    private Vector3 _OriginalPos;
    private float _TotalDistance;

    private Collider2D _Collider;

    private IEnumerator _BringFistBack;

    public event Smashed OnSmashed;

    private Transform _Parent;
    private Vector3 _OriginalScale;

#region SFX 
    [Header("SFX")]
    [SerializeField]
    private AudioClip _WhompSFX;
#endregion

    private bool _HighEnough = true;
    public bool HighEnough
    {
        get { return _HighEnough; }
    }

    public SmashLevel CurrentSmashLevel
    {
        get { return _CurrentSmashLevel; }
    }

    public SmashLevel NextSmashLevel
    {
        set { _NextSmashLevel = value; }
    }

    private void SetSmashLevel(SmashLevel level)
    {
        _CurrentSmashLevel = level;
        SetSmashHeight();
    }

    /// <summary>
    /// Keeps X and Z and takes Y from the level's entry in _SmashHeights, so the array needs an
    /// entry at the level's index. _TotalDistance is the gap between that height and the rest
    /// position.
    /// </summary>
    private void SetSmashHeight()
    {
        var currentPos = transform.localPosition;
        currentPos.y = _SmashHeights[(int)_CurrentSmashLevel].localPosition.y;
        _CurrentSmashHeight = currentPos;
        _TotalDistance = Mathf.Abs(_CurrentSmashHeight.y - _OriginalPos.y);
    }

    private void Awake()
    {
        _OriginalPos = transform.localPosition;
        SetSmashLevel(SmashLevel.LEVEL1);
        _NextSmashLevel = _CurrentSmashLevel;
        _Collider = GetComponent<Collider2D>();
        _Parent = transform.parent;
        _OriginalScale = transform.localScale;
    }

    private float _SmashSpeed = 60f;
    private bool _Connected = true;

    /// <summary>
    /// The step per frame is the total distance divided by 60, so each move takes about 60 frames;
    /// for example, a distance of 3 gives 0.05 per frame.
    /// </summary>
    public IEnumerator SmashFist()
    {
        _HighEnough = false;
        var interval = _TotalDistance / _SmashSpeed;

        //Squash & stretch
        this.transform.DOScaleX(1.2f, 0.5f);
        this.transform.DOScaleY(0.8f, 0.5f);

        // Moves until at or below the rest height. It may overshoot by up to one step, and Reset
        // later snaps the fist back.
        while (transform.localPosition.y > _OriginalPos.y)
        {
            transform.Translate(0f, -interval, 0f, Space.Self);
            yield return null;
        }

        // Saved before the climb starts: it runs at once up to its first frame and may already
        // change the level.
        var smashLevel = _CurrentSmashLevel;

        _BringFistBack = BringFistBack();

        StartCoroutine(_BringFistBack);

        var thisCollider = _Collider as CircleCollider2D;

        //Check if it intersects any external circles
        var colliders = Physics2D.OverlapCircleAll(new Vector2(transform.position.x, transform.position.y), thisCollider.radius * transform.root.localScale.x);
        for (int i = 0; i < colliders.Length; i++)
        {
            var ice = colliders[i].GetComponent<IceSection>();
            if (ice != null)
            {
                // Every ice piece under the fist is hit with the level this smash came down from,
                // not the one the climb changes it to.
                ice.HitSoftly(smashLevel);
            }
        }

        //#SFX 
        float smashVol;
        // Louder hits for higher levels: 0.5, 0.7, 0.85, then full volume for LEVEL4 and anything
        // above it.
        switch (smashLevel)
        {
            case WhompitFist.SmashLevel.LEVEL1:
                smashVol = 0.5f;
                break;
            case WhompitFist.SmashLevel.LEVEL2:
                smashVol = 0.7f;
                break;
            case WhompitFist.SmashLevel.LEVEL3:
                smashVol = 0.85f;
                break;
            case WhompitFist.SmashLevel.LEVEL4:
                smashVol = 1f;
                break;

            default:
                smashVol = 1f;
                break;
        }
        AudioManager.Instance.PlaySFXVolume(_WhompSFX, smashVol);

    }

    /// <summary>
    /// Applies a pending level first, so both the climb target and the step size come from the new
    /// level.
    /// </summary>
    private IEnumerator BringFistBack()
    {
        _HighEnough = false;
        //Saving the value here as the user may change the smash level while the fist is traveling back up.
        if (_NextSmashLevel != _CurrentSmashLevel)
        {
            SetSmashLevel(_NextSmashLevel);
        }
        var interval = _TotalDistance / _SmashSpeed;
        var distTraveled = 0f;

        //Squash & stretch
        this.transform.DOScaleX(0.8f, 0.5f);
        this.transform.DOScaleY(1.2f, 0.5f);

        while (transform.localPosition.y < _CurrentSmashHeight.y)
        {
            transform.Translate(0f, interval, 0f);
            distTraveled = (transform.localPosition.y - _OriginalPos.y);
            // Reports high enough at 90% of the distance. For example, with the distance 4, that
            // point is 3.6 above rest, slightly before the top is reached.
            if (distTraveled / _TotalDistance >= 0.9f)
            {
                _HighEnough = true;
            }
            yield return null;
        }
    }

    public void Reset()
    {
        if (_Connected)
        {
            Debug.Log("RESET");
            // Stops the climb before snapping back, so it cannot keep moving the fist after the
            // reset.
            if (_BringFistBack != null)
            {
                StopCoroutine(_BringFistBack);
                _BringFistBack = null;
            }

            this.transform.DOScaleX(1f, 0.5f);
            this.transform.DOScaleY(1f, 0.5f);

            transform.localPosition = _OriginalPos;
            SetSmashLevel(SmashLevel.LEVEL1);
            _NextSmashLevel = _CurrentSmashLevel;
            _HighEnough = true;
        }
    }

    public void Disconnect()
    {
        if (_Connected)
        {
            // Keeps the world scale as the new local scale once parentless, and kills running
            // tweens so the squash and stretch cannot overwrite it.
            var scale = transform.lossyScale;
            transform.SetParent(null);
            _Connected = false;

            transform.DOKill(false);
            transform.localScale = scale;
        }
    }

    public void Reconnect()
    {
        if (!_Connected)
        {
            transform.SetParent(_Parent);
            transform.localPosition = _OriginalPos;
            transform.localScale = _OriginalScale;
            _Connected = true;
        }
    }

    void Update()
    {
        if (!_Connected)
        {
            Debug.DrawLine(transform.position, _Parent.TransformPoint(_OriginalPos), Color.red);
            // Starts a fresh 0.03 s tween toward the parent-space rest point every frame, so the
            // loose fist keeps chasing a moving parent.
            transform.DOMove(_Parent.TransformPoint(_OriginalPos), 0.03f).SetEase(Ease.InCubic);
        }
    }
}
