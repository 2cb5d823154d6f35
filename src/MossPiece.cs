using UnityEngine;

/// <summary>
/// One piece of moss on a character. Its body stays dynamic while it rests (no gravity, no speed),
/// so a force can be added before it is blown; blown, it falls away, and once off the screen it
/// raises OnMossBlown and hides itself.
/// </summary>
public class MossPiece : MonoBehaviour
{
    public delegate void MossPieceBlown(MossPiece piece);

    public event MossPieceBlown OnMossBlown;

    private Rigidbody2D _Body;
    private SpriteRenderer _Renderer;
    private bool _Blown;

    public Rigidbody2D Body
    {
        get { return _Body; }
    }

    public bool Blown
    {
        set
        {
            _Blown = value;
            _Body.gravityScale = _Blown ? 1f : 0f;
            if (!_Blown)
            {
                _Body.velocity = Vector2.zero;
                _Body.angularVelocity = 0f;
            }
        }
    }

    private void Awake()
    {
        _Body = GetComponent<Rigidbody2D>();
        _Renderer = GetComponentInChildren<SpriteRenderer>();
        Blown = false;
    }

    private void Update()
    {
        if (_Blown && IsOffScreen())
        {
            Blown = false;
            gameObject.SetActive(false);
            if (OnMossBlown != null)
            {
                OnMossBlown(this);
            }
        }
    }

    private bool IsOffScreen()
    {
        // Off the screen once the whole sprite has cleared a side or the bottom of the camera's view.
        Vector3 cam = Camera.main.transform.position;
        Vector3 pos = transform.position;
        Vector3 half = _Renderer.bounds.extents;
        return pos.x - half.x > cam.x + Utilities.ScreenBoundX
            || pos.x + half.x < cam.x - Utilities.ScreenBoundX
            || pos.y + half.y < cam.y - Utilities.ScreenBoundY;
    }
}
