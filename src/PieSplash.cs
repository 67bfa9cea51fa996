/*
 * Fades the sprite from its current alpha to zero over about five seconds after creation, then
 * destroys the object.
 */
using System.Collections;
using UnityEngine;
using DG.Tweening;
public class PieSplash : MonoBehaviour
{
	private SpriteRenderer sr;

	private void Awake()
	{
		sr = GetComponent<SpriteRenderer>();
		StartCoroutine(FadeTo(0f, 5f));
	}

	private IEnumerator FadeTo(float aValue, float aTime)
	{
		float alpha = sr.color.a;
		// t grows by deltaTime / aTime each frame, reaching 1 after about aTime seconds.
		for (float t = 0f; t < 1f; t += Time.deltaTime / aTime)
		{
			// RGB is forced to white; only alpha is interpolated.
			Color newColor = new Color(1f, 1f, 1f, Mathf.Lerp(alpha, aValue, t));
			sr.color = newColor;
			yield return null;
		}
		Destroy(gameObject);
	}
}
