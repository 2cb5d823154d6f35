/*
 * Marks a hiding place whose own Awake position is the pop-out point, with HidePos set separately.
 */
using UnityEngine;

public class HidingSpot : MonoBehaviour
{
    public Vector3 HidePos;
    private Vector3 _PopOutPos;

    public Vector3 PopOutPos
    {
        get
        {
            return _PopOutPos;
        }
    }

    void Awake()
    {
        _PopOutPos = transform.position;
    }
}
