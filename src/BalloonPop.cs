/*
 * Pops balloons from a particle system: each particle that enters the trigger is killed, a pop
 * sprite appears where it was and fades out, and once the number of pops reaches the first burst's
 * particle count an event fires. Pop sprite objects are created only when the pool is too small
 * and are reused after that. A single pop sound plays for each trigger call that has particles,
 * whatever their number. The pop count resets to zero when it reaches the total, so the event can
 * fire again for the next set of balloons.
 */
using UnityEngine;
using System.Collections.Generic;
using DG.Tweening;

public class BalloonPop : MonoBehaviour
{
    //Callbacks
    public delegate void AllBalloonsPopped();
    public event AllBalloonsPopped OnAllBalloonsPopped;

    [SerializeField]
    GameObject _BalloonPopPrefab = null;

    /// <summary>
    /// Reused on every trigger call; GetTriggerParticles fills it with this frame's entering
    /// particles.
    /// </summary>
    List<ParticleSystem.Particle> _BalloonsToPop = null;

    //Make it very inefficient for a short time since I am recycling in dumb ways.
    List<GameObject> _BalloonPops = null;


    ParticleSystem _ParticleSystem;

    //Saftey
    int _TotalBalloons;
    int _BalloonsPopped;

    //Ef Sounds
    [SerializeField]
    AudioClip _PopSFX;

    void Awake()
    {
        _ParticleSystem = GetComponent<ParticleSystem>();
        _BalloonsToPop = new List<ParticleSystem.Particle>();
        _BalloonPops = new List<GameObject>();

        //Saftey
        ParticleSystem.Burst[] bursts = new ParticleSystem.Burst[_ParticleSystem.emission.burstCount];
        _ParticleSystem.emission.GetBursts(bursts);

        // The expected balloon count is the first burst's maxCount.
        _TotalBalloons = bursts[0].maxCount;
        _BalloonsPopped = 0;
    }

    void OnParticleTrigger()
    {
        // Unity calls OnParticleTrigger from the trigger module.
        int numParticles = _ParticleSystem.GetTriggerParticles(ParticleSystemTriggerEventType.Enter, _BalloonsToPop);

        if(numParticles > 0)
        {
            Debug.Log("number of particles!!! --- " + numParticles);

            Debug.Log("HEY PARTICLE");

            for(int i = 0; i < _BalloonsToPop.Count; ++i)
            {
                Debug.Log("particle pos: " + _BalloonsToPop[i].position);
            }

            AudioManager.Instance.PlaySFX(_PopSFX);
            //Enumerate the particles 1st

            int instantiateRange = Mathf.Max(0, numParticles - _BalloonPops.Count);

            {
                //We need more Particles!
                for(int i = 0; i < instantiateRange; ++i)
                {
                    GameObject newBalloon = GameObject.Instantiate(_BalloonPopPrefab, _BalloonsToPop[i].position + Vector3.up, Quaternion.identity);
                    _BalloonPops.Add(newBalloon);

                    FadePop(newBalloon);

                    newBalloon.transform.SetParent(transform.parent);

                    //Found the only property to change
                    ParticleSystem.Particle temp = _BalloonsToPop[i];
                    // Particle is a struct, so the changed copy must be written back into the
                    // list. A lifetime of zero removes the particle once SetTriggerParticles
                    // applies the list.
                    temp.remainingLifetime = 0.0f;
                    _BalloonsToPop[i] = temp;

                    _BalloonsPopped++;
                }
            }

            // Reused pops start at pool index 0 and take the particles after the ones given to new
            // pops. Their alpha is reset to opaque because FadePop left them faded.
            for(int i = 0; i < (numParticles - instantiateRange); ++i)
            {
                _BalloonPops[i].transform.position = _BalloonsToPop[instantiateRange + i].position + Vector3.up;
                _BalloonPops[i].GetComponent<SpriteRenderer>().color = new Color(1.0f, 1.0f, 1.0f, 1.0f);

                _BalloonPops[i].SetActive(true);

                _BalloonPops[i].transform.SetParent(transform.parent);

                FadePop(_BalloonPops[i]);

                //Found the only property to change
                ParticleSystem.Particle temp = _BalloonsToPop[instantiateRange + i];
                temp.remainingLifetime = 0.0f;
                _BalloonsToPop[instantiateRange + i] = temp;

                _BalloonsPopped++;
            }

            // Writes the lifetime changes back into the particle system.
            _ParticleSystem.SetTriggerParticles(ParticleSystemTriggerEventType.Enter, _BalloonsToPop);

            //Trigger Callback if all balloons are popped
            if(_BalloonsPopped == _TotalBalloons)
            {
                //Reset and Callback
                _BalloonsPopped = 0;

                if(OnAllBalloonsPopped != null)
                {
                    OnAllBalloonsPopped();
                }
            }
        }
    }

    void FadePop(GameObject popToFade)
    {
        // A reused sprite may still be fading from an earlier pop; that fade must not hide it.
        popToFade.GetComponent<SpriteRenderer>().DOKill();
        // Takes 0.6 seconds and then deactivates the object, which leaves it ready for reuse.
        popToFade.GetComponent<SpriteRenderer>().DOFade(0.0f, 0.6f).OnComplete(() =>
            {
                popToFade.SetActive(false);
            });
    }

}
