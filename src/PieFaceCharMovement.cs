using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

/// <summary>
/// The pie game's target character. ResetPosition puts it back where the scene placed it, and
/// ChoseNewPosition walks it to a random spot, then on to another, until the round is over.
/// </summary>
public class PieFaceCharMovement : MonoBehaviour
{
    [SerializeField] private List<Vector2> positions = new List<Vector2>();
    [SerializeField] private float moveDuration = 1.5f;

    private Vector3 startPosition;
    private Tweener tweener;

    private void Awake()
    {
        startPosition = transform.position;
    }

    public void ResetPosition()
    {
        tweener.Kill();
        transform.position = startPosition;
    }

    public void ChoseNewPosition()
    {
        if (PieGameManager.pieManager.GameOver)
            return;

        tweener = transform.DOMove(positions[Random.Range(0, positions.Count)], moveDuration).OnComplete(ChoseNewPosition);
    }
}
