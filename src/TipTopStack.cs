/*
 * Tracks the pieces stacked on a master piece. Spawned pieces are counted up to ten, and removed
 * ones are deactivated into an inactive pool for reuse. OnDestroyed fires when the count returns
 * to zero. Callers can block input, mark pieces topplable, push stacked pieces apart to topple the
 * tower, or poof the spawned pieces one by one.
 */
using UnityEngine;
using System.Collections.Generic;
using MovementEffects;

public class TipTopStack : MonoBehaviour
{
    private const int MAX_STACKABLE = 10;

    private int _MaxTipTopsForTopple = 2;
    private float _TimeToCheckForFallen = .3f;

    public Transform StackLocation;

    private List<TipTop> _SpawnedTipTops;
    private List<TipTop> _InactiveTipTops;

    private TipTop _MasterTipTop;

    private int _NumSpawned;
    private float _FallenTimer;
    private List<TipTop> _FallenTipTops;

    [SerializeField]
    private BoxCollider2D _Floor;

    [Header("SFX")]
    [SerializeField]
    private AudioClip _ToppleSFX;

    public delegate void Destroyed();
    public event Destroyed OnDestroyed;

    public delegate void Spawned();
    public event Spawned OnSpawned;

    public BoxCollider2D StackFloor { get { return _Floor; } }
    /// <summary>
    /// Reads the counter rather than the list, so it tracks AddToSpawnedList and RemoveFromList
    /// calls.
    /// </summary>
    public bool CanSpawn { get { return _NumSpawned < MAX_STACKABLE; } }

    public bool CanAutoTopple { get; set; }
    public bool CanAutoPoof { get; set; }

    public TipTop MasterTipTop { get { return _MasterTipTop; } }

    private void Awake()
    {
        _SpawnedTipTops = new List<TipTop>();
        _InactiveTipTops = new List<TipTop>();
        _MasterTipTop = GetComponentInChildren<TipTop>();
        _FallenTipTops = new List<TipTop>();
    }

    private void Update()
    {
        if (_FallenTipTops.Count > 0)
        {
            _FallenTimer += Time.deltaTime;
            if (_FallenTimer >= _TimeToCheckForFallen)
            {
                _FallenTipTops.Clear();
                _FallenTimer = 0;
            }
        }
    }

    /// <summary>
    /// Hands out the oldest pooled piece and removes it from the pool; with an empty pool it
    /// returns false and item stays null.
    /// </summary>
    public bool CanUseInactiveTipTop(out TipTop item)
    {
        item = null;
        bool retVal = false;
        if (_InactiveTipTops.Count != 0)
        {
            item = _InactiveTipTops[0];
            _InactiveTipTops.RemoveAt(0);
            retVal = true;
        }
        return retVal;
    }

    public void AddToSpawnedList(TipTop item)
    {
        // An eleventh piece is destroyed immediately and the count is pinned back at ten, so
        // OnSpawned fires only for accepted pieces.
        _NumSpawned++;
        if (_NumSpawned > MAX_STACKABLE)
        {
            DestroyImmediate(item.gameObject);
            _NumSpawned = MAX_STACKABLE;
        }
        else
        {
            // Contains guards against duplicates, so re-adding a reused piece keeps a single entry
            // while the count still rises.
            if (!_SpawnedTipTops.Contains(item))
            {
                _SpawnedTipTops.Add(item);
            }

            if (OnSpawned != null)
            {
                OnSpawned.Invoke();
            }
        }
    }

    public void RemoveFromList(TipTop item, bool removeFromSpawnList)
    {
        // The count drops first; the piece is pooled once even if removed twice, then hidden with
        // SetActive(false).
        _NumSpawned--;
        if (!_InactiveTipTops.Contains(item))
        {
            _InactiveTipTops.Add(item);
        }

        if (removeFromSpawnList)
        {
            _SpawnedTipTops.Remove(item);
        }

        item.gameObject.SetActive(false);
        // Fires when the last counted piece is removed, after which the list is cleared; a count
        // that went negative is pulled back to zero without firing.
        if (_NumSpawned == 0 && OnDestroyed != null)
        {
            OnDestroyed.Invoke();
        }

        if(_NumSpawned == 0 && _SpawnedTipTops.Count > 0)
        {
            _SpawnedTipTops.Clear();
        }

        if (_NumSpawned < 0)
        {
            _NumSpawned = 0;
        }

        // Plays the master's poof effect on each removal, whether or not the stack emptied.
        _MasterTipTop.PlayPoofEffect();
    }

    private void TipTopFell(TipTop tiptop)
    {
        if (!_FallenTipTops.Contains(tiptop))
        {
            _FallenTipTops.Add(tiptop);
        }

        if(_FallenTipTops.Count >= _MaxTipTopsForTopple && _FallenTimer < _TimeToCheckForFallen)
        {
            AudioManager.Instance.PlaySFX(_ToppleSFX);
            Utilities.Vibrate(false);
            _FallenTipTops.Clear();
        }
    }

    /// <summary>
    /// block applies to each spawned piece, and blockMaster only to the master.
    /// </summary>
    public void BlockInput(bool block, bool blockMaster)
    {
        for (int i = 0; i < _SpawnedTipTops.Count; i++)
        {
            _SpawnedTipTops[i].BlockInput = block;
        }
        _MasterTipTop.BlockInput = blockMaster;
    }

    public void CanBeToppled(bool toppled)
    {
        CanAutoTopple = toppled;
        // Sets CanAutoPoof to true whatever value is passed.
        CanAutoPoof = true;
        for (int i = 0; i < _SpawnedTipTops.Count; i++)
        {
            _SpawnedTipTops[i].CanBeToppled = toppled;
        }
    }

    public void ToppleTower()
    {
        for (int i = 0; i < _SpawnedTipTops.Count; i++)
        {
            if (_SpawnedTipTops[i].IsStacked)
            {
                // Each stacked piece is pushed 80–130 sideways and 40–70 up; Random.Range(0, 10) >
                // 5 picks 6–9, so pushes go left 40% of the time.
                float randX = Random.Range(80f, 130f);
                if(Random.Range(0, 10) > 5)
                {
                    randX *= -1f;
                }
                _SpawnedTipTops[i].Body.AddForce(new Vector2(randX, Random.Range(40f, 70f)));
            }
        }
        CanAutoPoof = true;
        CanAutoTopple = false;
        AudioManager.Instance.PlaySFX(_ToppleSFX);
    }

    public void AutoPoof()
    {
        Timing.RunCoroutine(AutoPoofGradually());
    }

    private IEnumerator<float> AutoPoofGradually()
    {
        // Removing at i and stepping i back takes the current first entry each pass, one piece
        // every 0.1 s until the list is empty.
        for (int i = 0; i < _SpawnedTipTops.Count; i++)
        {
            _SpawnedTipTops[i].GoPoof(false);
            _SpawnedTipTops.RemoveAt(i);
            i--;
            yield return Timing.WaitForSeconds(.1f);
        }
        // Auto-poof is switched off only after the list has emptied.
        CanAutoPoof = false;
    }
}
