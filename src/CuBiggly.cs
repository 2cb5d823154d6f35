/*
 * Handles the player character, a squishy sprite that slides sideways along a row of lightbulbs. A
 * press bounces it and starts a drag that follows only the pointer's x, clamped to the first and
 * last bulb positions from the game flow. Tapping a bulb button instead eases it to that bulb.
 * Trigger contacts keep the bulb it stands on, which CheckColor tests. Pause events block input.
 * Awake subscribes to the HUD and every bulb button, and OnDestroy removes those handlers.
 */
using MovementEffects;
using UnityEngine;
using DG.Tweening;

public class CuBiggly : SquishyObject 
{
	private SpriteRenderer _SpriteRenderer;
	[SerializeField] private CuBigglyGameFlow _GameControl;

	private bool _MouseDown;
	private Lightbulb _CurrentLightbulb;
	private LightbulbTap[] _LightbulbButtons;
	private bool _IsAutoMoving;
	private bool _InputBlocked;

	private FaceTracker _Face;
	[SerializeField] private GenericWishFace _CubigglyFace;

	[Header("SFX")]
	[SerializeField] private AudioClip[] _MoveSFX;
	[SerializeField] private AudioClip _SlideSFX;

	public bool InputBlocked
	{
		get { return _InputBlocked; }
		set { _InputBlocked = value; }
	}

	public float Height
	{
		// Uses the full bounds size, unlike Crystal.Height, which uses half.
		get { return _SpriteRenderer.sprite.bounds.size.y * transform.localScale.y; }
	}

	void Awake()
	{
		TopHUD.OnPause += OnPaused;
		TopHUD.OnUnPause += OnUnPaused;

		_Face = GetComponentInChildren<FaceTracker>();
		_SpriteRenderer = GetComponent<SpriteRenderer>();
		// Buttons are found once here; any created later are not subscribed.
		_LightbulbButtons = FindObjectsOfType<LightbulbTap>();

		for (int i = 0; i < _LightbulbButtons.Length; ++i)
		{
			_LightbulbButtons[i].OnTapped += LightBulbWasTapped;
		}

		_CubigglyFace.Activate ();
	}

	void OnDestroy ()
	{
		TopHUD.OnPause -= OnPaused;
		TopHUD.OnUnPause -= OnUnPaused;

		for (int i = 0; i < _LightbulbButtons.Length; ++i)
		{
			_LightbulbButtons[i].OnTapped -= LightBulbWasTapped;
		}	
	}

	void OnPaused ()
	{
		InputBlocked = true;
		// Dropping the drag flag means a new press is needed after unpausing.
		_MouseDown = false;
	}

	void OnUnPaused ()
	{
		InputBlocked = false;
	}

	public bool CheckColor(Color color)
	{
		// False when not over any bulb; otherwise the colors must match exactly.
		return (_CurrentLightbulb != null && _CurrentLightbulb.MyColor == color);
	}

	void OnMouseDown()
	{
		if(_InputBlocked) 
		{
			_MouseDown = false;
			return;
		}

		Bounce();
		_MouseDown = true;
		AudioManager.Instance.PlaySFX (_SlideSFX);
		_GameControl.CheckPowerJump(this);
	}

	void OnMouseUp()
	{
		if(_InputBlocked) 
		{
			_MouseDown = false;
			return;
		}

		_MouseDown = false;
		AudioManager.Instance.StopSFX (_SlideSFX);
	}

	void OnMouseDrag()
	{
		if(_InputBlocked) 
		{
			_MouseDown = false;
			return;
		}

		// Drags move it only when the press began while input was unblocked.
		if (_MouseDown)
		{
			Vector3 thePostion = Camera.main.ScreenToWorldPoint(Input.mousePosition);
			transform.position = new Vector3(thePostion.x, transform.position.y, transform.position.z);
			// Clamp example: with FirstLightbulbX at -3 and the pointer at -5, x becomes -3.
			if (transform.position.x < _GameControl.FirstLightbulbX)
				transform.position = new Vector3(_GameControl.FirstLightbulbX, transform.position.y, transform.position.z);
			else if (transform.position.x > _GameControl.LastLightbulbX)
				transform.position = new Vector3(_GameControl.LastLightbulbX, transform.position.y, transform.position.z);
		}
	}

	void OnTriggerEnter2D(Collider2D other)
	{
		if (other.CompareTag("Lightbulb"))
		{
			_CurrentLightbulb = other.GetComponent<Lightbulb>();

			// A tap-driven move only notes the bulbs it meets and does not snap to them, so passing
			// bulbs don't cut the move short.
			if (!_IsAutoMoving)
			{
				// Ending the drag here lets the 0.5 second ease center it on the bulb without the
				// pointer pulling it back.
				_MouseDown = false;
				Vector3 newPos = transform.position;
				newPos.x = other.transform.position.x;

				transform.DOMove(newPos, 0.5f, false).SetEase(Ease.OutCubic);
			}
		}
	}
	
	void OnTriggerExit2D(Collider2D other)
	{
		if (other.CompareTag("Lightbulb"))
		{
			_CurrentLightbulb = null;
		}
	}

	void LightBulbWasTapped(Transform bulbTransform)
	{
		Debug.Log ("MOVE");
		Vector3 newPos = transform.position;
		newPos.x = bulbTransform.position.x;

		// The flag stays set until the tween's OnComplete runs FinishedAutoMove.
		_IsAutoMoving = true;
		transform.DOMove(newPos, 0.5f, false).SetEase(Ease.OutElastic, 0.5f).OnComplete(FinishedAutoMove);
		AudioManager.Instance.PlayRandomSFX (_MoveSFX);
	}

	void FinishedAutoMove()
	{
		_IsAutoMoving = false;
	}

	public void Bounce()
	{
		Squish(SquishyObject.SquishType.ELASTIC);
	}

	public void ShouldTrack(bool track)
	{
		_Face.IsTracking = track;
	}
}
