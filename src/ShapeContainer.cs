/*
 * Holds the shape controllers found under this object's children and a pool of temporary shape
 * objects. Start deactivates the pool. StarScroll sends the controllers onto their track one at a
 * time, 1.5 seconds apart. EndGame passes the call on to every controller.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;

public class ShapeContainer : MonoBehaviour
{

    public List<ShapeController> controllers = new List<ShapeController>();
    [SerializeField]
    private List<GameObject> tempShapeList;
    private const int firstScreenSpot = 0;
    private const int lastScreenSpot = 8;
    private static readonly WaitForSeconds respawnTime = new WaitForSeconds(1.5f);
    IEnumerator corRespawn;

	private void Start()
	{
        tempShapeList.ForEach((shape) => shape.SetActive(false));

		foreach (Transform child in this.transform)
		    controllers.Add(child.GetComponentInChildren<ShapeController>());
	}

	public GameObject GetTempShape
    {
        get
        {
			// Reuses the first inactive pooled object. When all are active, it clones the first
			// entry and adds the clone to the pool, so the list must hold at least one object.
			for (int i = 0; i < tempShapeList.Count; i++)
				if (!tempShapeList[i].activeInHierarchy)
					return tempShapeList[i];

			var item = Instantiate(tempShapeList[0], new Vector3(), new Quaternion(0, 0, 0, 0));

			tempShapeList.Add(item);

			return item;
		}
	}
    public void EndGame() {

        for (int i = 0; i < controllers.Count; i++)
            controllers[i].EndGame();
    }

    public void StarScroll()
    {
        corRespawn = Spawn();
        StartCoroutine(corRespawn);
    }
    IEnumerator Spawn()
    {
        for (int i = 0; i < controllers.Count; i++)
        {
            controllers[i].MoveInTrack();
            yield return respawnTime;
        }

    }

}
