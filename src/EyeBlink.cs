/*
 * Makes two eyelids blink at random intervals by scaling them on Y with DOTween, and can mirror
 * the lids. Awake records each lid's authored Y scale, opens both by setting it to zero, and
 * starts a MEC coroutine whose wait ends in Blink. Blink's completion callback starts a fresh
 * coroutine, so blinks chain for the object's lifetime, and Pause holds the chain only at the
 * coroutine's two wait points.
 */
using System.Collections;
using System.Collections.Generic;
using MovementEffects;
using UnityEngine;
using DG.Tweening;

public class EyeBlink : MonoBehaviour {
	[SerializeField]
	private Transform _LeftEyelid;
	[SerializeField]
	private Transform _RightEyelid;

	/// <summary>
	/// Authored Y scale of each lid, the size a lid grows to mid-blink.
	/// </summary>
	private float _LeftOriginalScale;
	private float _RightOriginalScale;

	public bool Pause { get; set; }

	void Awake () {
		_LeftOriginalScale = _LeftEyelid.transform.localScale.y;
		_RightOriginalScale = _RightEyelid.transform.localScale.y;
		_LeftEyelid.transform.localScale = new Vector3(_LeftEyelid.transform.localScale.x, 0.0f, _LeftEyelid.transform.localScale.z);
		_RightEyelid.transform.localScale = new Vector3(_RightEyelid.transform.localScale.x, 0.0f, _RightEyelid.transform.localScale.z);
		Timing.RunCoroutine(BlinkTimer());
	}

	private IEnumerator<float> BlinkTimer() {
		while (Pause) { yield return 0; }
		// The integer overload of Random.Range excludes its upper bound, so the wait is 3, 4, 5 or
		// 6 whole seconds.
		yield return Timing.WaitForSeconds(Random.Range(3, 7));

		while (Pause) { yield return 0; }
		// Range(0, 100) yields 0 to 99 and only 71 to 99 pass, so about 29 in 100 blinks are
		// doubled.
		Blink(Random.Range(0, 100) > 70);
	}

	/// <summary>
	/// Each lid grows to its stored scale and shrinks to zero at 0.1 s per step, so a blink takes
	/// 0.2 s and a looped double blink 0.4 s.
	/// </summary>
	private void Blink(bool twice) {
		float time = 0.1f;

		Sequence leftBlink = DOTween.Sequence();
		leftBlink.Append(_LeftEyelid.DOScaleY(_LeftOriginalScale, time));
		leftBlink.Append(_LeftEyelid.DOScaleY(0.0f, time));

		Sequence rightBlink = DOTween.Sequence();
		rightBlink.Append(_RightEyelid.DOScaleY(_RightOriginalScale, time));
		rightBlink.Append(_RightEyelid.DOScaleY(0.0f, time));

		if (twice) {
			leftBlink.SetLoops(2);
			rightBlink.SetLoops(2);
		}
		 
		// Only the left sequence restarts the timer; the right one has identical timings and
		// loops, so both end together.
		leftBlink.OnComplete(() => { BlinkCompleted(); });
	}

	private void BlinkCompleted() {
		Timing.RunCoroutine(BlinkTimer());
	}

	/// <summary>
	/// Mirrors the lid across its parent's X axis by negating its local X position and Z rotation.
	/// </summary>
	public void FlipLeft() {
		_LeftEyelid.localPosition = new Vector3(_LeftEyelid.localPosition.x * -1.0f, _LeftEyelid.localPosition.y, _LeftEyelid.localPosition.z);
		_LeftEyelid.localEulerAngles = new Vector3(_LeftEyelid.localEulerAngles.x, _LeftEyelid.localEulerAngles.y, _LeftEyelid.localEulerAngles.z * -1);
	}

	public void FlipRight() {
		_RightEyelid.localPosition = new Vector3(_RightEyelid.localPosition.x * -1.0f, _RightEyelid.localPosition.y, _RightEyelid.localPosition.z);
		_RightEyelid.localEulerAngles = new Vector3(_RightEyelid.localEulerAngles.x, _RightEyelid.localEulerAngles.y, _RightEyelid.localEulerAngles.z * -1);
	}

	public void Flip() {
		FlipLeft();
		FlipRight();
	}
}
