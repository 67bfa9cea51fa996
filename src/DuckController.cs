/*
 * One target in the gallery line. DuckContainer assigns its spot and neighbours, calls InitGame,
 * then issues Move calls. Each move is a linear DOTween, and MoveCompleted stores the reached
 * spot, sets visibility and clears IsMoving, which the container waits on before scrolling again.
 * Show and Hide toggle the renderer and collider. ProcessShot marks a Duck as hit, while
 * Flower-type targets count as shot from InitGame on.
 */
using UnityEngine;
using DG.Tweening;
using TouchScript.Gestures;

public class DuckController : MonoBehaviour
{
	[HideInInspector]
	public enum Type : byte
	{
		None,
		Duck,
		Flower
    }

    public Type myType;
    private Tweener tweener;
    [SerializeField]
    private float moveDuration = 1.5f;
    private float initialPosition = 14f;

    [SerializeField]
    private Sprite wasShotSprite;
   


    private Sprite defaultSprite;

    public Vector3 position;

    public int spotIndex;

    private Vector3 oldDestination;
    public DuckController nextShape;
    public DuckController previousShape;

    private bool initialized;
    private bool isMoving;

    [SerializeField]
    private bool shotDown;

    private AudioSource source;

    private TapGesture gesture;

    private SpriteRenderer spriteRenderer;

    private Collider2D col2D;
	
	public bool IsMoving
	{
		get
		{
			return isMoving;
		}
		set
		{
			isMoving = value;
		}
	}

    public bool ShotDown
    {
        get
        {
            return shotDown;
        }
        set
        {
            shotDown = value;
        }
    }

    public bool IsVisible
	{
		get
		{
			return spriteRenderer.enabled;
		}
	}

	private void Awake()
	{
		source = GetComponent<AudioSource>();
		gesture = GetComponent<TapGesture>();
		spriteRenderer = GetComponent<SpriteRenderer>();
		col2D = GetComponent<Collider2D>();
		defaultSprite = spriteRenderer.sprite;
    }

	public void InitGame(int _level)
	{
        initialized = true;
        // A move still running from an earlier round would finish at its old spot.
        tweener.Kill();
        isMoving = false;
        if (spriteRenderer == null)
			{
				spriteRenderer = GetComponent<SpriteRenderer>();
			}
			spriteRenderer.enabled = true;
			spriteRenderer.sprite = defaultSprite;
        if (myType != Type.None)
        {
            // None leaves shotDown unchanged. A Duck starts unshot, and a Flower starts shot, so
            // Show never turns a Flower's collider on.
            shotDown = myType != Type.Duck;
        }

        position = transform.position;

        // Example: level 2 gives 1.5 - 0.4 = 1.1 seconds per step.
        float speedModifier = (float)_level * 0.2f;
        moveDuration = 1.5f - speedModifier;
	}

	public void EndGame()
	{
        initialized = false;
	}

	public void Move(Vector3 destination, int index, bool toShow)
	{
		if (!toShow)
		{
			Hide();
		}
		// A target at rest starts a full-length tween. One already moving is retargeted with only
		// the time left, so its arrival time stays the same: 1.5 s total with 0.6 s elapsed gives
		// a new 0.9 s tween. A moving target whose tween is no longer active ignores the call.
		if (!isMoving)
		{
			isMoving = true;

			tweener = transform.DOMove(destination, moveDuration).SetEase(Ease.Linear);
            oldDestination = destination;
            tweener.OnComplete(() => MoveCompleted(index, toShow));
		}
		else if (tweener.IsActive())
		{
            var duration = moveDuration;
            duration -= tweener.Elapsed();
			tweener.Kill();
			tweener = null;
            tweener = transform.DOMove(destination, duration).SetEase(Ease.Linear);
            oldDestination = destination;
			tweener.OnComplete(() => MoveCompleted(index, toShow));
		}
	}

	private void MoveCompleted(int index, bool toShow)
	{
		position = oldDestination;
		spotIndex = index;
		// The index is floored at 0.
		spotIndex = Mathf.Max(0, spotIndex);
		if (toShow)
		{
			Show();
		}
		else
		{
			Hide();
		}
		// Clearing the flag last is what lets DuckContainer's LateUpdate scroll again once every
		// target is done.
		isMoving = false;
	}

	public void Show()
	{
		if (spriteRenderer == null)
		{
			spriteRenderer = GetComponent<SpriteRenderer>();
		}
		if (col2D == null)
		{
			col2D = GetComponent<Collider2D>();
		}
		// IsVisible reads the renderer's enabled flag, so this always ends with the renderer on;
		// the collider is turned on only for a target not yet shot.
		spriteRenderer.enabled |= !IsVisible;
        col2D.enabled |= !shotDown;


    }

	public void Hide()
	{
		if (spriteRenderer == null)
		{
			spriteRenderer = GetComponent<SpriteRenderer>();
		}
		if (col2D == null)
		{
			col2D = GetComponent<Collider2D>();
		}
		// This always ends with the renderer off, whatever its prior state.
		spriteRenderer.enabled &= !IsVisible;
        col2D.enabled = false;
    }

    public void ProcessShot()
    {
        if (myType == Type.Duck)
        {
            spriteRenderer.sprite = wasShotSprite;
            col2D.enabled = false;
            shotDown = true;
        }
        // The sound plays for every type; only a Duck changes sprite and loses its collider.
        source.Play();
    }

}
