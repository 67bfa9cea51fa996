/*
 * Moves this sign from startPos to endPos over 0.75 seconds while scaling it from 0.75 to 2, then
 * snaps it back. StickControl starts a pass whenever tween is null and kills both tweens when
 * stopping, so SignReturn must clear both fields.
 */
using DG.Tweening;
using UnityEngine;

public class StreetmarkSpawn : MonoBehaviour
{
    [SerializeField]
    private Transform startPos;
    [SerializeField]
    private Transform endPos;

    public Tween tween;
    public Tween tween2;

    private void Awake()
    {
        transform.position = startPos.position;
        transform.localScale = new Vector3(0.75f, 0.75f, 0.75f);
    }

    public void SignsPassingBy()
    {
        float remainingTime = 0.75f;
        tween = transform.DOMove(endPos.position, remainingTime).OnComplete(() => SignReturn());
        tween2 = transform.DOScale(new Vector3(2f, 2f, 2f), remainingTime);
    }

    private void SignReturn()
    {
        tween2.Kill();

        transform.localScale = new Vector3(0.75f, 0.75f, 0.75f);
        transform.position = startPos.position;

        tween = null;
        tween2 = null;
    }
}
