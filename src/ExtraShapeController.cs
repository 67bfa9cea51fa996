/*
 * Moves a temporary shape that follows the mouse while dragged and falls once the button is
 * released. DragShape starts the drag, and Update then calls StopDrag and DropShape, which tweens
 * the shape down while it spins. During the fall, touching an active deposit of the same type
 * counts a point through EnterDeposit. Both the fall and the deposit path end in ResetShape, which
 * restores the scale and deactivates the object so it can be used again.
 */
using DG.Tweening;
using UnityEngine;

public class ExtraShapeController : MonoBehaviour
{
    bool drag = false;

    Vector3 initialPos;

    public ShapeController.Type myType;
    public SpriteRenderer sadFace;
    public SpriteRenderer happyFace;
    bool gavepoint;

    Tween myMov;
    Tween myRotation;
    Tween myScale;
    Vector3 fallPos;


    public AudioClip fallSound;
    public AudioClip goInsideSound;

    private AudioSource audioSource;

    private void Start( )
    {
        audioSource = GetComponentInParent<AudioSource>();
        sadFace.gameObject.SetActive(false);
    }


    private void FixedUpdate( )
    {
        if (drag)
        {
            Vector2 mousePosition = Camera.main.ScreenToWorldPoint(Input.mousePosition);
            transform.position = new Vector3(mousePosition.x, mousePosition.y, 0);
            return;
        }

        // Once an undragged shape sinks below y 3, it switches to the sad face; DropShape brings
        // back the happy face at the start of each fall.
        if (transform.position.y < 3)
        {
            happyFace.gameObject.SetActive(false);
            sadFace.gameObject.SetActive(true);
        }
    }

    void Update()
    {
        // gavepoint keeps a release after scoring from restarting the fall; only a dragged shape drops.
        if (Input.GetMouseButtonUp(0) && drag && !gavepoint)
        {
            StopDrag();
            DropShape();
        }
    }

    private void OnTriggerStay2D( Collider2D collision )
    {
        if (drag)
        {
            return;
        }

        if (collision.gameObject.tag == "Deposit" && !gavepoint)
        {
            ShapeDepositController depController = collision.gameObject.GetComponent<ShapeDepositController>();
            ShapeDepositController.Type depType = collision.gameObject.GetComponent<ShapeDepositController>().myType;

            // The cast compares the two enums by their byte values, so a match needs both enums to
            // declare their members in the same order.
            if (depType == ( ShapeDepositController.Type ) myType && depController.Active)
            {
                depController.CollectedShapes += 1;
                EnterDeposit();
            }

        }
    }

    public void DragShape( )
    {
        myMov.Kill();
        myMov = null;

        happyFace.gameObject.SetActive(true);
        sadFace.gameObject.SetActive(true);

        drag = true;
        gavepoint = false;
    }

    public void StopDrag( )
    {
        drag = false;
    }

    public void DropShape( )
    {
        happyFace.gameObject.SetActive(true);
        sadFace.gameObject.SetActive(false);

        ResetTweens();

        fallPos = new Vector3(transform.position.x, 2.9f, transform.position.z);

        // A shape that meets no deposit reaches y -3 after 1.5 s and is deactivated; the 2 s
        // rotation is killed there, so it never completes its 240 degrees.
        myMov = transform.DOMoveY(-3, 1.5f).SetEase(Ease.Linear).OnComplete(ResetShape);
        myMov.Play();

        myRotation = transform.DORotate(new Vector3(0, 0, 240), 2, RotateMode.FastBeyond360);
        myRotation.Play();

        audioSource.PlayOneShot(fallSound);
    }

    public void EnterDeposit( )
    {
        audioSource.Stop();
        audioSource.PlayOneShot(goInsideSound);
        audioSource.clip = null;

        gavepoint = true;

        // Killing the fall first stops its own OnComplete from calling ResetShape again later.
        ResetTweens();

        // ResetShape runs after 0.2 s and kills the 0.5 s shrink, so the shape disappears only
        // partly shrunk and comes back at 0.5 scale for its next use.
        myMov = transform.DOMoveY(transform.position.y - 1, 0.2f).OnComplete(ResetShape);
        myScale = transform.DOScale(Vector3.zero, 0.5f);
    }

    public void ResetShape( )
    {
        ResetTweens();
        transform.localScale = new Vector3(0.5f, 0.5f, 1);
        transform.rotation = new Quaternion(0, 0, 0, 0);
        gameObject.SetActive(false);
    }

    public void ResetTweens( )
    {
        myMov.Kill();
        myRotation.Kill();
        myScale.Kill();
    }
}
