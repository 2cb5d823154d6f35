/*
 * Keeps a wish face drifting around its local origin. Awake places it at a random point within
 * 0.08 of the origin and sets the default mouth. While CanMove is true, Update moves it to a new
 * random point on a 0.3 s ease every 2 to 5 s.
 */
using DG.Tweening;
using UnityEngine;

public class DormantWishFace : MonoBehaviour
{
    // Dormant wish face that moves around idly if there is no movement

    [SerializeField] private GameObject _Face;
    [SerializeField] private GenericWishFace _FaceScript;

    private Vector3 _OriginPos;
    private Timer _FaceTimer;
    private bool _canMove;

    /// <summary>
    /// While false, the &amp;&amp; in Update skips CheckTime, so the face timer does not advance.
    /// </summary>
    public bool CanMove
    {
        get
        {
            return _canMove;
        }
        set
        {
            _canMove = value;
        }
    }

    private void Awake()
    {
        _OriginPos = transform.position;
        _FaceTimer = new Timer(GetRandomTime());

        transform.localPosition = GetRandomLocalPos();
        _canMove = true;

        _FaceScript.MouthTransition("Default");
    }

    private void Update()
    {

        if (_canMove && _FaceTimer.CheckTime(Time.deltaTime))
        {
            MoveFace();
            _FaceTimer.MaxTime = GetRandomTime();
        }
    }

    private void MoveFace()
    {
        transform.DOLocalMove(GetRandomLocalPos(), 0.3f).SetEase(Ease.OutSine);
    }

    private Vector3 GetRandomLocalPos()
    {
        // insideUnitCircle has radius 1, so each target lies within 0.08 of the local origin; z is
        // kept, so only x and y change.
        Vector3 val = Random.insideUnitCircle * 0.08f;
        val.z = transform.localPosition.z;

        return val;
    }

    private float GetRandomTime()
    {
        float minTime = 2f;
        float maxTime = 5f;

        return Random.Range(minTime, maxTime);
    }
}
