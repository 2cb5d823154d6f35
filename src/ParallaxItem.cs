using UnityEngine;

public class ParallaxItem : MonoBehaviour {
	[SerializeField]
	private ParallaxLevel _Level;

	[SerializeField]
	private float BASE_SPEED = 0.05f;

	[SerializeField]
	private bool _PositiveX = true;

	private SpriteRenderer _Sprite;
	private float _Speed;

	void Awake() {
		// Deeper levels move faster: the level's integer value plus 2 times the base speed, so
		// level 0 gives 0.05 × 2 = 0.1 units per second.
		_Speed = BASE_SPEED * ((int)_Level + 2);
		if(!_PositiveX) {
			_Speed *= -1;
		}
		_Sprite = GetComponent<SpriteRenderer>();
	}

	void Update() {
		transform.Translate(_Speed * Time.deltaTime, 0, 0);
		// Wraps the sprite once its left edge has passed the right screen bound, placing its right
		// edge just past the left bound; items moving left wrap the other way round.
		if(transform.position.x - _Sprite.sprite.bounds.size.x * 0.5f * _Sprite.transform.localScale.x > Utilities.ScreenBoundX) {
			transform.position = new Vector3(-Utilities.ScreenBoundX - _Sprite.sprite.bounds.size.x * 0.5f * _Sprite.transform.localScale.x, transform.position.y, transform.position.z);
		}
		else if(transform.position.x + _Sprite.sprite.bounds.size.x * 0.5f * _Sprite.transform.localScale.x < -Utilities.ScreenBoundX) {
			transform.position = new Vector3(Utilities.ScreenBoundX + _Sprite.sprite.bounds.size.x * 0.5f * _Sprite.transform.localScale.x, transform.position.y, transform.position.z);
		}
	}
}
