/*
 * Base class for objects that show a thumbnail, with a loading icon whose Animator is found among
 * the child objects. Subclasses set the image, then call DeactivateLoadingIcon to stop the
 * animation and hide the icon.
 */
using UnityEngine;

public abstract class ThumbnailHandler : MonoBehaviour
{
    [SerializeField] protected GameObject loadingIcon;

    protected Animator loadingAnimator;

    protected virtual void Awake()
    {
        
        loadingAnimator = GetComponentInChildren<Animator>();
    }

    protected void DeactivateLoadingIcon()
    {

        // The lookup is retried here in case Awake ran before the child existed; if there is still
        // no Animator, the icon stays visible and a warning is logged.
        if(loadingAnimator == null)
        {
            loadingAnimator = GetComponentInChildren<Animator>();
        }

        if(loadingAnimator != null)
        {
            loadingAnimator.enabled = false;
            loadingIcon.SetActive(false);
        }
        else
        {
            Debug.LogWarning("#THUMBNAIL-HANDLER# Loading Animator is not a child object");
        }
    }

    void Start()
    {

    }
    public abstract void SetThumbnailImage(Sprite newSprite);

}
