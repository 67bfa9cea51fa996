/*
 * Holds the Card found under it and switches that card off in Awake. In the editor it draws a red
 * wire box and a yellow solid box at its position.
 */
using UnityEngine;
using TouchScript;
using UnityEngine.UI;

namespace LansaTo.MemoryGame {
    public class Slot : MonoBehaviour {

        #region Attributes

        public Card Card;



        private void Awake()
        {
            Card = GetComponentInChildren<Card>();
            Card.gameObject.SetActive(false);
        }

        private void OnDrawGizmos()
        {
            Gizmos.color = Color.red;
            Gizmos.DrawWireCube(transform.position, new Vector3(5, 5, 2));

            Gizmos.color = Color.yellow;
            Gizmos.DrawCube(transform.position, new Vector3(5, 5, 0));
        }
        #endregion
    }
}
