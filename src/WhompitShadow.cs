/*
 * Keeps a shadow under the player object, either as a child or, after Disconnect, detached and
 * following only its X each frame while its height stays put. Callers set the detached height
 * directly or with a short tween. Reconnect kills that tween if it is still running and restores
 * the original local placement.
 */
using UnityEngine;
using DG.Tweening;

public class WhompitShadow : MonoBehaviour
{
    private Whompit _Whompit;

    private bool _ManualFollowX;
    private Vector3 _OriginalLocalPos;
    private float _YOffset;

    public bool IsConnected
    {
        get { return _Connected; }
    }

    private Tween _MoveTween;

    private bool _Connected = true;

    private void Awake()
    {
        _OriginalLocalPos = transform.localPosition;
        _Whompit = GetComponentInParent<Whompit>();
        _YOffset = transform.position.y - _Whompit.transform.position.y;
    }

    void Update()
    {
        if (_ManualFollowX)
        {
            // Copies only X, so the shadow stays at its landing height while the player object
            // moves vertically.
            transform.position = new Vector3(_Whompit.transform.position.x, transform.position.y, transform.position.z);
        }
    }

    public void Disconnect()
    {
        transform.parent = null;
        _ManualFollowX = true;
        _Connected = false;
    }

    public void Reconnect()
    {
        if (_MoveTween != null && _MoveTween.IsPlaying())
        {
            _MoveTween.Kill(false);
            _MoveTween = null;
        }
        transform.SetParent(_Whompit.transform);
        transform.localPosition = _OriginalLocalPos;
        _ManualFollowX = false;
        _Connected = true;
    }

    public void MoveToLandingImmediately(float landing)
    {
        // Sets the height at once without cancelling a running tween, which can still move it
        // afterwards.
        transform.position = new Vector3(transform.position.x, landing, transform.position.z);
    }

    public void TweenToLanding(float landing)
    {
        // Keeps the tween so Reconnect can stop it before reattaching.
        _MoveTween = transform.DOMoveY(landing, 0.25f);
    }
}
