/*
 * Runs the startup sequence that fetches the app configuration, the language files, the content
 * and the scene lists, then downloads scene and cartoon asset bundles, reporting progress through
 * StepSuccessful and raising Finished at the end. Control passes by callbacks from
 * GetConfiguration through GetLanguages, GetContent, GetScenes and VerifyContent into two
 * coroutines, DownloadScenes and then DownloadContent, and each stage calls the next when it
 * succeeds. When a network stage fails it falls back to a copy saved on disk. If that also fails,
 * a reconnect popup offers a retry that re-enters the same stage. Results are cached in fields and
 * in the App singleton, so a second Connect skips finished stages, and _completedDownloads keeps
 * finished bundles from being fetched again.
 */
using System;
using System.Collections;
using System.Linq;
using System.Text;
using Facebook.Unity;
using LansaTo.Network;
using LansaTo.Utility;
using LansaToCrypto;
using EvvaRo;
using RSG;
using UnityEngine;
using File = System.IO.File;

namespace LansaTo.Core
{
    /// <summary>
    /// A Singleton component, so Unity calls Awake and Update on it; _currentStep climbs from 0 to
    /// _totalSteps as stages finish.
    /// </summary>
    public class ContentPatcher : Singleton<ContentPatcher>
    {
        /// <summary>
        /// Receives the stage index, the stage count and the progress of the current stage as a
        /// percentage from 0 to 100.
        /// </summary>
        public delegate void StepEventHandler(int current, int total, float percentage);
        public delegate void FinishedEventHandler();

        private const string CONFIG_FILENAME = "config.json";
        private const string NOMEDIA_FILENAME = ".nomedia";
        /// <summary>
        /// Formatted once in Awake into a query suffix that carries the app version and the
        /// platform as an integer.
        /// </summary>
        private const string VERSION_PLATAFORM_PATTERN = "?v={0}&p={1}";

        /// <summary>
        /// Five stages are counted: configuration, content and scenes, verification, scene bundles,
        /// and the final wait on outstanding downloads; cartoon bundle progress is reported under
        /// stage 4.
        /// </summary>
        private int _totalSteps = 5;
        private int _currentStep = 0;
        /// <summary>
        /// Progress counters shared by whichever download coroutine is running; each coroutine
        /// resets them, and current divided by total, times 100, gives the reported percentage.
        /// </summary>
        private int _currentStepCurrentIteration = 0;
        private int _currentStepTotalIterations = 0;

        private StringBuilder _versionPlatform = new StringBuilder();

        /// <summary>
        /// Stage results kept after the first success, so a repeated Connect replays the stage
        /// without a network call.
        /// </summary>
        private AppConfig _cachedConfig;
        private GetContentResponse _cachedContentResponse;
        private VerifiedContent _cachedVerifiedContent;
        /// <summary>
        /// The content that was saved on disk before the new content overwrote it; CompareVersions
        /// treats it as the older version.
        /// </summary>
        private Content _localContent;

        private PromiseTimer _promiseTimer = new PromiseTimer();

        /// <summary>
        /// Bundles finished in any run; this list is never cleared, so retries and repeated Connect
        /// calls count these bundles as done instead of downloading them again.
        /// </summary>
        private System.Collections.Generic.List<AssetBundleData> _completedDownloads =
            new System.Collections.Generic.List<AssetBundleData>();

        /// <summary>
        /// Bundles finished during the current download coroutine; the list is cleared before each
        /// coroutine starts.
        /// </summary>
        private System.Collections.Generic.List<AssetBundleData> _completedContentDownloads =
            new System.Collections.Generic.List<AssetBundleData>();

        public event StepEventHandler StepSuccessful;
        public event FinishedEventHandler Finished;

        /// <summary>
        /// Becomes true only in OnDownloadContentCompleted, after every stage has passed.
        /// </summary>
        public bool IsReady { get; private set; }

        protected override void ConfigureClass()
        {
        }

        protected override void Awake()
        {
            base.Awake();

            IsReady = false;

            // For example, version 1.0.3 on a platform whose enum value is 8 gives ?v=1.0.3&p=8.
            _versionPlatform.AppendFormat(VERSION_PLATAFORM_PATTERN, Application.version, (int) Application.platform);
        }

        void Update()
        {
            // Advances the promise timer by the frame's elapsed time so that waits scheduled on it
            // can resolve.
            _promiseTimer.Update(Time.deltaTime);
        }

        /// <summary>
        /// Starts or restarts the sequence at stage 0; cached stages complete at once, so a second
        /// call mostly re-runs the download coroutines, which skip bundles already in
        /// _completedDownloads.
        /// </summary>
        public void Connect()
        {
            _currentStep = 0;

            Debug.Log("#CONTENT-PATCHER# Initializing");

            // Reports stage 0 at 0 percent, so listeners can show progress before any request is
            // made.
            StepSuccessful?.Invoke(_currentStep, _totalSteps, 0);

            GetConfiguration();
        }

        private void GetConfiguration()
        {
            if (_cachedConfig != null)
            {
                OnGetConfigCompleted(_cachedConfig);
                return;
            }

            // The configuration is kept on disk as config.json, so the error branch can still read
            // it when the request fails.
            string outputFile = PathUtil.Instance.GetDocumentFilePath(CONFIG_FILENAME, true);

            WebServices.Instance.GetConfig(Application.version, (int) Application.platform,
                Singleton<GameManagerSingleton>.Instance.UnauthToken, response =>
                {
                    // The raw response is encrypted and saved before parsing, so the local copy is
                    // refreshed even if parsing yields null.
                    Crypter.EncryptAndSaveRC4(outputFile, response, "RC4_KEY_PLACEHOLDER");

                    AppConfig appConfig = AppConfig.FromJson(response);
                    // App.Configuration is assigned even when parsing gives null;
                    // OnGetConfigCompleted assigns it again on success.
                    Singleton<App>.Instance.Configuration = appConfig;

                    if (appConfig != null)
                    {
                        OnGetConfigCompleted(appConfig);
                    }
                    else
                    {
                        // A null parse result is handled like a failed request, and the retry
                        // repeats the whole configuration request.
                        ShowPopUpErrorReconnect(GetConfiguration);
                    }
                }, error =>
                {
                    try
                    {
                        // Offline fallback: decrypts the copy saved by an earlier success; a
                        // missing file or unreadable data throws and lands in the catch below.
                        AppConfig appConfig = AppConfig.FromJson(Crypter.LoadAndDecryptRC4(outputFile, "RC4_KEY_PLACEHOLDER"));
                        OnGetConfigCompleted(appConfig);
                    }
                    catch (Exception e)
                    {
                        Debug.LogError("#CONTENT-PATCHER# Error when trying to get configuration locally, error was: " +
                                       e.Message);
                        ShowPopUpErrorReconnect(GetConfiguration);
                    }
                });
        }

        private void OnGetConfigCompleted(AppConfig config)
        {
            _cachedConfig = config;
            Singleton<App>.Instance.Configuration = config;
            // Stage 1 done.
            _currentStep++;

            StepSuccessful?.Invoke(_currentStep, _totalSteps, 100.0F);

            // Moves on to the content chain, which fetches languages, content and scenes, in that
            // order, before verification.
            GetContents(config);
        }

        private void GetContents(AppConfig configuration)
        {
            // With a cached response, the language, content and scene requests are all skipped.
            if (_cachedContentResponse != null)
            {
                OnGetContentsComplete(_cachedContentResponse);
                return;
            }

            // GetLanguages leads through GetContent and GetScenes, and the chain ends in
            // OnGetContentsComplete.
            GetLanguages(configuration);
        }

        private void OnGetContentsComplete(GetContentResponse content)
        {
            // Stage 2 done; the response pairs scenes with content and is kept for later Connect
            // calls.
            _cachedContentResponse = content;

            _currentStep++;
            Singleton<App>.Instance.Content = content.Content;

            StepSuccessful?.Invoke(_currentStep, _totalSteps, 100.0F);

            VerifyContent(content);
        }

        private void GetLanguages(AppConfig configuration)
        {
            // Copy of the language URLs, used by the error branch to check each file on disk.
            var files = configuration.Data.Languages.ToList();

            WebServices.Instance.GetContentListJSON(configuration.Data.Languages.ToList(), null,
                (nameFiles, data) =>
                {
                    // nameFiles and data are read as parallel arrays: the i-th URL pairs with the
                    // i-th response body.
                    for (int i = 0; i < nameFiles.Length; i++)
                    {
                        string url = nameFiles[i];
                        string response = data[i];

                        // Only the last path segment is kept as the file name, so a URL ending in
                        // /lang/en.json is saved as en.json; two URLs that share a last segment
                        // write to the same file.
                        url = new Uri(url).Segments.Last();
                        url = PathUtil.Instance.GetDocumentFilePath(url, false);
                        File.WriteAllText(url, response);
                    }

                    // The language files are already saved at this point, yet a null or empty
                    // ContentURL still blocks the next stage and the retry repeats the language
                    // download.
                    if (!String.IsNullOrEmpty(configuration.ContentURL))
                    {
                        OnGetLanguagesCompleted(configuration);
                    }
                    else
                    {
                        ShowPopUpErrorReconnect(() => { GetLanguages(configuration); });
                    }
                }, exception =>
                {
                    bool hasAllFiles = true;

                    // Continues offline only if every language file already exists on disk; a
                    // single missing file forces the reconnect popup.
                    foreach (string file in files)
                    {
                        string fileName = new Uri(file).Segments.Last();
                        if (!File.Exists(PathUtil.Instance.GetDocumentFilePath(fileName, false)))
                        {
                            hasAllFiles = false;
                        }
                    }

                    if (hasAllFiles)
                    {
                        OnGetLanguagesCompleted(configuration);
                    }
                    else
                    {
                        Debug.LogError("#CONTENT-PATCHER# Error when trying to get languages, error was: " +
                                       exception.Message);
                        ShowPopUpErrorReconnect(() => { GetLanguages(configuration); });
                    }
                });
        }

        /// <summary>
        /// Only hands over to GetContent; the order of languages, then content, then scenes is
        /// fixed by these callbacks.
        /// </summary>
        void OnGetLanguagesCompleted(AppConfig configuration)
        {
            GetContent(configuration);
        }

        private void GetScenes(AppConfig configuration, Content content)
        {
            string path = configuration.ScenesURL;

            // Scenes already held by App from an earlier run skip the request.
            if (Singleton<App>.Instance.Scenes != null)
            {
                OnGetSceneCompleted(Singleton<App>.Instance.Scenes, content);
                return;
            }

            WebServices.Instance.GetScenes(path, Application.version, (int) Application.platform, Singleton<GameManagerSingleton>.Instance.UnauthToken,
                (jsonData, response) =>
                {
                    Scenes scenes = response.Content;

                    try
                    {
                        // The raw JSON is saved for offline use; a failure to save is ignored, and
                        // the downloaded scenes are still used.
                        LocalDataHandler.SaveData(jsonData, LocalDataHandler.FileType.Scene);
                    }
                    catch (Exception e)
                    {
                    }

                    OnGetSceneCompleted(scenes, content);
                }, error =>
                {
                    try
                    {
                        // Offline fallback reads the scenes JSON saved by an earlier success; if
                        // there is none or it fails to parse, the catch offers a retry.
                        AppScenes scene = LocalDataHandler.LoadData<AppScenes>(LocalDataHandler.FileType.Scene);
                        OnGetSceneCompleted(scene.Content, content);
                    }
                    catch (Exception exception)
                    {
                        Debug.LogError("#CONTENT-PATHCER# Failed to Get Scenes: " + exception.Message);
                        ShowPopUpErrorReconnect(() => GetScenes(configuration, content));
                    }
                });
        }

        private void OnGetSceneCompleted(Scenes scenes, Content content)
        {
            Singleton<App>.Instance.Scenes = scenes;
            // Wraps the scenes together with the content so that VerifyContent receives both in
            // one object.
            OnGetContentsComplete(new GetContentResponse(scenes, content));
        }

        private void GetContent(AppConfig configuration)
        {
            string path = configuration.ContentURL;

            // Content already held by App, from OnGetContentCompleted or OnGetContentsComplete in
            // an earlier run, skips the request.
            if (Singleton<App>.Instance.Content != null)
            {
                OnGetContentCompleted(Singleton<App>.Instance.Content, configuration);
                return;
            }

            WebServices.Instance.GetContent(path, Application.version, (int)Application.platform, Singleton<GameManagerSingleton>.Instance.UnauthToken,
                response =>
                {
                    if (response != null)
                    {
                        var content = response.Content;

                        try
                        {
                            // The previously saved content must be read before the new content is
                            // saved over it, or CompareVersions would compare the new content with
                            // itself.
                            _localContent = DataJsonUtil.LoadGameData();
                            DataJsonUtil.SaveGameData(content);
                        }
                        catch (Exception e)
                        {
                            ShowPopUpErrorReconnect(() => { GetContent(configuration); });
                        }

                        OnGetContentCompleted(content, configuration);
                    }
                    else
                    {
                        Debug.LogError("#CONTENT-PATCHER# Loading Content Error");
                        ShowPopUpErrorReconnect(() => { GetContent(configuration); });
                    }
                }, error =>
                {
                    try
                    {
                        // This branch leaves _localContent unchanged, so it keeps an earlier read
                        // or null; with null, CompareVersions returns an empty list.
                        var content = LocalDataHandler.LoadData<Content>(LocalDataHandler.FileType.Content);
                        OnGetContentCompleted(content, configuration);
                    }
                    catch (Exception exception)
                    {
                        Debug.LogError("#CONTENT-PATCHER# Loading Content Error: " + exception.Message);
                        ShowPopUpErrorReconnect(() => { GetContent(configuration); });
                    }
                });
        }

        private void OnGetContentCompleted(Content content, AppConfig configuration)
        {
            Singleton<App>.Instance.Content = content;
            // Scenes are fetched only after the content, because GetScenes passes the content on
            // to build the combined response.
            GetScenes(configuration, content);
        }

        private void VerifyContent(GetContentResponse getContentResponse)
        {
            // A cached result skips the manifest download and the version comparison.
            if (_cachedVerifiedContent != null)
            {
                OnVefifyContentCompleted(_cachedVerifiedContent);
                return;
            }

            Content localContent = _localContent;
            AssetBundleData cartoonsMenu = getContentResponse.Content.AssetBundle;
            AssetBundleData bundlesManifest = getContentResponse.Content.AssetBundleManifest;

            if (Singleton<InternetChecker>.Instance.IsOnline)
            {
                // When online, the manifest is fetched first, because the bundle download and the
                // version comparison run in its success callback.
                Singleton<DownloaderManager>.Instance.DownloadManifest(bundlesManifest, () =>
                {
                    // The bundle from Content.AssetBundle is started without callbacks, so none of
                    // the counters in this class track it.
                    Singleton<DownloaderManager>.Instance.StartDownloadDynamicContentAssetBundle(bundlesManifest,
                        cartoonsMenu, null, null);

                    var filesToRemove = CompareVersions(getContentResponse.Content, localContent);
                    // Runs after the manifest succeeds; CreateNoMedia only adds the file when it
                    // is missing.
                    CreateNoMedia();

                    var verifiedContent = new VerifiedContent(getContentResponse.Scenes, getContentResponse.Content,
                        filesToRemove);

                    OnVefifyContentCompleted(verifiedContent);
                }, () =>
                {
                    // If the manifest download fails, verification still passes with an empty
                    // removal list, so no local files are deleted.
                    var verifiedContent = new VerifiedContent(getContentResponse.Scenes, getContentResponse.Content,
                        new System.Collections.Generic.List<string>());

                    OnVefifyContentCompleted(verifiedContent);
                });
            }
            else
            {
                try
                {
                    var verifiedContent = new VerifiedContent(getContentResponse.Scenes, getContentResponse.Content,
                        new System.Collections.Generic.List<string>());

                    OnVefifyContentCompleted(verifiedContent);
                }
                catch (Exception e)
                {
                    // Any exception while building the result offers a retry of verification with
                    // the same response.
                    ShowPopUpErrorReconnect(() => { VerifyContent(getContentResponse); });
                }
            }
        }

        private void OnVefifyContentCompleted(VerifiedContent verifiedContent)
        {
            // Stage 3 done.
            _cachedVerifiedContent = verifiedContent;

            _currentStep++;

            StepSuccessful?.Invoke(_currentStep, _totalSteps, 0);

            // Clears only the per-run list; _completedDownloads is kept.
            _completedContentDownloads.Clear();
            StartCoroutine(DownloadScenes(verifiedContent));
        }

        IEnumerator DownloadScenes(VerifiedContent verifiedContent)
        {
            var scenes = verifiedContent.Scenes;
            
            if (Singleton<InternetChecker>.Instance.IsOnline)
            {
                _currentStepCurrentIteration = 0;
                // The total is the bundle count across all scenes. Scenes with 2, 1 and 2 bundles
                // give 5, so after two bundles finish the percentage is 2 / 5 * 100 = 40.
                _currentStepTotalIterations = scenes.ScenesList.Sum(sceneData => sceneData.Bundles.Count);

                // Set by the shared failure callback, so the wait loop below ends instead of
                // waiting on downloads that were stopped.
                bool stopCoroutine = false;

                Action<Exception> exceptionCallback = exception =>
                {
                    // All downloads stop, and the retry starts a fresh coroutine that skips
                    // bundles already recorded in _completedDownloads.
                    Singleton<DownloaderManager>.Instance.StopAllDownloads();
                    ShowPopUpErrorReconnect(() => { StartCoroutine(DownloadScenes(verifiedContent)); });
                    stopCoroutine = true;
                };
                
                foreach (EvvaRo.Scene sceneData in scenes.ScenesList)
                {
                    foreach(EvvaRo.SceneBundle bundle in sceneData.Bundles)
                    {
                        // Bundles finished in an earlier run count toward progress at once,
                        // without a new download.
                        if (_completedDownloads.Contains(bundle.AssetBundle))
                        {
                            _currentStepCurrentIteration += 1;

                            float percentage = (_currentStepCurrentIteration / (float) _currentStepTotalIterations) * 100;
                            StepSuccessful?.Invoke(_currentStep, _totalSteps, percentage);

                            continue;
                        }

                        Singleton<DownloaderManager>.Instance.StartDownloadSceneAssetBundle(bundle.Manifest, bundle.AssetBundle,
                            uri =>
                            {
                                _completedDownloads.Add(bundle.AssetBundle);
                                _completedContentDownloads.Add(bundle.AssetBundle);

                                _currentStepCurrentIteration += 1;

                                float percentage =
                                    (_currentStepCurrentIteration / (float) _currentStepTotalIterations) * 100;

                                StepSuccessful?.Invoke(_currentStep, _totalSteps, percentage);
                            }, exceptionCallback);
                    }
                }

                // Waits one frame at a time until the finished count reaches the total; when the
                // total is 0 the loop is skipped and the stage ends at once.
                while (_currentStepCurrentIteration < _currentStepTotalIterations && !stopCoroutine)
                {
                    yield return 0;
                }

                if (stopCoroutine) 
                    yield break;
                
                OnDownloadScenesCompleted();
            }
            else
            {
                // Offline, this stage passes only if an earlier run reached
                // OnDownloadScenesCompleted and set the flag.
                if (HaveScenesChached)
                {
                    OnDownloadScenesCompleted();
                }
                else
                {
                    ShowPopUpErrorReconnect(() => StartCoroutine(DownloadScenes(verifiedContent)));
                }
            }
        }

        private bool HaveScenesChached
        {
            // Stored as 1 or -1 in PlayerPrefs; a missing key reads as -1, so a fresh install
            // reads false.
            get { return PlayerPrefs.GetInt("SCENES_CACHED", -1) > 0; }
            set { PlayerPrefs.SetInt("SCENES_CACHED", value ? 1 : -1); }
        }

        void OnDownloadScenesCompleted()
        {
            _currentStep++;

            // Stage 4 done; the flag lets later offline starts pass the scene stage.
            HaveScenesChached = true;

            StepSuccessful?.Invoke(_currentStep, _totalSteps, 0);

            _completedContentDownloads.Clear();
            // Uses the verification result that OnVefifyContentCompleted stored before the scene
            // coroutine ran.
            StartCoroutine(DownloadContent(_cachedVerifiedContent));
        }

        IEnumerator DownloadContent(VerifiedContent verifiedContent)
        {
            var content = verifiedContent.Content;

            // IsUpdated is false only when CompareVersions listed files, so deletion follows only
            // a detected change; it runs whether online or offline.
            if (!verifiedContent.IsUpdated)
            {
                foreach (string fileToRemove in verifiedContent.FilesToRemove)
                {
                    FileManager.DeleteFile(fileToRemove);
                }
            }

            if (Singleton<InternetChecker>.Instance.IsOnline)
            {
                System.Collections.Generic.List<AssetBundleData> cartoons =
                    new System.Collections.Generic.List<AssetBundleData>();

                // Each cartoon adds its own bundle plus one per season: two cartoons with 3 and 1
                // seasons give 2 + 4 = 6 downloads.
                foreach (Cartoon cartoon in content.Cartoons)
                {
                    cartoons.Add(cartoon.AssetBundle);
                    cartoons.AddRange(cartoon.Seasons.Select(season => season.AssetBundle));
                }

                _currentStepCurrentIteration = 0;
                _currentStepTotalIterations = cartoons.Count;

                bool stopCoroutine = false;

                foreach (AssetBundleData cartoonAssetBundle in cartoons)
                {
                    if (_completedDownloads.Contains(cartoonAssetBundle))
                    {
                        _currentStepCurrentIteration += 1;

                        float percentage = (_currentStepCurrentIteration / (float) _currentStepTotalIterations) * 100;

                        StepSuccessful?.Invoke(_currentStep, _totalSteps, percentage);
                    }
                    else
                    {
                        Singleton<DownloaderManager>.Instance.StartDownloadDynamicContentAssetBundle(
                            content.AssetBundleManifest, cartoonAssetBundle, uri =>
                            {
                                _completedContentDownloads.Add(cartoonAssetBundle);
                                _completedDownloads.Add(cartoonAssetBundle);

                                _currentStepCurrentIteration += 1;

                                float percentage =
                                    (_currentStepCurrentIteration / (float) _currentStepTotalIterations) * 100;

                                StepSuccessful?.Invoke(_currentStep, _totalSteps, percentage);
                            }, exception =>
                            {
                                Singleton<DownloaderManager>.Instance.StopAllDownloads();
                                ShowPopUpErrorReconnect(() => { StartCoroutine(DownloadContent(verifiedContent)); });
                                stopCoroutine = true;
                            });
                    }
                }

                while (_currentStepCurrentIteration < _currentStepTotalIterations && !stopCoroutine)
                {
                    yield return 0;
                }

                if (stopCoroutine)
                    yield break;

                // Stage 5 waits until DownloaderManager reports no current downloads, and reports
                // how much of that list has drained.
                _currentStep += 1;
                // The count is taken once as the baseline; if it is 0 the loop below never runs,
                // so it is never used as a divisor.
                float downloadsCount = Singleton<DownloaderManager>.Instance.CurrentDownloads.Count;

                while (Singleton<DownloaderManager>.Instance.CurrentDownloads.Count > 0)
                {
                    // Share already drained: starting from 4 downloads with 1 left, |1/4 - 1| *
                    // 100 = 75.
                    float percentage =
                        Mathf.Abs((Singleton<DownloaderManager>.Instance.CurrentDownloads.Count / downloadsCount) - 1) *
                        100;

                    StepSuccessful?.Invoke(_currentStep, _totalSteps, percentage);

                    yield return 0;
                }

                OnDownloadContentCompleted();
            }
            else
            {
                // Offline, this stage passes only if an earlier run set the content flag in
                // OnDownloadContentCompleted.
                if (HaveContentChached)
                {
                    OnDownloadContentCompleted();
                }
                else
                {
                    ShowPopUpErrorReconnect(() => StartCoroutine(DownloadContent(verifiedContent)));
                }
            }
        }

        public bool HaveContentChached
        {
            // Stored as 1 or -1 in PlayerPrefs; a missing key reads as false.
            get { return PlayerPrefs.GetInt("HAVE_CONTENT_CACHED", -1) > 0; }
            set { PlayerPrefs.SetInt("HAVE_CONTENT_CACHED", value ? 1 : -1); }
        }

        /// <summary>
        /// Final stage: reports 100 percent, sets the cached flags so later offline starts can pass
        /// this stage, marks the patcher ready and raises Finished.
        /// </summary>
        void OnDownloadContentCompleted()
        {
            Debug.Log("#CONTENT-PATCHER# GET CONTENT COMPLETED");

            StepSuccessful?.Invoke(_currentStep, _totalSteps, 100);

            HaveContentChached = true;

            IsReady = true;

            // CONTENT_CACHED is a separate key from HAVE_CONTENT_CACHED and is written only here
            // in this class.
            PlayerPrefs.SetInt("CONTENT_CACHED", 1);

            if (Finished != null)
                Finished();
        }

        /// <summary>
        /// Lists the local files of content that changed between the saved content and the new
        /// content. Only items whose Id appears in both are checked. A cartoon failing
        /// SameVersionOf adds all of its files; otherwise its seasons are checked the same way.
        /// Within a matching season, each video with the same Id but a different Version adds the
        /// old video's files. Items missing from the new content add nothing, and a null on either
        /// side gives an empty list.
        /// </summary>
        static System.Collections.Generic.List<string> CompareVersions(Content newContent, Content localContent)
        {
            var filesToRemove = new System.Collections.Generic.List<string>();

            if (newContent != null && localContent != null)
            {
                var oldCartoons = localContent.Cartoons;
                var cartoons = newContent.Cartoons;

                if (oldCartoons != null && cartoons != null)
                {
                    foreach (var oldCartoon in oldCartoons)
                    {
                        foreach (var cartoon in cartoons)
                        {
                            if (cartoon.Id == oldCartoon.Id)
                            {
                                if (cartoon.SameVersionOf(oldCartoon))
                                {
                                    foreach (Season oldSeason in oldCartoon.Seasons)
                                    {
                                        foreach (var season in cartoon.Seasons)
                                        {
                                            if (season.Id == oldSeason.Id)
                                            {
                                                if (season.SameVersionOf(oldSeason))
                                                {
                                                    foreach (var oldVideo in oldSeason.Videos)
                                                    {
                                                        foreach (var video in season.Videos)
                                                        {
                                                            // Videos compare Version directly, whereas cartoons
                                                            // and seasons use SameVersionOf.
                                                            if (video.Id == oldVideo.Id &&
                                                                video.Version != oldVideo.Version)
                                                            {
                                                                AddToOutdatedFiles(filesToRemove, oldVideo);
                                                            }
                                                        }
                                                    }
                                                }
                                                else
                                                {
                                                    AddToOutdatedFiles(filesToRemove, oldSeason);
                                                }
                                            }
                                        }
                                    }
                                }
                                else
                                {
                                    AddToOutdatedFiles(filesToRemove, oldCartoon);
                                }
                            }
                        }
                    }
                }
            }

            return filesToRemove;
        }

        /// <summary>
        /// Adds the old container's Thumbnail and SectionImage paths, skipping nulls, then
        /// recurses: a Cartoon adds each of its seasons and a Season each of its videos, so a
        /// changed cartoon removes every image beneath it. A null container adds nothing, and the
        /// same path can be added more than once.
        /// </summary>
        private static void AddToOutdatedFiles(System.Collections.Generic.ICollection<string> filesToRemove,
            VideoContainer localVideoContainer)
        {
            if (localVideoContainer != null)
            {
                if (localVideoContainer.Thumbnail != null)
                {
                    filesToRemove.Add(localVideoContainer.Thumbnail);
                }

                if (localVideoContainer.SectionImage != null)
                {
                    filesToRemove.Add(localVideoContainer.SectionImage);
                }

                if (localVideoContainer is Cartoon)
                {
                    foreach (var season in (localVideoContainer as Cartoon).Seasons)
                    {
                        AddToOutdatedFiles(filesToRemove, season);
                    }
                }
                else if (localVideoContainer is Season)
                {
                    foreach (var video in (localVideoContainer as Season).Videos)
                    {
                        AddToOutdatedFiles(filesToRemove, video);
                    }
                }
            }
        }

        /// <summary>
        /// Shows the no-internet error panel. Its first action starts a ping whose callback runs
        /// onReconnect and returns true; its second quits the application. Each failing stage
        /// passes itself as onReconnect, so a retry resumes at that stage rather than at Connect.
        /// </summary>
        private void ShowPopUpErrorReconnect(Action onReconnect)
        {
            Singleton<NotificationPanelController>.Instance.DisplayError(
                () =>
                {
                    Singleton<InternetChecker>.Instance.StartPing(() =>
                    {
                        onReconnect?.Invoke();
                        return true;
                    });
                },
                () => { Application.Quit(); },
                true,
                null,
                ErrorPanel.Type.NoInternet);
        }

        /// <summary>
        /// Creates an empty hidden .nomedia file in the documents folder when none exists; on
        /// Android this file tells media scanners to skip the folder.
        /// </summary>
        static void CreateNoMedia()
        {
            var noMedia = PathUtil.Instance.GetDocumentFilePath(NOMEDIA_FILENAME, true);

            if (!File.Exists(noMedia))
            {
                // Dispose closes the stream that File.Create returns before the attributes are
                // set.
                File.Create(noMedia).Dispose();
                File.SetAttributes(noMedia, System.IO.FileAttributes.Hidden);
            }
        }
    }

    /// <summary>
    /// Pairs the scene list with the content from GetScenes and GetContent; it is cached as
    /// _cachedContentResponse.
    /// </summary>
    class GetContentResponse
    {
        public Scenes Scenes;
        public Content Content;

        public GetContentResponse(Scenes scenes, Content content)
        {
            Scenes = scenes;
            Content = content;
        }
    }

    /// <summary>
    /// Result of verification, handed to both download coroutines; FilesToRemove comes from
    /// CompareVersions or is an empty list.
    /// </summary>
    class VerifiedContent
    {
        public Scenes Scenes;
        public Content Content;
        public System.Collections.Generic.List<string> FilesToRemove;
        public bool IsUpdated;

        public VerifiedContent(Scenes scenes, Content content, System.Collections.Generic.List<string> filesToRemove)
        {
            Scenes = scenes;
            Content = content;
            FilesToRemove = filesToRemove;
            // True when there is nothing to remove, for example offline or after a failed manifest
            // download; DownloadContent then deletes nothing.
            IsUpdated = FilesToRemove == null || FilesToRemove.Count == 0;
        }
    }
}
