/*
 * Blows a set of child moss pieces off in a staggered burst and reports once every piece has
 * finished. Awake caches each piece's starting local pose. BlowAway starts a MEC coroutine that
 * pushes the pieces one by one and subscribes to each piece's own event. OnMossPieceBlown counts
 * those events and raises OnMossBlown when the count matches the piece total. Reset clears the
 * subscriptions and count and puts each piece back.
 */
using UnityEngine;
using System.Collections;
using MovementEffects;
using System.Collections.Generic;

public class Moss : MonoBehaviour
{
    public delegate void MossBlown(Moss moss);

    public event MossBlown OnMossBlown;

    private bool _Blown;

    private MossPiece[] _MossPieces;
    private Vector3[] _StartPositions;
    private Quaternion[] _StartRotations;
    private int _TotalPiecesBlown;

    private void Awake()
    {
        _MossPieces = GetComponentsInChildren<MossPiece>();
        _StartPositions = new Vector3[_MossPieces.Length];
        _StartRotations = new Quaternion[_MossPieces.Length];
        for (int i = 0; i < _MossPieces.Length; i++)
        {
            _StartPositions[i] = _MossPieces[i].transform.localPosition;
            _StartRotations[i] = _MossPieces[i].transform.localRotation;
        }
    }

    /// <summary>
    /// Reactivates every piece whenever the object is enabled; pieces may have been switched off
    /// while blown.
    /// </summary>
    private void OnEnable()
    {
        for (int i = 0; i < _MossPieces.Length; i++)
        {
            _MossPieces[i].gameObject.SetActive(true);
        }
    }

    public void BlowAway(bool facingLeft, bool strong)
    {
        Timing.RunCoroutine(BlowAwayGradually(facingLeft, strong));
    }

    /// <summary>
    /// Pushes pieces 0.05 s apart, so eight pieces take about 0.35 s from first push to last. It
    /// holds while TopHUD reports a pause, so no force lands during a pause.
    /// </summary>
    private IEnumerator<float> BlowAwayGradually(bool facingLeft, bool strong)
    {
        Debug.Log("blowing away gradually?");
        for (int i = 0; i < _MossPieces.Length; i++)
        {
            while (TopHUD.IsPaused)
            {
                yield return 0f;
            }

            var forceX = Random.Range(450f, 60f);
            if (strong)
            {
                // A strong blow multiplies the random force by eight, and a left-facing blow flips
                // its sign.
                forceX *= 8f;
            }
            if (facingLeft)
            {
                forceX *= -1f;
            }
            _MossPieces[i].Body.AddForce(new Vector2(forceX, 0f));
            _MossPieces[i].Blown = true;
            Debug.Log("Blow");
            _MossPieces[i].OnMossBlown += OnMossPieceBlown;
            yield return Timing.WaitForSeconds(.05f);
        }
    }

    private void OnMossPieceBlown(MossPiece moss)
    {
        // Unsubscribes before counting so each piece adds to the total at most once per blow.
        moss.OnMossBlown -= OnMossPieceBlown;
        _TotalPiecesBlown++;
        if (_TotalPiecesBlown == _MossPieces.Length)
        {
            _TotalPiecesBlown = 0;
            if (OnMossBlown != null)
            {
                OnMossBlown(this);
            }
        }
    }

    /// <summary>
    /// Puts every piece back on the character as it started, resting until blown again.
    /// </summary>
    public void Reset()
    {
        // Clearing the count and handlers here means a blow cut short by Reset cannot raise
        // OnMossBlown later.
        _TotalPiecesBlown = 0;
        for (int i = 0; i < _MossPieces.Length; i++)
        {
            _MossPieces[i].OnMossBlown -= OnMossPieceBlown;
            _MossPieces[i].Blown = false;
            _MossPieces[i].transform.localPosition = _StartPositions[i];
            _MossPieces[i].transform.localRotation = _StartRotations[i];
        }
    }
}
