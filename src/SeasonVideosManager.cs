/*
 * Shows a season's videos as two-per-column thumbnails in an infinite horizontal scroll. In the
 * alternative mode, read from the scene parameters, it shows the videos already stored on the
 * device instead. Initialize sizes the scroll and binds videos to pooled slots through SetTarget,
 * then loads sprites from DynamicContentCache and applies them in SetThumbnailImages. As the
 * scroll recycles columns, its left and right events rebind a column's two slots from
 * ColumnsRecreated. UpdateVideos redoes the binding when the playlist changes. The back button
 * leads to the season list or the main scene, and a promotion may appear after a delay.
 */
using EvvaRo;
using LansaTo.Core;
using RSG;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using UnityEngine;
using UnityEngine.UI;
using System;
using UnityEngine.SceneManagement;

public class SeasonVideosManager : ThumbnailScreenManager
{
    #region Serialized Fields
    /// <summary>
    /// Replaces the section image in alternative mode.
    /// </summary>
    [SerializeField] private Sprite _playAllSprite;
    [SerializeField] private Button _sectionButton;
    [SerializeField] private SeasonManager _seasonManager;
    [SerializeField] private VideoInfiniteScroll _infiniteScrollManager;
    #endregion

    #region Private Fields
    /// <summary>
    /// The current source list: Playlist.ExistingVideos in alternative mode, otherwise
    /// Playlist.CurrentVideos. SetTarget, its load callback and UpdateTarget each read it again.
    /// </summary>
    private List<Video> _videosList;
    /// <summary>
    /// Key format of the section sprite, where {0} is the season Key. Example: season Key s2 gives
    /// s2_season_section.
    /// </summary>
    private const string SEASON_SECTION_MODEL = "{0}_season_section";
    /// <summary>
    /// Used to cut a fragmented video's last dash-separated token off its key.
    /// </summary>
    private const string separator = "-";
    #endregion

    #region Awake
    private void Awake()
    {
        // In alternative mode the screen is built here in Awake. In the other mode Initialize
        // waits for an outside call.
        onlyLoadExistingVideos = Singleton<SceneNavigation>.Instance.SceneParameters["alternative"];
        if (onlyLoadExistingVideos)
        {
            if (sectionSprite != null && _playAllSprite != null)
            {
                sectionSprite.sprite = _playAllSprite;
            }
            _sectionButton.gameObject.SetActive(true);

            Initialize();
        }

        // Stores 1 under the Videos tutorial key when it is still 0 or missing.
        if (PlayerPrefs.GetInt(Constants.PrefsConcatNameTutorial("Videos"), 0) == 0)
        {
            PlayerPrefs.SetInt(Constants.PrefsConcatNameTutorial("Videos"), 1);
        }

        StartCoroutine(DisplayPromotion());
    }

    private IEnumerator DisplayPromotion()
    {

        // No promotion while the active scene's tutorial key is 0 or missing.
        if (PlayerPrefs.GetInt(Constants.PrefsConcatNameTutorial(SceneManager.GetActiveScene().name), 0) == 0)
        {
            yield break;
        }

        if ((Singleton<GameManagerSingleton>.Instance.User != null && Singleton<GameManagerSingleton>.Instance.User.PremiumAccount)
            || Singleton<PurchaseHandler>.Instance.HasAppleSubscription)
        {
            yield break;
        }

        // Range(0, 100) returns 0 to 99. With ChanceToShowPromotion at 30, rolls 0 to 30 pass,
        // which is 31 of 100 rolls.
        if (UnityEngine.Random.Range(0, 100) > Singleton<GameManagerSingleton>.Instance.PromotionParameters.ChanceToShowPromotion)
        {
            yield break;
        }

        // A realtime wait, so the delay still passes while Time.timeScale is 0.
        yield return new WaitForSecondsRealtime(Singleton<GameManagerSingleton>.Instance.PromotionParameters.ShowPromotionDelay);
        Singleton<NotificationPanelController>.Instance.DisplayPromotion(null, null, null, null);
    }
    #endregion

    #region OnEnable | OnDisable
    private void OnEnable()
    {
        // Handlers are attached on each enable and removed in OnDisable, so each enable cycle
        // holds one subscription.
        _infiniteScrollManager.OnGenerateColumnLeft += OnGenerateColumnLeftHandler;
        _infiniteScrollManager.OnGenerateColumnRight += OnGenerateColumnRightHandler;

        BackButtonInput.OnBackButtonDown += OnBackButtonPress;
    }

    protected override void OnDisable()
    {
        base.OnDisable();
        
        _infiniteScrollManager.OnGenerateColumnLeft -= OnGenerateColumnLeftHandler;
        _infiniteScrollManager.OnGenerateColumnRight -= OnGenerateColumnRightHandler;

        BackButtonInput.OnBackButtonDown -= OnBackButtonPress;
    }
    #endregion

    #region VideoButton Logic
    protected void OnBackButtonPress()
    {
        // Back is ignored on the VideosLibrary scene and while any notification or promotion panel
        // is open.
        if (SceneManager.GetActiveScene().name == "VideosLibrary")
        {
            return;
        }

        if (Singleton<NotificationPanelController>.Instance.PromotionNotificationIsOpen ||
            Singleton<NotificationPanelController>.Instance.IsAnyOpen())
        {
            return;
        }

        CallSeasonCanvas();
        ClearCache();
    }
    #endregion

    #region Content Display Logic
    /// <summary>
    /// Start the process, this will be called by another class.
    /// </summary>
    public override void Initialize()
    {
        GameManagerSingleton.CartoonList cartoonsList = Singleton<GameManagerSingleton>.Instance.CartoonsList;

        //If this was the first instance being called (back from Content)
        thumbnailCanvas.gameObject.SetActive(true);
        // Slots get their videos before the sprites arrive. SetThumbnailImages then fills only the
        // slots that are visible and hold a video.
        SetTarget();

        if (!onlyLoadExistingVideos)
        {
            Season season = Singleton<GameManagerSingleton>.Instance.CartoonsList.CurrentSeason;
            // season is captured before the async load. The section image is set only if a season
            // existed at that moment, and nothing is set once the user has left that season.
            Singleton<DynamicContentCache>.Instance.LoadAllThumbnailsFromSeason(cartoonsList.CurrentSeason, response =>
            {
                if (season != cartoonsList.CurrentSeason)
                {
                    return;
                }
                spritesDictionary = response;
                if (sectionSprite != null && season != null)
                {
                    SetSectionImage();
                }
                SetThumbnailImages();
            });
        }
        else
        {
            // ExistingVideos is copied into a new list, so adding to or removing from the
            // playlist's list afterwards does not change the one handed to LoadVideoLibrary.
            List<Video> videos = Singleton<GameManagerSingleton>.Instance.Playlist.ExistingVideos;
            List<Video> thumbnailVideos = new List<Video>();
            foreach (Video video in videos)
            {
                thumbnailVideos.Add(video);
            }

            Singleton<DynamicContentCache>.Instance.LoadVideoLibrary(thumbnailVideos, response =>
            {
                // In this mode the section image is never set from the response.
                spritesDictionary = response;
                SetThumbnailImages();
            });
        }
    }

    /// <summary>
    /// Set the title image of the  section (if there is one)
    /// </summary>
    protected override void SetSectionImage()
    {
        // targetObject is set to the season and then replaced by the current cartoon. The check
        // below therefore reads the cartoon's SectionImage, while the lookup key is built from the
        // season Key.
        targetObject = Singleton<GameManagerSingleton>.Instance.CartoonsList.CurrentSeason;
        StringBuilder imageToSearch = new StringBuilder();
        imageToSearch.AppendFormat(SEASON_SECTION_MODEL, Singleton<GameManagerSingleton>.Instance.CartoonsList.CurrentSeason.Key);

        targetObject = Singleton<GameManagerSingleton>.Instance.CartoonsList.CurrentCartoon;
        if (targetObject != null && !string.IsNullOrEmpty(targetObject.SectionImage) && spritesDictionary != null && spritesDictionary.Count > 0)
        {
            // The check only requires a non-empty dictionary. If the built key is absent, the
            // indexer throws KeyNotFoundException.
            sectionSprite.sprite = spritesDictionary[imageToSearch.ToString()];
        }
    }

    /// <summary>
    /// Update the list from where to get the data from
    /// </summary>
    protected override void SetTarget()
    {
        // The scroll is sized before thumbnails are filled. When the list is empty, content is
        // loaded first; the callback reads the list again, resizes the scroll and creates the
        // thumbnails.
        _videosList = onlyLoadExistingVideos ? Singleton<GameManagerSingleton>.Instance.Playlist.ExistingVideos : Singleton<GameManagerSingleton>.Instance.Playlist.CurrentVideos;
        StartInfiniteScroll();

        // An empty list first gives a scroll with 0 columns, which UpdateInfiniteScroll resizes
        // once content has loaded.
        if (_videosList.Count == 0)
        {
            Debug.Log("#LIBRARY# LOAD CONTENT");
            ContentLoader.LoadContent(() =>
            {
                _videosList = onlyLoadExistingVideos ? Singleton<GameManagerSingleton>.Instance.Playlist.ExistingVideos : Singleton<GameManagerSingleton>.Instance.Playlist.CurrentVideos;
                UpdateInfiniteScroll();
                CreateThumbnails();
            }, null);
        }
        else
        {
            CreateThumbnails();
        }
    }

    private void StartInfiniteScroll()
    {
        // Rounds the video count up to whole columns of two: 7 videos give 3 + 1 = 4 columns, and
        // 6 give 3.
        bool oddVideos = _videosList.Count % 2 != 0;
        // Count / 2 is already integer division, so FloorToInt receives a whole number.
        int columnsNeeded = Mathf.FloorToInt(_videosList.Count / 2);
        columnsNeeded += (oddVideos ? 1 : 0);
        Debug.LogFormat("Total Videos is: {0}, therefore {1} columns are needed", _videosList.Count, columnsNeeded);

        _infiniteScrollManager.Init(columnsNeeded);
    }

    /// <summary>
    /// With the list on hand, we make the thumnails, the views for each individual video
    /// </summary>
    protected virtual void CreateThumbnails()
    {
        // Binds videos to thumbnail slots in order and shows only the slots in use. Videos beyond
        // the pooled slots get no slot here; the scroll handlers fill those later.
        for (int i = 0; i < _videosList.Count; i++)
        {
            Video videoToUse = _videosList[i];

            if (i < _thumbnails.Count)
            {
                _thumbnails[i].Video = videoToUse;
            }            
        }

        for (int i = 0; i < _thumbnails.Count; i++)
        {
            VideoThumbnailHandler handler = _thumbnails[i];

            handler.gameObject.SetActive(i < _videosList.Count);
        }

        // Every thumbnail build queues a tutorial check.
        StartCoroutine(TutorialInterval());
    }

    private IEnumerator TutorialInterval()
    {
        // A scaled wait, so it does not elapse while Time.timeScale is 0.
        yield return new WaitForSeconds(0.05f);

        if (Singleton<GameManagerSingleton>.Instance.IsTutorialEnabled)
        {
            if (VideosTutorialController.Instance != null)
            {
                Debug.Log("#TUTORIAL# Controller not NULL");
                // Both steps target the first slot and its parent, so at least one pooled slot
                // must exist. The WatchVideo call is passed as the last argument of the
                // SelectVideo call.
                VideosTutorialController.Instance.CallTutorial(VideosTutorialController.Steps.SelectVideo, new List<GameObject> { _thumbnails[0].gameObject }, _thumbnails[0].transform.parent,
                    () => VideosTutorialController.Instance.CallTutorial(VideosTutorialController.Steps.WatchVideo, new List<GameObject> { _thumbnails[0].gameObject }, _thumbnails[0].transform.parent, null)
                 );
            }
            else
            {
                Debug.Log("#TUTORIAL# Controller NULL");
            }
        }
    }

    /// <summary>
    /// Use the previously loaded images to set in each item individually
    /// </summary>
    private void SetThumbnailImages()
    {
        GameManagerSingleton.CartoonList cartoonsList = Singleton<GameManagerSingleton>.Instance.CartoonsList;

        foreach (VideoThumbnailHandler thumbnail in _thumbnails)
        {
            Video video = thumbnail.Video;
            // A hidden slot may still hold a video of the season shown before.
            if (video != null && thumbnail.gameObject.activeSelf)
            {
                // Only fragmented videos have their key shortened. Replace removes every
                // occurrence of a dash followed by the last token, not only the final one.
                string keyToUse = video.Key;

                // NO ENHANCED-VERSION OF FILENAME FOR SEGMENT VIDEO
                if (video.IsFragmented)
                {
                    // Remove the enhanced - part from the video Key- this means changing something like:
                    // cartoon-11-video-1-enhanced To
                    // cartoon-11-video-1
                    keyToUse = keyToUse.Replace(separator + keyToUse.Split('-').Last(), string.Empty);
                }

                // In season mode a missing sprite name throws from the indexer. In alternative
                // mode ContainsKey is checked, and a slot without a sprite keeps its current
                // image.
                if (!onlyLoadExistingVideos)
                {
                    thumbnail.SetThumbnailImage(spritesDictionary[NamePatternHelper.GetSpriteName(cartoonsList.CurrentSeason.Key, keyToUse)]);
                }
                else
                {
                    string spriteName = NamePatternHelper.GetSpriteNameByVideo(video);
                    if (spritesDictionary.ContainsKey(spriteName))
                    {
                        thumbnail.SetThumbnailImage(spritesDictionary[spriteName]);
                    }
                }
            }
        }
    }
    #endregion

    #region Update Thumbnails
    /// <summary>
    /// Rebinds the videos before applying sprites, so each slot gets the sprite of its new video.
    /// </summary>
    public void UpdateVideos()
    {
        UpdateTarget();
        SetThumbnailImages();
    }
        
    /// <summary>
    /// Merges sprites into spritesDictionary, overwriting existing keys; spritesDictionary must not
    /// be null. Slots are not redrawn here; UpdateVideos applies the sprites.
    /// </summary>
    public void UpdateThumbnails(Dictionary<string, Sprite> thumbnails)
    {
        foreach (KeyValuePair<string, Sprite> thumbnail in thumbnails)
        {
            if (spritesDictionary.ContainsKey(thumbnail.Key))
            {
                spritesDictionary[thumbnail.Key] = thumbnail.Value;
            }
            else
            {
                spritesDictionary.Add(thumbnail.Key, thumbnail.Value);
            }
        }
    }

    protected void UpdateTarget()
    {
        _videosList = onlyLoadExistingVideos ? Singleton<GameManagerSingleton>.Instance.Playlist.ExistingVideos : Singleton<GameManagerSingleton>.Instance.Playlist.CurrentVideos;
        UpdateInfiniteScroll();

        int count = 0;
        // Column i gets videos 2i and 2i + 1 while columns last. Example: with 5 videos and 4
        // columns, column 2 gets video 4 in its first slot only, and column 3 is left as it was.
        for (int i = 0; i < _videosList.Count; i++)
        {
            if (i < _infiniteScrollManager.Columns.Count)
            {
                RectTransform column = _infiniteScrollManager.Columns[i];
                VideoThumbnailHandler[] thumbnails = _infiniteScrollManager._columnsDictionary[column];
                if (count < _videosList.Count)
                {
                    thumbnails[0].Video = _videosList[count];
                }
                if (count + 1 < _videosList.Count)
                {
                    thumbnails[1].Video = _videosList[count + 1];
                }
                count += 2;
            }
        }

        // Visibility follows the position in _thumbnails: the first Count slots are shown and the
        // rest hidden.
        for (int i = 0; i < _thumbnails.Count; i++)
        {
            _thumbnails[i].gameObject.SetActive(i < _videosList.Count);
        }

        // After recycling, and when the list holds more than the columns can show, binding
        // restarts at video ColumnsRecreated × 2 and hides the slots past the end. Example: with
        // ColumnsRecreated 3, 4 columns and 10 videos, the columns get videos 6-7 and 8-9, and the
        // last two columns are hidden.
        if (_infiniteScrollManager.ColumnsRecreated > 0 && _videosList.Count > (_infiniteScrollManager.Columns.Count * 2))
        {
            int videoIndex = _infiniteScrollManager.ColumnsRecreated * 2;
            for (int i = 0; i < _infiniteScrollManager.Columns.Count; i++)
            {
                RectTransform column = _infiniteScrollManager.Columns[i];
                VideoThumbnailHandler[] thumbnails = _infiniteScrollManager._columnsDictionary[column];

                bool showImage = videoIndex < _videosList.Count;
                bool showSecondImage = videoIndex + 1 < _videosList.Count;

                thumbnails[0].gameObject.SetActive(showImage);
                thumbnails[1].gameObject.SetActive(showSecondImage);

                if (showImage)
                {
                    thumbnails[0].Video = _videosList[videoIndex];
                }
                if (showSecondImage)
                {
                    thumbnails[1].Video = _videosList[videoIndex + 1];
                }
                videoIndex += 2;
            }
        }
    }

    private void UpdateInfiniteScroll()
    {
        bool oddVideos = _videosList.Count % 2 != 0;
        int columnsNeeded = Mathf.FloorToInt(_videosList.Count / 2);
        columnsNeeded += (oddVideos ? 1 : 0);
        Debug.LogFormat("#THUMBNAIL-INFINITE-SCROLL# Total Videos is: {0}, therefore {1} columns are needed", _videosList.Count, columnsNeeded);

        // Resizes through UpdateScroll, where StartInfiniteScroll uses Init.
        _infiniteScrollManager.UpdateScroll(columnsNeeded);
    }
    #endregion

    #region Canvas Navigation
    //Call last cartoons' seasons canvas and return to main screen
    public void CallSeasonCanvas()
    {
        // With one season there is no season list, so it goes straight to the main scene.
        // Otherwise it shows the season thumbnails and hides this canvas. Both paths set
        // CurrentSeasonID to -1.
        if (Singleton<GameManagerSingleton>.Instance.CartoonsList.CurrentCartoon.Seasons.Length == 1)
        {
            Singleton<GameManagerSingleton>.Instance.CartoonsList.CurrentSeasonID = -1;
            Singleton<SceneNavigation>.Instance.GoToMain();
        }
        else
        {
            _seasonManager.CallSeasonThumbnails();
            Singleton<GameManagerSingleton>.Instance.CartoonsList.CurrentSeasonID = -1;
            thumbnailCanvas.gameObject.SetActive(false);
        }
    }
    #endregion

    #region Infinite-Scroll
    private void OnGenerateColumnRightHandler(VideoThumbnailHandler[] thumbnails)
    {
        // The column entering on the right takes videos from ColumnsRecreated × 2 + 6, six being
        // three columns of two. Example: ColumnsRecreated 2 gives videos 10 and 11. A slot past
        // the end of the list is hidden.
        int count = _infiniteScrollManager.ColumnsRecreated * 2 + 3 * 2;
        bool showImage = count < _videosList.Count;
        bool showSecondImage = count + 1 < _videosList.Count;

        thumbnails[0].gameObject.SetActive(showImage);
        thumbnails[1].gameObject.SetActive(showSecondImage);

        if (showImage)
        {
            thumbnails[0].Video = _videosList[count];
        }
        if (showSecondImage)
        {
            thumbnails[1].Video = _videosList[count + 1];
        }

        SetThumbnailImages();
    }

    private void OnGenerateColumnLeftHandler(VideoThumbnailHandler[] thumbnails)
    {
        // The column entering on the left takes videos ColumnsRecreated × 2 and the one after, and
        // shows both slots. If only the first of the pair exists, neither slot is rebound, and
        // both keep their previous videos.
        int count = _infiniteScrollManager.ColumnsRecreated * 2;
        thumbnails[0].gameObject.SetActive(true);
        thumbnails[1].gameObject.SetActive(true);

        if (count + 1 < _videosList.Count)
        {
            thumbnails[0].Video = _videosList[count];
            thumbnails[1].Video = _videosList[count + 1];
        }

        SetThumbnailImages();
    }
    #endregion

    /// <summary>
    /// Returns the pooled list itself, not a copy.
    /// </summary>
    public List<VideoThumbnailHandler> Thumbnails
    {
        get { return _thumbnails; }
    }

    #region Cache
    /// <summary>
    /// Pooled slots assigned in the inspector. CreateThumbnails binds them in list order, and
    /// UpdateTarget reaches them through the scroll's column dictionary.
    /// </summary>
    [SerializeField] private List<VideoThumbnailHandler> _thumbnails = new List<VideoThumbnailHandler>();
    #endregion
}
