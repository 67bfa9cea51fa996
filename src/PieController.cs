/*
 * A throwable pie. A drag starting on it and ending more than 0.5 world units away tweens it to
 * the release point, playing a short sprite animation on the way. CheckTarget then tests that
 * point against playerCol's bounds: a hit splashes and scores, and a miss falls away. Both paths
 * end in ReturnToSpawn, which snaps the pie back to its spawn and jumps it onto mySpot through
 * ToTheTable. While PieGameManager.pieManager reports GameOver, presses are ignored.
 */
using System.Collections;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;

public class PieController : MonoBehaviour
{
	private AudioSource source;

	public AudioClip toss;

	public AudioClip pieSplash;

	private PieHandler controller;

	public List<Sprite> pieAnimSheet = new List<Sprite>();

	private TouchScript.Gestures.FlickGesture gesture;

	private Vector2 mySpawn;

	private ParticleSystem splash;

	private SpriteRenderer spriteRenderer;

	private CircleCollider2D pieCollider;

	[SerializeField]
	private CanvasScore canvasScore;

	[SerializeField]
	private CircleCollider2D playerCol;

	public Vector2 mySpot;

	/// <summary>
	/// One cached wait shared by every pie; at 0.08 s per frame the last sprite appears about 0.32
	/// s into the 0.5 s throw.
	/// </summary>
	private static readonly WaitForSeconds spriteAnimationTimer = new WaitForSeconds(0.08f);

	private bool gaveOnePoint;

	private float timer = 1f;

	private float delay = 1f;

	private Vector2 vectorToGo;

	private Vector2 firstPos, secPos;

	private bool tappedPie;

    #region Unity lifecycle

    private void Awake()
	{
		source = GetComponent<AudioSource>();
		spriteRenderer = GetComponent<SpriteRenderer>();
		gesture = GetComponent<TouchScript.Gestures.FlickGesture>();
		splash = GetComponentInChildren<ParticleSystem>();
		mySpawn = transform.position;
		pieCollider = GetComponent<CircleCollider2D>();
	}

	private void OnMouseDown()
	{
		if (!PieGameManager.pieManager.GameOver)
		{
			firstPos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
			tappedPie = true;
        }
	}

	private void OnMouseUp()
	{
		// tappedPie requires the press to have begun on this pie; a drag of 0.5 units or less
		// leaves it set.
		if (!PieGameManager.pieManager.GameOver && (tappedPie))
            {
                secPos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
                if (Vector3.Distance(firstPos, secPos) > 0.5f)
                {
                    ThrowPie();
                    tappedPie = false;
                }
            }
	}

	private void Update()
	{
	}

    private void OnCollisionEnter2D(Collision2D collision)
    {
        if (collision.gameObject.CompareTag("Player") && !gaveOnePoint)
        {
            gaveOnePoint = true;

        }
    }

    #endregion

    /// <summary>
    /// Lifts and shrinks the pie, then hands it to FlyAway.
    /// </summary>
    private void TimeToThrowOver()
    {
        tappedPie = false;
        gameObject.transform.DOMove(new Vector3(transform.position.x,transform.position.y + 0.2f, 0), 0.5f).OnComplete( ()=>FlyAway());
        transform.DOScale(new Vector3(0.5f, 0.5f, 0.5f), 0.5f);
        StartCoroutine(SpriteDance());
    }

    

    private void ThrowPie()
	{
        gameObject.transform.DOMove(secPos, 0.5f).OnComplete(() => CheckTarget(secPos));
        transform.DOScale(new Vector3(0.5f, 0.5f, 0.5f), 0.5f);
        StartCoroutine(SpriteDance());
    }


	private void CheckTarget(Vector2 vectorToGo)
	{
        // Only the release point is tested, with strict inequalities against playerCol's
        // axis-aligned bounds at the moment the throw tween finishes.
        if (vectorToGo.x > playerCol.bounds.min.x && vectorToGo.x < playerCol.bounds.max.x && vectorToGo.y > playerCol.bounds.min.y && vectorToGo.y < playerCol.bounds.max.y)
        {
            SpawnParticle();
            // EnableCollider toggles, and SpawnParticle has just turned the collider off, so it
            // comes back on at 0.5 s and goes off again at 0.7 s.
            Invoke("EnableCollider", 0.5f);
            Invoke("EnableCollider", 0.7f);
            canvasScore.AddScore(1);
        }
        else
        {
           
            FlyAway();

        }


     }

    void FlyAway()
    {
        spriteRenderer.DOFade(0, 1);
        transform.DOScale(new Vector3(0.2f, 0.1f, 0), 2).SetEase(Ease.OutBack);

        // The miss path fades out, shrinks and drops 3 units over 2 seconds before returning.
        gameObject.transform.DOMoveY((transform.position.y - 3f), 2).SetEase(Ease.OutSine).OnComplete(() => ReturnToSpawn());

      
    }

    private void EnableCollider()
    {
        if(pieCollider.enabled == true){
        pieCollider.enabled = false;
        }
        else
        {
            pieCollider.enabled = true;
        }
    }


    public void ToTheTable()
	{
		ToTheTable(Vector2.zero);
	}

	public void ToTheTable(Vector2 pos)
	{
        if (spriteRenderer != null)
		{
			if (!spriteRenderer.enabled)
			{
				spriteRenderer.enabled = true;
				spriteRenderer.sprite = pieAnimSheet[0];
				// A zero-length fade restores full alpha after the fades used on hits and misses.
				spriteRenderer.DOFade(1, 0);
			}
		}
		else
		{
			Debug.LogError(string.Concat("#PIE-CONTROLLER# ", transform.name, "'s SpriteRenderer was not set"));
		}
		// Vector2.zero means keep the current spot, so the parameterless overload reuses mySpot
		// and a spot at the origin can't be set.
		if (pos != Vector2.zero)
		{
			mySpot = pos;
		}

        // One jump of height 2 lasting 1 second.
        transform.DOJump(mySpot, 2, 1, 1);
		pieCollider.enabled = true;

	}

	private void SpawnParticle()
	{
        if (controller == null)
		{
			controller = GetComponentInParent<PieHandler>();
		}
		splash.Emit(1);
		source.clip = pieSplash;
		source.Play();
		spriteRenderer.sprite = pieAnimSheet[4];
		// After a hit the pie drops 2 units and fades over 1 second, then returns.
		gameObject.transform.DOMoveY((transform.position.y -2f), 1).OnComplete(() => ReturnToSpawn());
		pieCollider.enabled = false;
		spriteRenderer.DOFade(0, 1);
	}

	private void ReturnToSpawn()
	{
        gaveOnePoint = false;
		// Hiding the renderer here is what makes ToTheTable reset the sprite to frame 0 and the
		// alpha to 1.
		spriteRenderer.enabled = false;
		transform.position = mySpawn;
        transform.DOScale(new Vector3(0.8f, 0.8f, 0.0f), 0.5f).SetEase(Ease.OutQuad);
		ToTheTable();
	}

	private IEnumerator SpriteDance()
	{
		
		spriteRenderer.sprite = pieAnimSheet[0];
		source.clip = toss;
		source.Play();
		yield return spriteAnimationTimer;
		spriteRenderer.sprite = pieAnimSheet[1];
		yield return spriteAnimationTimer;
		spriteRenderer.sprite = pieAnimSheet[2];
		yield return spriteAnimationTimer;
		spriteRenderer.sprite = pieAnimSheet[3];
		yield return spriteAnimationTimer;
		spriteRenderer.sprite = pieAnimSheet[4];
	}
}
