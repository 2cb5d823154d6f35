/*
 * Scatters an intro wish to a random point away from the centre on Awake, after remembering its
 * placed position. Activate tweens it back there over 2.4 s with a staggered delay, stops its
 * sparkles, and reports Finshed when it lands.
 */
using DG.Tweening;
using UnityEngine;

public class IntroWish : MonoBehaviour 
{
    private Vector3 _StartPos;
    private bool _InPosition;
    private bool _IsFinished;

    public bool Finshed
    {
        get
        {
            return _IsFinished;
        }
    }

    [SerializeField] private ParticleSystem _SparkleEffect;

    public ParticleSystem SparkleEffect
    {
        get
        {
            return _SparkleEffect;
        }
    }

    /// <summary>
    /// For example, delayInc 2 gives a 0.6 s delay, so the wish lands 3.0 s after the call.
    /// </summary>
    public void Activate(int delayInc)
    {
        _SparkleEffect.Play();

        float time = 2.4f;
        Ease ease = Ease.OutSine;

        float delayTime = 0.3f;
        transform.DOMove(_StartPos, time).SetEase(ease).SetDelay(delayTime * delayInc).OnComplete(() => {
			_IsFinished = true;
            _SparkleEffect.Stop();
        });
    }

	private void Awake()
	{
        // Must run before SetStartLocation, which overwrites the position this keeps as the
        // destination.
        _StartPos = transform.position;
        _InPosition = false;
        _IsFinished = false;

        SetStartLocation();
	}

    private void Update()
    {
    }

    private void SetStartLocation()
    {
        float xMin = -12f;
        float xMax = 12f;
        float xSpaceMin = -7f;
        float xSpaceMax = 7f;

        float yMin = -9f;
        float yMax = 9f;
        float ySpaceMin = -6f;
        float ySpaceMax = 6f;

        // Choose a start X outside the middle band
        float x = 0;
        // Rejects x strictly inside -7 to 7, so x ends up in -12 to -7 or 7 to 12.
        do {
            x = Random.Range(xMin, xMax);
        } while (x > xSpaceMin && x < xSpaceMax);


        // Choose a start Y outside the middle band
        float y = 0;
        // Likewise y ends up in -9 to -6 or 6 to 9, and since both axes avoid the centre, wishes
        // start near the corners.
        do {
            y = Random.Range(yMin, yMax);
        } while (y > ySpaceMin && y < ySpaceMax);

        Vector3 startPoint = new Vector3(x, y, _StartPos.z);

        transform.position = startPoint;
    }
}
