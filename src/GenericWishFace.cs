/*
 * Drives a face's eye and mouth Animators from expression names and makes the eyes blink at random
 * intervals. Expression strings are turned into Animator "Expression" integers by two switch
 * tables; eye changes also fire a "Change" trigger, while mouth changes only set the integer.
 * Update blinks only while the face is active and showing the Neutral eye expression, then picks a
 * new interval and raises Blinked for other code to read and clear.
 */
using UnityEngine;

public class GenericWishFace : MonoBehaviour {
	/// <summary>
	/// Bounds in seconds for the random blink interval; the float overload of Random.Range can
	/// return either bound.
	/// </summary>
	private const float MIN_BLINK_TIME = 8.0f;
	private const float MAX_BLINK_TIME = 18.0f;

	[SerializeField]
	private bool _IsActive = false;
	[SerializeField]
	private GameObject[] _Eyes;
	[SerializeField]
	private SpriteRenderer[] _EyesRenderer;
	[SerializeField]
	private Animator[] _EyesAnim;
	[SerializeField]
	private GameObject _Mouth;
	[SerializeField]
	private SpriteRenderer _MouthRenderer;
	[SerializeField]
	private Animator _MouthAnim;
	[SerializeField]
	private Color _MouthTint;
	[SerializeField]
	private string _EyeExpression;
	[SerializeField]
	private string _MouthExpression;

	public bool IsActive {
		get { return _IsActive; }
		set { _IsActive = value; }
	}

	/// <summary>
	/// Checked by Update to suppress blinking; nothing shown here sets it to true.
	/// </summary>
	private bool _ExpressionChanging = false;
	private Timer _BlinkTimer;

	public readonly static string[] EYE_EXPRESSIONS = { "Neutral", "Happy", "Excited", "Crunch" };
	public readonly static string[] MOUTH_EXPRESSIONS = { "Default", "Neutral", "Happy", "Cat", "Surprised", "Sad", "Scared", "Smile" };

	private bool _Blinked;

	public bool Blinked {
		get { return _Blinked; }
		set { _Blinked = value; }
	}

	/// <summary>
	/// Applies the mouth tint and turns on blinking; unlike Start, it does not check that
	/// _MouthRenderer is assigned.
	/// </summary>
	public void Activate() {
		_MouthRenderer.material.color = _MouthTint;
		IsActive = true;
	}

	public void EyeTransition(string expression) {
		// Index 0 and 1 of the result go to the first two eye Animators, so _EyesAnim needs at
		// least two entries.
		int[] anim = GetEyeSprite(expression);
		_EyesAnim[0].SetInteger("Expression", anim[0]);
		_EyesAnim[0].SetTrigger("Change");
		_EyesAnim[1].SetInteger("Expression", anim[1]);
		_EyesAnim[1].SetTrigger("Change");
		_EyeExpression = expression;
	}

	public void MouthTransition(string expression) {
		int anim = GetMouthSprite(expression);
		_MouthExpression = expression;
		_MouthAnim.SetInteger("Expression", anim);
	}

	void Awake() {
		_BlinkTimer = new Timer(Random.Range(MIN_BLINK_TIME, MAX_BLINK_TIME));
		_ExpressionChanging = false;
		_Blinked = false;
	}

	// Use this for initialization
	void Start () {
		if (_MouthRenderer != null) { _MouthRenderer.material.color = _MouthTint; }
		// Overrides any serialized eye expression, so every face starts in Neutral and can blink
		// once activated.
		_EyeExpression = EYE_EXPRESSIONS[0];
	}
	
	// Update is called once per frame
	void Update () {
		// Conditions are ordered so the timer is only checked, and given this frame's delta, while
		// blinking is allowed.
		if (_IsActive && _EyeExpression == EYE_EXPRESSIONS[0] && !_ExpressionChanging && _BlinkTimer.CheckTime(Time.deltaTime)) {
            foreach (var eyes in _EyesAnim)
            {
                // Each eye gets both triggers; this sets triggers only, and it is the Animator's
                // graph that decides how they play.
                eyes.SetTrigger("Change");
                eyes.SetTrigger("Blink");
            }

			// Example: a roll of 12.4 means the next blink comes after about 12.4 seconds of
			// eligible frames.
			_BlinkTimer.MaxTime = Random.Range(MIN_BLINK_TIME, MAX_BLINK_TIME);
			_Blinked = true;
		}
	}

	private int[] GetEyeSprite(string expression) {
		int[] eyes = new int[2];
		switch (expression) {
			case "Neutral": eyes[0] = 0; eyes[1] = 0; break;
			case "Happy": eyes[0] = 1; eyes[1] = 1; break;
			case "Excited": eyes[0] = 2; eyes[1] = 2; break;
			// Crunch is the one expression whose eyes differ: 3 for the first eye and 4 for the
			// second.
			case "Crunch": eyes[0] = 3; eyes[1] = 4; break;
			// Unknown names are logged and fall back to the Neutral values rather than throwing.
			default: Debug.Log("GetEyeSprite broke..."); eyes[0] = 0; eyes[1] = 0; break;
		}

		return eyes;
	}

	private int GetMouthSprite(string expression) {
		int mouth;
		switch (expression) {
			case "Default": mouth = 0; break;
			case "Neutral": mouth = 1; break;
			case "Happy": mouth = 2; break;
			case "Cat": mouth = 3; break;
			case "Surprised": mouth = 4; break;
			case "Sad": mouth = 5; break;
			case "Scared": mouth = 6; break;
			case "Smile": mouth = 7; break;
			// Unknown names are logged and fall back to 0, the Default mouth.
			default: Debug.Log("GetMouthSprite broke..."); mouth = 0; break;
		}

		return mouth;
	}
}
