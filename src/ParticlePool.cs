/*
 * Keeps 100 sparkle particle objects, created in Awake and parked off-screen at (-10, -10, -1),
 * and hands them out by slot. GetPart takes the first unused slot, moves it to the requested
 * position and plays it. Each SparklyParticle reports back through ReturnPart with its Id, which
 * is also its index in both arrays. When every slot is busy, a new object is made instead.
 */
using UnityEngine;

public class ParticlePool : MonoBehaviour
{
    private static ParticlePool _Instance = null;

    private const int ARRAY_SIZE = 100;

    [SerializeField]
    private GameObject[] _ParticleContainers;

    [SerializeField]
    private SparklyParticle[] _ParticleScripts;

    [SerializeField]
    private GameObject _ParticleObject;

    private Vector3 _PartInitPos;

    public static ParticlePool Instance
    {
        get
        {
            return _Instance;
        }
    }

    // Use this for initialization
    void Awake ()
    {
        if (_Instance == null)
        {
            _Instance = this;
        } else
        {
            Destroy(this);
        }

       _PartInitPos = new Vector3(-10, -10, -1);

        _ParticleContainers = new GameObject[ARRAY_SIZE];
        _ParticleScripts = new SparklyParticle[ARRAY_SIZE];

        // Containers are all created before scripts are looked up, so the second loop can assume
        // index i exists.
        for (int i = 0; i < ARRAY_SIZE; i++)
        {
            _ParticleContainers[i] = Instantiate(_ParticleObject, _PartInitPos, Quaternion.identity);
        }	

        for (int i = 0; i < ARRAY_SIZE; i++)
        {
            _ParticleScripts[i] = _ParticleContainers[i].GetComponent<SparklyParticle>();
            // Id ties each script to its slot, letting ReturnPart(id) find the matching container.
            _ParticleScripts[i].Id = i;
            _ParticleScripts[i].InUse = false;
        }
	}

    private GameObject GetFreeParticle(Vector3 pos)
    {
        foreach(SparklyParticle particle in _ParticleScripts)
        {
            if (!particle.InUse)
            {
                particle.InUse = true;
                _ParticleContainers[particle.Id].transform.position = pos;
                _ParticleScripts[particle.Id].Particle.Play();
                return _ParticleContainers[particle.Id];
            }
        }

        // no available particle systems, make a new one
        return Instantiate(_ParticleObject, pos, Quaternion.identity);
    }

    public GameObject GetPart(Vector3 pos)
    {
        return GetFreeParticle(pos);
    }

    /// <summary>
    /// Frees the slot and parks it off-screen; it is called once the particle system has stopped.
    /// </summary>
    public void ReturnPart(int id)
    {
        _ParticleScripts[id].InUse = false;
        _ParticleContainers[id].transform.position = _PartInitPos;
    }
}
