/*
 * Per-star settings Star reads: drop height, surfacing z, mirroring.
 */
using UnityEngine;

public class StarDropInfo : MonoBehaviour
{
    public float dropPos;
    public float tweenToZ;
    public bool flipped;
}
