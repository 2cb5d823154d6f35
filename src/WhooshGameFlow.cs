/*
 * Runs a repeating round of a cloud-blowing scene. After loading, it collects character path
 * points and hooks character and Whoosh events. StartGame then darkens the scene, brings in Glum
 * and the clouds, and walks characters in. Each blown cloud goes to a reuse pool and lightens the
 * darkness in proportion. When every cloud is gone, the characters turn happy and a rainbow
 * appears. When all current characters have walked out unblown, a round is added to MidGameEffect
 * and StartGame runs again. Characters that were blown away return after a delay instead.
 */
using DG.Tweening;
using MovementEffects;
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections;
using System.Collections.Generic;

public class WhooshGameFlow : MonoBehaviour {

	#region Fields: Private

	const int MAX_CLOUDS_PER_SIDE = 20;
	const int MIN_CLOUDS_PER_SIDE = 10;

	[SerializeField]
	GameObject _DarkCloudPrefab;
	List<WhooshClouds> _LeftClouds;
	List<WhooshClouds> _RightClouds;
	List<WhooshClouds> _TopClouds;

	List<WhooshClouds> _InactiveClouds; //Cloud that are blown away are disabled and put in this list until next round is started

	[SerializeField]
	WhooshClouds[] _NonGeneratedClouds;
	int _TotalNumberOfClouds;
	int _NumberOfCloudsBlown;

	[SerializeField]
	SpriteRenderer _DarknessOverlay;
	[SerializeField]
	SpriteRenderer[] _RenderersToFade;
	[SerializeField]
	SpriteRenderer _Rainbow;
	/// <summary>
	/// This is the overlay alpha at full darkness. Blown clouds scale it down toward zero.
	/// </summary>
	float _DarknessFadeAlpha = 0.6f;
	BobbingItem _RainbowBob;

	//Cloud Points
	[SerializeField]
	Transform _MinX;
	[SerializeField]
	Transform _MaxX;
	//Tuned distance for cloud select distance
	float _MinDistForBlow;
	float _MaxDistForBlow;

	[SerializeField]
	Transform[] _Entrances;
	[SerializeField]
	Transform[] _EndPoints;
	[SerializeField]
	Transform[] _BackPaths;
	[SerializeField]
	Transform[] _FrontPaths;
	/// <summary>
	/// These hold one array per path. GetComponentsInChildren includes the path's own transform, so
	/// index 0 of each array is the path root.
	/// </summary>
	List<Transform[]> _BackPathPoints;
	List<Transform[]> _FrontPathPoints;

	[SerializeField]
    MossCoveredCharacter[] _BackMossCharacters;
	[SerializeField]
    MossCoveredCharacter[] _FrontMossCharacters;
	/// <summary>
	/// These are the characters entered this round. MakeCharactersHappy and OnBlowStarted act on
	/// them, and the list is cleared once all have walked out.
	/// </summary>
	List<MossCoveredCharacter> _CurrentCharacters;
	int _NumOfCharactersExited;
	
	[SerializeField]
	Whoosh _Whoosh;
	
	bool _GameStarted;

	//Glum
	[SerializeField]
	GloomyGlum _Glum;
	MidGameEffect _MidGameEffect;

	#endregion

	#region Unity Callbacks

	void Start() {
		_LeftClouds = new List<WhooshClouds>();
		_RightClouds = new List<WhooshClouds>();
		_TopClouds = new List<WhooshClouds>();

		_InactiveClouds = new List<WhooshClouds>();

		_CurrentCharacters = new List<MossCoveredCharacter>();

		// This is a Unity coroutine, while the later steps run on Timing. Glum is hooked at once,
		// but the character and Whoosh hooks wait for loading to finish.
		StartCoroutine(StartGameAfterLoad());

		_Glum.OnFinishedFlyBy += OnGlumDoneFlying;
		_RainbowBob = _Rainbow.GetComponent<BobbingItem>();

		_MidGameEffect = FindObjectOfType<MidGameEffect>();
	}

	IEnumerator StartGameAfterLoad() {
		// This polls every frame. Path arrays must be built before StartGame, because
		// BringInCharacters indexes them.
		while(LoadToScene.IsLoading || TopHUD.TutorialInit == false || TopHUD.IsPaused)
		{
			yield return null;
		}

		//Get children transforms for the paths for the characters to walk through
		_BackPathPoints = new List<Transform[]>();
		_FrontPathPoints = new List<Transform[]>();
		for(int i = 0; i < _BackPaths.Length; i++) {
			_BackPathPoints.Add(_BackPaths[i].GetComponentsInChildren<Transform>());
		}
		for(int i = 0; i < _FrontPaths.Length; i++) {
			_FrontPathPoints.Add(_FrontPaths[i].GetComponentsInChildren<Transform>());
		}

		//Setup character delegates
		for(int i = 0; i < _BackMossCharacters.Length; i++) {
			_BackMossCharacters[i].OnWalkedOut += OnMossCharacterWalkedOut;
			_BackMossCharacters[i].OnWalkedIn += OnMossCharacterWalkedIn;
			// Characters stay hidden until BringInCharacters picks them.
			_BackMossCharacters[i].gameObject.SetActive(false);
		}
		for(int i = 0; i < _FrontMossCharacters.Length; i++) {
			_FrontMossCharacters[i].OnWalkedOut += OnMossCharacterWalkedOut;
			_FrontMossCharacters[i].OnWalkedIn += OnMossCharacterWalkedIn;
			_FrontMossCharacters[i].gameObject.SetActive(false);
		}
		
		_Whoosh.OnStartedBlow += OnBlowStarted;

		Timing.RunCoroutine(StartGame());
	}

	/// <summary>
	/// Removing a handler that was never added is a no-op in C#, so this is fine even if loading
	/// never finished.
	/// </summary>
	void OnDestroy() {
		for(int i = 0; i < _BackMossCharacters.Length; i++) {
			_BackMossCharacters[i].OnWalkedIn -= OnMossCharacterWalkedIn;
			_BackMossCharacters[i].OnWalkedOut -= OnMossCharacterWalkedOut;
		}
		for(int i = 0; i < _FrontMossCharacters.Length; i++) {
			_FrontMossCharacters[i].OnWalkedIn -= OnMossCharacterWalkedIn;
			_FrontMossCharacters[i].OnWalkedOut -= OnMossCharacterWalkedOut;
		}
		_Whoosh.OnStartedBlow -= OnBlowStarted;

        _Glum.OnFinishedFlyBy -= OnGlumDoneFlying;
	}

	#endregion

	#region Methods: Public

	void OnGlumDoneFlying() {
		// This releases the input block that StartGame sets before Glum swoops in.
		_Whoosh.BlockInput = false;
	}

	#endregion
	
	#region Methods: Private

	void BringInGlum() {
		// Glum arrives in half the 6 s (3 s), while the darkness, the faded renderers and all the
		// clouds take the full 6 s.
		float time = 6f;
		_Glum.SwoopIn(true, time * 0.5f);
		_DarknessOverlay.DOFade(_DarknessFadeAlpha, time);
		for(int i = 0; i < _RenderersToFade.Length; i++)
			_RenderersToFade[i].DOFade(1f, time);
		BringInClouds(_LeftClouds, WhooshClouds.Direction.Right, time);
		BringInClouds(_RightClouds, WhooshClouds.Direction.Left, time);
		BringInClouds(_TopClouds, WhooshClouds.Direction.Down, time);

		//Manually place the big clouds on left and right side
		for(int i = 0; i < _NonGeneratedClouds.Length; i++) {
			_NonGeneratedClouds[i].Reset(WhooshClouds.Direction.NONE, WhooshClouds.Size.MAX);
			_NonGeneratedClouds[i].gameObject.SetActive(true);
			_NonGeneratedClouds[i].FlyIn(time);
			// Removed first, as OnCloudBlownAway removes it only from a blown cloud, so a fixed cloud
			// left unblown last round is not subscribed twice.
			_NonGeneratedClouds[i].OnWasBlown -= OnCloudBlownAway;
			_NonGeneratedClouds[i].OnWasBlown += OnCloudBlownAway;
		}
		// This count must include both reused and new clouds, and clouds left unblown last round,
		// because round completion compares the blown count, counted from zero, against it.
		_TotalNumberOfClouds = _LeftClouds.Count + _RightClouds.Count + _TopClouds.Count + _NonGeneratedClouds.Length;
		_NumberOfCloudsBlown = 0;

		// The rainbow from the previous round is hidden and stilled so it can reappear when this
		// round is cleared.
		_Rainbow.DOFade(0f, time);
		_RainbowBob.Stop();
	}

	/// <summary>
	/// Pooled clouds are reused first, and only the shortfall is instantiated. For example, a roll
	/// of 15 with 4 pooled spawns 11 and reuses 4. A roll of 15 with 20 pooled spawns 0 and reuses
	/// 15. The pool is shared by the three sides, so earlier calls drain it first.
	/// </summary>
	void BringInClouds(List<WhooshClouds> list, WhooshClouds.Direction dir, float time) {
		int rand = UnityEngine.Random.Range(MAX_CLOUDS_PER_SIDE, MIN_CLOUDS_PER_SIDE);
		int spawnLength = _InactiveClouds.Count < rand ? rand - _InactiveClouds.Count : 0;
		int length = rand - spawnLength;
		for(int i = 0; i < spawnLength; i++) {
			GameObject go = Instantiate(_DarkCloudPrefab);
			WhooshClouds cloud = go.GetComponent<WhooshClouds>();
			list.Add(cloud);
			cloud.Reset(dir, WhooshClouds.Size.Big);
			cloud.FlyIn(time);
			cloud.OnWasBlown += OnCloudBlownAway;
			cloud.transform.SetParent(transform);
		}
		for(int i = 0; i < length; i++) {
			// Clouds are taken from the front of the pool and removed after reading, and
			// re-subscribed because blowing unsubscribed them.
			WhooshClouds c = _InactiveClouds[0];
			list.Add(c);
			_InactiveClouds.RemoveAt(0);
			c.gameObject.SetActive(true);
			c.Reset(dir, WhooshClouds.Size.Big);
			c.FlyIn(time);
			c.OnWasBlown += OnCloudBlownAway;
			c.transform.SetParent(transform);
		}
	}

	IEnumerator<float> StartGame() {
		//Add Glum, and Characters in one sequence
		while(TopHUD.IsPaused || _MidGameEffect.IsPlaying)
		{
			yield return 0f;
		}
		yield return Timing.WaitForSeconds(3f);
		_Whoosh.BlockInput = true;
		BringInGlum();
		
		Timing.RunCoroutine(BringInCharacters());
	}
	
	/// <summary>
	/// Two back characters are chosen and redrawn until they differ. The i-th goes along the i-th
	/// back path, 0.6 s apart. One front character follows on a random front path.
	/// </summary>
	IEnumerator<float> BringInCharacters() {
		int prev = -1;
		int rand = 0;
		for(int i = 0; i < 2; i++) {
			//Give sometime between each character to enter
			rand = UnityEngine.Random.Range(0, _BackMossCharacters.Length);
			while(rand == prev) {
				rand = UnityEngine.Random.Range(0, _BackMossCharacters.Length);
			}
			_CurrentCharacters.Add(_BackMossCharacters[rand]);
			_BackMossCharacters[rand].gameObject.SetActive(true);
			_BackMossCharacters[rand].MakeEntrance(_BackPathPoints[i], false);
			prev = rand;
			yield return Timing.WaitForSeconds(0.6f);
		}

		prev = -1;
		rand = 0;
		for(int i = 0; i < 1; i++) {
			//Give sometime between each character to enter
			rand = UnityEngine.Random.Range(0, _FrontMossCharacters.Length);
			while(rand == prev) {
				rand = UnityEngine.Random.Range(0, _FrontMossCharacters.Length);
			}
			_CurrentCharacters.Add(_FrontMossCharacters[rand]);
			_FrontMossCharacters[rand].gameObject.SetActive(true);
			_FrontMossCharacters[rand].MakeEntrance(_FrontPathPoints[UnityEngine.Random.Range(0, _FrontPaths.Length)], false);
			prev = rand;
			yield return Timing.WaitForSeconds(0.6f);
		}
	}

	void OnCloudBlownAway(WhooshClouds cloud) {
		// Unsubscribing here lets the next BringInClouds subscribe again without doubling. Fixed
		// clouds are found by reference and never pooled.
		cloud.OnWasBlown -= OnCloudBlownAway;
		cloud.gameObject.SetActive(false);
		bool isGenerated = true;
		for(int i = 0; i < _NonGeneratedClouds.Length; i++) {
			if(cloud == _NonGeneratedClouds[i]) {
				isGenerated = false;
				break;
			}
		}
		if(isGenerated) {
			_InactiveClouds.Add(cloud);
			if(_LeftClouds.Contains(cloud))
				_LeftClouds.Remove(cloud);
			else if(_RightClouds.Contains(cloud))
				_RightClouds.Remove(cloud);
			else if(_TopClouds.Contains(cloud))
				_TopClouds.Remove(cloud);
		}
		
		// Darkness tracks the share of clouds remaining. For example, with 40 clouds and 10 blown,
		// f is 0.75, the overlay fades to 0.45 and the other renderers to 0.75.
		_NumberOfCloudsBlown++;
		if(_NumberOfCloudsBlown == _TotalNumberOfClouds) {
			// Both counters are zeroed, so later blows cannot match again until BringInGlum sets a
			// new total.
			_NumberOfCloudsBlown = 0;
			_TotalNumberOfClouds = 0;
			Timing.RunCoroutine(MakeCharactersHappy());
			float z = _Rainbow.transform.position.z;
			// This places the rainbow above the camera by half its sprite height times its local y
			// scale, keeping the rainbow's own z.
			Vector3 rainbowPos = Camera.main.transform.position + Vector3.up * _Rainbow.sprite.bounds.extents.y * _Rainbow.transform.localScale.y;
			rainbowPos.z = z;
			_Rainbow.transform.position = rainbowPos;
			_RainbowBob.Bob();
			_Rainbow.DOFade(1f, 3f).SetEase(Ease.InCubic);
		}
		else {
			float f = ((float)_TotalNumberOfClouds - _NumberOfCloudsBlown) / _TotalNumberOfClouds;
			float a = f * _DarknessFadeAlpha;
			_DarknessOverlay.DOFade(a, 1f);
			for(int i = 0; i < _RenderersToFade.Length; i++)
				_RenderersToFade[i].DOFade(f, 1f);
		}
	}

	IEnumerator<float> MakeCharactersHappy() {
		for(int i = 0; i < _CurrentCharacters.Count; i++) {
			_CurrentCharacters[i].MakeHappy();
			// Happiness is spread over about 2 s. For example, three characters are about 0.67 s
			// apart.
			yield return Timing.WaitForSeconds(2f / _CurrentCharacters.Count);
		}
	}

	void OnBlowStarted() {
		for(int i = 0; i < _CurrentCharacters.Count; i++)
			_CurrentCharacters[i].ShouldGetBlownAway = false;
	}

	void OnMossCharacterWalkedIn() {
    }

    void OnMossCharacterWalkedOut (bool wasBlownAway, MossCoveredCharacter character) {
        // Every walk-out resets the Whoosh boundary and stops the current blow, whether or not the
        // character was blown.
        _Whoosh.ResetBoundary();
		_Whoosh.StopTheBlow = true;
        Debug.Log("character walked out. restart game");
        character.gameObject.SetActive(false);
        if(wasBlownAway)
        {
            // A blown-away character does not count as exited. It returns, so the round continues.
            Timing.RunCoroutine(BringBackBlownCharacter(character));
        }
        else
        {
		    _NumOfCharactersExited++;
		    // When AddRound reports the round done, input stays blocked. StartGame then waits
		    // while MidGameEffect plays.
		    if(_NumOfCharactersExited >= _CurrentCharacters.Count) {
			    _NumOfCharactersExited = 0;
			    _CurrentCharacters.Clear();
				if( _MidGameEffect.AddRound() ) //If round is done (does not ensure we will go into mid game effect)
				{
					_Whoosh.BlockInput = true;
				}
			    Timing.RunCoroutine(StartGame());
		    }
        }
	}

    IEnumerator<float> BringBackBlownCharacter (MossCoveredCharacter character)
    {
        // After 1.5 s the character re-enters with no path and a true flag, instead of a chosen
        // path.
        yield return Timing.WaitForSeconds(1.5f);
        character.gameObject.SetActive(true);
        character.MakeEntrance(null, true);
    }

	#endregion
}
