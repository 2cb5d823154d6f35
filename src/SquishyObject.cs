/*
 * Base class giving subclasses a DOTween squash-and-restore on scale. The first Squish records the
 * current scale as the rest scale; later calls snap back to it before tweening, so a squish
 * started mid-animation returns to the rest scale rather than a half-squished one.
 */
using UnityEngine;
using DG.Tweening;

public abstract class SquishyObject : MonoBehaviour {
	protected enum SquishType {
		NORMAL,
		ELASTIC
	}

	/// <summary>
	/// Vector3.zero marks that no rest scale has been recorded yet.
	/// </summary>
	protected Vector3 _ResetScale = Vector3.zero;

	private const float SQUISH_IN = 0.8f;

	private bool _IsSquished;

	protected void Squish(SquishType type = SquishType.NORMAL) {
		if(_ResetScale != Vector3.zero) {
			transform.localScale = _ResetScale;
		}
		else {
			_ResetScale = transform.localScale;
		} 
		Sequence squishy = DOTween.Sequence();

		Vector3 normalScale = transform.localScale;
		switch(type) {
		case SquishType.NORMAL:
			// Shrinks every axis to 0.8 regardless of the rest scale, then returns over 0.8 s.
			squishy.Append(transform.DOScale(SQUISH_IN, 0.2f).SetEase(Ease.InCubic));
			squishy.Append(transform.DOScale(normalScale, SQUISH_IN).SetEase(Ease.OutCubic));
			break;
		case SquishType.ELASTIC:
			// Shrinks all axes to 0.8 times the x scale in 0.1 s, then springs back over 0.4 s.
			squishy.Append(transform.DOScale(transform.localScale.x * SQUISH_IN, 0.1f).SetEase(Ease.InCubic));
			squishy.Append(transform.DOScale(normalScale, 0.4f).SetEase(Ease.OutElastic, 0.5f));
			break;
		default:
			break;
		}
	}
}
