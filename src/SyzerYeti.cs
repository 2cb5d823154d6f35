using UnityEngine;
using DG.Tweening;

/// <summary>
/// The yeti asks for a snack size (2 or 3, so the snack always needs zapping) shown in its
/// request bubble, refuses a wrong size and is happy with the right one.
/// </summary>
public class SyzerYeti : MonoBehaviour
{
    [SerializeField]
    private GenericWishFace _YetiFace;

    //Request bubble
    [SerializeField]
    private SpriteRenderer _RequestRenderer;
    [SerializeField]
    private Sprite _MediumRequestSprite;
    [SerializeField]
    private Sprite _BigRequestSprite;

    private int _RequestSize;

    public int RequestSize
    {
        get { return _RequestSize; }
    }

    [Header("SFX")]
    [SerializeField]
    private AudioClip _IncorrectSFX;

    void Awake()
    {
        NewRequest();
    }

    void Start()
    {
        _YetiFace.Activate();

        DefaultFace();
    }

    public void Reset()
    {
        NewRequest();

        DefaultFace();
    }

    /// <summary>
    /// Refuses the snack: a sad face and a head shake, then back to waiting.
    /// </summary>
    public void IncorrectSize()
    {
        AudioManager.Instance.PlaySFX(_IncorrectSFX);

        _YetiFace.EyeTransition("Neutral");
        _YetiFace.MouthTransition("Sad");

        transform.DOShakePosition(0.5f, 0.1f, 10, 5f, false, true).OnComplete(DefaultFace);
    }

    public void SetFaceWin()
    {
        _YetiFace.EyeTransition("Happy");
        _YetiFace.MouthTransition("Happy");
    }

    private void NewRequest()
    {
        // The int form leaves out the upper bound: 2 or 3.
        _RequestSize = Random.Range(2, 4);

        _RequestRenderer.sprite = (_RequestSize == 3) ? _BigRequestSprite : _MediumRequestSprite;

        Debug.Log("SyzerYeti - Requests size " + _RequestSize);
    }

    private void DefaultFace()
    {
        _YetiFace.EyeTransition("Neutral");
        _YetiFace.MouthTransition("Default");
    }
}
