/*
 * Shows a progress value as the fill amount of this object's Image, and hides the Image whenever
 * the value is zero or below.
 */
using UnityEngine;
using UnityEngine.UI;

[RequireComponent(typeof(Image))]
public class ImageProgress : MonoBehaviour
{
    [SerializeField] private Image image;
    [SerializeField, Range(0f, 1f)] private float _progress;

    private void Awake()
    {
        // Replaces any reference set in the Inspector, so the setter always drives the Image on
        // this same object.
        image = GetComponent<Image>();
    }

    public float Progress
    {
        get => _progress;
        set
        {
            _progress = value;
            image.enabled = _progress > 0;
            image.fillAmount = _progress;
        }
    }
}
