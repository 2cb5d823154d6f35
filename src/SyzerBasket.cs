/*
 * Basket that opens on its own after a short delay, or on an explicit call, passing its position
 * to the snack script; clicks while the game is not paused play a wiggle that cannot overlap
 * itself. The auto-open timer only advances while the basket is inactive and the game is not
 * paused.
 */
using UnityEngine;
using DG.Tweening;

public class SyzerBasket : MonoBehaviour {
	private const float START_TIME = 5;
	private const float EJECT_TIME = 0.25f;

	[SerializeField]
	private ParticleSystem _PartSys;
	[SerializeField]
	private SyzerSnack _SnackScript;

	private bool _IsActive;
	private bool _IsOpen;
	private bool _IsWiggling;

	/// <summary>
	/// Accumulates frame time; with EJECT_TIME 0.25 the basket opens on the first frame after the
	/// total has reached 0.25 s, since the Timer reports done only on a call made once the limit is
	/// met.
	/// </summary>
	private Timer _AutoEjectTimer;
	/// <summary>
	/// Marks the basket inactive, unpauses the timer and zeroes it so the countdown to auto-open
	/// starts over.
	/// </summary>
	public void Reset() {
		_IsActive = false;
		_AutoEjectTimer.Paused = false;
		_AutoEjectTimer.CurrentTime = 0;
	}

	public void StartingBasketOpening() {
		OpenBasket();
	}

	[Header("SFX")]
	[SerializeField]
	private AudioClip _OpeningSFX;

	[SerializeField]
	private AudioClip _WiggleSFX;

	void Awake() {
		_AutoEjectTimer = new Timer(EJECT_TIME);
		_IsWiggling = false;
	}

	void Start() {
		// Skipped when the manager reports FirstTime; the timer made in Awake is already unpaused
		// and at zero.
		if(!SyzerGameManager.Instance.FirstTime) {
			Reset();
		}
	}

	void Update() {
		if(!_IsActive && !SyzerGameManager.Instance.Paused) {
			if(_AutoEjectTimer.CheckTime(Time.deltaTime)) {
				OpenBasket();
			}
		}
	}

	void OnMouseDown() {
		if(!SyzerGameManager.Instance.Paused) {
			WiggleBasket();
		}
	}

	private void OpenBasket() {
		// Pausing the timer, together with _IsActive, stops the auto-open from firing again until
		// Reset.
		_AutoEjectTimer.Paused = true;
		AudioManager.Instance.PlaySFX(_OpeningSFX);
		_IsActive = true;
		_SnackScript.Activate(transform.position);
	}

	private void WiggleBasket() {
		// _IsWiggling blocks overlapping wiggles and is cleared by the last tween's OnComplete.
		if(!_IsWiggling) {
			_PartSys.Play();
			AudioManager.Instance.PlaySFX(_WiggleSFX);
			_IsWiggling = true;
			Sequence wiggle = DOTween.Sequence();
			float moveAmt = 2.5f;
			// Tilts 2.5 degrees one way about z, then 2.5 degrees the other way from the start,
			// then back to the start: 0.2 s per step, 0.6 s in all.
			Vector3 current = transform.eulerAngles; 
			Vector3 left = current;
			left.z -= moveAmt;
			Vector3 right = transform.eulerAngles;
			right.z += moveAmt;
			float wiggleDur = 0.2f;
			Ease wiggleEase = Ease.OutBack;
			Ease backEase = Ease.Linear;
			wiggle.Append(transform.DORotate(left, wiggleDur).SetEase(wiggleEase));
			wiggle.Append(transform.DORotate(right, wiggleDur).SetEase(wiggleEase));
			wiggle.Append(transform.DORotate(current, wiggleDur).SetEase(backEase).OnComplete(() => _IsWiggling = false));
		}
	}
}
