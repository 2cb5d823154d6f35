using UnityEngine;

/// <summary>
/// A tool the LittleHelper catches and cleans with. LittleHelper parents it to its tool spot;
/// Reset gives it back its starting parent and place.
/// </summary>
public class HelperTool : MonoBehaviour {
    private Transform _OriginalParent;
    private Vector3 _OriginalPosition;

    void Awake() {
        _OriginalParent = transform.parent;
        _OriginalPosition = transform.localPosition;
    }

    public void Hide() {
        gameObject.SetActive(false);
    }

    public void Reset() {
        transform.SetParent(_OriginalParent);
        transform.localPosition = _OriginalPosition;
        gameObject.SetActive(true);
    }
}
