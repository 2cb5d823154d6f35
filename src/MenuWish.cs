/*
 * Makes a menu wish selectable by tap. When the wish is active and no selection is underway, a
 * press over its collider squishes it, plays a particle burst and a select sound, and has the
 * character speak a selection line. When that line ends, SwitchScene pauses the character's
 * timers, stops voice and effects, and fades the music. It then plays a start jingle followed by
 * the wish's music track and hands the scene change to ScreenTransition. The static _PrepLeave is
 * shared by every wish, so the first selection locks out the rest until a wish's Awake clears it.
 */
using UnityEngine;
using DG.Tweening;

public class MenuWish : SquishyObject
{
    [SerializeField]
    protected AudioClip _MusicTrack;

    [SerializeField]
    private AudioClip _TrueSelectClip;

    [SerializeField]
    private AudioClip _SelectSFX;

    [SerializeField]
    private string _SceneName;

    [SerializeField]
    private LoadToScene.SceneName _Scene;

    private Collider2D _Collider;

    private static bool _PrepLeave = false;

    // wish is active or not
    // if active and tap on it, change scene
    // play sounds and slight deformation when tapped
    // set active or not

    [SerializeField]
    private bool _IsActive;

    [SerializeField]
    private AudioClip _WishStartMusic;

    [SerializeField]
    private ParticleSystem _SelectPart;

    public bool IsActive
    {
        get
        {
            return _IsActive;
        }

        set
        {
            _IsActive = value;
        }
    }

    public static bool PrepLeave
    {
        get
        {
            return _PrepLeave;
        }
    }

	// Use this for initialization
	void Awake ()
    {
        _Collider = GetComponent<Collider2D>();
        // Wishes start inactive whatever the inspector says; IsActive must be set from other code
        // before a press can select this wish.
        _IsActive = false;
        _PrepLeave = false;
    }
	
	// Update is called once per frame
	void Update ()
    {
        // if mouse down
        //  see if collider overlaps mouse position
        //  if true and _IsActive, select the wish

        if(Input.GetMouseButtonDown(0))
        {
            Vector3 mousePos = Input.mousePosition;
            // The Vector2 assignment drops the world z, leaving the x and y that OverlapPoint
            // tests.
            Vector2 mousePos2d = Camera.main.ScreenToWorldPoint(mousePos);

            if(_Collider.OverlapPoint(mousePos2d) && !_PrepLeave && _IsActive)
            {
                Squish(SquishyObject.SquishType.NORMAL);
                _SelectPart.Play();
                AudioManager.Instance.KillDialogue();
                AudioManager.Instance.StopAllSFX();
                AudioManager.Instance.PlaySFXVolume(_SelectSFX, 0.6f);
                AudioManager.Instance.QueueDialogue
                (
                    new AudioClip[]
                    {
                        _TrueSelectClip
                    }
                );
                AudioManager.Instance.StartDialogue(SwitchScene);

                MenuTrue.Instance.SetMouthAnim(true);

                // Set after the selection has started, so presses in later frames on any wish are
                // ignored.
                _PrepLeave = true;
            }
        }
	}

    private void SwitchScene()
    {
        MenuTrue.Instance.PauseAllTimers();
        AudioManager.Instance.KillDialogue();
        AudioManager.Instance.StopAllSFX();
        AudioManager.Instance.FadeOutMusic();
        // The music track starts only from the jingle's completion callback, and only when one is
        // assigned.
        AudioManager.Instance.PlaySFX(_WishStartMusic, () =>
        {
            if(_MusicTrack != null)
            {
                AudioManager.Instance.PlayMusic(_MusicTrack, true);
            }
        });
        MenuTrue.Instance.SetMouthAnim(false);
        Debug.Log(_SceneName);
        // _SceneName is only logged; the scene that loads comes from _Scene.
        ScreenTransition.Instance.Activate(_Scene);
    }

    // slowly swing back and forth
    private void InitRockingWish()
    {
        // Builds an endlessly looping rock: 5 degrees one way, back, 5 degrees the other way,
        // back, at 3 seconds per leg, for a 12-second cycle.
        var s = DOTween.Sequence();
        s.SetLoops(-1);
        float delta = 5f;
        Vector3 p = transform.eulerAngles;
        Vector3 pLeft = p;
        pLeft.z += delta;
        Vector3 pRight = p;
        pRight.z -= delta;

        Ease easeLess = Ease.OutSine;
        Ease easeMore = Ease.Linear;
        float time = 3f;

        s.Append(transform.DOLocalRotate(pLeft, time).SetEase(easeLess));
        s.Append(transform.DOLocalRotate(p, time).SetEase(easeMore));
        s.Append(transform.DOLocalRotate(pRight, time).SetEase(easeLess));
        s.Append(transform.DOLocalRotate(p, time).SetEase(easeMore));
    }
}
