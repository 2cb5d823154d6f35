/*
 * Covers the screen with sliding bars while a scene loads, then slides them away. The single
 * instance survives scene loads through DontDestroyOnLoad. Activate slides each bar to x 0, with a
 * 0.11-second delay per index, and the last bar's completion loads the scene. Every active-scene
 * change calls EndSequence, whose flags let the first change after Activate pass and make the next
 * one slide the bars out to 1763. The bars then snap back to -1763 and IsDone is set.
 */
using UnityEngine;
using DG.Tweening;
using UnityEngine.SceneManagement;

public class ScreenTransition : MonoBehaviour
{
    private const float DEFAULT_CAMERA_SIZE = 5;

    private const float START_POS = -1763f;

    private const float COVER_POS = 0f;

    private const float END_POS = 1763f;

    private const float DELAY_TIME = 0.11f;

    private const float MOVE_TIME = 0.85f;

    private const Ease MOVE_EASE = Ease.Linear;

    private static ScreenTransition _Instance = null;

    private bool _IsActivated;

    [SerializeField]
    private GameObject[] _Bars;

    private bool _IsDone;
    /// <summary>
    /// _Block stops EndSequence from sliding bars out unless StartSequence ran first; _LoadingBlock
    /// makes the first scene change after activation a no-op.
    /// </summary>
    private bool _Block = true;
    private bool _LoadingBlock = true;

    public static ScreenTransition Instance
    {
        get
        {
            if (_Instance == null)
            {
                Debug.Log("Object only exists from the main menu");
            }

            return _Instance;
        }
    }

    public bool IsDone
    {
        get
        {
            return _IsDone;
        }
    }

    // Use this for initialization
    void Awake()
    {
        if (_Instance != null && _Instance != this)
        {
            Destroy(this.gameObject);
            return;
        }
        else
        {
            _Instance = this;
        }

        DontDestroyOnLoad(this.gameObject);
        SceneManager.activeSceneChanged += SceneChanged;
    }

    void SceneChanged(Scene previousScene, Scene newScene)
    {
        EndSequence();
    }

    public void Activate(LoadToScene.SceneName name)
    {
        StartSequence(name);
    }

    private void StartSequence(LoadToScene.SceneName sceneName)
    {
        _Block = false;
        _IsActivated = true;
        _IsDone = false;

        for (int i = 0; i < _Bars.Length; i++)
        {
            // Only the last bar has the longest delay, and every bar moves for the same time, so
            // its callback fires after all bars cover the screen. Example with 4 bars: delay 0.33
            // plus 0.85 means the load starts at 1.18 seconds.
            if(i == _Bars.Length - 1)
            {
                _Bars[i].transform.DOLocalMoveX(COVER_POS, MOVE_TIME).SetEase(MOVE_EASE).SetDelay(DELAY_TIME * i).OnComplete(() =>
                {
                    LoadToScene.LoadScene(sceneName);
                });
            } else
            {
                _Bars[i].transform.DOLocalMoveX(COVER_POS, MOVE_TIME).SetEase(MOVE_EASE).SetDelay(DELAY_TIME * i);
            }
        }
    }

    private void EndSequence()
    {
        // Trace: after Activate, the first scene change only clears _LoadingBlock, and the second
        // reaches the slide-out below. With no Activate, _IsActivated is false and _Block is true,
        // so nothing happens.
        if(_LoadingBlock && _IsActivated)
        {
            _LoadingBlock = false;
        } else
        {
            if (!_Block)
            {
                _Block = true;
                _LoadingBlock = true;
                _IsActivated = false;

                for (int i = 0; i < _Bars.Length; i++)
                {
                    if (i == _Bars.Length - 1)
                    {
                        _Bars[i].transform.DOLocalMoveX(END_POS, MOVE_TIME).SetEase(MOVE_EASE).SetDelay(DELAY_TIME * i).OnComplete(() =>
                        {
                            _IsDone = true;
                            Debug.Log("DONE");
                            foreach (GameObject bar in _Bars)
                            {
                                RectTransform rt = bar.GetComponent<RectTransform>();
                                Vector2 pos = rt.anchoredPosition;
                                // Bars go back to START_POS so the next Activate slides them in
                                // from the same side.
                                pos.x = START_POS;
                                rt.anchoredPosition = pos;
                            }
                        });
                    }
                    else
                    {
                        _Bars[i].transform.DOLocalMoveX(END_POS, MOVE_TIME).SetEase(MOVE_EASE).SetDelay(DELAY_TIME * i);
                    }
                }
            }
        }
    }

    /// <summary>
    /// Centers the object on the chosen camera's x and y, keeping its own z, then scales it to that
    /// camera's orthographic size.
    /// </summary>
    private void AdjustTransform()
    {
        AdjustPosition();
        AdjustScale();
    }

    private void AdjustPosition()
    {
        Camera cam = GetProperCamera();

        Vector3 newPosition = new Vector3(cam.transform.position.x, cam.transform.position.y, this.transform.position.z);

        transform.position = newPosition;
    }

    private void AdjustScale()
    {
        Camera cam = GetProperCamera();

        // Example: an orthographic size of 7.5 gives a scale of 7.5 / 5 = 1.5.
        float scale = cam.orthographicSize / DEFAULT_CAMERA_SIZE;

        this.transform.localScale = new Vector3(scale, scale, 1);
    }

    private Camera GetProperCamera()
    {
        Camera cam;
        Camera[] cams = Camera.allCameras;

        // With more than one enabled camera the second entry is used; with none, cams[0] throws.
        if (cams.Length > 1)
        {
            cam = cams[1];
        }
        else
        {
            cam = cams[0];
        }

        return cam;
    }
}
