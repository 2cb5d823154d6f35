/*
 * Runs one round of the snack game as a singleton state machine while not paused. In PLAY it waits
 * for the snack to come near the yeti's mouth without being tossed or grabbed, then CHECK compares
 * the snack size with the yeti's requested size once. A mismatch tosses the snack back and returns
 * to PLAY; a match celebrates, may pause for a mid-game effect, and moves to COMPLETE, where a
 * timer delays resetting the character, yeti, snack and basket before play resumes. Pause state
 * comes from the HUD's static events.
 */
using UnityEngine;

public class SyzerGameManager : MonoBehaviour 
{
    private static SyzerGameManager _Instance = null;

    public static SyzerGameManager Instance
    {
        get { return _Instance; }
    }
    
    private const float RESET_TIME = 2.0f;

    /// <summary>
    /// Created with RESET_TIME in Awake and polled each COMPLETE frame before the reset runs.
    /// </summary>
    private Timer _ResetTimer;

    /// <summary>
    /// Starts true, so nothing updates until the HUD raises its unpause event.
    /// </summary>
    [SerializeField]
    private bool _Paused = true;

    public bool Paused
    {
        get { return _Paused; }
    }

    /// <summary>
    /// While true, every unpause opens the basket; other code can clear it through FirstTime.
    /// </summary>
    private bool _FirstTime = true;

    public bool FirstTime
    {
        get { return _FirstTime; }
        set { _FirstTime = value; }
    }

    //State
    private enum GameState
    {
        PLAY,
        CHECK,
        COMPLETE
    }

    [SerializeField]
    private GameState _State;


    //Syzer
    [SerializeField]
    private GameObject _Syzer;

    public GameObject Syzer
    {
        get { return _Syzer; }
    }

    [SerializeField]
    private SyzerCharacter _SyzerScript;

    public SyzerCharacter SyzerScript
    {
        get { return _SyzerScript; }
    }

    //Snack
    [SerializeField]
    private GameObject _Snack;
    [SerializeField]
    private GameObject _SnackPoint;

    public GameObject Snack
    {
        get { return _Snack; }
    }

    [SerializeField]
    private SyzerSnack _SnackScript;

    public SyzerSnack SnackScript
    {
        get { return _SnackScript; }
    }

    private bool _SnackIsEaten;

    //Yeti
    [SerializeField]
    private GameObject _Yeti;

    public GameObject Yeti
    {
        get { return _Yeti; }
    }

    [SerializeField]
    private GameObject _YetiMouth;

    [SerializeField]
    private SyzerYeti _YetiScript;

    public SyzerYeti YetiScript
    {
        get { return _YetiScript; }
    }


    //basket
    [SerializeField]
    private GameObject _Basket;

    public GameObject Basket
    {
        get { return _Basket; }
    }
    [SerializeField]
    private SyzerBasket _BasketScript;

    private bool _ConditionChecked;


    [SerializeField]
    private MidGameEffect _MidGameEffect;

	// Use this for initialization
	void Awake () 
	{
        // Keeps the first instance as Instance; any later one destroys its own game object.
        if (_Instance == null)
        {
            _Instance = this;
        }
        else if (_Instance != this)
        {
            Destroy(this.gameObject);
        }

        _Paused = true;

        _State = GameState.PLAY;

        _ResetTimer = new Timer(RESET_TIME);

        _ConditionChecked = false;

        _SnackIsEaten = false;

        // Static events, so OnDestroy removes these handlers to stop them calling a destroyed
        // manager.
        TopHUD.OnPause += OnPause;
        TopHUD.OnUnPause += OnUnPause;
    }

    void OnDestroy()
    {
        TopHUD.OnPause -= OnPause;
        TopHUD.OnUnPause -= OnUnPause;
    }

    void Update()
    {
        if (!_Paused)
        {
            switch (_State)
            {
                case GameState.PLAY:

                    //Normal game loop
                    _ConditionChecked = false;

                    // Distance uses x and y only; a snack 1.5 from the mouth counts as eaten since
                    // 1.5 < 1.8, while exactly 1.8 does not.
                    float closeDist = 1.8f;

                    float dist = Vector2.Distance(_SnackPoint.transform.position, _YetiMouth.transform.position);

                    bool closeEnough = dist < closeDist;

                    if (closeEnough && !_SnackScript.IsTossed && !_SnackScript.IsGrabbed)
                    {
                        _SnackScript.DisableShadow();

                        _SnackScript.IsActive = false;

                        //triggers the yeti to eat the snack and trigger conditional check.
                        _SnackIsEaten = true;
                        SetGameStateCheck();
                    }
                    break;

                case GameState.CHECK:
                    CheckSizes();
                    break;

                case GameState.COMPLETE:
                    ResetGame();
                    break;
            }
        }
    }

    private void CheckSizes()
    {
        // Guards the comparison so it runs once per CHECK visit.
        if (!_ConditionChecked)
        {
            _ConditionChecked = true;
            //Check if the snack size = yeti request size

            bool isCorrectSize = _SnackScript.Size == _YetiScript.RequestSize;

            if (isCorrectSize)
            {
                GameWon();
            }
            else
            {
                //game lost
                GameFailed();
            }
        }
    }

    private void GameFailed()
    {
        Debug.Log("SyzerGameManager - Game Lost!");

        _YetiScript.IncorrectSize();

        _SnackScript.TossSnack();

        //syzer gets sad
        _SyzerScript.SyzerFace.MouthTransition("Surprised");

        _SnackIsEaten = false;

        _State = GameState.PLAY;
    }

    private void GameWon()
    {
        Debug.Log("SyzerGameManger - Game Won!");

        // When AddRound returns true the game pauses and MidgameEffectFinished unpauses it; that
        // handler unsubscribes itself so it fires once per round.
        if (_MidGameEffect.AddRound())
        {
            _MidGameEffect.OnEffectFinished += MidgameEffectFinished;

            OnPause();
        }

        //Yeti gets Happy
        _YetiScript.SetFaceWin();
        //Hide Snack
        _SnackScript.Renderer.enabled = false;

        //syzer gets happy as well
        _SyzerScript.SyzerFace.MouthTransition("Smile");

        _SnackIsEaten = false;

        // COMPLETE makes later Updates call ResetGame, which waits for the timer before starting a
        // new round.
        _State = GameState.COMPLETE;

        ReadjustSnack();
    }

    private void SetGameStateCheck()
    {
        _State = GameState.CHECK;
    }

    private void ResetGame()
    {
        //Reset the character and background
        if(_ResetTimer.CheckTime(Time.deltaTime))
        {
            Debug.Log("Game Reset!");

            _SyzerScript.Reset();

            _YetiScript.Reset();

            _SnackScript.Reset();

            _BasketScript.Reset();

            _State = GameState.PLAY;
        }
    }

    /// <summary>
    /// Moves the snack to x = 0, y = 0 in its parent's space.
    /// </summary>
    private void ReadjustSnack()
    {
        Vector3 snackPos = _Snack.transform.position;

        snackPos.x = 0;
        snackPos.y = 0;

        _Snack.transform.localPosition = snackPos;
    }

    private void MidgameEffectFinished()
    {
        _MidGameEffect.OnEffectFinished -= MidgameEffectFinished;

        OnUnPause();
    }

    private void OnPause()
    {
        _Paused = true;
    }

    /// <summary>
    /// Unpausing also triggers the basket opening while FirstTime is still true, including the
    /// unpause after a mid-game effect.
    /// </summary>
    private void OnUnPause()
    {
        _Paused = false;

        StartingTutorialSequence();
    }

    private void StartingTutorialSequence()
    {
        if(_FirstTime)
        {
            _BasketScript.StartingBasketOpening();
        }
    }
}
