/*
 * Lets a pooled sparkle particle hand itself back. Awake caches its ParticleSystem, and on every
 * frame in which that system reports stopped, the particle calls ParticlePool.ReturnPart with its
 * Id.
 */
using UnityEngine;

public class SparklyParticle : MonoBehaviour
{
    private ParticleSystem _Particle;

    private bool _InUse;

    private int _Id;

    public ParticleSystem Particle
    {
        get
        {
            return _Particle;
        }
    }

    public bool InUse
    {
        get
        {
            return _InUse;
        }

        set
        {
            _InUse = value;
        }
    }

    public int Id
    {
        get
        {
            return _Id;
        }

        set
        {
            _Id = value;
        }
    }

    // Use this for initialization
    void Awake ()
    {
        _Particle = GetComponent<ParticleSystem>();
    }
	
	// Update is called once per frame
	void Update ()
    {
        // This repeats every frame while stopped, and each repeat just frees and parks the slot
        // again.
        if (_Particle.isStopped)
        {
            ParticlePool.Instance.ReturnPart(_Id);
        }
    }
}
