/*
 * Drives the in-game HUD. It owns the static pause flag and the OnPause/OnUnPause events that
 * other scripts listen to, and it places particles behind the back button. The tutorial starts
 * once scene loading and the screen transition are done. Opening the tutorial pauses the game
 * until it closes. The back button pauses, plays effects and returns to the main menu after one
 * second, and it is disabled while the mid-game effect plays.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

using System.Collections.Generic;
using System.Collections;
using UnityEngine.UI;
using DG.Tweening;
using UnityEngine.Analytics;

public class TopHUD : MonoBehaviour
{

    public delegate void Paused();
    public static event Paused OnPause;

    public delegate void UnPaused();
    public static event UnPaused OnUnPause;


    public bool _AutoPlayTutorial;

    /// <summary>
    /// Static, so it is shared across instances; OnDestroy sets it false again, and TutorialInit
    /// exposes it.
    /// </summary>
    private static bool _TutStarted = false;

    [SerializeField]
    private Tutorial _Tutorial;


    private static bool _IsPaused;
    public static bool IsPaused { get { return _IsPaused; } }

    [SerializeField]
    private ParticleSystem _BackButtonParticles;

    [SerializeField]
    private Camera _FXCamera;
    private Canvas _FXCanvas;

    [SerializeField]
    private RectTransform _BackButtonRT;
    private Button _BackButton;
    private Canvas _ThisCanvas;

    public static bool TutorialInit { get { return _TutStarted; } }

    private MidGameEffect _MidGameEffect;

    [Header("SFX")]
    [SerializeField]
    private AudioClip _ReturnSFX;

    private void Start()
    {
        _BackButton = _BackButtonRT.GetComponent<Button>();
        _FXCanvas = _BackButtonParticles.GetComponentInParent<Canvas>();
        _ThisCanvas = GetComponentInParent<Canvas>();
        // The static flag is cleared on each scene start, because it would otherwise keep the
        // previous scene's value.
        _IsPaused = false;
        // Puts the particles at the top-left corner, offset by half the button size scaled by the
        // canvas: a 1920×1080 screen with a 200×100 button at scale 1 gives (-860, 490), which is
        // then scaled by the FX canvas.
        Vector2 tempPos = new Vector2((-Screen.width * .5f) + _BackButtonRT.sizeDelta.x * .5f * _ThisCanvas.transform.localScale.x, (Screen.height * .5f) - _BackButtonRT.sizeDelta.y * .5f * _ThisCanvas.transform.localScale.x);
        _BackButtonParticles.transform.position = tempPos * _FXCanvas.transform.localScale.x;

        _MidGameEffect = FindObjectOfType<MidGameEffect>();
        _MidGameEffect.OnEffectStarted += BalloonEffectStarted;
        _MidGameEffect.OnEffectFinished += BalloonEffectFinished;

        StartCoroutine(StartTutorialAfterLoading());
    }

    private void OnDestroy()
    {
        _TutStarted = false;
        _MidGameEffect.OnEffectStarted -= BalloonEffectStarted;
        _MidGameEffect.OnEffectFinished -= BalloonEffectFinished;
    }

    private void BalloonEffectStarted()
    {
        _BackButton.enabled = false;
    }

    private void BalloonEffectFinished()
    {
        _BackButton.enabled = true;
    }

    void StartTut()
    {
        if (_AutoPlayTutorial)
        {
            OpenTutorial(false);
        }
        _TutStarted = true;
    }

    private IEnumerator StartTutorialAfterLoading()
    {
        while(LoadToScene.IsLoading || (ScreenTransition.Instance != null && !ScreenTransition.Instance.IsDone))
        {
            yield return null;
        }
        Debug.Log("Tutorial starting");
        StartTut();
    }

    private void OpenTutorial(bool playerClick)
    {
        if (_Tutorial.CanPlay)
        {
            // Pauses and subscribes only when not already paused, so the close handler is attached
            // once; the tutorial is shown either way.
            if (!_IsPaused)
            {
                _IsPaused = true;
                if (OnPause != null)
                {
                    OnPause.Invoke();
                }
                // TutorialClosed detaches itself, so each pause made here pairs with one unpause.
                _Tutorial.OnClosed += TutorialClosed;
            }
            _Tutorial.ShowTutorial(playerClick, false);
        }
    }

    public void ClickedWishingTree()
    {
        Debug.Log("Go back to the Wishing Tree!");
        _BackButton.enabled = false;
        _BackButtonRT.DOScale(0.9f, 0.05f).OnComplete(() =>
        {
            _BackButtonRT.DOScale(1f, 0.6f).SetEase(Ease.OutElastic, 1f);
        });
        AudioManager.Instance.KillDialogue();
        AudioManager.Instance.StopAllSFX();
        AudioManager.Instance.PlaySFX(_ReturnSFX);
        // Pauses with no matching unpause, since the scene is left afterwards.
        _IsPaused = true;
        if (OnPause != null)
        {
            OnPause.Invoke();
        }
        _BackButtonParticles.Play();
        // The button bounce and particles play during the one-second wait; then the FX camera is
        // turned off and the transition to the main menu begins.
        StartCoroutine(ExitAfterTime(1f));
    }

    private IEnumerator ExitAfterTime(float seconds)
    {
        yield return new WaitForSeconds(seconds);
        _FXCamera.gameObject.SetActive(false);
        ScreenTransition.Instance.Activate(LoadToScene.SceneName.MainMenu);
    }

    public void ClickedTutorial()
    {
        OpenTutorial(true);
        // Unlike the automatic start, a click passes playerClick as true and logs an analytics
        // event.
        Analytics.CustomEvent("Activated True Bubble");
    }

    private void TutorialClosed()
    {
        _Tutorial.OnClosed -= TutorialClosed;
        _IsPaused = false;
        if (OnUnPause != null)
        {
            OnUnPause.Invoke();
        }
    }
}
