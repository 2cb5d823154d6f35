using UnityEngine;
using System.Collections;

/// <summary>
/// The child's glow: while the pointer is held WoGlo moves toward it with its light ON (its child
/// trigger tagged "WoGloLight"). It also runs the cave: each CaveDweller hides in its own
/// HidingSpot, a found one is sent to the exit on its side, and once every one has left a round is
/// counted and they hide again.
/// </summary>
public class WoGlo : MonoBehaviour
{
    public enum LightState
    {
        ON,
        OFF,
    }

    [SerializeField]
    private float _Speed = 10f;
    /// <summary>
    /// The scene's "WoGloExitCollider" objects; only the side of x = 0 they sit on is read.
    /// </summary>
    [SerializeField]
    private Transform _LeftExit;
    [SerializeField]
    private Transform _RightExit;

    private LightState _CurrentState = LightState.OFF;
    private CaveDweller[] _Dwellers;
    private HidingSpot[] _Spots;
    private int _NumOfDwellersExited;
    private MidGameEffect _MidGameEffect;

    public LightState CurrentState
    {
        get
        {
            return _CurrentState;
        }
    }

    void Start()
    {
        _MidGameEffect = FindObjectOfType<MidGameEffect>();
        // Needs at least as many HidingSpots as CaveDwellers, as each one gets its own spot.
        _Dwellers = FindObjectsOfType<CaveDweller>();
        _Spots = FindObjectsOfType<HidingSpot>();

        for (int i = 0; i < _Dwellers.Length; i++)
        {
            // A different order for each, so found dwellers standing together never swap places
            // in the drawing.
            _Dwellers[i].SortOrder = i + 1;
            _Dwellers[i].OnWasFound += OnDwellerFound;
            _Dwellers[i].OnExitedCave += OnDwellerExited;
        }

        StartCoroutine(HideDwellersWhenReady());
    }

    private void OnDestroy()
    {
        if (_Dwellers == null)
        {
            return;
        }
        for (int i = 0; i < _Dwellers.Length; i++)
        {
            _Dwellers[i].OnWasFound -= OnDwellerFound;
            _Dwellers[i].OnExitedCave -= OnDwellerExited;
        }
    }

    void Update()
    {
        // The light is only on while the pointer is held, and never while the game is paused.
        if (!TopHUD.IsPaused && Input.GetMouseButton(0))
        {
            _CurrentState = LightState.ON;
            Vector3 target = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            target.z = transform.position.z;
            transform.position = Vector3.MoveTowards(transform.position, target, _Speed * Time.deltaTime);
        }
        else
        {
            _CurrentState = LightState.OFF;
        }
    }

    private void OnDwellerFound(CaveDweller cd)
    {
        cd.SetExit(cd.transform.position.x < 0f ? _LeftExit : _RightExit);
    }

    private void OnDwellerExited(CaveDweller cd)
    {
        _NumOfDwellersExited++;
        if (_NumOfDwellersExited == _Dwellers.Length)
        {
            Debug.Log("All cave dwellers have left");
            _MidGameEffect.AddRound();
            StartCoroutine(HideDwellersWhenReady());
        }
    }

    private IEnumerator HideDwellersWhenReady()
    {
        // Waits at least one frame: OnExitedCave is raised before the dweller's own Reset, which
        // would undo a hiding spot given inside the handler.
        do
        {
            yield return null;
        }
        while (LoadToScene.IsLoading || !TopHUD.TutorialInit || TopHUD.IsPaused || _MidGameEffect.IsPlaying);

        HideDwellers();
    }

    private void HideDwellers()
    {
        _NumOfDwellersExited = 0;

        // Shuffles the spots so each round puts the dwellers in different places.
        for (int i = _Spots.Length - 1; i > 0; i--)
        {
            int j = Random.Range(0, i + 1);
            HidingSpot temp = _Spots[i];
            _Spots[i] = _Spots[j];
            _Spots[j] = temp;
        }

        for (int i = 0; i < _Dwellers.Length; i++)
        {
            // Every other dweller is a blinker (out at once, only waving); the rest pop up and
            // down.
            _Dwellers[i].SetHidingSpot(_Spots[i], i % 2 == 0);
        }
    }
}
