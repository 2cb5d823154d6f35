using UnityEngine;
using DG.Tweening;

/// <summary>
/// Moves an object up and down in an endless loop of four eased legs around its current local
/// height. The bob distance and leg time are chosen at random on Awake, and so is the direction of
/// the first move each time a sequence is built.
/// </summary>
public class BobbingItem : MonoBehaviour 
{
    public bool _BobOnAwake = true;

    public float _MinDist; public float _MaxDist;

    Vector2 _StartPos;
    float _SecondMovePos;
    float _FirstMovePos;

    float _BobDist;
    float _BobTime;

    Sequence _BobSequence;

    public bool IsPlaying
    {
        get
        {
            return (_BobSequence != null && _BobSequence.IsPlaying());
        }
    }

	void Awake()
    {
        _StartPos = transform.position;
        // Each leg lasts this long, so a full cycle takes four times as long: 1.5 gives 6 seconds.
        _BobTime = Random.Range(1.0f, 2.0f);
        _BobDist = Random.Range(_MinDist, _MaxDist);

        if(_BobOnAwake)
        {
            Bob();
        }
	}

    void CreateBob()
    {
        int mod = 1;

        if(Random.Range(0, 2) > 0)
        {
            mod *= -1;
        }

        // The two targets lie on opposite sides of the current local y, bobDist away from it.
        _FirstMovePos = transform.localPosition.y + (mod * _BobDist);
        mod *= -1;
        _SecondMovePos = transform.localPosition.y + (mod * _BobDist);

        _BobSequence = DOTween.Sequence();
        // A loop count of -1 repeats the sequence forever until Stop kills it.
        _BobSequence.SetLoops(-1);
    
        _BobSequence.Append(transform.DOLocalMoveY(_SecondMovePos, _BobTime, false).SetEase(Ease.OutSine));
        // The local y is read when the sequence is built, so each return leg goes back to the
        // height the object had at that moment.
        _BobSequence.Append(transform.DOLocalMoveY(transform.localPosition.y, _BobTime, false).SetEase(Ease.InSine));
        _BobSequence.Append(transform.DOLocalMoveY(_FirstMovePos, _BobTime, false).SetEase(Ease.OutSine));
        _BobSequence.Append(transform.DOLocalMoveY(transform.localPosition.y, _BobTime, false).SetEase(Ease.InSine));
    }

    public void Bob()
    {
        CreateBob();

        _BobSequence.Play();

        Debug.Log("PlayBOB");
    }

    public void Stop()
    {
        // Nulling the sequence makes IsPlaying report false.
        _BobSequence.Kill();
        _BobSequence = null;
    }
}
