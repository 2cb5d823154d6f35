/*
 * Moves this effect to a given point and replays every particle system found on it or its children
 * when Show is called; Awake caches both lookups.
 */
using UnityEngine;
using DG.Tweening;

public class CrackEffects : MonoBehaviour
{
    private SpriteRenderer _Renderer;
    private Tween _FadeTween;
    private ParticleSystem[] _Particles;

    private void Awake()
    {
        _Renderer = GetComponent<SpriteRenderer>();
        _Particles = GetComponentsInChildren<ParticleSystem>();
    }

    public void Show(Vector3 position)
    {
        transform.position = position;

        for(int i = 0; i < _Particles.Length; i++)
        {
            _Particles[i].Play();
        }
    }

    private void Fade()
    {
        _FadeTween = _Renderer.DOFade(0, 3);
    }
}
