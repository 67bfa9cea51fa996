using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Loops three street tiles downward; when the bottom tile leaves, it is moved above the top one.
/// </summary>
public class StreetAnimation : MonoBehaviour
{
    // Private attributes
    private int speed = 4000;
    /// <summary>
    /// Tile height in local units; tiles sit at +interval, 0 and -interval.
    /// </summary>
    private int streetInterval = 3430;

    private List<GameObject> objectStreet1 = new List<GameObject>();

    // Boolean to activate or deactivate the animation
    public bool TurnOn;
    public bool spawnedRamp;

    [SerializeField]
    private List<Sprite> SpritesRamp = new List<Sprite>();

    // List that holds our streets
    [SerializeField]
    private List<Transform> streets = new List<Transform>();

    void Start()
    {
        // We set the 1st and 3rd street according to our chosen interval
        streets[0].localPosition = new Vector2(0, streetInterval);
        streets[2].localPosition = new Vector2(0, -streetInterval);

    }

    private void Update()
    {
        // When it's false, we cancel the update
        if (!TurnOn)
            return;

        // Moves all the items in the list of Transforms
        foreach (Transform street in streets)
        {
            // speed is in units per second; the initial 4000 applies until AjustVelocity is
            // called, and on or off leave speed unchanged.
            street.Translate(Vector3.down * Time.deltaTime * speed);

        }

        // Checks whether the third street has exited the screen
        if (streets[2].localPosition.y <= -(streetInterval * 1.5f))
        {
            // Hides all existing objects on the street
            streets[2].GetComponent<StreetScript>().HideEverything();

            // Puts the third street above the first, creating the loop effect
            streets[2].localPosition = new Vector2(0f, streets[0].localPosition.y + streetInterval);

            // Puts the third street at the top of the list of streets
            streets[2].SetAsFirstSibling();

            // The list is rebuilt from child order after SetAsFirstSibling, so the moved tile
            // becomes streets[0]; streets must be the only children.
            Reorder();

            // Spawns an obstacle
            streets[0].GetComponent<StreetScript>().SpawnObstacle();
        }
    }

    private void Reorder()
    {
        // Sorts all objects again after the manipulation
         streets.Clear();
         foreach (Transform street in transform)
         {
             streets.Add(street);
         }

    }

    /// <summary>
    /// Only min, medium, max and turbo change speed; other values keep the previous one.
    /// </summary>
    public void AjustVelocity(CarManager.Speed currentVelocity)
    {
        if(currentVelocity == CarManager.Speed.min)
            speed = 100;

        if (currentVelocity == CarManager.Speed.medium)
            speed = 200;

        if (currentVelocity == CarManager.Speed.max)
            speed = 300;

        if (currentVelocity == CarManager.Speed.turbo)
            speed = 800;
    }
}
