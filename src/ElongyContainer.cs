/*
 * Moves a container of Guard children sideways in 0.1-unit steps and passes each command on to the
 * Guards found under it in Awake. Trigger contacts with colliders tagged GuardBlock close one
 * direction, picked by which side of world x = 0 the blocker is on, and reopen it on exit.
 * ReturnToCentre walks the guards back to x = 0 over 0.6 s, stops them and raises
 * OnReturnedToCentre.
 */
using UnityEngine;
using MovementEffects;
using DG.Tweening;

public class ElongyContainer : MonoBehaviour {

    public delegate void ReturnedToCentre();
    public event ReturnedToCentre OnReturnedToCentre;

    private Guard[] _Guards;

    private bool _CanMoveLeft = true;
    private bool _CanMoveRight = true;

    public bool CanMoveLeft {
        get { return _CanMoveLeft; }
    }

    public bool CanMoveRight {
        get { return _CanMoveRight; }
    }

    private void Awake() {
        // Found once here, so guards added later are not reached by these loops.
        _Guards = GetComponentsInChildren<Guard>();
    }

    public void LiftGuardArms() {
        for (int i = 0; i < _Guards.Length; i++) {
            _Guards[i].LiftArms();
        }
    }

    public void ShowGuardArms() {
        for (int i = 0; i < _Guards.Length; i++) {
            _Guards[i].ShowArm();
        }
    }

    public void BlockGuardInput(bool block) {
        for (int i = 0; i < _Guards.Length; i++) {
            _Guards[i].BlockInput = block;
        }
    }

    public void MoveLeft() {
        if (_CanMoveLeft) {
            transform.Translate(-0.1f, 0, 0);
        }
    }

    public void MoveRight() {
        if (_CanMoveRight) {
            transform.Translate(0.1f, 0, 0);
        }
    }

    public void MakeGuardsWalk(bool resetting = false) {
        // With both directions blocked nobody walks, unless resetting forces it, as ReturnToCentre
        // does.
        if (_CanMoveLeft || _CanMoveRight || resetting) {
            for (int i = 0; i < _Guards.Length; i++) {
                _Guards[i].StartWalking();
            }
        }
    }

    public void StopMoving() {
        for (int i = 0; i < _Guards.Length; i++) {
            _Guards[i].StopWalking();
        }
    }

    public void ReturnToCentre() {
        MakeGuardsWalk(true);
        // DOMoveX sets world x, so the container ends centred in the world, not in its parent.
        transform.DOMoveX(0, 0.6f).OnComplete(() => {
            StopMoving();
            if(OnReturnedToCentre != null) {
                OnReturnedToCentre();
            }
        });
    }

    private void OnTriggerEnter2D(Collider2D collision) {
        if (collision.CompareTag("GuardBlock")) {
            // A blocker left of the world origin stops leftward moves; any other blocker (x >= 0)
            // stops rightward ones.
            if (collision.transform.position.x < 0) {
                _CanMoveLeft = false;
            }
            else {
                _CanMoveRight = false;
            }
        }
    }

    private void OnTriggerExit2D(Collider2D collision) {
        if (collision.CompareTag("GuardBlock")) {
           if (collision.transform.position.x < 0) {
                _CanMoveLeft = true;
            }
            else {
                _CanMoveRight = true;
            }
        }
    }
}
