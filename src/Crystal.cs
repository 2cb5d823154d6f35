/*
 * Drives a tappable crystal prop that drops into view and lifts away. Awake caches its parts,
 * picks out the rotate clip by name, and starts with the spotlight and glow sprite unlit. A tap
 * nudges the body and plays a short particle burst, and WasHit plays the hit animation with a
 * longer burst. TweenIn lowers the crystal and lights it, while TweenOut raises and dims it and
 * then tells the character assigned through Grizmo that it left.
 */
using System.Collections.Generic;
using UnityEngine;
using MovementEffects;
using DG.Tweening;

public class Crystal : MonoBehaviour
{
	private ParticleSystem _ParticleFX;
	private Animator _RotateAnim;
	private AnimationClip _RotateClip;
	[SerializeField] private float _UpY;
	[SerializeField] private float _DownY;
	private Rigidbody2D _Body;
	private SpriteRenderer _Renderer;
	private Light _Spotlight;
	private float _OriginalLightIntensity;
	private Lightbulb _LightBase;
	[SerializeField] private SpriteRenderer _LightRenderer;
	private CuBigglyCharacter _Grizmo;

	[Header("SFX")]
	[SerializeField] private AudioClip _TouchSFX;

	public float Height
	{
	  // Extents are half the sprite's bounds, so this is half the scaled height: a sprite 2 units
	  // tall at scale 1.5 gives 1.5.
	  get { return _Renderer.sprite.bounds.extents.y * transform.localScale.y; }
	}

	public Color LightColor
	{
	  set { _Spotlight.color = value; }
	}

	public CuBigglyCharacter Grizmo
	{
		set { _Grizmo = value; }
	}

	void Awake()
	{
		_ParticleFX = GetComponentInChildren<ParticleSystem>();
		
		_RotateAnim = GetComponent<Animator>();
		var tempClips = _RotateAnim.runtimeAnimatorController.animationClips;
		
		_Spotlight = GetComponentInChildren<Light>();
		// The inspector intensity is kept so TweenIn can fade back up to it after the light is
		// zeroed here.
		_OriginalLightIntensity = _Spotlight.intensity;
		_Spotlight.intensity = 0f;

		// Zero alpha hides the glow sprite until TweenIn fades it to 1.
		_LightRenderer.color = new Color (1f, 1f, 1f, 0f);

		_Renderer = GetComponent<SpriteRenderer>();
		_Body = GetComponent<Rigidbody2D>();

		for(int i=0; i < tempClips.Length; ++i)
		{
			if (tempClips[i].name == "Crystal_ROTATE")
			{
				_RotateClip = tempClips[i];
			}
		}
	}

	void OnMouseDown()
	{
		AudioManager.Instance.PlaySFX (_TouchSFX);
		// X falls in -1..1 and y in 0..1, so the push goes sideways or upward, never down.
		var randomForce = new Vector2(Random.Range(-1f, 1f), Random.Range(0f, 1f));
		_Body.AddForceAtPosition(randomForce, Camera.main.ScreenToWorldPoint(Input.mousePosition));
		_ParticleFX.Play();
		var main = _ParticleFX.main;
		// The burst stops after 7.5% of the main duration; a 2 second system stops at 0.15
		// seconds.
		Timing.RunCoroutine(TurnOffFX(main.duration * 0.075f));
	}

	public void WasHit()
	{
		_RotateAnim.SetTrigger("WasHit");
		_ParticleFX.Play();
		// Particles last the rotate clip's length plus 1.5 seconds.
		Timing.RunCoroutine(TurnOffFX(_RotateClip.length + 1.5f));
	}

	private IEnumerator<float> TurnOffFX(float secs)
	{
		yield return Timing.WaitForSeconds(secs);
		_ParticleFX.Stop();
	}

  public void TweenOut()
  {
    transform.DOMoveY(_UpY, 2f, false).SetEase(Ease.InBack, 2f).OnComplete(TweenedOut);
    _Spotlight.DOIntensity(0f, 4f);
    _LightRenderer.DOFade(0, 4F);
  }

  public void TweenIn(TweenCallback onComplete)
  {
		// The float compare is exact, so a crystal already at _DownY skips the tweens and runs
		// onComplete at once.
		if (transform.position.y != _DownY)
		{
			if (onComplete != null)
			{
			    transform.DOMoveY(_DownY, 2f, false).SetEase(Ease.OutBack, 2f).OnComplete(onComplete);
			    _Spotlight.DOIntensity(_OriginalLightIntensity, 2f);
			    _LightRenderer.DOFade(1, 2F);
			}
			else
			{
			    transform.DOMoveY(_DownY, 2f, false).SetEase(Ease.OutBack, 2f);
			    _Spotlight.DOIntensity(_OriginalLightIntensity, 2f);
			    _LightRenderer.DOFade(1, 2F);
			}
		}
		else
		{
			if (onComplete != null)
			{
				onComplete();
			}
		}
  }

	private void TweenedOut()
	{
		// Clearing _Grizmo makes Exited and the reset trigger fire once per assignment.
		if (_Grizmo != null)
		{
			_Grizmo.Exited();
			_Grizmo = null;
			_RotateAnim.SetTrigger("WasReset");
		}
	}
}
