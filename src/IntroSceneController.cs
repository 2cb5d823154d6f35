/*
 * Runs the intro scene. With _PlayIntro set, the logo animates, and once LogoController.Done is
 * true the banner rises and fades. The tree layers then fade in, True flies to the centre and bobs
 * through queued dialogue, leaves, and plays the fly-by, after which ZoomCamera narrows the view
 * and calls SetCameraInside. Without _PlayIntro, Start jumps straight to SetCameraInside. When the
 * walking dialogue ends, ActivateWishes sends every IntroWish home, and Update loads MainMenu once
 * all report finished; each step is chained through DOTween or AudioManager completion callbacks.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;
using UnityEngine.SceneManagement;

public class IntroSceneController : MonoBehaviour 
{
    public bool _PlayIntro;

    private Camera _MainCam;
    [SerializeField] private AudioClip _IntroMusic;
    [SerializeField] private AudioClip[] _TrueVoice;
    [SerializeField] private AudioClip _WishesArriveSFX;

    [SerializeField] private GameObject _CameraContainer;
    [SerializeField] private GameObject _CloudBackground;
    [SerializeField] private GameObject _Logo;
    [SerializeField] private SpriteRenderer _Banner;
    [SerializeField] private LogoController _LogoController;
    [SerializeField] private SpriteRenderer[] _TreeRenderers;

    [SerializeField] private GameObject _TrueFlyIn;
    [SerializeField] private Animator _TrueFlyInAnim;
    private bool _FlyInComplete;

    [SerializeField] private GameObject _TrueFlyBy;
    [SerializeField] private Animator _TrueFlyByAnim;
    private bool _FlyByComplete;

    private Sequence _TrueFlyInBobSeq;

    [SerializeField] private GameObject[] _Wishes;
    private IntroWish[] _WishScripts;
    private bool _InTree;
    private bool _Completed;

    [SerializeField] private Animator _TrueWalking;

    [SerializeField] private GameObject _TrueMouth;
    [SerializeField] private Animator _TrueMouthAnim;

    private bool _OpeningStarted;

    private void Awake()
    {
        _OpeningStarted = false;

        // Music starts in Awake, before Start picks a path, so it plays on both.
        AudioManager.Instance.PlayMusic(_IntroMusic, false);
    }

    private void Start() 
    {

        _Completed = false;

        _MainCam = Camera.main;
        _CameraContainer.SetActive(true);
        _FlyInComplete = false;
        _FlyByComplete = false;

        // Built parallel to _Wishes, so each wish object needs an IntroWish component.
        _WishScripts = new IntroWish[_Wishes.Length];
        for (int i = 0; i < _WishScripts.Length; i++)
        {
            _WishScripts[i] = _Wishes[i].GetComponent<IntroWish>();
        }


        // Flag in the incoming wish to play the intro cutscene
        if (_PlayIntro)
        {
            _LogoController.Activate();
        }
        else
        {
            SetCameraInside();
        }
    }

    private void Update() 
    {

        // _OpeningStarted latches, so the cutscene starts only once even though Done stays true.
        if (_LogoController.Done && !_OpeningStarted)
        {
            _OpeningStarted = true;
            InitOpeningCutscene();
        }

        if (_InTree)
        {
            // StartCoroutine runs CheckComplete up to its first yield at once, so _Completed is
            // already updated when the next line reads it.
            StartCoroutine(CheckComplete());
            if (_Completed)
            {
                SceneManager.LoadScene("MainMenu");
            }
        }

        if (!_FlyByComplete && _FlyInComplete)
        {
            StartCoroutine("OnFlyByComplete");
        }
        
    }

    private void SetCameraInside()
    {
        Vector3 pos = new Vector3(-18f, 0f, 0f);
        // Detaching the logo and clouds before moving them stops their former parent from carrying
        // them along.
        _Logo.transform.parent = null;
        _Logo.transform.position = pos;

        _CloudBackground.transform.parent = null;
        _CloudBackground.transform.position = pos;

        // Set camera to new position
        _MainCam.transform.position = new Vector3(0f, 0, -10f);
        // An orthographic size of 3.84 shows 7.68 world units of height.
        _MainCam.orthographicSize = 3.84f;

        // Uses voice clip index 3; when the dialogue ends, AudioManager calls ActivateWishes.
        AudioManager.Instance.QueueDialogue(new AudioClip[] {_TrueVoice[3]});
        _TrueWalking.SetTrigger("Begin");
        AudioManager.Instance.StartDialogue(ActivateWishes);
    }

    private IEnumerator CheckComplete()
    {
        // Any unfinished wish leaves this false; an empty wish array counts as complete at once.
        bool canEnd = true;

        for (int i = 0; i < _Wishes.Length; i++)
            if (!_WishScripts[i].Finshed)
                canEnd = false;

        _Completed = canEnd;

        yield return new WaitForSeconds(0.1f);
    }

    private void InitOpeningCutscene()
    {
		// Banner fly up, fade out, tree items fade in, True flies in and then up and over. End of true's fly by animation key fires a func which zooms the camera
        float time = 2.4f;
        float delay = 0.25f;
        float initOffsetY = -9f;

        // The logo rises to local y 9 over 2.4 s after a 0.25 s delay, so TrueFlyInSeqActivate
        // runs about 2.65 s in; the banner fades on the same timing.
        _Logo.transform.DOLocalMoveY(-initOffsetY, time).SetEase(Ease.Linear).SetDelay(delay).OnComplete(TrueFlyInSeqActivate);
        _Banner.DOFade(0f, time).SetEase(Ease.Linear).SetDelay(delay);

        // Tree layers 0, 1 and 2 fade in at separate steps of the cutscene.
        _TreeRenderers[0].DOFade(1f, 2.8f);
    }

    

    private void TrueFlyInSeqActivate()     // Seq = Sequence
    {
        AudioManager.Instance.QueueDialogue(new AudioClip[] { _TrueVoice[0], _TrueVoice[1] });
		
        _TreeRenderers[1].DOFade(1f, 1f);

        Vector3[] points = new Vector3[2];
        points[0] = new Vector3(39f, 3f, -5f);

        float bobAmount = .12f;
        float upYVal = points[0].y + bobAmount;                         // Fly up slightly
        float origYVal = points[0].y;                                   // Return to origin
        float downYVal = points[0].y - bobAmount;                       // Fly down slightly
        float bobTime = 1.2f;                                           // Bob time

        Ease easeIn = Ease.OutSine;
        Ease easeOut = Ease.Linear;

        // Fly In - Bobbing anim
        _TrueFlyInBobSeq = DOTween.Sequence();
        _TrueFlyInBobSeq.SetLoops(-1);
        // Built paused so it does not move the same transform as the fly-in DOMove; the completion
        // callback starts it.
        _TrueFlyInBobSeq.Pause();
        // Each loop bobs 0.12 above and below y 3 over 4.8 s.
        _TrueFlyInBobSeq.Append(_TrueFlyIn.transform.DOLocalMoveY(upYVal, bobTime).SetEase(easeIn));        // Bob up
        _TrueFlyInBobSeq.Append(_TrueFlyIn.transform.DOLocalMoveY(origYVal, bobTime).SetEase(easeOut));     // Origin
        _TrueFlyInBobSeq.Append(_TrueFlyIn.transform.DOLocalMoveY(downYVal, bobTime).SetEase(easeIn));      // Bob down
        _TrueFlyInBobSeq.Append(_TrueFlyIn.transform.DOLocalMoveY(origYVal, bobTime).SetEase(easeOut));     // Origin

        float fromTreeSeqTime = 1.1f;
        Ease inOutFadeEase = Ease.OutSine;

        // Turn on then move to centre
        _TrueFlyIn.SetActive(true);
        _TrueFlyIn.transform.DOMove(points[0], fromTreeSeqTime).SetEase(inOutFadeEase).OnComplete(() =>
        {
            _TrueFlyInBobSeq.Play();
            _TrueFlyInAnim.SetTrigger("Begin");

            AudioManager.Instance.FadeAudio(0.4f);
            // When this dialogue ends, FlyInContinue plays voice clip 2, and its end calls
            // FlyInEnd.
            AudioManager.Instance.StartDialogue(FlyInContinue);
        });
    }

    private void FlyInContinue()
    {
        _TrueFlyInAnim.SetTrigger("MoveArm");
        AudioManager.Instance.PlaySFX(_TrueVoice[2], FlyInEnd);
    }

    private void FlyInEnd()
    {
        AudioManager.Instance.FadeAudio(1f);
        _TrueFlyInAnim.SetTrigger("Done");

        // Pausing the bob first leaves the exit DOMove as the only tween moving True.
        _TrueFlyInBobSeq.Pause();

        _TrueFlyIn.transform.DOMove(new Vector3(50f, 5f, -5f), 1.1f).SetEase(Ease.InSine).OnComplete(TrueFlyBySeqActivate);
    }

    private void TrueFlyBySeqActivate()
    {
        float time = 2.5f;

        _TrueFlyBy.SetActive(true);
        _TrueFlyByAnim.SetTrigger("Begin");
        _TreeRenderers[2].DOFade(1f, time);
    }

    public void ZoomCamera()
    {
        Sequence ZoomSeq = DOTween.Sequence();

        float finalCameraSize = 0.2f;
        float zoomTime = 0.6f;
        // Shrinks the view to size 0.2 in 0.6 s, then places the camera inside the tree.
        ZoomSeq.Append(_MainCam.DOOrthoSize(finalCameraSize, zoomTime).SetEase(Ease.Linear).OnComplete(() => SetCameraInside()));
    }

    private IEnumerator OnFlyByComplete()
    {
        _FlyInComplete = true;

        // Waits until the fly-by clip has played to its end.
        while (_TrueFlyByAnim.GetCurrentAnimatorStateInfo(0).normalizedTime < 1f) { yield return null; }

        _FlyByComplete = true;

        // Zooms only after the fly-by clip on animator layer 0 reaches normalized time 1.
        ZoomCamera();
    }

    private void ActivateWishes()
    {
        _TrueWalking.SetTrigger("Done");
        _TrueMouthAnim.SetTrigger("Wait");

        for (int i = 0; i < _WishScripts.Length; i++)
        {
            // The index is the delay step, so wish i starts moving 0.3 × i s after activation.
            _WishScripts[i].Activate(i);
        }

        // Turns on the completion polling in Update.
        _InTree = true;

        AudioManager.Instance.PlaySFX(_WishesArriveSFX);
        Debug.Log("PLAYED?");
    }
}
