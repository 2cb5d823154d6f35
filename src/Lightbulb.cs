/*
 * Holds a bulb's color and passes it to the bulb's Crystal, keeping the cone and base sprites
 * transparent until they are faded. The base fades in over 2 s and out over 4 s.
 */
using UnityEngine;
using DG.Tweening;

public class Lightbulb : MonoBehaviour {

    private Color _Color;
    [SerializeField] private SpriteRenderer _ConeRenderer;
    private SpriteRenderer _BaseRenderer;
    private Crystal _MyCrystal;
    [SerializeField] private Transform _TargetPos;

    private LightbulbTap _Tap;
    public Color MyColor {
        get { return _Color; }
        // Setting the color zeroes the alpha on both renderers, so fades start from invisible.
        // MyCrystal must be assigned, and Awake must have run first.
        set {
            _Color = value;
            var alphaColor = value;
            alphaColor.a = 0;
            _ConeRenderer.color = alphaColor;
            _BaseRenderer.color = alphaColor;
            _MyCrystal.LightColor = value;
        }
    }

    public Crystal MyCrystal {
        get { return _MyCrystal; }
        set { _MyCrystal = value; }
    }

    public float Height {
        get {
            // Sprite height times this object's own y scale; the parent's scale is not included.
            return _ConeRenderer.sprite.bounds.size.y * transform.localScale.y;
        }
    }

    public Vector3 TargetPos {
        get { return _TargetPos.position; }
    }

    public LightbulbTap Tap {
        get { return _Tap; }
    }

    private void Awake() {
        _BaseRenderer = GetComponent<SpriteRenderer>();
        // The base starts as transparent white until FadeInBaseLight.
        _BaseRenderer.color = new Color(1, 1, 1, 0);
        _Tap = GetComponentInChildren<LightbulbTap>();
    }

    public void FadeInBaseLight() {
        _BaseRenderer.DOFade(1, 2);
    }

    public void FadeOutBaseLight() {
        _BaseRenderer.DOFade(0, 4);
    }
}
