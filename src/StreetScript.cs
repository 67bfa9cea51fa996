/*
 * Owns one street segment's obstacles and, when called by StreetAnimation, shows a randomly chosen
 * one at one of two positions. The spawnedRamp flag on the parent StreetAnimation is shared by all
 * segments and keeps obstacle 0 from being chosen twice in a row.
 */
using System.Collections.Generic;
using UnityEngine;

public class StreetScript : MonoBehaviour
{

    [SerializeField]
    private List<GameObject> _obstacles = new List<GameObject>();

    private StreetAnimation stAnim;
    private Vector3 position1 = new Vector3(0.84f, -5f, -0.3f);
    private Vector3 position2 = new Vector3(-0.8f, -5f, -0.3f);

    private void Start()
    {
        // The lookup also checks this object, so StreetAnimation must be on it or on a parent
        // before SpawnObstacle runs.
        stAnim = GetComponentInParent<StreetAnimation>();
    }

    // Hides all obstacles
    public void HideEverything()
    {
        foreach (GameObject obstacle in _obstacles)
        {
            obstacle.SetActive(false);
        }
    }

    // Spawns a random obstacle + 50% chance of being on the left/right
    public void SpawnObstacle()
    {
        // Worked cases: status 0 to 2 picks obstacle 0, unless the last spawn was obstacle 0.
        // Otherwise 2 to 6 pick obstacle 1 and the rest pick obstacle 2, so after obstacle 0 a
        // status of 0 or 1 falls through to obstacle 2.
        int status = Random.Range(0, 12);

        if (status < 3 && !stAnim.spawnedRamp)
        {
            _obstacles[0].SetActive(true);
            SetObjetRandomPos(_obstacles[0]);

            stAnim.spawnedRamp = true;           
            
        }
        else if(status > 1 && status < 7)
        {            
            _obstacles[1].SetActive(true);
            SetObjetRandomPos(_obstacles[1]);

            stAnim.spawnedRamp = false;
        }
        else
        {            
            _obstacles[2].SetActive(true);
            SetObjetRandomPos(_obstacles[2]);

            stAnim.spawnedRamp = false;
        }
        
    }

    private void SetObjetRandomPos(GameObject obj)
    {
        // If is 0, it's on the left
        if (Random.Range(0, 2) == 0)
        {
            obj.transform.localPosition = position1;
        }
        // If is 1, it's on the right
        else
        {
            obj.transform.localPosition = position2;
        }
    }
}
