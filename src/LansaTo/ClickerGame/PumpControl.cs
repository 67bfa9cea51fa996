/*
 * Connects the balloon buttons, the pump and the balloon. Choosing a balloon hands its sprite pair
 * to the balloon, hides the handler and enables pumping. Each pump tap asks the balloon to take
 * air and, through the callback, plays the air particle and the pump sound. When the balloon
 * reports its explosion, the puff and pop play; one second later the handler returns and pumping
 * stops until a new balloon is picked.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using TouchScript.Gestures;
using UnityEngine;

namespace LansaTo.ClickerGame
{
	public class PumpControl : MonoBehaviour
	{
		public BalloonController balloon;

		public GameObject pump;

		public GameObject handler;

		public BalloonButton lastType;

		public List<BalloonButton> balloonTypes;

		private int index;

		/// <summary>
		/// Gates the pump: starts false, becomes true when a balloon is chosen, and returns to
		/// false one second after a pop.
		/// </summary>
		private bool isTapping;

		public ParticleSystem airpumping;

		public ParticleSystem puff;

		private AudioSource source;

		public AudioClip pumpSound;

		public AudioClip popSound;

		public AudioClip selectSound;

		private void Start()
		{
			source = GetComponent<AudioSource>();

			// Buttons are collected once at Start, so only children present at that point are
			// wired.
			balloonTypes = GetComponentsInChildren<BalloonButton>().ToList();

			pump.GetComponent<TapGesture>().Tapped += AirpumpTapHandler;

			// The puff is placed on the balloon once and is not moved again afterwards.
			puff.transform.position = balloon.transform.position;

			foreach (BalloonButton button in balloonTypes)
				button.OnClicked += OnBalloonSelected;

			balloon.OnExploded += OnBalloonExploded;
		}

		private void OnBalloonSelected(BalloonButton button)
		{
			balloon.SetBalloon(button.firstSprite, button.secondSprite);
			source.clip = selectSound;
			source.Play();
			handler.SetActive(false);
			isTapping = true;
		}

		private void OnBalloonExploded()
		{
			puff.Play();
			source.clip = popSound;
			source.Play();

			StartCoroutine(Waiting());
		}

		private IEnumerator Waiting()
		{
			yield return new WaitForSeconds(1);
			handler.SetActive(true);
			isTapping = false;
		}

		public void AirpumpTapHandler(object sender, EventArgs e)
		{
			if (isTapping)
			{
				balloon.PumpAir(() =>
				{
					airpumping.Emit(1);
					source.clip = pumpSound;
					source.Play();
				});
			}
		}
	}
}
