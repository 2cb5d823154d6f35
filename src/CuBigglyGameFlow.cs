/*
 * Runs the rounds. It waits for the scene load and any mid-game effect, then chooses colors for
 * the character and the bulbs' pipes and picks an entry side. Next it tweens the crystals in, and
 * the first crystal's tween callback summons the character. When the character exits, the next
 * round is scheduled after a delay set by the result; touching a crystal tweens all crystals out.
 * CheckPowerJump lets the CuBiggly trigger the character's faster launch.
 */
using UnityEngine;
using System.Collections.Generic;
using MovementEffects;
using DG.Tweening;
using System.Collections;

public class CuBigglyGameFlow : MonoBehaviour
{
    /// <summary>
    /// _GreenIndex and _RedIndex are indices into this palette.
    /// </summary>
    public Color[] Colors;
	/// <summary>
	/// One color per bulb, kept so later rounds can reuse the layout without reshuffling.
	/// </summary>
	private Color[] _RoundColors;
	private Color _PrevColor;
    [SerializeField]
    private int _GreenIndex;
    [SerializeField]
    private int _RedIndex;

    [SerializeField]
    private CuBigglyCharacter _Character;
    [SerializeField]
    private Lightbulb[] _Lightbulbs;
    private Lightbulb _ChosenBulb;
    [SerializeField]
    private SpriteRenderer[] _Pipes;

    [SerializeField]
    private Transform _LeftStart;
    [SerializeField]
    private Transform _LeftEnd;
    [SerializeField]
    private Transform _RightStart;
    [SerializeField]
    private Transform _RightEnd;

    private Vector3 _CurrentSideStart;
    private Vector3 _CurrentSideEnd;
    private Vector3 _TargetSideStart;
    private Vector3 _TargetSideEnd;

    /// <summary>
    /// Both start at 1, so the first round always builds a new layout.
    /// </summary>
    private int _RoundCount = 1;
    private int _RoundsTillColorChanges = 1;

    private MidGameEffect _MidGameEffect;
    private CuBiggly _Cubiggly;

    [SerializeField, Header("SFX")]
    private AudioClip _CrystalSFX;
    
    /// <summary>
    /// These read the bulbs at indices 0 and 2.
    /// </summary>
    public float FirstLightbulbX { get { return _Lightbulbs[0].transform.position.x; } }
    public float LastLightbulbX { get { return _Lightbulbs[2].transform.position.x; } }

	void Start()
	{
        _Cubiggly = FindObjectOfType<CuBiggly>();

        _Character.OnExitedScene += CharacterExited;
        _Character.OnTouchedCrystal += GrizmoTouchedCrystal;

		_RoundColors = new Color[_Lightbulbs.Length];

        _MidGameEffect = FindObjectOfType<MidGameEffect>();
        StartCoroutine(StartGameAfterLoad());
    }

    void OnDestroy()
    {
        _Character.OnExitedScene -= CharacterExited;
        _Character.OnTouchedCrystal -= GrizmoTouchedCrystal;
	}

    /// <summary>
    /// Waits frame by frame for loading to finish, then hands off to a MovementEffects coroutine
    /// with a 2 s delay.
    /// </summary>
    IEnumerator StartGameAfterLoad()
    {
        while (LoadToScene.IsLoading)
        {
            yield return null;
        }

        Timing.RunCoroutine(StartGameAfterTime(2));
    }

    IEnumerator<float> StartGameAfterTime(float seconds)
    {
        yield return Timing.WaitForSeconds(seconds);

        // No round starts while the mid-game effect plays.
        while (_MidGameEffect.IsPlaying)
        {
			yield return 0;
        }

        StartGame();
    }

    void StartGame()
    {
		// A new layout is built only when the round count has reached the threshold and the
		// character accepts color changes; after a bad exit it does not, so the layout stays.
		if (_RoundCount >= _RoundsTillColorChanges && _Character.ShouldChangeColor)
		{
			_RoundCount = 0;
            _Character.ShouldChangeColor = true;
            bool hasGreen = false;
            bool hasRed = false;

			// The character's palette index is removed first, then each other bulb removes its own
			// pick, so the bulbs get distinct palette entries.
			List<int> usedColors = new List<int>();
			for (int i = 0; i < Colors.Length; i++)
			{
				usedColors.Add(i);
			}
			int colorIndex = UnityEngine.Random.Range(0, usedColors.Count);
			_Character.Color = Colors[usedColors[colorIndex]];
			// Redraws until the color differs from last round's.
			while (_Character.ShouldChangeColor && _Character.Color == _PrevColor)
			{
				colorIndex = UnityEngine.Random.Range(0, usedColors.Count);
				_Character.Color = Colors[usedColors[colorIndex]];
			}

            if (!hasGreen && _Character.Color == Colors[_GreenIndex])
            {
                hasGreen = true;
                Debug.Log("Has GREEN");
            }
            else if (!hasRed && _Character.Color == Colors[_RedIndex])
            {
                hasRed = true;
                Debug.Log("Has RED");
            }

			_PrevColor = _Character.Color;
			usedColors.RemoveAt(colorIndex);

			int targetIndex = UnityEngine.Random.Range(0, _Lightbulbs.Length);
			for (int i = 0; i < _Lightbulbs.Length; i++)
			{
				if (targetIndex == i)
				{
					_Lightbulbs[i].MyCrystal = _Pipes[i].GetComponent<Crystal>();
					_Lightbulbs[i].MyColor = _Character.Color;
					_Pipes[i].color = _Lightbulbs[i].MyColor;
                    _ChosenBulb = _Lightbulbs[i];
				}
				else
				{
					int usedColorIndex = UnityEngine.Random.Range(0, usedColors.Count);
					int colorIndex2 = usedColors[usedColorIndex];
                    // Redraws to keep green and red out of the same layout; if the character is
                    // red, a non-target bulb that draws the green index draws again.
                    while ((hasRed && colorIndex2 == _GreenIndex) || (hasGreen && colorIndex2 == _RedIndex))
                    {
                        usedColorIndex = UnityEngine.Random.Range(0, usedColors.Count);
                        colorIndex2 = usedColors[usedColorIndex];
                    }

					_Lightbulbs[i].MyCrystal = _Pipes[i].GetComponent<Crystal>();
					_Lightbulbs[i].MyColor = Colors[colorIndex2];
					_Pipes[i].color = _Lightbulbs[i].MyColor;
					usedColors.RemoveAt(usedColorIndex);

                    if (!hasGreen && _Lightbulbs[i].MyColor == Colors[_GreenIndex])
					{
						hasGreen = true;
						Debug.Log("Has GREEN");
					}
                    else if (!hasRed && _Lightbulbs[i].MyColor == Colors[_RedIndex])
					{
						hasRed = true;
						Debug.Log("Has RED");
					}
				}

				_RoundColors[i] = _Lightbulbs[i].MyColor;
			}
		}
		else
		{
			// Reuses the current layout: it picks one of the stored round colors, different from
			// the previous one, then finds the bulb with that color.
			int roundIndex = UnityEngine.Random.Range(0, _RoundColors.Length);
			_Character.Color = _RoundColors[roundIndex];
			// When color change is off, the setter ignores the assignment and this loop is
			// skipped, so the color and bulb repeat.
			while (_Character.ShouldChangeColor && _PrevColor == _Character.Color)
			{
				roundIndex = UnityEngine.Random.Range(0, _RoundColors.Length);
				_Character.Color = _RoundColors[roundIndex];
			}

			_PrevColor = _Character.Color;

			for (int i = 0; i < _Lightbulbs.Length; i++)
			{
				if (_Character.Color == _Lightbulbs[i].MyColor)
				{
					_ChosenBulb = _Lightbulbs[i];
				}
			}
		}

        // The side and round count also change only when the character accepts color changes.
        if (_Character.ShouldChangeColor)
        {
            AudioManager.Instance.PlaySFXVolume(_CrystalSFX, .4f);
            // The draw gives 0–9, so 6–9 (40%) enters from the right and 0–5 enters from the left.
            if (UnityEngine.Random.Range(0, 10) > 5)
            {
                _CurrentSideStart = _RightStart.position;
                _CurrentSideEnd = _RightEnd.position;
                _TargetSideStart = _LeftEnd.position;
                _TargetSideEnd = _LeftStart.position;
            }
            else
            {
                _CurrentSideStart = _LeftStart.position;
                _CurrentSideEnd = _LeftEnd.position;
                _TargetSideStart = _RightEnd.position;
                _TargetSideEnd = _RightStart.position;
            }

			_RoundCount++;
        }

        Timing.RunCoroutine(SummonGrizmoAfterCrystals());
    }

    IEnumerator<float> SummonGrizmoAfterCrystals()
    {
        int i = 0;
        while (i < _Lightbulbs.Length)
        {
            TweenCallback callback = null;
            // Only the first crystal's tween callback summons the character; the others tween in
            // 0.3 s apart.
            if (i == 0)
            {
                callback = SummonGrizmo;
            }

            _Lightbulbs[i].MyCrystal.TweenIn(callback);
			_Lightbulbs[i].FadeInBaseLight();

            yield return Timing.WaitForSeconds(.3f);
            i++;
        }
    }

    void SummonGrizmo()
    {
        _Character.MakeEntrance(_CurrentSideStart, _CurrentSideEnd, _TargetSideStart, _TargetSideEnd, _ChosenBulb);
    }

    void CharacterExited(bool goodExit)
    {
        float wait = 2f;
        // A bad exit restarts at once; a good exit waits 2 s, and if AddRound returns true, all
        // input is blocked until the effect ends.
        if (!goodExit)
        {
            wait = 0;
        }
        else if (_MidGameEffect.AddRound())
        {
            _Cubiggly.InputBlocked = true;
            for (int i = 0; i < _Lightbulbs.Length; i++)
            {
                _Lightbulbs[i].Tap.InputBlocked = true;
            }
            _MidGameEffect.OnEffectFinished += OnBalloonsFinished;
        }

        Timing.RunCoroutine(StartGameAfterTime(wait));
    }

    void OnBalloonsFinished()
    {
        // The handler unsubscribes itself, so it runs once for each effect it was added for.
        _MidGameEffect.OnEffectFinished -= OnBalloonsFinished;
        for (int i = 0; i < _Lightbulbs.Length; i++)
        {
            _Lightbulbs[i].Tap.InputBlocked = false;
        }

        _Cubiggly.InputBlocked = false;
    }

    void GrizmoTouchedCrystal()
    {
        Timing.RunCoroutine(MoveCrystalsOut());
    }

    IEnumerator<float> MoveCrystalsOut()
    {
        // Crystals leave in reverse order, last bulb first, 0.3 s apart.
        int i = _Lightbulbs.Length - 1;
        while (i >= 0)
        {
			_Lightbulbs[i].MyCrystal.TweenOut();
			_Lightbulbs[i].FadeOutBaseLight();

			yield return Timing.WaitForSeconds(.3f);
            i--;
        }
    }

    public void CheckPowerJump(CuBiggly cubiggly)
    {
		if (!_Character.Landed)
		{
            float dist = Vector2.Distance(cubiggly.transform.position, _Character.transform.position);
    		Debug.Log("dist: " + dist);
    		Debug.Log("dist to check against: " + (cubiggly.Height * .5f + _Character.Size + .5f));
            // With a Height of 2 and a Size of 0.5, the threshold is 1 + 0.5 + 0.5 = 2; this is
            // checked only while the character has not landed.
            if (dist < (cubiggly.Height * .5f + _Character.Size + .5f))
            {
                Debug.Log("POWER JUMP");
                _Character.SuperJump();
            }
		}
    }
}
