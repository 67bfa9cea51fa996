/*
 * Plays the ride sound at volume 0.9 as soon as it wakes and again every 7.8 seconds, each cycle
 * starting a fresh coroutine.
 */
using UnityEngine;

using System.Collections;

public class RollerCoasterControl2 : MonoBehaviour
{
	Animator _animator;
	AudioSource _source;
	public AudioClip som;

	void Awake()
	{
		_animator = GetComponent<Animator>();
		_source = GetComponent<AudioSource>();

		StartCoroutine(WaitToRide());
	}

	IEnumerator WaitToRide()
	{
		PlayAnimation();

		yield return new WaitForSeconds(7.8f);

		StartCoroutine(WaitToRide());
	}

	public void PlayAnimation()
	{
		_source.PlayOneShot(som, 0.9f);
	}
}
