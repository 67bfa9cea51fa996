/*
 * Fires the isRiding animator trigger and plays the ride sound first 10 seconds after Awake, then
 * every 15 seconds, each cycle starting a new coroutine.
 */
using System.Collections;
using UnityEngine;

public class RollerCoasterControl : MonoBehaviour {
	Animator animator;
	AudioSource source;

	public AudioClip som;

	void Awake() {
		animator = GetComponent<Animator>();
		source = GetComponent<AudioSource>();
		StartCoroutine(WaitToRide());
	}

	IEnumerator WaitToRide() {
		yield return new WaitForSeconds(10f);
		PlayAnimation();
		yield return new WaitForSeconds(5f);
		StartCoroutine(WaitToRide());
	}

	public void PlayAnimation() {
		this.animator.SetTrigger("isRiding");
		source.PlayOneShot(som);
	}
}
