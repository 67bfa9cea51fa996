/*
 * A throwable water balloon for the duck game. A drag of more than 0.5 world units throws it: it
 * tweens to just above the release point while shrinking over 0.3 s. CheckTarget then opens its
 * collider for 0.3 s so OnTriggerEnter2D can hit any Duck it overlaps, and Splash plays the
 * effects and hides it. A second later Reset moves it below the screen and jumps it back. played
 * blocks further throws until then.
 */
using DG.Tweening;
using System.Collections;
using UnityEngine;

public class WaterBalloonController : MonoBehaviour
{


	private Vector3 initialPosition;

    private bool played;

	private System.Action action;

	private Vector3 defaultScale;

	private Vector3 targetScale;

	[SerializeField]
	private ParticleSystem waterSplash;
	[SerializeField]
	private ParticleSystem _ballonSplash;
	private Vector3 _ballonParticlePosition;

	private SpriteRenderer spriteRenderer;

	private AudioSource source;

	private DuckController target;

	private float animationDuration = 7.5f;

    private float scaleModifier = 0.15f;


    private Vector2 secPos;
    private Vector2 firstPos;

    private Collider2D myCol;

    private Vector3 outOfScreen;

    private IEnumerator corTimeToThrow;

    private void Start()
	{
        corTimeToThrow = TimeToThrowOver();
        myCol = GetComponent<Collider2D>();
		_ballonParticlePosition = _ballonSplash.transform.position;
		_ballonSplash.Stop();
		source = GetComponent<AudioSource>();
		spriteRenderer = GetComponent<SpriteRenderer>();

        initialPosition = transform.position;
        defaultScale = transform.localScale;
        targetScale = new Vector3(defaultScale.x - scaleModifier, defaultScale.y - scaleModifier, defaultScale.z - scaleModifier);

        outOfScreen = initialPosition;
        // Reset starts the return jump from 5 units below the start position.
        outOfScreen.y -= 5;
    }


    private void OnMouseDown()
    {
        if (!played)
        {
            firstPos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        }
    }
    private bool quickTap;

    private void OnMouseUp()
    {
        secPos = Camera.main.ScreenToWorldPoint(Input.mousePosition);
        // The release point is always read, but a throw happens only when no throw is in progress
        // and the drag is long enough.
        if (!played && Vector3.Distance(secPos, firstPos) > 0.5f)
        {
            quickTap = true;
            
            print("GO POS: " + secPos);
            played = true;
            // The collider stays off in flight, so nothing is hit on the way; it is only reopened
            // at the landing point.
            DisableCollider();
            ThrowBallon();
        }
    }

	private void OnTriggerEnter2D(Collider2D collision)
	{
		if ((collision.gameObject.GetComponent<DuckController>()).myType == DuckController.Type.Duck)
		{
			// Only Duck-type targets score and are processed; ProcessShot turns the duck's
			// collider off.
			ShootTheDuckManager.manager.GainHitPoint();
			(collision.gameObject.GetComponent<DuckController>()).ProcessShot();
		}
	}

	private void CheckTarget()
	{
        EnableCollider();
        Invoke("DisableCollider",0.3f);
	}

    void DisableCollider()
    {
        myCol.enabled = false;
    }


    private IEnumerator TimeToThrowOver()
	{
        yield return new WaitForSeconds(0.3f);
		if (!quickTap)
		{
            print("TIMETHROW OVER ");

			DisableCollider();
			transform.DOMove(new Vector3(transform.position.x, transform.position.y + 0.2f, 0), 0.5f).OnComplete(() => Splash());
			transform.DOScale(new Vector3(0.5f, 0.5f, 0.5f), 0.5f);
		}
		
	}

	
	private void EnableCollider()
    {
        myCol.enabled = true;
    }

    private void ThrowBallon()
	{
        print("THROOWW  Y: " + secPos.x + "Y: " + secPos.y);
        // The balloon lands 0.5 units above the release point.
        transform.DOMove(new Vector3(secPos.x, secPos.y  + 0.5f,0) , 0.3f ).OnComplete(()=>CheckTarget());
        transform.DOScale(new Vector3(0.5f, 0.5f, 0.5f), 0.3f).OnComplete(()=>Splash());
        
    }

    private void Splash()
    {
        waterSplash.Play();
		source.Play();
        spriteRenderer.enabled = false;
		_ballonSplash.transform.position = transform.position;
		_ballonSplash.Play();

        // The named Invoke calls Reset after one second.
        Invoke("Reset", 1);
    }

    void Reset()
    {
        print("RESET");
        spriteRenderer.enabled = true;

        played = false;
        quickTap = false;
        transform.position = outOfScreen;
        transform.localScale = defaultScale;
        // Because the collider returns only when the jump lands, taps are ignored until the
        // balloon is back in place.
        transform.DOJump(initialPosition, 2, 1, 1).OnComplete(()=>EnableCollider());
        print("INITAL POS : " + initialPosition);
    }

}
