/*
 * Tutorial bubble button that moves to a talk position, grows, plays a voice clip, then fades,
 * shrinks and pops before returning. Each step starts the next from its tween's OnComplete
 * (ShowTutorial, MovedToTalkPos, ScaledUp, FadeIn, WaitAndFade, FadeOut, OnFadedOut, ScaledDown,
 * Pop), storing the tween in _CurrentTween so a second ShowTutorial while playing can kill it and
 * jump to the fade-out. Update counts idle time and shows hints automatically, and a MidGameEffect
 * pauses that counting while it runs. _IsPlaying is set back to false only by Popped.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;

public class Tutorial : MonoBehaviour {
	[SerializeField]
	private RectTransform _TalkPos;
	private Vector2 _OriginalPosition;

	[SerializeField]
	private Sprite _BubblePopSprite;
	[SerializeField]
	private Sprite _BubbleWholeSprite;
	private Button _TutorialButton;
	private Image _TrueImage;

	[SerializeField]
	private Image _BubbleImage;
	private AudioClip _TutorialClip;

	private bool _UsingAnim;
	[SerializeField]
	private Animator _BubbleAnimator;

	[Header ("Bubble SFX")]
	[SerializeField]
	private AudioClip _BubbleActivate;
	[SerializeField]
	private AudioClip _BubblePop;

	[Header ("Scene dependent audio")]
	[SerializeField]
	private AudioClip _OpeningClip;
	[SerializeField]
	private AudioClip[] _TapHints;
	[SerializeField]
	private AudioClip _IdleHint;

	/// <summary>
	/// Seconds without a press before the first automatic hint.
	/// </summary>
	private float _TimeUntilInitialHint = 20.0f;
	/// <summary>
	/// Seconds between later automatic hints.
	/// </summary>
	private float _TimeAfterInitialHint = 8.0f;

	/// <summary>
	/// Index of the next tap hint, wrapping to 0 after the last.
	/// </summary>
	private int _CurrentHint;

	private float _IdleTimer;
	private bool _PlayedInitialHint;

	private bool _IsPlaying;
	private System.Collections.IEnumerator _WaitToFadeRoutine;
	private Tween _CurrentTween;

	public bool CanPlay {
		get;
		set;
	}

	public delegate void Closed();
	public event Closed OnClosed;

	private bool _InitTutorial;

	void Awake() {
		// ShowTutorial also runs Init if it has not run yet, so the flag keeps it to a single run.
		if(!_InitTutorial) {
			Init();
		}
	}

	private void Init() {
		Debug.Log("Tut Init");
		_TutorialButton = GetComponent<Button>();
		_TrueImage = GetComponent<Image>();
		_OriginalPosition = _TutorialButton.GetComponent<RectTransform>().anchoredPosition;
		_InitTutorial = true;
		CanPlay = true;

		// Needs a MidGameEffect in the scene; the subscriptions below dereference the result.
		_MidGameEffect = FindObjectOfType<MidGameEffect>();
		_MidGameEffect.OnEffectStarted += OnBalloonsStarted;
		_MidGameEffect.OnEffectFinished += OnBalloonsFinished;
	}

	void OnDestroy() {
		_MidGameEffect.OnEffectStarted -= OnBalloonsStarted;
		_MidGameEffect.OnEffectFinished -= OnBalloonsFinished;
	}

	void OnBalloonsFinished() {
		_PauseTimer = false;
		// Idle time restarts at zero so a hint does not fire as soon as the balloons end.
		_IdleTimer = 0;
		CanPlay = true;
	}

	void OnBalloonsStarted() {
		_PauseTimer = true;
		CanPlay = false;
	}

	private bool _PauseTimer;
	private MidGameEffect _MidGameEffect;
	[SerializeField]
	private bool _TrueShutUp;

	void Update() {
		// Idle time is not counted while the tutorial plays or the balloon effect runs.
		if(!_IsPlaying && !_PauseTimer) {
			if(Input.GetMouseButton(0)) {
				// Holding the button keeps resetting the count and brings back the longer 20 s
				// first delay.
				_IdleTimer = 0;
				_PlayedInitialHint = false;
			}

			_IdleTimer += Time.deltaTime;
			// && binds tighter than ||, so the first hint comes after 20 s idle and each later one
			// after 8 s: a hint at 20.02 s with no press, then another 8 s later if there is still
			// none.
			if(!_PlayedInitialHint && _IdleTimer > _TimeUntilInitialHint || _PlayedInitialHint && _IdleTimer > _TimeAfterInitialHint) {
				_PlayedInitialHint = true;
				_IdleTimer = 0;
				if(!_TrueShutUp) {
					ShowTutorial(false, true);
				}				
			}
		}
	}

	/// <summary>
	/// Works as a toggle: while playing it cancels the bubble and raises OnClosed; otherwise it
	/// starts the sequence. The default playerOpened is true, so only a call with both arguments
	/// false plays the opening clip, and every other call takes the next tap hint (with three
	/// hints: 0, 1, 2, 0).
	/// </summary>
	public void ShowTutorial(bool playerOpened = true, bool isAutoHint = false) {
		if(!_InitTutorial) {
			Init();
		}
		_IdleTimer = 0;
		if(_IsPlaying) {
			Debug.Log("Cancel Tutorial");
			_CurrentTween.Kill();
			_CurrentTween = null;
			AudioManager.Instance.StopSFX(_TutorialClip);
			AudioManager.Instance.FadeAudio(1);
			_BubbleAnimator.SetBool("IsPlaying", false);
			StopCoroutine(_WaitToFadeRoutine);
			_WaitToFadeRoutine = null;
			FadeOut();
			if(OnClosed != null) {
				OnClosed();
			}
		}
		else {
			Debug.Log("Show Tutorial");
			_IsPlaying = true;
			_TutorialButton.enabled = false;
			AudioManager.Instance.StopSFX(_IdleHint);
			AudioManager.Instance.PlaySFX(_BubbleActivate, 700);
			// A 0.1 s move to the talk position; from here each step chains the next through
			// OnComplete.
			_CurrentTween = _TutorialButton.transform.DOLocalMove(_TalkPos.localPosition, 0.1f).SetEase(Ease.Linear).OnComplete(MovedToTalkPos);
			if(playerOpened || isAutoHint) {
				_TutorialClip = _TapHints[_CurrentHint];
				_CurrentHint++;
				if(_CurrentHint == _TapHints.Length) {
					_CurrentHint = 0;
				}
			}
			else {
				_TutorialClip = _OpeningClip;
			}
		}
	}

	private void MovedToTalkPos() {
		// Snaps to the talk position's exact world position after the local move.
		_TutorialButton.transform.position = _TalkPos.position;
		_CurrentTween = _TutorialButton.transform.DOScale(3, 0.5f).SetEase(Ease.OutElastic).OnComplete(ScaledUp);
	}

	private void ScaledUp() {
		_TutorialButton.enabled = true;
		FadeIn();
	}

	private void FadeIn() {
		_CurrentTween = _TrueImage.DOFade(1, 0.2f);
		_BubbleAnimator.SetBool("IsPlaying", true);
		// Passes 0.4 to FadeAudio while the clip plays; FadeOut and the cancel path pass 1 again.
		AudioManager.Instance.FadeAudio(0.4f);
		AudioManager.Instance.PlaySFX(_TutorialClip);
		_WaitToFadeRoutine = WaitAndFade();
		StartCoroutine(_WaitToFadeRoutine);
	}

	IEnumerator WaitAndFade() {
		// Waits for the clip length plus 1 s: a 4 s clip closes after 5 s, raising OnClosed just
		// as cancelling does.
		yield return new WaitForSeconds(_TutorialClip.length + 1);
		FadeOut();
		_WaitToFadeRoutine = null;
		if(OnClosed != null) {
			OnClosed();
		}
	}

	private void FadeOut() {
		_BubbleAnimator.SetBool("IsPlaying", false);
		_TutorialButton.enabled = false;
		AudioManager.Instance.FadeAudio(1);
		_CurrentTween = _TrueImage.DOFade(0, 0.1f).OnComplete(OnFadedOut);
	}

	private void OnFadedOut() {
		// The 0.01 s scale to 0 and then to 2 is almost instant and swaps the bubble to the popped
		// sprite in between.
		_CurrentTween = _TutorialButton.transform.DOScale(0, 0.01f).SetEase(Ease.Linear).OnComplete(ScaledDown);
	}

	private void ScaledDown() {
		Debug.Log("Close Tutorial");
		_BubbleAnimator.SetTrigger("AboutToPop");
		_BubbleImage.sprite = _BubblePopSprite;
		_CurrentTween = _TutorialButton.transform.DOScale(2, 0.01f).SetEase(Ease.Linear).OnComplete(Pop);
	}

	private void Pop() {
		_BubbleAnimator.enabled = true;
		_BubbleAnimator.SetTrigger("Pop");
		AudioManager.Instance.PlaySFX(_BubblePop);
	}

	private void Popped() {
		// Restores alpha 0, the whole sprite, scale 1 and the original position, then fades back
		// in; until this runs, Update's idle count stays stopped and ShowTutorial takes the cancel
		// branch.
		_IsPlaying = false;
		_BubbleImage.color = new Color(_BubbleImage.color.r, _BubbleImage.color.g, _BubbleImage.color.b, 0);
		_BubbleImage.sprite = _BubbleWholeSprite;
		_TutorialButton.transform.localScale = new Vector3(1, 1, 1);
		_TutorialButton.GetComponent<RectTransform>().anchoredPosition = _OriginalPosition;
		_TrueImage.DOFade(1, 0.5f);
		_BubbleImage.DOFade(1, 0.5f).OnComplete(FadedBackIn);
	}

	private void FadedBackIn() {
		_TutorialButton.enabled = true;
	}

	private void PlayHint() {
		AudioManager.Instance.PlaySFX(_IdleHint);
		// Pulses the scale 1 to 1.2 to 1 twice, one second in all, with the button disabled until
		// HintPlayed.
		_TutorialButton.enabled = false;
		Sequence move = DOTween.Sequence();
		move.Append(_TutorialButton.transform.DOScale(1.2f, 0.25f).SetEase(Ease.InElastic, 0.7f));
		move.Append(_TutorialButton.transform.DOScale(1, 0.25f).SetEase(Ease.OutElastic, 0.7f));
		move.Append(_TutorialButton.transform.DOScale(1.2f, 0.25f).SetEase(Ease.InElastic, 0.7f));
		move.Append(_TutorialButton.transform.DOScale(1, 0.25f).SetEase(Ease.OutElastic, 0.7f));
		move.Play().OnComplete(HintPlayed);
	}

	private void HintPlayed() {
		_TutorialButton.enabled = true;
	}
}
