/*
 * Turns a balloon carousel by 90 degrees for each horizontal swipe and cycles a set of six sprites
 * across four balloon positions. Update pairs a mouse press with its release. DoRotation tweens
 * the carousel and moves the two wrap-around indices. ChangeSprites repaints the balloon opposite
 * the front. New swipes are ignored, and the buttons under _btnContainer are hidden, until the
 * turn's tween completes.
 */
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using DG.Tweening;

public class ClickerCarouselController : MonoBehaviour
{

    [SerializeField]
    private Transform _carousel; 
    [SerializeField]
    private Transform _btnContainer;
    [SerializeField]
    private bool isRight = true;
    [HideInInspector]
    public int BalloonIndex;
    [HideInInspector]
    public int _carouselIndex;
    private float _anchor;
    private int increment;
    public AirPumpControl airpump;

    [HideInInspector]
    public List<NewBalloonController> BalloonContainer;
    public List<Sprite> NormalSprites;
    public List<Sprite> FatSprites;
    private Vector3 startDrag = Vector3.zero, endDrag = Vector3.zero;
    private bool readyToRotate;

    void Start()
    {
        readyToRotate = true;
        foreach (Transform child in _carousel)
        {
            BalloonContainer.Add(child.GetComponentInChildren<NewBalloonController>());
            
        }
        // _carouselIndex wraps over sprite indices 0 to 5 and starts two below the child count.
        // BalloonIndex wraps over positions 0 to 3.
        _carouselIndex = _carousel.childCount-2;
    }
    private void Update()
    {
        if (readyToRotate)
        {
            if (Input.GetMouseButtonDown(0))
            {
                // A new press drops a release left from a press made during a turn.
                startDrag = Input.mousePosition;
                endDrag = Vector3.zero;
            }
            if (Input.GetMouseButtonUp(0))
            {
                endDrag = Input.mousePosition;
            }
            // Vector3.zero means a point not yet recorded. Only a full press and release more than
            // 100 pixels apart counts as a swipe: rightward calls DoRotation(1), anything else
            // calls DoRotation(0).
            if (startDrag != Vector3.zero && endDrag != Vector3.zero && Vector3.Distance(startDrag, endDrag) > 100)
            {
                if (endDrag.x > startDrag.x)
                    DoRotation(1);
                else
                    DoRotation(0);
                readyToRotate = false;
                startDrag = Vector3.zero;
                endDrag = Vector3.zero;
                return;
            }
            // A short press and release is dropped so it cannot pair with a later press.
            if (Vector3.Distance(startDrag, endDrag) < 100)
            {
                startDrag = Vector3.zero;
                endDrag = Vector3.zero;
            }
        }
    }
    public void DoRotation(int btn_id)
    {
        _anchor = _carousel.eulerAngles.y;
        
        if (btn_id == 0)
        {
            _anchor += 90;

            // The four balloons hold consecutive sprites, so after a change of direction the next
            // sprite lies four steps back, and one step while the direction holds. Example: from
            // index 2 facing right, a left swipe steps 2, 1, 0, 5, 4; a right swipe then steps
            // back to 2.
            if (isRight)
            {
                increment = 4;
                isRight = false;
            }
            else if (!isRight)
            {
                increment = 1;
            }
            for (int i = 0; i < increment; i++)
            {
                _carouselIndex = (_carouselIndex == 0) ? 5 : _carouselIndex - 1;

            }
            ChangeSprites(FindSwitchIndex(), _carouselIndex);
            BalloonIndex = (BalloonIndex == 0) ? 3 : BalloonIndex - 1;
        }
        if (btn_id == 1)
        {          
            _anchor -= 90;
            BalloonIndex = (BalloonIndex == 3) ? 0 : BalloonIndex + 1;
            // The repaint waits 0.85 s of the 1 s tween. By then the loop below has already
            // advanced _carouselIndex, because the coroutine body runs only after the wait.
            StartCoroutine(ChangeCarousel());

            if (!isRight)
            {
                increment = 4;
                isRight = true;
            }
            else if (isRight)
            {
                increment = 1;
            }
            for (int i = 0; i < increment; i++)
            {
                _carouselIndex = (_carouselIndex == 5) ? 0 : _carouselIndex + 1;

            }
        }
        HideUI(false);
        _carousel.DOLocalRotate(new Vector2(0, _anchor), 1f).OnComplete(() =>
        {
            HideUI(true);
            readyToRotate = true;
        });
        airpump.BalloonExploded = false;

    }

    private IEnumerator ChangeCarousel()
    {
        yield return new WaitForSeconds(0.85f);
        ChangeSprites(FindSwitchIndex(), _carouselIndex);
    }
    private void ChangeSprites(int index, int spriteIndex)
    {
        // Reactivates a hidden balloon before setting it. Both sprite lists need at least six
        // entries, because the index reaches 5.
        NewBalloonController balloon = BalloonContainer[index];
        if (!balloon.gameObject.activeSelf)
        {
            balloon.gameObject.SetActive(true);
        }
        balloon.normalBalloon = NormalSprites[spriteIndex];
        balloon.fatBalloon = FatSprites[spriteIndex];
    }
    private int FindSwitchIndex()
    {
        // Two steps ahead of BalloonIndex with wrap at 3, which is the position opposite the
        // front. For example, BalloonIndex 3 gives 1.
        int next = BalloonIndex;
        for (int c = 0; c < 2; c++)
        {
            next = (next == 3) ? 0 : next + 1;
        }
        return next;
    }
    private void HideUI(bool toShow)
    {
        foreach (Transform obj in _btnContainer)
        {
            obj.gameObject.SetActive(toShow);
        }
    }
}
