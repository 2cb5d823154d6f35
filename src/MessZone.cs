/*
 * Groups dirty spots into a zone that reports when its mess has been cleaned. ChooseRandomSpot
 * marks the zone messy and seeds a blob on one random spot; any spot's cleaned event clears
 * HasMess and raises OnCleaned with this zone.
 */
using UnityEngine;

public class MessZone : MonoBehaviour {
    [SerializeField]
    private DirtySpot[] _MessySpots;

    [SerializeField]
    private SpriteRenderer _Renderer;

    public float Width {
        // Sprite extents are half sizes, so this is half the world width: a 4-unit-wide sprite
        // scaled by 2 gives 4.
        get { return _Renderer.sprite.bounds.extents.x * transform.localScale.x; }
    }

    public float Height {
        get { return _Renderer.sprite.bounds.extents.y * transform.localScale.y; }
    }

    private void Awake() {
        // Subscriptions made here are removed in OnDestroy.
        for (int i = 0; i < _MessySpots.Length; ++i) {
            _MessySpots[i].OnWasCleaned += WasCleaned;
        }
    }

    void OnDestroy() {
        for (int i = 0; i < _MessySpots.Length; ++i) {
            _MessySpots[i].OnWasCleaned -= WasCleaned;
        }
    }

    public bool HasMess { get; set; }

    public delegate void Cleaned(MessZone spot);
    public event Cleaned OnCleaned;

    public DirtySpot ChooseRandomSpot() {
        // The integer overload excludes its upper bound, giving an index from 0 to Length − 1; an
        // empty array fails here.
        int spotID = UnityEngine.Random.Range(0, _MessySpots.Length);
        HasMess = true;

        _MessySpots[spotID].GenerateRandomBlob(false);
        return _MessySpots[spotID];
    }

    /// <summary>
    /// A clean from any spot clears HasMess, even if it was not the spot picked last.
    /// </summary>
    private void WasCleaned(DirtySpot spot) {
        HasMess = false;
        if (OnCleaned != null) { OnCleaned(this); }
    }
}
