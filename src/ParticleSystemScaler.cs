using UnityEngine;

[ExecuteInEditMode]
public class ParticleSystemScaler : MonoBehaviour {

    private float              oldScale;       //last applied scale
    public float               particlesScale = 1f; //needed scale
// Use this for initialization
	void Start () {
        // Marks the starting scale as already applied, so no rescale is pending at start.
        oldScale = particlesScale;
	}
	
	// Update is called once per frame
	void Update () {
	
	}
}
