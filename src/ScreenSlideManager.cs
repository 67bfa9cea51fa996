/*
 * Slides a button container between two layouts with DOTween. Transition shrinks the trigger and
 * moves the container up; on completion it swaps the trigger's two child icons, repositions the
 * container and its children, and calls BacktoScreen to return it to its starting Y and restore
 * the trigger. isRight flips on each call and drives the animator's State bool.
 */
using DG.Tweening;
using UnityEngine;

[RequireComponent(typeof(Animator))]
public class ScreenSlideManager : MonoBehaviour
{
    private Animator anim;

    Tween tween;

    [SerializeField]
    private GameObject trigger;

    [SerializeField]
    private Transform buttonContainer;

    [SerializeField]
    private Transform pivotA;

    [SerializeField]
    private Transform pivotB;

    private const float tweenDur = 1f;

    private const float fadeDur = 0.15f;

    private const int targetX = 880;
    private const int targetY = 350;

    private bool isRight;

    private Vector2 containerPos;

    void Start()
    {
        anim = GetComponent<Animator>();
        // Captured once; its y is the return height and its x the left-side position.
        containerPos = buttonContainer.localPosition;
    }

    public void Transition()
    {
        trigger.transform.DOScale(0, fadeDur);

        // Flipped before the tween so the completion callback and the animator see the new side.
        isRight = !isRight;

        tween = buttonContainer.DOLocalMoveY(targetY, tweenDur).OnComplete(() =>
        {
            trigger.transform.GetChild(0).gameObject.SetActive(!isRight);
            trigger.transform.GetChild(1).gameObject.SetActive(isRight);

            BacktoScreen();

            // The right side puts the container at x 880, the left side at its original x.
            buttonContainer.localPosition = new Vector2(isRight ? targetX : containerPos.x, targetY);

            // ChildPicker gives child 0 for left and 2 for right: with isRight true, child 2 moves
            // to pivotA's x and child 0 to pivotB's x, each keeping its y. The container needs at
            // least three children.
            buttonContainer.GetChild(ChildPicker(isRight)).position = new Vector2(pivotA.position.x,
                buttonContainer.GetChild(ChildPicker(isRight)).position.y);

            buttonContainer.GetChild(ChildPicker(!isRight)).position = new Vector2(pivotB.position.x,
                buttonContainer.GetChild(ChildPicker(!isRight)).position.y);
        });

        anim.SetBool("State", isRight);
    }

    private void BacktoScreen()
    {
        tween = buttonContainer.transform.DOLocalMoveY(containerPos.y, tweenDur).OnComplete(() =>
      {
          trigger.transform.DOScale(1, fadeDur);

          tween.Kill();

          tween = null;
      });
    }

    int ChildPicker(bool _isRight)
    {
        if (!_isRight)
        {
            return 0;
        }
        else
        {
            return 2;
        }
    }
}
