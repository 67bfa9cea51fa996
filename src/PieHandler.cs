/*
 * After the first frame, tweens the first three pies over one second each onto fixed table spots
 * 4.5 units apart along y = -2.75.
 */
using DG.Tweening;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

public class PieHandler : MonoBehaviour
{
	[HideInInspector]
	public int pieCounter;

	public  List<GameObject> pies = new List<GameObject>();

	private Vector2 spot1 = new Vector2(-3.19f, -2.75f);

	private Vector2 spot2 = new Vector2(1.31f, -2.75f);

	private Vector2 spot3 = new Vector2(5.81f, -2.75f);

	private List<PieSplash> splashList = new List<PieSplash>();

	private List<GameObject> pimpList = new List<GameObject>();

	private GameObject currentPimp;

	private float scale;

	private int randomPimp;

	private int randomX;

    private void Start()
    {
        StartCoroutine(DelayedStart());
    }

    IEnumerator DelayedStart()
    {
        // The tweens start only after the end of the first frame.
        yield return new WaitForEndOfFrame();
        MoveThePies();
    }


    private void MoveThePies()
    {
        // pies needs at least three entries; any beyond the third are not moved.
        pies[0].transform.DOMove(spot1, 1);
        pies[1].transform.DOMove(spot2, 1);
        pies[2].transform.DOMove(spot3, 1);

    }
    

}
