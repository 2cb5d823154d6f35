/*
 * Relays a ZoomCamera call on this object to the assigned IntroSceneController.
 */
using UnityEngine;

public class FlyByController : MonoBehaviour 
{
    [SerializeField] private IntroSceneController _Intro;
	
    private void ZoomCamera()
    {
        _Intro.ZoomCamera();
    }
}
