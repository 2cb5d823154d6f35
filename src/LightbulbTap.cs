/*
 * Raises OnTapped with its own transform when its collider is clicked, unless input is blocked,
 * and blocks itself while the HUD is paused.
 */
using UnityEngine;

public class LightbulbTap : MonoBehaviour {

    public delegate void Tapped(Transform bulbTransform);
    public event Tapped OnTapped;

    private bool _InputBlocked;
    public bool InputBlocked {
        get { return _InputBlocked; }
        set { _InputBlocked = value; }
    }

    private void Awake() {
        // The pause events are static, so they are unsubscribed in OnDestroy to stop calls into
        // destroyed taps.
        TopHUD.OnPause += OnPaused;
        TopHUD.OnUnPause += OnUnPaused;
    }

    private void OnDestroy() {
        TopHUD.OnPause -= OnPaused;
        TopHUD.OnUnPause -= OnUnPaused;
    }

    private void OnPaused() {
        // Unpausing clears the block even if it was set elsewhere.
        InputBlocked = true;
    }

    private void OnUnPaused() {
        InputBlocked = false;
    }

    private void OnMouseDown() {
        if (!InputBlocked) {
            Debug.Log("tapped");
            if (OnTapped != null) {
                OnTapped(transform);
            }
        }
    }
}
