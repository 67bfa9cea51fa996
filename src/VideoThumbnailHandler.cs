/*
 * Drives one video thumbnail. It shows the premium, pay-per-view and fragment markers, tracks
 * whether the video is on disk or downloading, and keeps the ControlStateButtons frame and the
 * progress bar in step. Setting Video copies its fields and calls Initialize, which checks the
 * file through the main-thread dispatcher and subscribes to download progress. Clicks, from the
 * Button or from a DeleteVideoHandler tap, branch on the frame's stored state: start a download,
 * show a message or promotion, or play. SubscribeDownload handles a finished download by working
 * out the state again and caching the thumbnail sprite.
 */
using System.Collections.Generic;
using System.IO;
using System.Linq;
using UniRx;
using UnityEngine;
using UnityEngine.UI;
using EvvaRo;
using Object = UnityEngine.Object;

public class VideoThumbnailHandler : ThumbnailHandler
{
    /// <summary>
    /// The setter reads Id, UrlVideo and VideoFullPath straight away, so it needs a non-null video.
    /// It then runs Initialize for the new binding.
    /// </summary>
    public Video Video
    {
        get => video;
        set
        {
            video = value;
            id = video.Id;
            url = video.UrlVideo;
            videoFullPath = video.VideoFullPath;
            Initialize();
        }
    }

    /// <summary>
    /// Reads the bound video directly, so callers need a video to be set.
    /// </summary>
    private bool VideoIsPayPerView => video.IsPayPerView;

    private PurchaseHandler inAppPurchase;
    private ScheduledNotifier<float> notificationVideoDownload = new ScheduledNotifier<float>();
    /// <summary>
    /// Subscription to download progress from the downloader. Initialize disposes it before
    /// subscribing again, so a thumbnail bound to a new video stops following the old one.
    /// </summary>
    private System.IDisposable videoDownloadProgressDisposable;

    [SerializeField] private int id = default;
    [SerializeField] private string url = string.Empty;
    /// <summary>
    /// Copied from the bound video by the Video setter. Every file-existence check here uses
    /// videoFullPath.
    /// </summary>
    [SerializeField] private string videoFullPath = default;

    [SerializeField] private int myOrder;
    private AudioClip randomSound;
    [SerializeField] private List<AudioClip> downloadSounds = new List<AudioClip>();

    [SerializeField] private List<Sprite> episodeFragmentSprites;

    [SerializeField] private Image cartoonFrame = default;
    [SerializeField] private Image iconBg;
    [SerializeField] private Image imageThumb = default;
    [SerializeField] private Image episodeFragment = default;
    [SerializeField] private ImageProgress progress = default;
    [SerializeField] private ControlStateButtons stateFrame = default;
    [SerializeField] private Image freeSign;
    /// <summary>
    /// Frame tint for videos that can be played without buying them.
    /// </summary>
    private Color playableVideoColor = new Color(0.0823f, 0.5607f, 0.9176f);

    private Button button;
    private AudioSource source = default;
    
    private DeleteVideoHandler _deleteVideoHandler;

    private Video video;

    protected override void Awake()
    {
        base.Awake();

        if (progress == null)
        {
            progress = GetComponent<ImageProgress>();
        }

        // button is private and not serialized, so it is always null here and is always looked up
        // among the children. The same goes for _deleteVideoHandler on this object.
        if (button == null)
        {
            button = GetComponentInChildren<Button>();
        }

        if (_deleteVideoHandler == null)
        {
            _deleteVideoHandler = GetComponent<DeleteVideoHandler>();
        }

        source = GetComponent<AudioSource>();

        // A tap from the delete handler and a Button click both go to OnClick.
        _deleteVideoHandler.OnClick.AddListener(OnClick);
        button.onClick.AddListener(OnClick);
    }

    private void Start()
    {
        // Start runs after Awake, so the purchase subscription is made here. This
        // CheckPremiumStatus call also sets the look when no video is bound yet.
        InitializeInAppPurchase();
        CheckPremiumStatus();
    }

    void CheckPremiumStatus()
    {
        // && binds tighter than ||. Premium users, and thumbnails with no video yet, get the
        // playable tint and icon background with no free sign.
        if (Singleton<GameManagerSingleton>.Instance.User != null && Singleton<GameManagerSingleton>.Instance.User.PremiumAccount || video == null)
        {
            freeSign.gameObject.SetActive(false);
            cartoonFrame.color = playableVideoColor;
            iconBg.gameObject.SetActive(true);
        }
        else
        {
            // For users without premium, a free video gets the blue frame, the icon background and
            // the free sign. A pay-per-view video gets a white frame and neither of the other two.
            if (!video.IsPayPerView)
            {
                cartoonFrame.color = playableVideoColor;
                iconBg.gameObject.SetActive(true);
            }
            else
            {
                cartoonFrame.color = Color.white;
                iconBg.gameObject.SetActive(false);
            }
            freeSign.gameObject.SetActive(!video.IsPayPerView);
        }
    }

    void CheckFragmentation()
    {
        episodeFragment.gameObject.SetActive(video.IsFragmented);
        var spriteIndex = -1;
        if (video.IsFragmented)
        {
            // Key must end in a number after its last '-', counted from 1, up to the number of
            // sprites. For example, a key ending in '-2' selects episodeFragmentSprites[1].
            spriteIndex = int.Parse(video.Key.Split('-').Last()) - 1;
            episodeFragment.sprite = episodeFragmentSprites[spriteIndex];
        }
    }

    private void CheckIfDownloaded(System.Action<bool> callback)
    {
        // MainThreadDispatcher.Send runs the check through UniRx's main-thread dispatcher and
        // passes the result to the callback.
        MainThreadDispatcher.Send(() =>
        {
            var exists = File.Exists(videoFullPath);
            callback?.Invoke(exists);
        });
    }

    private void Initialize()
    {
        CheckPremiumStatus();
        // An existing subscription means the thumbnail was bound before. It is dropped and the
        // state is worked out again before the new subscription is made.
        if (videoDownloadProgressDisposable != null)
        {
            videoDownloadProgressDisposable.Dispose();
            videoDownloadProgressDisposable = null;
            UpdateImageStatus();
        }
            
        CheckFragmentation();
        CheckIfDownloaded(isExist =>
        {
            // The bar holds the share still to download: 0 when the file is on disk, 1 when it is
            // missing, and 1 - p for progress p. So 0.25 downloaded shows as 0.75.
            videoDownloadProgressDisposable = Singleton<DownloaderManager>.Instance.ProgressVideoDownloadOf(video, videoProgress =>
                                                  {
                                                      UpdateProgress(1 - videoProgress);
                                                  });
                                              
            UpdateProgress(isExist ? 0f : 1f);
            // If the downloader already holds this video, the frame shows downloading and
            // SubscribeDownload is registered to handle its completion.
            var isDownloading = Singleton<DownloaderManager>.Instance.IsVideoDownloading(video);

            UpdateImageStatus(isDownloading);
            if (isDownloading)
            {
                Singleton<DownloaderManager>.Instance.SetSubscribeTo(video, SubscribeDownload);
            }
        });
    }

    private void OnClick()
    {
        if (stateFrame != null)
        {
            // The stored state, set by UpdateImageStatus and StartDownload, decides what a click
            // does.
            switch (stateFrame.CurrentState)
            {
                case ControlStateButtons.StateVideo.ToDownload:
                    StartDownload(() =>
                    {
                        // onStart runs only after the downloader has accepted the download. Only
                        // then do the frame and the tutorial step move on.
                        UpdateImageStatus(true);

                        #region Tutorial Logic

                        if (VideosTutorialController.Instance != null)
                        {
                            VideosTutorialController.Instance.CallTutorial(VideosTutorialController.Steps.DOWNLOAD_END, new List<GameObject>() {gameObject},
                                                                           transform.parent);
                        }

                        #endregion
                    });
                    break;
                case ControlStateButtons.StateVideo.ToDownloading:
                    Singleton<NotificationPanelController>.Instance.DisplayPopupError(L10N.Get("alreadyDownloading_message"));

                    break;
                case ControlStateButtons.StateVideo.ToBuy:
                    Singleton<NotificationPanelController>.Instance.DisplayPromotion();
                    break;
                case ControlStateButtons.StateVideo.ToPlay:
                    var play = video;

                    // When no cartoon is current, the video's cartoon becomes current before
                    // playback starts.
                    if (Singleton<GameManagerSingleton>.Instance.CartoonsList.CurrentCartoon == null)
                    {
                        Singleton<GameManagerSingleton>.Instance.CartoonsList.CurrentCartoonID = play.CartoonId;
                    }

                    // Records whether playback starts from the "VideosLibrary" scene.
                    GameManagerSingleton.isPlayingLibrary = UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "VideosLibrary";

                    Singleton<GameManagerSingleton>.Instance.Playlist.Play(play);
                    break;
            }
        }
        else
        {
            Debug.LogError("#VIDEO-THUMBNAIL-HANDLER# StateButtons was not defined");
        }
    }

    private void InitializeInAppPurchase()
    {
        // The subscription is removed in OnDestroy. Any subscription change works out the frame's
        // state again.
        inAppPurchase = Singleton<PurchaseHandler>.Instance;
        inAppPurchase.onSubscriptionChange += OnSubscriptionChange;
    }

    private void OnSubscriptionChange() => UpdateImageStatus(false);

    private void OnDestroy()
    {
        if (inAppPurchase != null)
        {
            // inAppPurchase is still null if Start never ran, so there is nothing to unsubscribe.
            inAppPurchase.onSubscriptionChange -= OnSubscriptionChange;
        }
    }


    private void StartDownload(System.Action onStart, bool overrideMobileDataSecurity = false)
    {
        // The frame switches to downloading at once. InternetOperationWithMobileData then calls
        // one of three callbacks: proceed, no internet, or mobile data not allowed. The last
        // offers a retry with overrideMobileDataSecurity set to true.
        stateFrame.ChangeTo(ControlStateButtons.StateVideo.ToDownloading);
        
        Singleton<InternetManager>.Instance.InternetOperationWithMobileData(() =>
        {
            // If the state changed during the connectivity check, for example after an error, the
            // download is dropped.
            if (stateFrame.CurrentState != ControlStateButtons.StateVideo.ToDownloading)
            {
                return;
            }
            
            // Assigning this replaces the listener on the shared downloader, so it reports to the
            // thumbnail that most recently started a download.
            Singleton<DownloaderManager>.Instance.lostConnectionListener = (error) =>
            {
                // A stalled download reports a null error.
                if (error != null && error.Contains("403 Forbidden"))
                {
                    Singleton<NotificationPanelController>.Instance.DisplayPopupError("Este conteúdo está dísponivel somente no Brasil");
                }
                else if (error == "Video Download Limit")
                {
                    Singleton<NotificationPanelController>.Instance.DisplayPopupError(L10N.Get("downloadLimit_message"));
                }
                // Every reported error sets the bar back to 1 (nothing downloaded), puts the frame
                // back to download and ends any tutorial.
                UpdateProgress(1);
                stateFrame.ChangeTo(ControlStateButtons.StateVideo.ToDownload);
                if (VideosTutorialController.Instance != null)
                {
                    VideosTutorialController.Instance.EndTutorial(true);
                }
            };
            
            if (Singleton<DownloaderManager>.Instance.StartDownloadVideoObserver(video, notificationVideoDownload,
                                                                                 error =>
                                                                                 {
                                                                                     if (error == "Video Download Limit")
                                                                                     {
                                                                                         stateFrame.ChangeTo(ControlStateButtons.StateVideo.ToDownload);
                                                                                         Singleton<NotificationPanelController>.Instance.DisplayPopupError(
                                                                                             L10N.Get("downloadLimit_message"));
                                                                                     }
                                                                                 }, SubscribeDownload) == null)
            {
                // A null result stops here, so onStart, the sound and the progress subscription
                // are all skipped.
                return;
            }

            onStart();
            Debug.LogFormat("#VIDEO-THUMBNAIL-HANDLER# Download Url Is: {0}", url);

            if (!source.isPlaying)
            {
                // With int arguments, Random.Range excludes the upper bound, so index falls in
                // 0..Count-1. While the tutorial background is active no new clip is picked, and
                // the previous randomSound plays again.
                var index = Random.Range(0, downloadSounds.Count);
                if (VideosTutorialController.Instance != null)
                {
                    if (!VideosTutorialController.Instance.background.activeInHierarchy)
                        randomSound = downloadSounds[index];
                }
                else
                {
                    randomSound = downloadSounds[index];
                }

                source.PlayOneShot(randomSound);
            }

            videoDownloadProgressDisposable = Singleton<DownloaderManager>.Instance.ProgressVideoDownloadOf(video, videoProgress =>
                                              {
                                                  UpdateProgress(1 - videoProgress);
                                              });
                                          
        }, () =>
        {
            // No internet: the frame goes back to download, and the error panel receives a
            // callback that checks the connection without mobile data and shows the result in a
            // popup.
            stateFrame.ChangeTo(ControlStateButtons.StateVideo.ToDownload);
            if (VideosTutorialController.Instance != null)
            {
                VideosTutorialController.Instance.EndTutorial(true);
            }
            Singleton<NotificationPanelController>.Instance.DisplayError(() =>
            {
                Singleton<InternetManager>.Instance.InternetOperationWithoutMobileData(() =>
                {
                    Singleton<NotificationPanelController>.Instance.DisplayPopupError(L10N.Get("reconnectedInternet_message"));
                }, () =>
                {
                    Singleton<NotificationPanelController>.Instance.DisplayPopupError(L10N.Get("unableToReconnectInternet_message"));
                });
            }, errorType: ErrorPanel.Type.NoInternet);
        }, () =>
        {
            if (VideosTutorialController.Instance != null)
            {
                VideosTutorialController.Instance.EndTutorial(true);
            }
            // Mobile data not allowed: the frame goes back to download. The panel may call
            // StartDownload again with the override on, and its confirm value is saved as the
            // mobile-data setting.
            stateFrame.ChangeTo(ControlStateButtons.StateVideo.ToDownload);
            Singleton<NotificationPanelController>.Instance.DisplayError(
                () => { StartDownload(onStart, true); }, errorType: ErrorPanel.Type.UnallowedMobileData, 
                confirmCallback: value  =>
                {
                    Singleton<GameManagerSingleton>.Instance.IsEnabledMobileData = value;
                });
        }, overrideMobileDataSecurity);
    }

    /// <summary>
    /// Runs when a download finishes. It acts only if the file now exists and the active scene is
    /// "Videos". Then the state is worked out again, which gives ToPlay; the bar is emptied; and
    /// the thumbnail sprite is cached under the video's name.
    /// </summary>
    private void SubscribeDownload(VideoInfo videoInfo)
    {
        if (videoInfo == null || !File.Exists(videoFullPath))
        {
            return;
        }

        if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name != "Videos")
        {
            return;
        }
        
        Debug.LogFormat("#VIDEO-THUMBNAIL-HANDLER# Video Download finished: {0}", videoInfo);
        UpdateImageStatus();
        UpdateProgress(0f);

        Singleton<DynamicContentCache>.Instance.AddToVideoLibraryCache(NamePatternHelper.GetSpriteNameByVideo(video), imageThumb.sprite);

        #region Tutorial Logic

        if (Singleton<GameManagerSingleton>.Instance.IsTutorialEnabled)
        {
            if (VideosTutorialController.Instance != null)
            {
                VideosTutorialController.Instance.CallTutorial(VideosTutorialController.Steps.MY_PROFILE, new List<GameObject>() {gameObject},
                                                               transform.parent);
            }
        }

        #endregion
    }

    private void UpdateImageStatus(bool isDownloading = false)
    {
        // With isDownloading true, the frame is set to downloading without checking the disk.
        if (isDownloading)
        {
            if (stateFrame != null)
            {
                stateFrame.ChangeTo(ControlStateButtons.StateVideo.ToDownloading);
            }

            return;
        }

        stateFrame.CurrentState = ControlStateButtons.StateVideo.ToDownload;

        CheckIfDownloaded(isExist =>
        {
            if (stateFrame != null)
            {
                Debug.LogFormat("#VIDEO-THUMBNAIL-HANDLER# Is Video PayPerView? {0}", VideoIsPayPerView);
                // The buy check comes before the downloading check. So a pay-per-view video that
                // is not on disk shows ToBuy for a user without premium, whatever the downloader
                // holds.
                var premiumAccount = Singleton<GameManagerSingleton>.Instance.User != null &&
                                     Singleton<GameManagerSingleton>.Instance.User.PremiumAccount;

                // On disk means play; otherwise pay-per-view without premium means buy, else
                // downloading while the downloader holds the video, else download.
                stateFrame.ChangeTo(!isExist
                                        ? VideoIsPayPerView && !premiumAccount
                                            ? ControlStateButtons.StateVideo.ToBuy
                                            : Singleton<DownloaderManager>.Instance.IsVideoDownloading(video)
                                                ? ControlStateButtons.StateVideo.ToDownloading
                                                : ControlStateButtons.StateVideo.ToDownload
                                        : ControlStateButtons.StateVideo.ToPlay);
            }
        });
    }

    private void UpdateProgress(float downloadProgress)
    {
        // The bar is left unchanged if Awake found no ImageProgress.
        if (progress != null)
        {
            progress.Progress = downloadProgress;
        }
    }
    
    
    public override void SetThumbnailImage(Sprite newSprite)
    {
        // This is the sprite that SubscribeDownload later caches. The inherited
        // DeactivateLoadingIcon is then called.
        imageThumb.sprite = newSprite;

        DeactivateLoadingIcon();
    }
}
