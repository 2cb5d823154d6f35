using UnityEngine;
using DG.Tweening;

/// <summary>
/// A guard moved with the ElongyContainer: walks with the Animator bool "IsWalking", and shows then
/// lifts its arm. The arm is hidden until ShowArm.
/// </summary>
public class Guard : MonoBehaviour {

    [SerializeField] private SpriteRenderer _Arm;
    /// <summary>
    /// The arm's shoulder; lifting turns it to _LiftedArmAngle.
    /// </summary>
    [SerializeField] private Transform _ArmPivot;
    [SerializeField] private float _LiftedArmAngle = 90f;

    private Animator _Animator;

    /// <summary>
    /// Guards read no input of their own; kept for ElongyContainer.BlockGuardInput.
    /// </summary>
    public bool BlockInput { get; set; }

    private void Awake() {
        _Animator = GetComponent<Animator>();
        var color = _Arm.color;
        color.a = 0f;
        _Arm.color = color;
    }

    public void ShowArm() {
        _Arm.DOFade(1f, 0.3f);
    }

    public void LiftArms() {
        _ArmPivot.DOLocalRotate(new Vector3(0f, 0f, _LiftedArmAngle), 0.4f).SetEase(Ease.OutBack);
    }

    public void StartWalking() {
        _Animator.SetBool("IsWalking", true);
    }

    public void StopWalking() {
        _Animator.SetBool("IsWalking", false);
    }
}
