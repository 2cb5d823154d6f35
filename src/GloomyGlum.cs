/*
 * Flies a sprite across the camera view in two passes, first left to right and then right to left,
 * along cubic Bezier curves with random heights. SwoopIn samples each curve into 60 points and
 * chains one DOTween move per point into a Sequence. When the first pass completes, it starts the
 * second pass. When the second pass completes, it stops the child particle systems and raises
 * OnFinishedFlyBy. Flip keeps the mirrored X scale in step with _FacingRight, and sound goes
 * through the shared AudioManager.
 */
using UnityEngine;
using DG.Tweening;
using MovementEffects;

public class GloomyGlum : MonoBehaviour
{
    public delegate void FinishedFlyBy();

    public event FinishedFlyBy OnFinishedFlyBy;

    [SerializeField]
    private SpriteRenderer _Renderer;

    private Sequence _SwoopInSequence;
    private Vector3[] _SwoopInPoints;

    private bool _FacingRight = true;

    /// <summary>
    /// Sprite bounds scaled by the local Y scale on every axis, so a negative X scale set by Flip
    /// never makes the width negative.
    /// </summary>
    public Vector3 Size
    {
        get { return _Renderer.sprite.bounds.size * transform.localScale.y; }
    }

    public Vector3 HalfSize
    {
        get { return _Renderer.sprite.bounds.extents * transform.localScale.y; }
    }

    private ParticleSystem[] _ParticleRay;

#region SFX
    [Header("SFX")]
    [SerializeField]
    private AudioClip _GloomZapSFX;
    [SerializeField]
    private AudioClip _GloomFlySFX;
#endregion

    void Awake()
    {
        _ParticleRay = GetComponentsInChildren<ParticleSystem>();
    }

    public void SwoopIn(bool firstSwoop, float totalTime)
    {
        // A swoop starts only when none exists yet or the last one has stopped playing, so a call
        // made mid-flight does nothing.
        if (_SwoopInSequence != null && !_SwoopInSequence.IsPlaying() || _SwoopInSequence == null)
        {
            AudioManager.Instance.PlaySFX(_GloomFlySFX);
            AudioManager.Instance.PlaySFX(_GloomZapSFX);
            for (int i = 0; i < _ParticleRay.Length; i++)
            {
                _ParticleRay[i].Play();
            }

            // Each end point gets a random height between camera Y plus ScreenBoundY less two
            // sprite heights and camera Y plus four sprite heights. The inner control points range
            // down only to camera Y, which bends the path.
            var p3 = new Vector3(0f, Random.Range(Camera.main.transform.position.y + Utilities.ScreenBoundY - HalfSize.y * 4f, Camera.main.transform.position.y + Size.y * 4f), transform.position.z);
            var p1 = new Vector3(-Utilities.ScreenBoundX * .5f, Random.Range(Camera.main.transform.position.y + Utilities.ScreenBoundY - HalfSize.y * 4f, Camera.main.transform.position.y), transform.position.z);
            var p2 = new Vector3(Utilities.ScreenBoundX * .5f, Random.Range(Camera.main.transform.position.y + Utilities.ScreenBoundY - HalfSize.y * 4f, Camera.main.transform.position.y), transform.position.z);
            var p0 = p3;
            p0.z = p2.z = p1.z = p3.z = transform.position.z;

            // The return pass mirrors the inner control points and the sprite if it still faces
            // right. It then starts three sprite widths beyond the right bound and ends the same
            // distance beyond the left.
            if (!firstSwoop)
            {
                if (_FacingRight)
                {
                    p2.x *= -1f;
                    p1.x *= -1f;
                    Flip();
                }
                p0.x = Camera.main.transform.position.x + Utilities.ScreenBoundX + Size.x * 3f;
                p3.x = Camera.main.transform.position.x - Utilities.ScreenBoundX - Size.x * 3f;
            }
            else
            {
                if (!_FacingRight)
                {
                    Flip();
                }
                p3.x = Camera.main.transform.position.x + Utilities.ScreenBoundX + Size.x * 3f;
                p0.x = Camera.main.transform.position.x - Utilities.ScreenBoundX - Size.x * 3f;
            }

            _SwoopInSequence = DOTween.Sequence();
            _SwoopInPoints = new Vector3[60];

            for (int i = 0; i < _SwoopInPoints.Length; i++)
            {
                _SwoopInPoints[i] = Utilities.CalculateBezierPoint((float)i / (_SwoopInPoints.Length - 1), p0, p1, p2, p3);

                if (i > 0)
                {
                    Debug.DrawLine(_SwoopInPoints[i - 1], _SwoopInPoints[i], new Color(Random.Range(0f, 1f), Random.Range(0f, 1f), Random.Range(0f, 1f)));
                }

                // Each of the 60 steps lasts totalTime/60 with its own InCubic ease, so a pass
                // takes totalTime in all; for example, totalTime 3 gives 0.05 s per step.
                _SwoopInSequence.Append(transform.DOMove(_SwoopInPoints[i], totalTime / (_SwoopInPoints.Length)).SetEase(Ease.InCubic));
            }
            if (firstSwoop)
            {
                _SwoopInSequence.Play().OnComplete(() =>
                {
                    // Runs the return pass with the same duration; only that second pass finishes
                    // the fly-by.
                    SwoopIn(false, totalTime);
                });
            }
            else
            {
                _SwoopInSequence.Play().OnComplete(() =>
                {

                    for (int i = 0; i < _ParticleRay.Length; i++)
                    {
                        _ParticleRay[i].Stop();
                    }
                    if (OnFinishedFlyBy != null)
                    {
                        OnFinishedFlyBy();
                    }
                });
            }
        }
    }

    private void Flip()
    {
        _FacingRight = !_FacingRight;
        var scale = transform.localScale;
        scale.x *= -1f;
        transform.localScale = scale;
    }
}
