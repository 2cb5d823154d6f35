/*
 * Plays the logo intro. The wish rises to local y 2.6 on an elastic ease over 1.5 s, then each
 * rainbow piece rotates to zero in 0.6 s, with piece i delayed 0.2 × i s. Done turns true when the
 * last piece finishes, and IntroSceneController polls it.
 */
using DG.Tweening;
using UnityEngine;

public class LogoController : MonoBehaviour 
{
    [SerializeField] private GameObject[] _Rainbow;
    [SerializeField] private GameObject _Wish;

    private bool _Done;

    public bool Done
    {
        get
        {
            return _Done;
        }
    }

    public void Activate()
    {
        Vector3 rainbowEndRotation = new Vector3(0, 0, 0);
        float rainbowTime = 0.6f;
        float delayTime = 0.2f;
        Ease rainbowEase = Ease.OutSine;

        Sequence logoSeq = DOTween.Sequence();

        float wishFinalHeight = 2.6f;
        float wishTime = 1.5f;
        Ease wishEase = Ease.OutElastic;

        _Wish.transform.DOLocalMoveY(wishFinalHeight, wishTime).SetEase(wishEase).OnComplete(() => {
                // With four pieces, the last one starts 0.6 s after the wish lands and sets Done
                // at 1.2 s; with no pieces, Done is never set.
                for (int i = 0; i < _Rainbow.Length; i++)
                {
                    if (i == _Rainbow.Length - 1)
                    {
                        _Rainbow[i].transform.DOLocalRotate(rainbowEndRotation, rainbowTime).SetEase(rainbowEase).SetDelay(delayTime * i).OnComplete(() => _Done = true);
                    }
                    else
                    {
                        _Rainbow[i].transform.DOLocalRotate(rainbowEndRotation, rainbowTime).SetEase(rainbowEase).SetDelay(delayTime * i);
                    }
                }
        });
    }

	private void Awake()
	{
        // Done starts false, so IntroSceneController waits for the rainbow to finish.
        _Done = false;
	}
}
