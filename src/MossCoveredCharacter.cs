/*
 * Drives a moss-covered character that walks in along a path of transforms, has its moss blown off
 * one stage at a time, and then walks back out, or is flung off-screen by a strong burst.
 * MakeEntrance resets and subscribes the moss stages, then tweens the character along the path,
 * and MadeEntrance raises OnWalkedIn. Clearing every stage, or a call to MakeHappy, runs
 * StartWalkOut, which tweens back and raises OnWalkedOut(false). BlowAll instead throws the
 * physics body, and Update raises OnWalkedOut(true) once the sprite leaves the screen. TopHUD
 * pause events freeze the active tween and the body, and later restore them.
 */
using System.Collections.Generic;
using DG.Tweening;
using MovementEffects;
using UnityEngine;

public class MossCoveredCharacter : MonoBehaviour {
    [SerializeField] private Moss[] _MossStages;
    /// <summary>
    /// Counts the stages still on, so _CurrentMossStage - 1 is the outermost stage left.
    /// </summary>
    private int _CurrentMossStage;
    private Vector3 _StartPos;
    private Transform[] _Path;

    [SerializeField] private Rigidbody2D _Body;
    [SerializeField] private Collider2D _Collider;
    [SerializeField] private Transform _Boundary;

    [SerializeField] private Animator _Animator;
    [SerializeField] private AnimationClip _SadToHappyClip;

    private int _NumOfMossToBlow;
    private int _TotalMossBlown;
    private bool _ShouldGetBlownAway;
    private bool _WasBlownAway;
    [Header("SFX")]
    [SerializeField] private AudioClip[] _ThanksSFX;
    [SerializeField] private AudioClip _BlownAwayCharSFX;
    [SerializeField] private AudioClip _BlownAwaySFX;

    [SerializeField] private bool _FacingLeft = true;
    public bool FacingLeft { get { return _FacingLeft; } }
    /// <summary>
    /// Half-extents of the sprite, all scaled by the y scale only.
    /// </summary>
    public Vector3 Size { get { return _SpriteRenderer.sprite.bounds.extents * transform.localScale.y; } }
    public bool IsFree { get { return _TotalMossBlown == _NumOfMossToBlow; } }
    public bool ShouldGetBlownAway { set { _ShouldGetBlownAway = value; } }
    /// <summary>
    /// World x of the boundary marker, which Flip mirrors to the facing side.
    /// </summary>
    public float Boundary { get { return _Boundary.transform.position.x; } }

    private SpriteRenderer _SpriteRenderer;
    private Sequence _EnterExitSequence;
    private bool _FinishedEnter;

    private Vector3 _VelocityOnPause;
    private bool _WasKinematicOnPause;

    private void Awake() {
        _SpriteRenderer = GetComponentInChildren<SpriteRenderer>();

        TopHUD.OnPause += OnPaused;
        TopHUD.OnUnPause += OnUnPaused;
    }

    void OnDestroy() {
        TopHUD.OnPause -= OnPaused;
        TopHUD.OnUnPause -= OnUnPaused;
    }

    private void OnPaused() {
        if(_EnterExitSequence != null) { _EnterExitSequence.Pause(); }

        // The body's state is saved before it is frozen so OnUnPaused can restore it, including a
        // body already in flight after BlowAll.
        _WasKinematicOnPause = _Body.isKinematic;
        _VelocityOnPause = _Body.velocity;
        _Body.isKinematic = true;
        _Body.velocity = Vector2.zero;
    }

    private void OnUnPaused() {
        if(_EnterExitSequence != null) { _EnterExitSequence.Play(); }

        _Body.isKinematic = _WasKinematicOnPause;
        _Body.velocity = _VelocityOnPause;
    }

    public delegate void WalkedIn();
    public event WalkedIn OnWalkedIn;

    public delegate void WalkedOut(bool wasBlownAway, MossCoveredCharacter character);
    public event WalkedOut OnWalkedOut;

    private void StartGame() {
        _WasBlownAway = false;
        // Every stage is on again and each must be blown off before the character is free.
        _CurrentMossStage = _MossStages.Length;
        _NumOfMossToBlow = _MossStages.Length;
        _TotalMossBlown = 0;
    }

    private void Update() {
        if(_Path != null) {
            // Draws the segments between _Path[1] and the last point; _Path[0] is never drawn or
            // visited.
            for(int i = 1; i < _Path.Length - 1; i++) {
                Debug.DrawLine(_Path[i].position, _Path[i+1].position);
            }
        }

        if(_WasBlownAway) {
            // Blown away only once the whole sprite has cleared either screen edge, so the
            // walk-out event fires once, after it is out of view, not when its centre crosses.
            if(transform.position.x - _SpriteRenderer.sprite.bounds.size.x * 0.5f > Utilities.ScreenBoundX 
                || transform.position.x + _SpriteRenderer.sprite.bounds.size.x * 0.5f < -Utilities.ScreenBoundX) {
                Debug.Log("I was blown away");
                _WasBlownAway = false;
                _ShouldGetBlownAway = false;
                if(OnWalkedOut != null) { OnWalkedOut(true, this); }
                _FinishedEnter = false;

                // Makes the body solid and kinematic again so the off-screen character stops
                // falling until its next entrance.
                _Collider.isTrigger = false;
                _Body.isKinematic = true;
            }
        }
    }

    public void MakeEntrance(Transform[] pathPoints, bool useCurrent = false) {
        transform.localRotation = Quaternion.identity;

        // With useCurrent set, an earlier path is kept and pathPoints is ignored.
        if(_Path == null || !useCurrent) {
            _Path = pathPoints;
        }

        for(int i = 0; i < _MossStages.Length; i++) {
            _MossStages[i].Reset();
            // Removed first so a stage left on after a blow-away is not counted twice.
            _MossStages[i].OnMossBlown -= OnMossBlown;
            _MossStages[i].OnMossBlown += OnMossBlown;
        }

        StartGame();

        // The walk starts at _Path[1], not _Path[0].
        transform.position = _Path[1].position;
        _StartPos = transform.position;

        _Collider.isTrigger = false;
        _Body.isKinematic = true;
        _ShouldGetBlownAway = false;

        // A character starting right of centre faces left and one starting left faces right; at x
        // exactly 0 no flip is made.
        if(transform.position.x < 0) {
            if(_FacingLeft) {
                Flip();
            }
        } else if(transform.position.x > 0) {
            if(!_FacingLeft) {
                Flip();
            }
        }

        float travelTime = 1f;
        _EnterExitSequence = DOTween.Sequence();
        // Moves to _Path[2] through the last point, splitting one second evenly; with 5 points
        // that is three legs of 1/3 s each.
        for(int i = 1; i < _Path.Length - 1; i++) {
            _EnterExitSequence.Append(transform.DOMove(_Path[i + 1].position, travelTime / (_Path.Length - 2)));
        }
        // Only when the tween completes is the character marked as arrived and able to be blown
        // away.
        _EnterExitSequence.Play().OnComplete(MadeEntrance);

        _Animator.SetBool("ReachedSpot", false);
    }

    private void MadeEntrance() {
        if(OnWalkedIn != null) { OnWalkedIn(); }
        _FinishedEnter = true;

        _Animator.SetBool("ReachedSpot", true);
    }

    private void Flip() {
        // Mirrors both the boundary marker and the sprite scale so the two stay on the same side.
        Vector3 localPos = _Boundary.localPosition;
        localPos.x *= -1;
        _Boundary.localPosition = localPos;

        Vector3 size = transform.localScale;
        size.x *= -1;
        transform.localScale = size;
        _FacingLeft = !_FacingLeft;
    }

    public void Blow(bool facingLeft) {
        // Peels the outermost stage first; with 3 stages the first call blows index 2 and leaves
        // the count at 2.
        if(_CurrentMossStage > 0) {
            _MossStages[_CurrentMossStage - 1].BlowAway(facingLeft, false);
            _CurrentMossStage--;
        }
    }

    public void BlowAll(bool facingLeft) {
        // The flag lets only one throw happen per visit; it is cleared on leaving the screen or
        // finishing the walk-out.
        if(!_ShouldGetBlownAway) {
            _ShouldGetBlownAway = true;

            _WasBlownAway = true;
            _Body.isKinematic = false;
            // The impulse is 10 sideways and 7 upward; facingLeft sends it toward negative x.
            Vector2 throwForce = new Vector2(10, 7);
            if(facingLeft) { throwForce.x *= -1; }
            // Size.y is a half-extent, so the force lands a quarter of the scaled height above the
            // pivot, off-centre, which also turns the body.
            _Body.AddForceAtPosition(throwForce, transform.position + Vector3.up * Size.y * 0.5f, ForceMode2D.Impulse);
            // As a trigger the thrown body passes through other colliders on its way off-screen.
            _Collider.isTrigger = true;

            if(_BlownAwaySFX != null) {
                AudioManager.Instance.PlaySingleSFX(_BlownAwaySFX);
            }
            if(_BlownAwayCharSFX != null) {
                AudioManager.Instance.PlaySingleSFX(_BlownAwayCharSFX);
            }
        }
    }

    private Whoosh _Whoosh;
    private void OnTriggerStay2D(Collider2D col) {
        if(col.CompareTag("WhooshWind")) {
            // Only the first Whoosh found is cached; later wind colliders reuse it.
            if(_Whoosh == null) {
                _Whoosh = col.GetComponentInParent<Whoosh>();
            }

            if(_Whoosh.IsExhaling) {
                // A burst throws the character only after its entrance has finished; otherwise
                // wind just makes it shake.
                if(_Whoosh.WasBursting && !_Whoosh.StopTheBlow && _FinishedEnter) {
                    _Animator.SetBool("Shaking", false);
                    BlowAll(_Whoosh.FacingLeft);
                } else {
                    _Animator.SetBool("Shaking", true);
                }
            } else {
                _Animator.SetBool("Shaking", false);
            }
        }
    }

    private void OnTriggerExit2D(Collider2D col) {
        if(col.CompareTag("WhooshWind")) {
            _Animator.SetBool("Shaking", false);
        }
    }

    public void MakeHappy() {
        // A character already cleared of its moss walks out by itself and is counted once.
        if(IsFree) { return; }

        if(!_Animator.GetBool("ReachedSpot")) {
            // This trigger fires only when the ReachedSpot flag is currently false.
            _Animator.SetTrigger("CloudsBlewAway");
        }

        if(_ThanksSFX != null) {
            AudioManager.Instance.PlayRandomSFX(_ThanksSFX);
        }

        _Animator.SetBool("ReachedSpot", false);

        Timing.RunCoroutine(StartWalkOut());
    }

    private void OnMossBlown(Moss moss) {
        // Unsubscribing here means each stage is counted only once even if it reports again.
        moss.OnMossBlown -= OnMossBlown;
        _TotalMossBlown++;

        // The walk-out starts only if the last stage came off while no blow-away is in progress.
        if(_TotalMossBlown == _NumOfMossToBlow && !_ShouldGetBlownAway) {
            if(_ThanksSFX != null) {
                AudioManager.Instance.PlayRandomSFX(_ThanksSFX);
            }

            _Animator.SetBool("ReachedSpot", false);

            Timing.RunCoroutine(StartWalkOut());
        }
    }

    private IEnumerator<float> StartWalkOut() {
        // On its way out the character is neither freed again nor blown away.
        _FinishedEnter = false;
        for(int i = 0; i < _MossStages.Length; i++) {
            _MossStages[i].OnMossBlown -= OnMossBlown;
        }

        // Waits the length of the sad-to-happy clip so the animation plays before the character
        // turns.
        yield return Timing.WaitForSeconds(_SadToHappyClip.length);

        Flip();

        float travelTime = 1f;
        _EnterExitSequence = DOTween.Sequence();
        // Walks the path in reverse, from the second-last point back to _Path[1], in one second
        // overall.
        for(int i = _Path.Length - 1; i > 1; i--) {
            _EnterExitSequence.Append(transform.DOMove(_Path[i - 1].position, travelTime / (_Path.Length - 2)));
        }
        _EnterExitSequence.Play().OnComplete(FinishedWalkedOut);
    }

    private void FinishedWalkedOut() {
        if(OnWalkedOut != null) { OnWalkedOut(false, this); }
        _FinishedEnter = false;

        // Cleared so the next entrance can be thrown by a burst again.
        _ShouldGetBlownAway = false;

        _Animator.SetBool("ReachedSpot", true);
        _Animator.SetTrigger("Restart");
    }
}
