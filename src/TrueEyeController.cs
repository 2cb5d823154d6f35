using UnityEngine;

/// <summary>
/// Moves each eye toward the last tap or the held mouse button.
/// </summary>
public class TrueEyeController : MonoBehaviour
{
    [SerializeField]
    private GameObject[] _Eyes;

    private Vector3[] _EyesOrigin;

    [SerializeField]
    private float[] _HPadding;

    [SerializeField]
    private float[] _VPadding;

    [SerializeField]
    private float[] _HMaxDis;

    [SerializeField]
    private float[] _VMaxDis;

    private Vector3 _TouchLocation;

	// Use this for initialization
	void Awake ()
    {
        // Origins are sized for 2, so more than two eyes would overflow this array.
        _EyesOrigin = new Vector3[2];
        for(int i = 0; i < _Eyes.Length; i++)
        {
            _EyesOrigin[i] = _Eyes[i].transform.position;
        }
	}
	
	// Update is called once per frame
	void Update ()
    {
        if (CheckForInput())
        {
            SetEyesPos();
        }
	}

    private bool CheckForInput()
    {
        bool foundInput = false;
        Vector2 posInput = Vector2.zero;

        // check for mouse input
        if (Input.GetMouseButton(0))
        {
            foundInput = true;
            // Overwritten below by a touch that has just begun, so the touch wins when both are
            // present.
            posInput = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        }
        // check for touch input
        if (Input.touchCount > 0)
        {
            if (Input.GetTouch(0).phase == TouchPhase.Began)
            {
                foundInput = true;
                posInput = Camera.main.ScreenToWorldPoint(Input.GetTouch(0).position);
            }
        }

        _TouchLocation = posInput;

        return foundInput;
    }

    private void SetEyesPos()
    {
        for(int i = 0; i < _Eyes.Length; i++)
        {
            Vector3 targetPos = _TouchLocation;

            Vector3 newEyePos = _EyesOrigin[i];
            // The offset is measured from the eye's origin, so the same touch always gives the
            // same eye position; each array needs at least as many entries as there are eyes.
            newEyePos.x = (targetPos.x - _EyesOrigin[i].x) * _HMaxDis[i] + _HPadding[i];
            newEyePos.y = (targetPos.y - _EyesOrigin[i].y) * _VMaxDis[i] + _VPadding[i];
            _Eyes[i].transform.position = newEyePos;
        }
    }
}
