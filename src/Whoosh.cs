using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// The wind blower. A tap on either side of Whoosh turns it that way and blows for a short time;
/// a press held past the burst time blows a burst instead. The child tagged "WhooshWind" is the
/// wind: a trigger set on the side Whoosh faces at start, stretching from Whoosh to its full reach.
/// </summary>
public class Whoosh : MonoBehaviour {
    [SerializeField] private Collider2D _Wind;
    [SerializeField] private bool _FacingLeft = false;
    [SerializeField] private float _BlowTime = 1f;
    [SerializeField] private float _BurstHoldTime = 0.5f;

    private bool _IsExhaling;
    private bool _WasBursting;
    private bool _StopTheBlow;
    private bool _InputBlocked;
    private float _ExhaleTimer;

    private bool _IsPressing;
    private float _PressStartTime;

    // Distance from Whoosh to the wind's far edge: in full, and as far as each side's boundary.
    private float _FullReach;
    private float _LeftReach;
    private float _RightReach;
    private Vector3 _WindStartPos;
    private Vector3 _WindStartScale;

    // Characters already blown by the current blow, so each loses one moss stage at most.
    private List<MossCoveredCharacter> _CharactersBlown = new List<MossCoveredCharacter>();

    public bool IsExhaling { get { return _IsExhaling; } }
    public bool WasBursting { get { return _WasBursting; } }
    public bool StopTheBlow { get { return _StopTheBlow; } set { _StopTheBlow = value; } }
    public bool FacingLeft { get { return _FacingLeft; } }
    public bool BlockInput { set { _InputBlocked = value; } }

    public delegate void StartedBlow();
    public event StartedBlow OnStartedBlow;

    private void Awake() {
        _WindStartPos = _Wind.transform.localPosition;
        _WindStartScale = _Wind.transform.localScale;
        _FullReach = Mathf.Abs(_Wind.bounds.center.x - transform.position.x) + _Wind.bounds.extents.x;
        ResetBoundary();
        _Wind.enabled = false;

        TopHUD.OnPause += OnPaused;
    }

    private void OnDestroy() {
        TopHUD.OnPause -= OnPaused;
    }

    private void OnPaused() {
        _IsPressing = false;
        StopBlowing();
    }

    private void Update() {
        if(_IsExhaling) {
            if(!_WasBursting) {
                BlowTouchedCharacters();
            }
            _ExhaleTimer -= Time.deltaTime;
            if(_ExhaleTimer <= 0f) {
                StopBlowing();
            }
            return;
        }

        if(_InputBlocked || TopHUD.IsPaused) {
            _IsPressing = false;
            return;
        }

        if(Input.GetMouseButtonDown(0)) {
            _IsPressing = true;
            _PressStartTime = Time.time;
            Vector3 pressPos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            if((pressPos.x < transform.position.x) != _FacingLeft) {
                Flip();
            }
        }

        if(_IsPressing) {
            if(Time.time - _PressStartTime >= _BurstHoldTime) {
                StartBlow(true);
            } else if(Input.GetMouseButtonUp(0)) {
                StartBlow(false);
            }
        }
    }

    /// <summary>
    /// Gives the wind its full reach again on both sides.
    /// </summary>
    public void ResetBoundary() {
        _LeftReach = _FullReach;
        _RightReach = _FullReach;
        if(_IsExhaling) { SetReach(_FullReach); }
    }

    private void Flip() {
        // The wind child is mirrored together with Whoosh, so it always points the way Whoosh faces.
        Vector3 size = transform.localScale;
        size.x *= -1;
        transform.localScale = size;
        _FacingLeft = !_FacingLeft;
    }

    private void StartBlow(bool burst) {
        _IsPressing = false;
        _IsExhaling = true;
        _WasBursting = burst;
        _StopTheBlow = false;
        _ExhaleTimer = _BlowTime;
        _CharactersBlown.Clear();
        Debug.Log(burst ? "Whoosh bursts" : "Whoosh blows");

        // A burst is not stopped by a character's boundary.
        SetReach(burst ? _FullReach : (_FacingLeft ? _LeftReach : _RightReach));
        _Wind.enabled = true;
        if(!burst) {
            // Before the next physics step, so the wind already stops at the first character.
            BlowTouchedCharacters();
        }

        if(OnStartedBlow != null) { OnStartedBlow(); }
    }

    private void StopBlowing() {
        _IsExhaling = false;
        _Wind.enabled = false;
    }

    /// <summary>
    /// Scales the wind toward Whoosh so its far edge is reach away, never further than its full reach.
    /// </summary>
    private void SetReach(float reach) {
        float f = Mathf.Min(1f, reach / _FullReach);
        Vector3 pos = _WindStartPos;
        pos.x *= f;
        _Wind.transform.localPosition = pos;
        Vector3 scale = _WindStartScale;
        scale.x *= f;
        _Wind.transform.localScale = scale;
    }

    /// <summary>
    /// The nearest character in the wind stops it at that character's boundary (kept until
    /// ResetBoundary); it and any other character still in the wind lose one moss stage, once per blow.
    /// </summary>
    private void BlowTouchedCharacters() {
        MossCoveredCharacter[] characters = FindObjectsOfType<MossCoveredCharacter>();
        MossCoveredCharacter first = null;
        for(int i = 0; i < characters.Length; i++) {
            if(IsInWind(characters[i]) && (first == null || DistanceTo(characters[i]) < DistanceTo(first))) {
                first = characters[i];
            }
        }
        if(first == null) { return; }

        float reach = DistanceTo(first.Boundary);
        if(_FacingLeft) { _LeftReach = reach; } else { _RightReach = reach; }
        SetReach(reach);

        BlowOnce(first);
        for(int i = 0; i < characters.Length; i++) {
            if(IsInWind(characters[i])) { BlowOnce(characters[i]); }
        }
    }

    private void BlowOnce(MossCoveredCharacter character) {
        if(!_CharactersBlown.Contains(character)) {
            _CharactersBlown.Add(character);
            character.Blow(_FacingLeft);
        }
    }

    private bool IsInWind(MossCoveredCharacter character) {
        Collider2D col = character.GetComponent<Collider2D>();
        return col != null && _Wind.bounds.Intersects(col.bounds);
    }

    private float DistanceTo(MossCoveredCharacter character) {
        return DistanceTo(character.transform.position.x);
    }

    private float DistanceTo(float x) {
        return Mathf.Abs(x - transform.position.x);
    }
}
