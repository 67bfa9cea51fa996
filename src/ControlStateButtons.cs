/*
 * Shows one of four state images on a video thumbnail's button and stores the matching StateVideo
 * in CurrentState. Click handlers elsewhere read CurrentState to decide what a click does.
 * ChangeTo records the new state, then turns its image on and the other three off.
 */
using UnityEngine;
using UnityEngine.UI;

public class ControlStateButtons : MonoBehaviour
{
    /// <summary>
    /// The enum is stored as a byte. Locked has the same value as ToBuy, so a switch given Locked
    /// takes the ToBuy branch.
    /// </summary>
    public enum StateVideo : byte
    {
        ToBuy,
        ToDownload,
        ToDownloading,
        ToPlay,
        Locked = ToBuy
    }

    [field: SerializeField]
    public StateVideo CurrentState { get; set; } = StateVideo.ToDownload;

    [SerializeField]
    private Button _topButton = null;

    [SerializeField]
    private Image _imageDownload = null;

    [SerializeField]
    private Image _imageDownloading = null;

    [SerializeField]
    private Image _imageBuy = null;
    
    [SerializeField]
    private Image _imagePlay = null;

    private void Awake()
    {
        if (_topButton != null)
        {
            _topButton = GetComponent<Button>();
        }        
    }

    public void ChangeTo(StateVideo state)
    {
        Debug.LogFormat("#CONTROL-STATE-BUTTONS# ChangeTo: {0}", state);
        // CurrentState is stored before any image changes, and it is stored even if no case
        // matches, so readers see the new state whatever the visuals show.
        CurrentState = state;
        switch (CurrentState)
        {
            case StateVideo.ToBuy:
                // The images are swapped only when the target image is not active in the
                // hierarchy. If it is already active, the other images are left as they are.
                // activeInHierarchy is also false under an inactive parent, so the swap still runs
                // in that case.
                if (!_imageBuy.gameObject.activeInHierarchy)
                {
                    _imageBuy.gameObject.SetActive(true);
                    _imagePlay.gameObject.SetActive(false);
                    _imageDownload.gameObject.SetActive(false);
                    _imageDownloading.gameObject.SetActive(false);
                }

                break;
            case StateVideo.ToDownload:
                if(_imageDownload != null && !_imageDownload.gameObject.activeInHierarchy)
                {
                    _imageDownload.gameObject.SetActive(true);
                    _imagePlay.gameObject.SetActive(false);
                    _imageDownloading.gameObject.SetActive(false);
                    _imageBuy.gameObject.SetActive(false);
                }

                break;
            case StateVideo.ToDownloading:
                if (!_imageDownloading.gameObject.activeInHierarchy)
                {
                    _imageDownloading.gameObject.SetActive(true);
                    _imagePlay.gameObject.SetActive(false);
                    _imageDownload.gameObject.SetActive(false);
                    _imageBuy.gameObject.SetActive(false);
                }

                break;
            case StateVideo.ToPlay:
                if (!_imagePlay.gameObject.activeInHierarchy)
                {
                    _imagePlay.gameObject.SetActive(true);
                    _imageDownloading.gameObject.SetActive(false);
                    _imageDownload.gameObject.SetActive(false);
                    _imageBuy.gameObject.SetActive(false);
                }

                break;
        }
    }
}
