using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;

//
// Storing a two variable wrapper (Pair, the class in Pair.cs) to make queueing/tracking possible
//

/// <summary>
/// Singleton that owns every AudioSource it creates at runtime: two music sources cross-faded
/// against each other, one dialogue source fed from a queue, and a fixed pool of SFX sources.
/// </summary>
public class AudioManager : MonoBehaviour
{
    public delegate void DialogueCallback();
    DialogueCallback _DialogueCallback = null;

    public delegate void SFXCallback();
    SFXCallback _SFXCallback = null;

    // To keep it simple, I'll keep a constant amount of SFX AudioSources.
    // I can't imagine it going too much higher. If any SFX are added past
    // MAX_SFX_SOURCES, it will default back to the 0 index. 
    const int MAX_SFX_SOURCES = 10;
    const float MAX_VOLUME = 1.0f;

    // Simple singleton to make calling this easier
    static AudioManager _Instance = null;
    public static AudioManager Instance
    {
        get
        {
            // Creating the GameObject runs Awake on the new component, and Awake sets _Instance,
            // so the getter returns that component on the same call.
            if(_Instance == null)
            {
                // Just tack it onto a blank GameObject
                GameObject go = new GameObject();
                go.name = "Audio Manager";
                go.AddComponent<AudioManager>();
            }
            
            return _Instance;
        }
    }

    const float FADE_TIME = 0.8f;
    const float DEFAULT_FADE_VOl = 0.4f;

    ////Master Volume is at the top, all others are indavidual channel volumnes
    //For ease of use.
    [SerializeField]    [Range(0.0f, 1.0f)]
    private float _MasterVolume;
    [SerializeField]    [Range(0.0f, 1.0f)]
    private float _SFXVolume = MAX_VOLUME;
    [SerializeField]    [Range(0.0f, 1.0f)]
    private float _MusicVolume = MAX_VOLUME;
    [SerializeField]    [Range(0.0f, 1.0f)]
    private float _DialogueVolume;

    [SerializeField]
    int _MusicTrack = 1;

    ///SFX
    [SerializeField]
    AudioSource[] _SFXSoruces = null;
    ArrayList _SFXTrackerList = null;

    ///Music
    [SerializeField]
    AudioSource _MusicSourceOne = null;
    [SerializeField]
    AudioSource _MusicSourceTwo = null;

    //Dialogue
    bool _CanPlayDialogue = false;
    bool _DialoguePaused = false;
    [SerializeField]
    AudioSource _DialogueSource = null;
    Queue<AudioClip> _DialogueQueue = null;

	void Awake ()
    {
        //We only want 1 AudioManager at a time
        if(_Instance != null && _Instance != this)
        {
            Destroy(gameObject);
            return;
        }
        else
        {
            _Instance = this;
        }

        DontDestroyOnLoad(gameObject);

        InitAudioSources();
	}
	
	void Update ()
    {
        SFXCheck();
        DialogueCheck();
	}

    void InitAudioSources()
    {
        ////Init everything
        //Music Source
        _MusicSourceOne = gameObject.AddComponent<AudioSource>();
        _MusicSourceOne.playOnAwake = false;
        _MusicSourceOne.loop = true;

        _MusicSourceTwo = gameObject.AddComponent<AudioSource>();
        _MusicSourceTwo.playOnAwake = false;
        _MusicSourceTwo.loop = true;


        //Dialogue Source
        _DialogueSource = gameObject.AddComponent<AudioSource>();
        _DialogueQueue = new Queue<AudioClip>();
        _DialogueSource.playOnAwake = false;

        //SFX Source
        _SFXTrackerList = new ArrayList();
        // The pool size is fixed here at MAX_SFX_SOURCES; no source is ever added later, so once
        // every source is busy new effects take over index 0.
        _SFXSoruces = new AudioSource[MAX_SFX_SOURCES];

        for(int i = 0; i < _SFXSoruces.Length; i++)
        {
            _SFXSoruces[i] = gameObject.AddComponent<AudioSource>();
            _SFXSoruces[i].playOnAwake = false;
        }
    }

    ////
    //Set Volume
    ////
    public void SetVolume(float masterVol, float sfxVol, float musicVol, float dialogueVol)
    {
        _MasterVolume = masterVol;

        //SFX
        // Volumes scale by master over MAX_VOLUME, so sfx 0.5 with master 0.8 gives 0.4 on
        // each SFX source.
        _SFXVolume = sfxVol * (_MasterVolume / MAX_VOLUME);
        for(int i = 0; i < _SFXSoruces.Length; i++)
        {
            _SFXSoruces[i].volume = _SFXVolume;
        }

        //Music
        _MusicVolume = musicVol * (_MasterVolume / MAX_VOLUME);
        _MusicSourceOne.volume = _MusicVolume;
        _MusicSourceTwo.volume = _MusicVolume;

        //Dialogue
        _DialogueVolume = dialogueVol * (_MasterVolume / MAX_VOLUME);
        _DialogueSource.volume = _DialogueVolume;
    }

    ////
    //SFX START
    ////
    
    public void PlaySFX(AudioClip clip)
    {
        if(clip == null)
        {
            Debug.Log("No audio clip found!");
            return;
        }

        AudioSource freeSource = GetFreeSource();

        freeSource.clip = clip;
        freeSource.Play();

        Debug.Log("Playing audio clip: " + clip.name);
    }

    public void PlaySFXVolume(AudioClip clip, float vol)
    {
        AudioSource freeSource = GetFreeSource();

        freeSource.volume = vol;
        freeSource.clip = clip;
        freeSource.Play();



        Debug.Log("Playing audio clip: " + clip.name);
    }

    public void PlaySFX(AudioClip clip, float startTime)
    {
        float timeDuration = Mathf.Clamp(startTime, 0.0f, clip.length);

        AudioSource freeSource = GetFreeSource();

        // The value is kept within the clip and used as seconds.
        freeSource.time = timeDuration;
        freeSource.clip = clip;
        freeSource.Play();

        Debug.Log("Playing audio clip: " + clip.name);
    }

    public void PlaySFXDelay(AudioClip clip, float delay)
    {
        if(clip == null)
        {
            Debug.Log("No audio clip found!");
            return;
        }

        AudioSource freeSource = GetFreeSource();

        freeSource.clip = clip;

        freeSource.PlayDelayed(delay);

        Debug.Log("Playing audio clip: " + clip.name);
    }

    //For times in Millis
    public void PlaySFX(AudioClip clip, int startTime)
    {
        float clipLength = clip.length * 1000;
        // Milliseconds kept within the clip, then used as seconds: 500 ms gives 0.5 seconds.
        float timeDuration = Mathf.Clamp(startTime, 0.0f, clipLength) / 1000.0f;

        AudioSource freeSource = GetFreeSource();

        freeSource.clip = clip;
        freeSource.time = timeDuration;
        freeSource.Play();

        Debug.Log("Playing audio clip: " + clip.name);
    }

    public void PlaySFX(AudioClip clip, SFXCallback callback)
    {
        AudioSource freeSource = GetFreeSource();

        // The source is tracked with its callback; SFXCheck calls the callback in a later Update
        // once the source stops playing.
        _SFXTrackerList.Add(new Pair<AudioSource, SFXCallback>(freeSource, callback));

        freeSource.clip = clip;
        freeSource.Play();

        Debug.Log("Playing audio clip: " + clip.name);
    }

    public void PlayRandomSFX(AudioClip[] clips)
    {
        if(clips == null)
        {
            return;
        }

        AudioClip clipToPlay = clips[Random.Range(0, clips.Length)];

        PlaySFX(clipToPlay);
    }

    //Use this when sfx's are being spammed!
    //That is to say, a bunch are playing at once, and you don't want to spam.
    public void PlaySingleSFX(AudioClip clip)
    {
        bool isAlreadyPlaying = false;

        for(int i = 0; i < _SFXSoruces.Length; i++)
        {
            // Clips are matched by name, so two different clips sharing a name count as the same
            // effect.
            if(_SFXSoruces[i].clip != null && _SFXSoruces[i].clip.name == clip.name && _SFXSoruces[i].isPlaying)
            {
                isAlreadyPlaying = true;
                break;
            }
        }

        if(!isAlreadyPlaying)
        {
            PlaySFX(clip);
        }
    }

    public void StopSFX(AudioClip clip)
    {
        if(clip == null)
        {
            Debug.Log("No audio clip found!");
            return;
        }
        
        //Find it and kill it
        for(int i = 0; i < _SFXSoruces.Length; i++)
        {
            if(_SFXSoruces[i].clip != null && _SFXSoruces[i].clip.name == clip.name)
            {
                _SFXSoruces[i].Stop();
                // Only the first source holding a clip with that name is stopped, even when more
                // are playing it.
                break;
            }
        }
    }

    public void FadeSFX(AudioClip clip, float vol = 0.0f)
    {
        if(clip == null)
        {
            Debug.Log("No audio clip found!");
            return;
        }
        
        //Find it and kill it
        for(int i = 0; i < _SFXSoruces.Length; i++)
        {
            if(_SFXSoruces[i].clip != null && _SFXSoruces[i].clip.name == clip.name)
            {
                // The lambda captures the loop variable i, and break leaves it at the matching
                // index, so the callback stops the same source that was faded.
                _SFXSoruces[i].DOFade(vol, 0.3f).OnComplete(() =>
                {
                    _SFXSoruces[i].Stop();
                    _SFXSoruces[i].clip = null;
                    
                    return;
                });

                break;
            }
        }
    }

    public bool CheckForSFX(AudioClip clip)
    {
        bool isPlaying = false;
        
        for(int i = 0; i < _SFXSoruces.Length; i++)
        {
            if(_SFXSoruces[i].clip != null && _SFXSoruces[i].clip.name == clip.name && 
               _SFXSoruces[i].isPlaying)
            {
                isPlaying = true;
                break;
            }
        }

        return isPlaying;
    }

    public void StopAllSFX()
    {
        for(int i = 0; i < _SFXSoruces.Length; i++)
        {
            _SFXSoruces[i].Stop();
        }

        // Clearing the tracker drops pending SFX callbacks without calling them.
        _SFXTrackerList.Clear();

        _SFXCallback = null;
    }

    public void PauseAllSFX()
    {
        for(int i = 0; i < _SFXSoruces.Length; i++)
        {
            _SFXSoruces[i].Pause();
        }
    }

    public void ResumeAllSFX()
    {
        for(int i = 0; i < _SFXSoruces.Length; i++)
        {
            // Sources with no clip stay paused; FadeSFX clears the clip, so faded-out sources are
            // not resumed.
            if(_SFXSoruces[i].clip != null)
            {
                _SFXSoruces[i].UnPause();
            }
        }
    }

    //Checks to see if any callback sfx are done playing
    void SFXCheck()
    {
        if(_SFXTrackerList.Count > 0)
        {
            int i = 0;
            // At most one finished entry is handled per frame; the break after RemoveAt is needed
            // because changing an ArrayList during foreach throws.
            foreach(Pair<AudioSource, SFXCallback> pair in _SFXTrackerList)
            {
                if(!pair.First.isPlaying)
                {
                    _SFXCallback = pair.Second;

                    if(_SFXCallback != null)
                    {
                        _SFXCallback();
                    }
                    else
                    {
                        Debug.Log("Something bad happened?");
                    }

                    _SFXTrackerList.RemoveAt(i);
                    _SFXCallback = null;

                    break;
                }

                i++;
            }
        }
    }

    AudioSource GetFreeSource()
    {
        // A pool entry replaces null only when a source is free, which ends the loop.
        AudioSource freeSource = null;

        int i = 0;

        do
        {
            if(!_SFXSoruces[i].isPlaying)
            {
                freeSource = _SFXSoruces[i];
            }

            i++;
        }
        while(freeSource == null && i < _SFXSoruces.Length);

        //Fall back to the first source if none are free
        if(freeSource == null)
        {
            // When every source is busy, index 0 is reused and its current sound is cut off.
            freeSource = _SFXSoruces[0];
        }

        //Reset time to start, and volume to the SFX volume that SetVolume last gave
        freeSource.time = 0.0f;
        freeSource.volume = _SFXVolume;

        return freeSource;
    }
    ////
    //SFX END
    ////

    ////
    //Music START
    ////
    public void PlayMusic(AudioClip music, bool loop = true)
    {
        // _MusicTrack names the source playing now; the other source takes the new clip, fades in,
        // and the old one fades out and stops, giving a FADE_TIME cross-fade. An earlier cross-fade
        // still running is killed first, so its stop cannot cut off the new track.
        _MusicSourceOne.DOKill();
        _MusicSourceTwo.DOKill();
        if(_MusicTrack == 1)
        {
            _MusicTrack = 2;
            _MusicSourceTwo.clip = music;
            _MusicSourceTwo.loop = loop;
            _MusicSourceTwo.Play();
            _MusicSourceTwo.DOFade(_MusicVolume, FADE_TIME);


            _MusicSourceOne.DOFade(0.0f, FADE_TIME).OnComplete(() =>
                {
                    _MusicSourceOne.Stop();
                });
        }
        else
        {
            _MusicTrack = 1;
            _MusicSourceOne.clip = music;
            _MusicSourceOne.loop = loop;
            _MusicSourceOne.Play();
            _MusicSourceOne.DOFade(_MusicVolume, FADE_TIME);


            _MusicSourceTwo.DOFade(0.0f, FADE_TIME).OnComplete(() =>
                {
                    _MusicSourceTwo.Stop();
                });
        }
    }

    public void FadeOutMusic()
    {
        switch(_MusicTrack)
        {
            case 1:
                {
                    _MusicSourceOne.DOFade(0.0f, FADE_TIME).OnComplete(() =>
                        {
                            _MusicSourceOne.Stop();
                        });
                    break;
                }

            case 2:
                {
                    _MusicSourceTwo.DOFade(0.0f, FADE_TIME).OnComplete(() =>
                        {
                            _MusicSourceTwo.Stop();
                        });
                    break;
                }

            default:
                {
                    Debug.Log("FadeOutMusicBroke?");
                    break;
                }
        }
    }

    public void FadeAudio(float vol = DEFAULT_FADE_VOl)
    {
        switch(_MusicTrack)
        {
            case 1:
                {
                    _MusicSourceOne.DOFade(vol, FADE_TIME);
                    break;
                }

            case 2:
                {
                    _MusicSourceTwo.DOFade(vol, FADE_TIME);

                    break;
                }

            default:
                {
                    Debug.Log("FadeMusicBroke?");
                    break;
                }
        }

        // Playing SFX fade too; new effects start again at the SFX volume.
        foreach(AudioSource source in _SFXSoruces)
        {
            if(source.isPlaying)
            {
                source.DOFade(vol, FADE_TIME);
            }
        }
    }

    public void StopMusic()
    {
        _MusicSourceOne.Stop();
        _MusicSourceTwo.Stop();
    }

    public void PauseMusic()
    {
        _MusicSourceOne.Pause();
        _MusicSourceTwo.Pause();
    }

    public void ResumeMusic()
    {
        _MusicSourceOne.UnPause();
        _MusicSourceTwo.UnPause();
    }
    ////
    //Music END
    ////

    ////
    //Dialogue START
    ////
    public void QueueDialogue(params AudioClip[] clip)
    {
        for(int i = 0; i < clip.Length; i++)
        {
            _DialogueQueue.Enqueue(clip[i]);
            Debug.Log("Queued - " + clip[i].name);
        }
    }

    public void ClearDialogue()
    {
        _DialogueQueue.Clear();
        Debug.Log("Dialogue queue cleared!");
    }

    public void StartDialogue()
    {
        if(!_DialogueSource.isPlaying)
        {
            // Play here only starts the current clip; setting _CanPlayDialogue lets DialogueCheck
            // dequeue the next clip on each Update.
            _DialogueSource.Play();
            _CanPlayDialogue = true;
        }
    }

    public void StartDialogue(DialogueCallback callback)
    {
        if(!_DialogueSource.isPlaying)
        {
            _DialogueSource.Play();
            _CanPlayDialogue = true;
        }

        // A callback already waiting is kept; a new one is dropped until the first has been
        // called.
        if(_DialogueCallback == null)
        {
            _DialogueCallback = callback;
        }
    }

    public bool DialogueIsPlaying()
    {
        return _DialogueSource.isPlaying;
    }

    public void StopDialogue()
    {
        _DialogueSource.Stop();
        _CanPlayDialogue = false;
        _DialoguePaused = false;
    }

    public void KillDialogue()
    {
        _DialogueSource.Stop();
        _DialogueSource.clip = null;
        ClearDialogue();

        _CanPlayDialogue = false;
        _DialoguePaused = false;
        _DialogueCallback = null;
    }

    public void PauseDialogue()
    {
        _DialogueSource.Pause();
        _DialoguePaused = true;
    }

    public void ResumeDialogue()
    {
        _DialogueSource.UnPause();
        _DialoguePaused = false;
    }

    void PlayDialogue()
    {
        if(HasDialogueQueued() && !_DialogueSource.isPlaying)
        {
            _CanPlayDialogue = true;

            _DialogueSource.clip = _DialogueQueue.Dequeue();
            _DialogueSource.Play();

            Debug.Log("Playing Dialogue: " + _DialogueSource.clip);
        }
    }

    bool HasDialogueQueued()
    {
        return (_DialogueQueue.Count > 0);
    }

    void DialogueCheck()
    {
        // A paused clip is not playing, but it is not done either
        if(_DialoguePaused)
        {
            return;
        }

        if(_CanPlayDialogue)
        {
            PlayDialogue();
        }

        //This if checks for the buggy, but if it does happen we use it anyways.
        if(!HasDialogueQueued() && !_DialogueSource.isPlaying)
        {
            _CanPlayDialogue = false;
            _DialogueSource.clip = null;

            PlayCallback();
        }
    }

    void PlayCallback()
    {
        if(_DialogueCallback != null)
        {
            _DialogueCallback();
            _DialogueCallback = null;
        }
    }
    ////
    //Dialogue END
    ////

    public void StopAll()
    {
        StopAllSFX();
        StopMusic();
        StopDialogue();
    }

    public void PauseAll()
    {
        PauseAllSFX();
        PauseMusic();  
        PauseDialogue();
    }

    public void ResumeAll()
    {
        ResumeAllSFX();
        ResumeMusic();
        ResumeDialogue();
    }

    public void KillAll() // Stop all and clear dialogue queue
    {
        //Stop
        StopAll();
        //Clear
        KillDialogue();
        //Remove Callback
        _SFXCallback = null;
    }
}
