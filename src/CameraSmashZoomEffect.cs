using UnityEngine;
using MovementEffects;
using System.Collections.Generic;

/// <summary>
/// Gives an orthographic camera a shaking zoom: the camera zooms in to a target size and then back
/// out to its size from Awake, with a shake that gets weaker over time. The effect runs as a
/// coroutine, and a flag stops a second call from starting another one before the first has
/// finished.
/// </summary>
public class CameraSmashZoomEffect : MonoBehaviour
{
    Camera _Cam;

    float _OriginalOrtho;

    [SerializeField]
    float _TargetOrtho;

    Vector3 _OriginalPosition;
    bool _IsPlaying;

    void Awake()
    {
        _Cam = GetComponent<Camera>();
        _OriginalOrtho = _Cam.orthographicSize;
        _OriginalPosition = transform.position;
    }

    public void SmashZoom()
    {
        if(!_IsPlaying)
        {
            _IsPlaying = true;
            _OriginalPosition = transform.position;
            Timing.RunCoroutine(ZoomInOutQuickly());
        }
    }

    /// <summary>
    /// The size changes by 0.01 each step, so the duration depends on frames. Zooming from 5 to 4.5
    /// takes about 50 steps in and 50 steps out.
    /// </summary>
    IEnumerator<float> ZoomInOutQuickly()
    {
        float damping = 0.95f;
        float randRadius = 0.5f;

        while(_Cam.orthographicSize > _TargetOrtho)
        {
            _Cam.orthographicSize -= 0.01f;
            Vector3 rand = Random.insideUnitSphere * randRadius;
            rand.z = 0.0f;
            // The shake centres on the position the camera had when the zoom began, and that
            // position is restored when the zoom ends.
            transform.position = _OriginalPosition + rand;
            // The shake radius starts at 0.5 and shrinks by 5 percent each step, so after 20 steps
            // it is about 0.18.
            randRadius *= damping;
            // Yielding zero seconds to Timing moves the next step to a later frame.
            yield return 0.0f;
        }

        while(_Cam.orthographicSize < _OriginalOrtho)
        {
            _Cam.orthographicSize += 0.01f;
            Vector3 rand = Random.insideUnitSphere * randRadius;
            rand.z = 0.0f;
            transform.position = _OriginalPosition + rand;
            randRadius *= damping;
            yield return 0.0f;
        }

        _IsPlaying = false;

        transform.position = _OriginalPosition;
    }
}
