/*
 * Routes each 2D trigger entry by the other object's tag to CarManager.gameManager: gas adds 0.5,
 * ramps jump and road studs shake.
 */
using UnityEngine;

public class CarCollision : MonoBehaviour
{
    private void OnTriggerEnter2D( Collider2D collision )
    {
        if (collision.gameObject.tag == "Gas")
        {
            CarManager.gameManager.AddGas(0.5f);
        } else if (collision.gameObject.tag == "Ramp")
        {
            CarManager.gameManager.Jump();

        } else if (collision.gameObject.tag == "RoadStuds")
        {
            CarManager.gameManager.Shake();
        }
    }
}
