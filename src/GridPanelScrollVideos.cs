/*
 * Empty marker component with no members; PanelScrollVideos finds it among its children and
 * exposes it as the grid.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

public class GridPanelScrollVideos : MonoBehaviour
{
}
