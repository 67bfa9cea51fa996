/*
 * Empty MonoBehaviour base that the screen flow classes derive from.
 */
using UnityEngine;

public class ScreenFlow : MonoBehaviour
{

}
