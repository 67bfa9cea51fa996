/*
 * Stores this column's RectTransform in Awake so other scripts can read it.
 */
using UnityEngine;

public class ThumbnailColumn : MonoBehaviour
{
    public RectTransform RectTransform;

    private void Awake()
    {
        RectTransform = GetComponent<RectTransform>();
    }
}
