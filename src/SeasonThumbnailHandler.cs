/*
 * Thumbnail for one season. Assigning SeasonInfo stores the season's thumbnail URL and name,
 * SetThumbnailImage shows the loaded sprite, and a click makes the season's videos the current
 * playlist, records its id and asks SeasonManager to show the video thumbnails. SeasonManager must
 * be set before any click.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;
using UnityEngine.UI;
using EvvaRo;

public class SeasonThumbnailHandler : ThumbnailHandler
{
    [SerializeField] private string url = string.Empty;
    [SerializeField] private Image imageThumb;
    [SerializeField] private string nameSeason;
    SeasonManager seasonManager;

    private Button button;

    private Season _season;

    public Season SeasonInfo
    {
        get => _season;
        set
        {
            // Thumbnail and Name are read at once, so assigning null throws.
            _season = value;
            url = _season.Thumbnail;
            nameSeason = _season.Name;
        }
    }


    protected override void Awake()
    {
        base.Awake();
        button = GetComponent<Button>();
        if (button != null)
        {
            button.onClick.AddListener(OnClick);
        }
    }

    private void OnClick()
    {
        // Builds a new list from the season's videos before handing it to the playlist.
        var playlist = new List<Video>();

        foreach (var video in SeasonInfo.Videos)
        {
            playlist.Add(video);
        }

        GameManagerSingleton.Instance.Playlist.CurrentVideos = playlist;
        GameManagerSingleton.Instance.CartoonsList.CurrentSeasonID = SeasonInfo.Id;
 
        seasonManager.CallVideoThumbnails();
    }

    public override void SetThumbnailImage(Sprite newSprite)
    {
        imageThumb.sprite = newSprite;
        // Hides the loading indicator once the image arrives.
        DeactivateLoadingIcon();
    }
   

    public Image ImageThumb
    {
        get => imageThumb;
    }
    
    public SeasonManager SeasonManager { get => seasonManager; set => seasonManager = value; }
}
