/*
 * Hides a blob under its parent IceSection and brings it out after a random 2 to 5 ice reforms.
 * When the ice drifts, an out blob exits and snaps back to its start position. A click on it while
 * it is out triggers a slap animation with a sound.
 */
using UnityEngine;

public class WhompitBlob : MonoBehaviour
{
    private Animator _Animator;
    private IceSection _IceSection;

    private Vector3 _OriginalPos;

    /// <summary>
    /// Counts reforms since the last appearance; it resets to 0 when the blob comes out.
    /// </summary>
    private int _RoundsUntil; // How many rounds until we pop out again
    private int _RoundCount;
    private bool _OnScreen;

    // SFX
    [Header("SFX")]
    [SerializeField]
    private AudioClip _BlobInSFX;

    [SerializeField]
    private AudioClip _BlobSlapSFX;

    private const float SFX_VOL = 0.4f;

    private void Awake()
    {
        _Animator = GetComponent<Animator>();
        _IceSection = GetComponentInParent<IceSection>();

        _IceSection.OnReformed += IceFormed;
        _IceSection.OnDrifted += IceDrifted;

        _OriginalPos = transform.position;

        // The int form of Random.Range excludes the maximum, giving 2 to 5.
        _RoundsUntil = Random.Range(2, 6); // Get how many rounds until we pop out again
    }

    private void IceFormed(IceSection section)
    {
        _RoundCount++;

        if (_RoundCount >= _RoundsUntil)
        {
            _Animator.SetTrigger("Enter");

            _RoundCount = 0;
            _RoundsUntil = Random.Range(2, 6);

            _OnScreen = true;

            AudioManager.Instance.PlaySFXVolume(_BlobInSFX, SFX_VOL);
        }
    }

    private void IceDrifted(IceSection section)
    {
        if (_OnScreen)
        {
            _Animator.SetTrigger("Exited");
            transform.position = _OriginalPos;
            _OnScreen = false;
        }
    }

    private void OnMouseDown()
    {
        if(_OnScreen)
        {
            _Animator.SetTrigger("Slap");

            // The slap sound is skipped when CheckForSFX reports this clip.
            if (!AudioManager.Instance.CheckForSFX(_BlobSlapSFX))
            {
                AudioManager.Instance.PlaySFXVolume(_BlobSlapSFX, SFX_VOL);
            }
        }
    }
}
