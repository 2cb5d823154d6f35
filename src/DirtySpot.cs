/*
 * Gives a sprite a random blob shape and tint from serialized lists, and repeats neither the last
 * shape nor the last tint when more than one option exists. When re-rolled with alreadyHasBlob
 * set, a second renderer takes the old look and fades it out over the new one. Awake hides that
 * overlay and rolls a first blob. FadeMess fades the main sprite, and SetClean raises OnWasCleaned
 * and then restores full alpha.
 */
using UnityEngine;
using DG.Tweening;

public class DirtySpot : MonoBehaviour {

    [SerializeField] private Sprite[] _PossibleBlobs;
    [SerializeField] private Color[] _PossibleColors;
    [SerializeField] private float _MaxSpeed;
    private SpriteRenderer _Renderer;
    [SerializeField] private SpriteRenderer _FadingSpotRenderer;
    private Sprite _Sprite;
    private bool _Visible;
    /// <summary>
    /// -1 means nothing has been picked yet, so the first roll accepts any index.
    /// </summary>
    int _PreviousBlob = -1;
    int _PreviousColor = -1;

	public delegate void WasCleaned(DirtySpot spot);
	public event WasCleaned OnWasCleaned;

	private void Awake() {
        _Renderer = GetComponent<SpriteRenderer>();
        _FadingSpotRenderer.color = new Color(1, 1, 1, 0);
        GenerateRandomBlob(false);
    }

    public void GenerateRandomBlob(bool alreadyHasBlob = false) {
        if (_Renderer == null) {
            _Renderer = GetComponent<SpriteRenderer>();
        }

        // Copy the current sprite and color before they are replaced, so the old blob fades out
        // over one second on top of the new one.
        if (alreadyHasBlob) {
            _FadingSpotRenderer.sprite = _Renderer.sprite;
            _FadingSpotRenderer.color = _Renderer.color;
            _FadingSpotRenderer.DOFade(0, 1);
        }

        var randomBlob = Random.Range(0, _PossibleBlobs.Length);
        // Re-roll until the index differs from last time; the length check stops an endless loop
        // when only one entry exists. At least one entry is required.
        while (randomBlob == _PreviousBlob && _PossibleBlobs.Length > 1) {
            randomBlob = Random.Range(0, _PossibleBlobs.Length);
        }

        _Renderer.sprite = _PossibleBlobs[randomBlob];
        _PreviousBlob = randomBlob;

        var randomColor = Random.Range(0, _PossibleColors.Length);
        while (randomColor == _PreviousColor && _PossibleColors.Length > 1) {
            randomColor = Random.Range(0, _PossibleColors.Length);
        }
        _Renderer.color = _PossibleColors[randomColor];
        _PreviousColor = randomColor;

        _Sprite = _Renderer.sprite;
    }

    public void FadeMess(float time) {
        _Renderer.DOFade(0, time);
    }

    public void SetClean() {
		if (OnWasCleaned != null) {
			OnWasCleaned(this);
		}

		// Listeners run before alpha goes back to 1, so they still see the faded color.
		_Renderer.color = new Color(_Renderer.color.r, _Renderer.color.g, _Renderer.color.b, 1);
    }
}
