/*
 * Counts rounds and, every _RoundsBeforeEffect rounds, plays a celebration: a cheer clip, the
 * object centred on the main camera's x, OnEffectStarted raised and every child ParticleSystem
 * started. StopEffect then stops emission after _EffectTime and waits until no particles remain
 * before raising OnEffectFinished and clearing IsPlaying. While playing, each click moves
 * _TapCollider to the click point and enables it for one frame. Child BalloonPop components report
 * when their balloons are all popped, and once the reports match the number of balloon systems a
 * second clip plays.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using MovementEffects;

public class MidGameEffect : MonoBehaviour {
	private ParticleSystem[] _ParticleSystems;
	/// <summary>
	/// Seconds the particle systems emit before StopEffect stops them.
	/// </summary>
	private float _EffectTime = 3.0f;
	private bool _IsPlaying;
	public bool IsPlaying {
		get {
			return _IsPlaying;
		}
	}

	/// <summary>
	/// Rounds counted since the last effect; AddRound sets it back to 0 when it reaches
	/// _RoundsBeforeEffect.
	/// </summary>
	private int _RoundCount;

	[SerializeField]
	private int _RoundsBeforeEffect = 2;
	[SerializeField]
	private Collider _TapCollider;

	public delegate void EffectStarted();
	public event EffectStarted OnEffectStarted;

	public delegate void EffectFinished();
	public event EffectFinished OnEffectFinished;

	private BalloonPop[] _BalloonSystems;
	/// <summary>
	/// OnAllBalloonsPopped reports counted since the effect began, compared against the number of
	/// balloon systems.
	/// </summary>
	private int _SystemsComplete;

	[Header("SFX")]
	[SerializeField]
	private AudioClip _CheerSFX;
	[SerializeField]
	private AudioClip _AllPoppedSFX;

	void Awake() {
		_ParticleSystems = GetComponentsInChildren<ParticleSystem>();
		_BalloonSystems = GetComponentsInChildren<BalloonPop>();

		for(int i = 0; i < _BalloonSystems.Length; ++i) {
			_BalloonSystems[i].OnAllBalloonsPopped += BalloonSystemComplete;
		}
	}

	/// <summary>
	/// Detaches from the same balloon systems Awake subscribed to.
	/// </summary>
	void OnDestroy() {
		for(int i = 0; i < _BalloonSystems.Length; ++i) {
			_BalloonSystems[i].OnAllBalloonsPopped -= BalloonSystemComplete;
		}
	}

	/// <summary>
	/// Returns the playing flag after counting this round. With the default of 2, the first call
	/// makes the count 1 and returns the current flag; the second makes it 2, plays the effect,
	/// resets to 0 and returns true. Because the test is ==, a _RoundsBeforeEffect of 0 or less is
	/// never matched.
	/// </summary>
	public bool AddRound() {
		_RoundCount++;
		if(_RoundCount == _RoundsBeforeEffect) {
			PlayEffect();
			_RoundCount = 0;
		}
		return _IsPlaying;
	}

	private void PlayEffect() {
		// Clears the completion count so balloons popped in an earlier effect do not count toward
		// this one.
		_SystemsComplete = 0;
		AudioManager.Instance.PlaySFX(_CheerSFX);
		// Only x changes, so the effect is horizontally centred on the main camera while keeping
		// its own y and z.
		Vector3 pos = transform.position;
		pos.x = Camera.main.transform.position.x;
		transform.position = pos;
		_IsPlaying = true;
		if(OnEffectStarted != null) {
			OnEffectStarted();
		}
		for(int i = 0; i < _ParticleSystems.Length; ++i) {
			_ParticleSystems[i].Play(); 
		}
		Timing.RunCoroutine(StopEffect());
	}

	/// <summary>
	/// Runs on the Timing scheduler. After stopping emission it sums the live particle count every
	/// frame until it reaches zero, so OnEffectFinished fires when the last particle dies rather
	/// than when emission stops.
	/// </summary>
	IEnumerator<float> StopEffect() {
		yield return Timing.WaitForSeconds(_EffectTime);
		int particleCount = 0;
		for(int i = 0; i < _ParticleSystems.Length; ++i) {
			_ParticleSystems[i].Stop();
			particleCount += _ParticleSystems[i].particleCount;
		}
		while(particleCount > 0) {
			particleCount = 0;
			for(int i = 0; i < _ParticleSystems.Length; ++i) {
				particleCount += _ParticleSystems[i].particleCount;
			}
			yield return 0;
		}
		Debug.Log("EFFECT FINISHED");
		if(OnEffectFinished != null) {
			OnEffectFinished();
		}
		_IsPlaying = false;
	}

	void Update() {
		// Switches off the collider enabled on the previous frame, so each tap's collider is
		// active for a single frame.
		if(_TapCollider.enabled) {
			_TapCollider.enabled = false;
		}
		if(_IsPlaying && Input.GetMouseButtonDown(0)) {
			Vector3 tapPos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
			// Puts the collider at the depth of the first particle system, which requires at least
			// one child ParticleSystem.
			tapPos.z = _ParticleSystems[0].transform.position.z;
			_TapCollider.transform.position = tapPos;
			Debug.Log("tap pos: " + tapPos);
			_TapCollider.enabled = true;
		}
	}

	private void BalloonSystemComplete() {
		_SystemsComplete++;
		// Resets the count so a further set of completions is counted afresh.
		if(_SystemsComplete >= _BalloonSystems.Length) {
			_SystemsComplete = 0;
			Debug.LogWarning("Wow, you got them all...");
			AudioManager.Instance.PlaySFX(_AllPoppedSFX);
		}
	}
}
