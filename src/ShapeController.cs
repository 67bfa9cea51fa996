/*
 * Runs one shape that scrolls along a track, picks a random kind each time it reappears and gives
 * out a draggable copy when clicked. MoveInTrack shows the shape at startTrackPos and tweens it to
 * endTrackPos. When it arrives there, Hide shrinks it, and the end of that shrink calls
 * MoveInTrack again. This loop repeats until EndGame or StopMovingInTrack kills the tween. A click
 * deactivates this object and sets up a temporary shape from the parent ShapeContainer with the
 * same sprites and type.
 */
using UnityEngine;
using TouchScript.Gestures;
using System.Collections.Generic;
using DG.Tweening;

public class ShapeController : MonoBehaviour
{
    /// <summary>
    /// ExtraShapeController casts this enum to ShapeDepositController.Type by value, so both enums
    /// must keep the same member order.
    /// </summary>
    public enum Type : byte { None, Square, Triangle, Circle, Cross, Star }

    private GameObject tempShape;
    public ShapeDepositContainer deposit;
    private ShapeContainer controller;
    private bool clickable = false;
    private float moveDuration = 10f;
    internal Type myType = Type.None;
    internal int id;
    Vector3 endTrackPos = new Vector3(11.8f, -0.33f, 0.6f);
    Vector3 startTrackPos = new Vector3(-3.7f, -0.33f, 0.6f);

    DG.Tweening.Tweener tweener;

    Vector3 initialSize;

    public Vector3 position;
    public List<Sprite> shapes = new List<Sprite>();
    public List<Sprite> happy = new List<Sprite>();
    public List<Sprite> sad = new List<Sprite>();

    public int spotIndex;

    Vector3 oldDestination;

    public ShapeController nextShape;
    public ShapeController previousShape;

    AudioSource source;
    public AudioClip rightSound;
    public AudioClip wrongSound;
    bool initialized = false;
    bool isMoving;
    public bool isVisible = false;

    SpriteRenderer spriteRenderer;
    TapGesture gesture;

    [SerializeField]
    SpriteRenderer happyFace;
    [SerializeField]
    SpriteRenderer sadFace;
    private ParticleSystem matchParticle;

    void Start( )
    {
        // Reads the container from the object assigned in the inspector, so deposit must be set
        // before Start runs.
        deposit = deposit.GetComponent<ShapeDepositContainer>( );
        controller = GetComponentInParent<ShapeContainer>( );
        clickable = true;

        source = GetComponent<AudioSource>( );

        spriteRenderer = GetComponent<SpriteRenderer>();
        gesture = GetComponent<TapGesture>();

        matchParticle = GetComponentInChildren<ParticleSystem>();

        // This call must come after the component lookups above, because ShapeDefiner writes to
        // spriteRenderer.
        ShapeDefiner();

        // Show grows the shape back to this scale each time it reappears.
        initialSize = transform.localScale;
    }

    public void ResetSpawn( )
    {
        spawnedTemp = false;
    }
    private void OnMouseDown( )
    {
        // spawnedTemp allows one temporary shape per trip along the track, and ResetSpawn clears
        // it when the shape restarts.
        if (!spawnedTemp)
        {
            spawnedTemp = true;
            SpawnTempShape();
            gameObject.SetActive(false);
        }
    }

    /// <summary>
    /// From level 4 the track run shortens: level 4 gives 10 × (1 - 0.025) = 9.75 s, and the clamp
    /// stops at 7.5 s from level 13. Levels up to 3 keep the default 10 s.
    /// </summary>
    public void InitGame(int _level)
    {
        initialized = true;
        isVisible = true;
        position = this.transform.position;
        float extraVel = (_level - 3) * 0.025f;
        extraVel = Mathf.Clamp(extraVel, 0f, 0.25f);

        if (_level > 3)
        {
            moveDuration = 10 * (1-extraVel);
        }

        if (sadFace.gameObject.activeInHierarchy)
        {
            sadFace.gameObject.SetActive(false);
        }
    }

    public void EndGame( )
    {
        Hide(false);
        StopMovingInTrack();
        initialized = false;
    }

    public void ShapeDefiner( )
    {
        // With int arguments, Random.Range excludes the upper bound, so id runs from 0 to 4; an id
        // already in completedDepositsId is drawn again through recursion.
        id = Random.Range(0, 5);

        if (deposit.completedDepositsId.Contains(id))
        {
            ShapeDefiner();
            return;
        }

        // The shapes and happy lists are indexed by id, so each needs five sprites in the order
        // the switch below uses: circle, cross, square, star, triangle.
        spriteRenderer.sprite = shapes[id];
        happyFace.sprite = happy[id];

        if (id != 4)
        {
            sadFace.sprite = sad[0];
        }

        // Only the triangle (id 4) takes the second sad sprite; every other kind takes the first.
        if (id == 4)
        {
            sadFace.sprite = sad[1];
        }

        switch (id)
        {
            case 0:
                myType = Type.Circle;
                break;
            case 1:
                myType = Type.Cross;
                break;
            case 2:
                myType = Type.Square;
                break;
            case 3:
                myType = Type.Star;
                break;
            case 4:
                myType = Type.Triangle;
                break;
        }
    }

    public void VisibleInTrack(bool visible)
    {
        // Only the renderers are switched, so the object and its tweens keep running while hidden.
        spriteRenderer.GetComponent<Renderer>().enabled = visible;
        sadFace.GetComponent<Renderer>().enabled = visible;
        happyFace.GetComponent<Renderer>().enabled = visible;
    }
    void SpawnTempShape( )
    {
        source.PlayOneShot( rightSound );

        tempShape = controller.GetTempShape;

        var extraShape = tempShape.GetComponent<ExtraShapeController>();
        extraShape.sadFace.sprite = sadFace.sprite;
        extraShape.happyFace.sprite = happyFace.sprite;
        extraShape.myType = myType;

        tempShape.transform.position = transform.position;
        tempShape.transform.rotation = new Quaternion(0, 0, 0, 0);
        // This matches the 0.5 scale that ExtraShapeController.ResetShape restores.
        tempShape.transform.localScale = new Vector3(0.5f, 0.5f, 1);
        tempShape.GetComponent<SpriteRenderer>().sprite = GetComponent<SpriteRenderer>().sprite;
        tempShape.SetActive(true);

        // Starting the drag at once lets the copy follow the pointer from the same click that
        // created it.
        extraShape.DragShape();

        print ( $"TEMP : {tempShape.name} New Settings , now active? {tempShape.activeInHierarchy}" );
        // Logs again after 0.3 s whether the copy is still active.
        Invoke(nameof(Teste), .3f);

    }
    bool spawnedTemp = false;

    void Teste ( )
    {
        print ( $"TEMP : {tempShape.name}Still active?" +
            $"{tempShape.activeInHierarchy}" );
    }

    public void Hide(bool inTheEnd = true)
    {
        if (inTheEnd)
        {
            // A shape that is not visible does nothing here, so only a shown shape restarts the
            // loop after shrinking.
            if (isVisible)
            {
                tweener = transform.DOScale(Vector3.zero, 0.5f).OnComplete(() =>
                {
                    ResetSpawn();
                    MoveInTrack();
                });
            }
            return;
        }

        // This shrink is not stored in tweener, so the StopMovingInTrack call in EndGame halts the
        // movement but lets the shrink finish.
        transform.DOScale(Vector3.zero, 0.5f);
    }

    public void Show( )
    {
        if (!isVisible)
        {
            gameObject.SetActive(true);
            happyFace.gameObject.SetActive(true);
            sadFace.gameObject.SetActive(false);

            transform.localScale = Vector3.zero;
            // isVisible becomes true only after the 0.5 s growth, so a Hide call during that time
            // skips the restart.
            tweener = transform.DOScale(initialSize, 0.5f).OnComplete(() =>
            {
                isVisible = true;
            });
            ShapeDefiner();
            VisibleInTrack(true);
            clickable = true;
            // Each reappearance starts here, so every run covers the same 15.5 units, from x -3.7
            // to 11.8.
            transform.position = startTrackPos;
        }
    }

    public void MoveInTrack( )
    {
        // A shape picked up when a round ended, or before the scroll reached it, can be picked up again.
        ResetSpawn();
        // Clearing the flag makes sure Show runs and rebuilds the shape.
        isVisible = false;
        Show();
        float timeCorrected = moveDuration;
        // At this point tweener holds the growth tween that Show just created, so its elapsed time
        // is taken off the run time.
        timeCorrected -= tweener.Elapsed();
        // Reassigning tweener leaves the growth tween running next to the move, since each tween
        // changes its own property.
        tweener = transform.DOMove(endTrackPos, timeCorrected).SetEase(Ease.Linear);
        tweener.OnComplete(() =>
        {
            Hide();
        });
    }

    public void StopMovingInTrack( )
    {
        // Kills whichever tween tweener last held, which can be the move or a growth or shrink
        // tween from Show or Hide.
        tweener.Kill();
        tweener = null;
    }
}
