/*
 * Marker component that LoadingPanel looks up inside its panel object.
 */
using UnityEngine;

public class LoadingPanelConfig : MonoBehaviour
{
}
