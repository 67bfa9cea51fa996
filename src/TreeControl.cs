/*
 * Eases this object toward finalPoint, closing 0.5 × deltaTime of the remaining gap each frame,
 * about 0.83% at 60 fps. Each frame also grows its X and Y scale by 0.002, until the gap is 2
 * units or less.
 */
using UnityEngine;

public class TreeControl : MonoBehaviour
{
    public float speed = 0.1F;
    private float journeyLength;

    private float timeToReachTarget = 1f;

    public Transform startPoint;
    public Transform finalPoint;

    void Start()
    {
       transform.position = startPoint.position;
    }

    void Update()
    {
        journeyLength = Vector3.Distance(transform.position, finalPoint.position);

            if (journeyLength > 2f)
            {
                transform.position = Vector3.Lerp(transform.position, finalPoint.position, 0.5f * Time.deltaTime);
                transform.localScale += new Vector3(0.002f, 0.002f, 0);                
            }      
    }
}
