/*
 * Handles a balloon on the loading screen that rises to the camera's height and, when tapped, pops
 * and tells MainLoader to change scene half a second later. Its Awake caches the same components
 * the base balloon uses and takes maxY from the camera's current y. OnEnable hooks the tap and
 * starts the rise and shake on the following frame. After the rise tween completes, the balloon
 * tracks the camera's y every frame and the camera is allowed to move independently.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using LansaTo.BalloonGame;
using TouchScript.Gestures;
using UnityEngine;

public class LoadingBalloonButton : LoadingBalloonController {

	[SerializeField]
	private GameObject balloonContainer;
	List<LoadingBalloonController> balloons;
	[SerializeField]
	private MainLoader manager;
	[SerializeField] private BalloonGameCameraController _cameraController;
	private bool _animationEnded = false;

	override protected void Awake()
	{
		spriteRenderer = gameObject.GetComponent<SpriteRenderer>();
		boxCollider = gameObject.GetComponent<BoxCollider2D>();
		gesture = gameObject.GetComponent<TapGesture>();
		source = gameObject.GetComponent<AudioSource>();
		popParticles = GetComponentsInChildren<ParticleSystem>().ToList();
		initialPosition = transform.position;
		
		maxY = _cameraController.gameObject.transform.position.y;
		
		balloons = balloonContainer.GetComponentsInChildren<LoadingBalloonController>().ToList();
    }
	
	override protected void OnEnable()
	{
		gesture.Tapped += TapHandler;
		StartCoroutine(DelayAnimation());
	}
			
	void Start () {
	}

	override protected void Update()
	{
		base.Update();

		if (_animationEnded)
		{
			// Only runs after the rise finishes, keeping the balloon level with the camera as it
			// moves on its own.
			transform.position = new Vector3(transform.position.x, _cameraController.gameObject.transform.position.y, transform.position.z);
		}
	}

	private IEnumerator DelayAnimation()
	{
		yield return null;
		Animate();
		AnimateShake();
	}
	

	override protected void Animate()
	{
		// The rise lasts a random 7 to 10 seconds.
		float time = Random.Range(7f, 10f);
		flyTweener = transform.DOMoveY(maxY, time).OnComplete(() =>
		{
			_animationEnded = true;
			_cameraController.TranslateIndependently = true;
		});
	}

	IEnumerator GoToMain() {

		// The delay lets the pop particles and sound play before the scene changes.
		yield return new WaitForSeconds(0.5f);
		manager.ChangeScene();
	}

	override protected void TapHandler(object sender, System.EventArgs e)
	{
		// Hiding the sprite and collider makes the balloon look popped and stops further taps on
		// it.
		spriteRenderer.enabled = false;
		boxCollider.enabled = false;

		popParticles.ForEach(particle => {
			particle.Play();
		});

		source.Play();
		StartCoroutine(GoToMain());
	}
}
