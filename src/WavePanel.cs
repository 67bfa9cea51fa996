/*
 * Shows a "FASE n" banner over a dimmed background. After one second it tweens the banner object
 * over two seconds to a target position and scale while the background fades out. Start records
 * the object's starting position and scale and the target scale, so every activation replays from
 * the same place.
 */
using UnityEngine;
using UnityEngine.UI;
using DG.Tweening;

public class WavePanel : MonoBehaviour
{

	//Inspector
	//Works as a singleton
	[HideInInspector]
	public static WavePanel wave;

	//Variables
	private Vector3 initialPosition;
	private Vector3 endPosition;

	//UI stuffs
	[SerializeField]
	private GameObject waveObj;

	[SerializeField]
	private Transform _waveObjFinalPosition;

	private Image blackBG;
	private Text text;
	private Vector3 initialScale;
	private Vector3 finalScale;
	private Color tempColor;
	[SerializeField]
	private GameObject blackBGObj;
	void Start()
	{
		// Only this component is destroyed on a duplicate. The caching below still runs.
		if(wave == null)
			wave = this;
		else
			Destroy(this);

		// The target scale is read from the marker transform, so the banner ends up the same size
		// as the marker.
		finalScale = _waveObjFinalPosition.gameObject.transform.localScale;

		initialPosition = waveObj.transform.position;
		initialScale = waveObj.transform.localScale;
		blackBG = blackBGObj.GetComponent<Image>();
		text = GetComponentInChildren<Text>();
		tempColor = blackBG.color;
	}

	//Move current Arara to the panel
	private void MoveToPosition()
	{
		waveObj.transform.DOMove(_waveObjFinalPosition.position, 2f);
		waveObj.transform.DOScale(finalScale, 2f);

		// The background is deactivated only after its fade completes, so it stops blocking once
		// invisible.
		blackBG.DOFade(0, 2f).OnComplete(() => DisableBG());
	}
	private void DisableBG()
    {
		blackBGObj.SetActive(false);
    }
	//Activates the panel with the info in params
	//Shows the current Arara as well
	public void ActivateWavePanel(int wave)
	{
		// Start must have run, because text, blackBG and the initial transform values are cached
		// there.
		text.text = "FASE " + wave;

		// Alpha is reset to 0.3 because the previous activation faded it to 0.
		tempColor.a = 0.3f;
		blackBG.color = tempColor;
		waveObj.SetActive(true);
		blackBGObj.SetActive(true);
		waveObj.transform.position = initialPosition;
		waveObj.transform.localScale = initialScale;

		// Invoke finds the method by name, so renaming MoveToPosition would silently stop the
		// animation.
		Invoke("MoveToPosition", 1f);


	}
}
