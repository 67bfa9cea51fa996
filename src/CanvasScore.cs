/*
 * Keeps a running score and mirrors it into a UI text; the first instance to wake becomes the
 * static canvas, and later ones remove this component while their GameObject stays.
 */
using UnityEngine;
using UnityEngine.UI;

public class CanvasScore : MonoBehaviour {

	public static CanvasScore canvas;
	[SerializeField] Text scoreTxt;
	
	public int score {get; set;}

	public void Awake () {
		if (canvas == null){
         canvas = this;
        } else {
       		  Destroy(this);
		}
	}

	public void Show(bool show = true) 
	{
		if (show) 
		{
			gameObject.SetActive(true);
		} else 
		{
			gameObject.SetActive(false);
		}

	}

	public void AddScore(int amount)
	{
		score = score + amount;
		WriteScore(score);
	}

    public void WriteScore(int score)
    {
        scoreTxt.text = score.ToString();
    }

    public void WriteScore(string score)
    {
        scoreTxt.text = score;
    }


    public void ResetScore() {
        score = 0;
		scoreTxt.text = "0";
    }

}
