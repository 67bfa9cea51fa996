/*
 * Downloads asset bundles, thumbnails and videos into the app's document folder and tracks what is
 * in flight. DownloadManifest must run first: it compares the remote manifest's per-key hashes
 * with the saved copy, fills the outdated-key list and prepares a deferred write of the new
 * manifest. StartDownloadDynamicContentAssetBundle checks that list through ManifestVerification,
 * downloads through a per-URL observable, and starts the manifest write once the last listed key
 * succeeds. Video downloads stream straight to disk, at most two at a time, and their paths are
 * stored in PlayerPrefs while partial so that the next Start deletes leftovers. Images are read
 * from disk when present, or else downloaded, decoded and saved.
 */
using AssetBundles;
using LansaTo.Core;
using EvvaRo;
using RSG;
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using UniRx;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Networking;

public class DownloaderManager : Singleton<DownloaderManager>
{
    /// <summary>
    /// URLs of bundle downloads in progress: added when a bundle coroutine starts and removed on
    /// success or on error.
    /// </summary>
    public List<string> CurrentDownloads { get; private set; }
    /// <summary>
    /// Keys that DownloadManifest marked outdated. It stays null until DownloadManifest runs, and
    /// ManifestVerification then answers false for every bundle except "cartoons-menu".
    /// </summary>
    List<string> dynamicBundlesToDownload;
    /// <summary>
    /// Pending manifest-write coroutine, set by DownloadManifest only when at least one key is
    /// outdated, and started when the outdated list becomes empty.
    /// </summary>
    IEnumerator manifestWrite;
    /// <summary>
    /// Unity runs Awake before Start, so DeleteAllIncompleteVideos always finds a non-null record
    /// even when nothing was stored in PlayerPrefs.
    /// </summary>
    protected override void Awake()
    {
        base.Awake();

        _incompleteVideoDownloads = new IncompleteData();

        CurrentDownloads = new List<string>();
    }

  
    void Start()
    {
        // Removes partial video files left by a session that ended mid-download.
        DeleteAllIncompleteVideos();
    }

    
    protected override void ConfigureClass()
    {
        
    }

    /// <summary>
    /// Downloads a bundle only if ManifestVerification says so; otherwise it reports success at
    /// once. In both cases onSuccess receives the bundle URL. A failed download leaves its key in
    /// the outdated list, so the new manifest is not saved.
    /// </summary>
    public void StartDownloadDynamicContentAssetBundle(AssetBundleData manifest, AssetBundleData bundle, Action<string> onSuccess = null, Action<Exception> onFailure = null)
    {
        ManifestVerification(manifest,bundle, (needUpdate) =>
        {
            if (needUpdate)
            {
                StartDownloadAssetBundleObserver(bundle.Url, bundle.Key)
                    .DoOnError(
                        exception =>
                        {
                            onFailure?.Invoke(exception);
                        }
                    )
                    .Subscribe(
                        dummy =>
                        {
                            Debug.LogFormat("#DOWNLOADER# Success downloading '{0}'", bundle.Key);
                            // Remove returns false for keys that were never listed, such as
                            // re-downloads of missing files, so only the listed key whose removal
                            // empties the list starts the write. Example: with list {a, b},
                            // finishing a leaves a count of 1 and nothing is written; finishing b
                            // gives 0 and the manifest is written.
                            if (dynamicBundlesToDownload.Remove(bundle.Key) && dynamicBundlesToDownload.Count == 0)
                            {
                                StartCoroutine(manifestWrite);
                            }
                            onSuccess?.Invoke(bundle.Url);
                        }
                    );
            }
            else
            {
                onSuccess?.Invoke(bundle.Url);
            }
        });
    }

   

    public void StartDownloadSceneAssetBundle(AssetBundleData manifest, AssetBundleData sceneBundle,Action<string> onSuccess = null, Action<Exception> onFailure = null)
    {

        string url = sceneBundle.Url;
        // Variant bundles get "." plus the lowercased app variant appended to both URL and key.
        // Example: key "intro" with variant Tablet becomes "intro.tablet".
        url += sceneBundle.HasVariants ? "." + App.Instance.AppVariant.ToString().ToLower() : "";
        var assetkey = sceneBundle.Key;
        assetkey += sceneBundle.HasVariants ? "." + App.Instance.AppVariant.ToString().ToLower() : "";

        var subSceneBundle = new AssetBundleData()
        {
            Key = assetkey,
            Url = url,
            HasVariants = sceneBundle.HasVariants
        };

        StartDownloadDynamicContentAssetBundle(manifest, subSceneBundle, onSuccess, onFailure);
    }

    /// <summary>
    /// Reports through the callback whether a bundle must be downloaded; it never downloads
    /// anything itself.
    /// </summary>
    void ManifestVerification(AssetBundleData manifest, AssetBundleData bundle, Action<bool> onSuccess)
    {
        // "cartoons-menu" ignores the manifest list: when the ping finds the app online it always
        // downloads, and offline it downloads only when the local file is missing.
        if (bundle.Key == "cartoons-menu")
        {
            InternetChecker.Instance.StartPing(() =>
            {
                if (InternetChecker.Instance.IsOnline)
                {
                    Debug.LogFormat("#DOWNLOADER# Force to download " + bundle.Key);
                    onSuccess?.Invoke(true);
                }
                else
                {
                    string localPath = PathUtil.Instance.GetDocumentFilePath(bundle.Key);

                    bool canDownload = false;

                    canDownload |= !File.Exists(localPath);

                    Debug.LogFormat("#DOWNLOADER# '{0}' has a local AssetFileHash equals to server{1}", bundle.Key, canDownload ? ", but the AssetBundle is missing. Downloading again!" : ". Skipping download!");

                    onSuccess?.Invoke(canDownload);
                }
                return true;
            });
        }

        else if (dynamicBundlesToDownload != null)
        {
            // With outdated keys present, a listed key downloads; any other key downloads only if
            // its local file is missing.
            if (dynamicBundlesToDownload.Count > 0)
            {
                if (dynamicBundlesToDownload.Contains(bundle.Key))
                {
                    Debug.LogFormat("#DOWNLOADER# AssetBundle '{0}' is outdated, sending to download!", bundle.Key);

                    onSuccess?.Invoke(true);
                }

                else
                {
                    string localPath = PathUtil.Instance.GetDocumentFilePath(bundle.Key);

                    bool canDownload = false;

                    canDownload |= !File.Exists(localPath);

                    onSuccess?.Invoke(canDownload);
                }
            }
            else
            {
                // An empty list means nothing is outdated, so the only reason to download is a
                // missing local file.
                string localPath = PathUtil.Instance.GetDocumentFilePath(bundle.Key);

                bool canDownload = false;

                canDownload |= !File.Exists(localPath);

                Debug.LogFormat("#DOWNLOADER# '{0}' has a local AssetFileHash equals to server{1}", bundle.Key, canDownload ? ", but the AssetBundle is missing. Downloading again!" : ". Skipping download!");

                onSuccess?.Invoke(canDownload);
            }
        }
        else
        {
            // Without a manifest the callback still fires with false, so the caller's onSuccess
            // runs with no download.
            Debug.LogWarning("#DOWNLOADER# Bundles to Download List was not defined!");

            onSuccess?.Invoke(false);
        }


    }

    /// <summary>
    /// Resets the outdated list, loads the saved manifest (if any) as the active one so offline use
    /// works, then fetches the remote manifest. The remote manifest replaces the active one and is
    /// compared key by key with the saved one. On a GET error onError runs and the saved manifest
    /// stays active. An empty response calls neither callback.
    /// </summary>
    public void DownloadManifest(AssetBundleData manifest, Action onSuccess, Action onError = null)
    {
        // Starting a new manifest check drops any keys still pending from an earlier call.
        dynamicBundlesToDownload = new List<string>();
        var manifestUri = manifest.Url;
        var manifestKey = manifest.Key;
        Debug.LogFormat("#DOWNLOADER# Manifest's URI is '{0}'", manifestUri);

        string localManifestPath = PathUtil.Instance.GetDocumentFilePath(manifestKey, false);
        GroupedAssetBundleManifest localManifest = null;

        if (File.Exists(localManifestPath))
        {
            StreamReader reader = new StreamReader(localManifestPath);

            StringBuilder stringBuilder = new StringBuilder();

            // Lines are joined with no separator before being parsed as JSON.
            while (!reader.EndOfStream)
            {
                stringBuilder.Append(reader.ReadLine());
            }

            reader.Close();

            localManifest = JsonUtility.FromJson<GroupedAssetBundleManifest>(stringBuilder.ToString());

            Debug.LogFormat("#Plugins# [AssetBundleManager] Local Manifest '{0}' found ", manifestKey);

            AssetBundleManager.AssetBundleManifestGrouped = localManifest;

            Debug.LogFormat("#DOWNLOADER# Local Manifest '{0}' found", manifestKey);

        }

        ObservableWWW.GetWWW(manifestUri).Subscribe(manifestWWW =>
            {
                var text = manifestWWW.text;

                if (!string.IsNullOrEmpty(text))
                {
                    GroupedAssetBundleManifest groupAssetBundlesManifest = JsonUtility.FromJson<GroupedAssetBundleManifest>(text);

                    AssetBundleManager.AssetBundleManifestGrouped = groupAssetBundlesManifest;

                    Debug.Log("#Plugins# [AssetBundleManager] Manifest Got from web");

                    if (localManifest != null)
                    {
                        // For each remote asset, scans the saved manifest for the same key; only a
                        // differing hash marks it outdated. A key absent from the saved manifest
                        // leaves canDownload false, so new keys are not listed and download only
                        // when their file is missing.
                        foreach (AssetBundleManifestAsset assetNewInfo in groupAssetBundlesManifest.assets)
                        {
                            bool canDownload = false;

                            foreach (AssetBundleManifestAsset assetLocal in localManifest.assets)
                            {
                                if (assetNewInfo.key == assetLocal.key)
                                {
                                    if (assetNewInfo.hash != assetLocal.hash)
                                    {
                                        canDownload = true;
                                        break;
                                    }
                                    else
                                    {
                                        break;
                                    }
                                }
                            }

                            if (canDownload)
                            {
                                dynamicBundlesToDownload.Add(assetNewInfo.key);
                            }
                        }
                    }
                    else
                    {
                        // With no saved manifest, every remote key counts as outdated.
                        foreach (AssetBundleManifestAsset assetInfoFromWeb in groupAssetBundlesManifest.assets)
                        {
                            Debug.LogFormat("#DOWNLOADER# Local AssetBundle {0} is not available, adding to download list!", assetInfoFromWeb.key);

                            dynamicBundlesToDownload.Add(assetInfoFromWeb.key);
                        }
                    }

                    // The new manifest is saved only when something changed, and only once every
                    // bundle it marks outdated is downloaded, so a failed one stays outdated.
                    if (dynamicBundlesToDownload.Count > 0)
                    {
                        // The exact received text is stored as UTF-8, so the next comparison runs
                        // against what this run compared.
                        manifestWrite = WriteBytesToFileCo(localManifestPath, Encoding.UTF8.GetBytes(text), false);
                    }

                    // Runs after the list is complete, so bundle requests made from this callback
                    // see every outdated key.
                    onSuccess?.Invoke();
                }
            },
            exception => {
                Debug.LogErrorFormat("#DOWNLOADER# Error at GET function for Asset Bundle Manifest {0}, error is '{1}'", manifestKey, exception);

                onError?.Invoke();
            }
        );
    }

    /// <summary>
    /// Returns one observable per URL, created on first request. Entries are only added here and
    /// never removed.
    /// </summary>
    IObservable<Unit> StartDownloadAssetBundleObserver(string uriString, string key, ScheduledNotifier<float> notifier = null)
    {
        IObservable<Unit> result = null;

        lock (bundleDownloadingCache)
        {
            if (bundleDownloadingCache.ContainsKey(uriString))
            {
                result = bundleDownloadingCache[uriString];
            }
            else
            {
                result = Observable.FromCoroutine<Unit>((observer, cancel) =>
                {
                    return StartDownloadAssetBundleCoroutine(uriString, key, observer, cancel, notifier);
                });

                bundleDownloadingCache.Add(uriString, result);
            }
        }

        return result;
    }

    public void StopAllDownloads()
    {
        // Stops every coroutine on this component, including bundle downloads, manifest writes and
        // image writes started through the singleton. URLs of stopped downloads stay in
        // CurrentDownloads.
        StopAllCoroutines();
    }

    /// <summary>
    /// Fetches the whole body into memory. On error it sends OnError and then OnCompleted. On
    /// success it writes the file to the key's document path and then sends one OnNext and
    /// OnCompleted. The cancellation token is not consulted.
    /// </summary>
    IEnumerator StartDownloadAssetBundleCoroutine(string uriString, string keyBundle, IObserver<Unit> observer, CancellationToken cancellationToken, ScheduledNotifier<float> notifier = null)
    {
        CurrentDownloads.Add(uriString);

        Uri uri = new Uri(uriString);

        var path = PathUtil.Instance.GetDocumentFilePath(keyBundle);
        Debug.LogFormat("#DOWNLOADER# Started downloading: {0}", uri);

        UnityWebRequest www = UnityWebRequest.Get(uriString);

        www.disposeDownloadHandlerOnDispose = true;

        yield return www.SendWebRequest();

        if (www.error != null)
        {
            Debug.LogFormat("#DOWNLOADER# Error on downloading: {0}, error: {1}", uriString, www.error);

            CurrentDownloads.Remove(uriString);

            observer.OnError(new WWWErrorException(www, "error at DownloadDynamicContentAssetBundle"));

            observer.OnCompleted();

            yield return null;

            www.Dispose();
        }

        else
        {
            Debug.LogFormat("#DOWNLOADER# Download success: {0}", uri);

            path = PathUtil.Instance.GetDocumentFilePath(keyBundle);
            CurrentDownloads.Remove(uriString);
            // The body is read before the handler is disposed, because the bytes are needed after
            // the request is released.
            byte[] fileData = www.downloadHandler.data;
            www.downloadHandler.Dispose();
            yield return null;
            www.Dispose();
            // CreateDir receives the file path and creates its parent folder.
            CreateDir(path);
            yield return null;
            // Waits for the write to finish, so subscribers receive OnNext only once the file is
            // on disk.
            yield return StartCoroutine(WriteBytesToFileCo(path, fileData,false));
            Resources.UnloadUnusedAssets();
            observer.OnNext(Unit.Default);
            yield return null;
            observer.OnCompleted();
            fileData = null;
            yield return null;

        }

    }

  

    /// <summary>
    /// Emits one VideoInfo that carries a texture and the image path, taken from the local file
    /// when it exists or else downloaded and then saved. Progress goes to the notifier while
    /// downloading.
    /// </summary>
    public static IEnumerator StartDownloadImageCoroutine(string uriString, string keyImage, IObserver<VideoInfo> observer, CancellationToken cancellationToken, ScheduledNotifier<float> notifier = null, Video video = null)
    {
        Uri uri = new Uri(uriString);

        string path = PathUtil.Instance.GetDocumentFilePath(keyImage);

        VideoInfo info = new VideoInfo
        {
            pathImage = path,
            isPlaying = false,
            video = video
        };

        if (File.Exists(path))
        {
            uri = new Uri("file://" + path);

            byte[] fileData = File.ReadAllBytes(path);
            yield return null;
            // The 2x2 size is only a starting size; LoadImage resizes the texture to the decoded
            // image.
            Texture2D texture = new Texture2D(2, 2);
            texture.LoadImage(fileData);
            info.texture = texture;

            // Only for DEBUG
            if (Application.isEditor)
                Debug.LogFormat("#TAVO# Exist->loading: {0}", uri);

            observer.OnNext(info);

            yield return null;

            observer.OnCompleted();
            texture = null;
            yield break;
        }

        Debug.LogFormat("#TAVO# Start load: {0}", uri);

        UnityWebRequest www = UnityWebRequestTexture.GetTexture(uri.AbsoluteUri, false);
        www.disposeDownloadHandlerOnDispose = true;

        var progress = www.SendWebRequest();

        // Polls every 0.1 seconds, reporting progress, until the request finishes or cancellation
        // is requested.
        while (progress.isDone == false && cancellationToken.IsCancellationRequested == false)
        {
            if (notifier != null)
            {
                notifier.Report(progress.progress);
            }

            yield return new WaitForSeconds(0.1f);
        }

        // Cancellation ends the coroutine without notifying the observer.
        if (cancellationToken.IsCancellationRequested)
        {
            yield break;
        }

        if (www.error != null)
        {
            Debug.LogFormat("#TAVO# Erro: {0}", www.error);

            observer.OnError(new WWWErrorException(www, "erro durante StartDownloadImageCoroutine"));
            yield return null;
        }

        else
        {

            byte[] fileData = www.downloadHandler.data;
            Texture2D texture = new Texture2D(2, 2);
            // The raw body bytes are decoded here, and the same bytes are the ones saved to disk
            // below.
            texture.LoadImage(fileData);
            www.downloadHandler.Dispose();
            www.Dispose();
            yield return null;

            info.texture = texture;

            string saveDir = PathUtil.Instance.GetDocumentFilePath(info.pathImage);

            CreateDir(saveDir);
            yield return null;
            // The method is static, so the write runs on the singleton instance; the file is
            // written with the default visibility argument.
            yield return Singleton<DownloaderManager>.Instance.StartCoroutine(WriteBytesToFileCo(saveDir, fileData));

            observer.OnNext(info);

            yield return null;

            observer.OnCompleted();

            fileData = null;
            texture = null;

            Resources.UnloadUnusedAssets();

            yield return null;

        }



    }

    /// <summary>
    /// Active request per video, which StopVideoDownload uses to abort the request and delete the
    /// partial file.
    /// </summary>
    private Dictionary<Video, UnityWebRequest> _downloadVideoRequests = new Dictionary<Video, UnityWebRequest>();

    /// <summary>
    /// Downloads one video straight to its file. A file already on disk counts as done. While
    /// downloading, the path is recorded as incomplete, and every exit path clears the request, the
    /// caches and the incomplete record. The error callback receives the request's error text, or
    /// null for a stall.
    /// </summary>
    public IEnumerator StartDownloadVideoCoroutine(Video videoToDownload, IObserver<VideoInfo> observer, CancellationToken cancellationToken, ScheduledNotifier<float> notifier = null, Action<string> error = null)
    {
        Uri uri = new Uri(videoToDownload.UrlVideo);

        var pathToSave = videoToDownload.VideoFullPath;

        Debug.LogFormat("#DOWNLOADER# Video path: {0}", pathToSave);

        VideoInfo info = new VideoInfo
        {
            isPlaying = false,
            video = videoToDownload
        };

        //==========> Use Case video is already in cache. Return.
        if (File.Exists(pathToSave))
        {
            uri = new Uri("file://" + pathToSave);

            Debug.LogFormat("#TAVO# Exist->loading: {0}", uri);

            // Even the already-cached case clears the cache entries, so IsDownloadingVideo becomes
            // false.
            RemoveVideoFromCache(videoToDownload);

            observer.OnNext(info);
            yield return null;
            observer.OnCompleted();
            yield break;
        }

        Debug.LogFormat("#DOWNLOADER# Start Download video: {0}", uri);

        // Recorded before the request starts, so a crash mid-download leaves the path stored for
        // deletion at the next Start.
        AddIncompleteVideo(videoToDownload);

        CreateDir(pathToSave);

        UnityWebRequest www = UnityWebRequest.Get(uri.AbsoluteUri);

        //==========>Write the download result straight to file instead of RAM
        www.downloadHandler = new DownloadHandlerFile(pathToSave);
        www.disposeDownloadHandlerOnDispose = true;
        var progress = www.SendWebRequest();

        // Dictionary.Add throws on a key that is already present, so a video can have only one
        // registered request at a time.
        _downloadVideoRequests.Add(videoToDownload, www);

        var actualProgress = 0f;
        var repeatedProgress = 0;
        // Each video coroutine has its own stall flag, so one download's stall does not end another.
        var lostConnection = false;

        while (progress.isDone == false && cancellationToken.IsCancellationRequested == false)
        {
            if (notifier != null)
            {
                notifier.Report(progress.progress);
            }

            // Stall check: progress unchanged for more than 100 polls ends the loop. Example: 101
            // equal readings at 0.1 s each is about 10 seconds. Because actualProgress starts at
            // 0, a request that never starts stalls the same way.
            if (Math.Abs(progress.progress - actualProgress) > 0.00)
            {
                actualProgress = progress.progress;
                repeatedProgress = 0;
            }
            else
            {
                repeatedProgress++;

                if (repeatedProgress > 100)
                {
                    lostConnection = true;
                    error?.Invoke(null);
                    break;
                }
            }

            yield return new WaitForSeconds(0.1f);
        }

        if (cancellationToken.IsCancellationRequested)
        {
            // The false argument leaves aborting and disposal to the lines below, while the
            // partial file is still deleted and the request unregistered.
            StopVideoDownload(videoToDownload, false);

            RemoveIncompleteVideo(videoToDownload);

            //==========> Release the download buffer. 
            www.downloadHandler.Dispose();
            www.Dispose();

            RemoveVideoFromCache(videoToDownload);

            yield break;
        }

        // After a stall with no request error, the request is aborted and its partial file deleted,
        // so the video can be downloaded again.
        if (www.isNetworkError || www.isHttpError || lostConnection)
        {
            // The lost-connection popup is shown both for request errors and for stalls.
            RemoveVideoFromCache(videoToDownload);
            Singleton<NotificationPanelController>.Instance.DisplayPopupError(L10N.Get("downloadLostConnection_message"), null);

            if (www.isNetworkError || www.isHttpError )
            {
                error?.Invoke(www.error);
                StopVideoDownload(videoToDownload, false);

                RemoveIncompleteVideo(videoToDownload);
                //==========> Release the download buffer. 
                www.downloadHandler.Dispose();
                www.Dispose();

               
            }
            else
            {
                StopVideoDownload(videoToDownload);

                RemoveIncompleteVideo(videoToDownload);
            }
            yield return null;
        }
        else
        {
            // The remaining error case: the request has error text but neither the network nor the
            // HTTP flag is set.
            if (www.error != null)
            {
                Debug.LogFormat("#TAVO# Erro: {0}", www.error);

                StopVideoDownload(videoToDownload, false);

                RemoveVideoFromCache(videoToDownload);

                RemoveIncompleteVideo(videoToDownload);

                error?.Invoke(www.error);
                //==========> Release the download buffer. 
                www.downloadHandler.Dispose();
                www.Dispose();
                yield return null;
            }
            else
            {
                // The path leaves the incomplete record before anything else, so the finished file
                // survives the next Start.
                RemoveIncompleteVideo(videoToDownload);
                _downloadVideoRequests.Remove(videoToDownload);
                //==========> Release the download buffer. 
                www.downloadHandler.Dispose();
                www.Dispose();
                Resources.UnloadUnusedAssets();
                yield return null;
                // Caches are cleared before OnNext, so subscribers already see the video as no
                // longer downloading.
                RemoveVideoFromCache(videoToDownload);
                observer.OnNext(info);

                yield return null;
                observer.OnCompleted();
                yield return null;
            }
        }
    }

    /// <summary>
    /// The same path added twice is stored twice; RemoveIncompleteVideo removes one occurrence per
    /// call.
    /// </summary>
    void AddIncompleteVideo(Video video)
    {
        _incompleteVideoDownloads.IncompleteVideoDownloads.Add(video.VideoFullPath);

        SaveIncompleteVideos();
    }

    void RemoveIncompleteVideo(Video video)
    {
        _incompleteVideoDownloads.IncompleteVideoDownloads.Remove(video.VideoFullPath);
        SaveIncompleteVideos();
    }

    /// <summary>
    /// The whole record is saved as JSON under one PlayerPrefs key after every change.
    /// </summary>
    void SaveIncompleteVideos()
    {
        var incompleteVideosJson = JsonUtility.ToJson(_incompleteVideoDownloads);
        PlayerPrefs.SetString("INCOMPLETE_VIDEOS_DOWNLOAD", incompleteVideosJson);
    }

    /// <summary>
    /// A missing or empty entry keeps the record created in Awake.
    /// </summary>
    void LoadIncompleteVideos()
    {
        var incompleteVideosJson = PlayerPrefs.GetString("INCOMPLETE_VIDEOS_DOWNLOAD", string.Empty);

        if (!string.IsNullOrEmpty(incompleteVideosJson))
        {
            _incompleteVideoDownloads = JsonUtility.FromJson<IncompleteData>(incompleteVideosJson);
        }
    }

    public void DeleteAllIncompleteVideos()
    {
        LoadIncompleteVideos();

        // Walks backwards so RemoveAt does not shift entries still to be visited. Each listed file
        // is deleted if present, and the emptied list is saved.
        for (var i = _incompleteVideoDownloads.IncompleteVideoDownloads.Count - 1; i > -1; i--)
        {
            var incompleteVideoToDelete = _incompleteVideoDownloads.IncompleteVideoDownloads[i];
            if (File.Exists(incompleteVideoToDelete))
            {
                File.Delete(incompleteVideoToDelete);
            }

            _incompleteVideoDownloads.IncompleteVideoDownloads.RemoveAt(i);
        }

        SaveIncompleteVideos();
    }

    /// <summary>
    /// Does nothing for a video with no registered request. Otherwise it optionally aborts and
    /// disposes the request, then deletes the video and unregisters the request.
    /// </summary>
    void StopVideoDownload(Video video, bool disposeRequest = true)
    {
        if (_downloadVideoRequests.ContainsKey(video))
        {
            if (disposeRequest)
            {
                var requestToStop = _downloadVideoRequests[video];

                requestToStop.Abort();

                requestToStop.downloadHandler.Dispose();
                requestToStop.Dispose();
            }
            
            video.DeleteVideo();
            _downloadVideoRequests.Remove(video);
        }
    }

    /// <summary>
    /// Clears both the observable and the notifier entries for the video; a video missing from
    /// either map only causes a log line.
    /// </summary>
    void RemoveVideoFromCache(Video videoToDownload)
    {
        if (downloadingVideoCache.ContainsKey(videoToDownload))
        {
            Debug.LogFormat("#RENZO# Removed {0} from Downloading Video Cache ", videoToDownload.UrlVideo);
            downloadingVideoCache.Remove(videoToDownload);
        }
        else
        {
            Debug.LogFormat("#RENZO# Downloading Video Cache does not contain {0}", videoToDownload.UrlVideo);
        }

        if (listScheduledNotifier.ContainsKey(videoToDownload))
        {
            Debug.LogFormat("#RENZO# Removed {0} from Scheduled Notifier Cache ", videoToDownload.UrlVideo);
            listScheduledNotifier.Remove(videoToDownload);
        }
        else
        {
            Debug.LogFormat("#RENZO# Scheduled Notifier Cache does not contain {0}", videoToDownload.UrlVideo);
        }
    }

    /// <summary>
    /// Downloads the video's thumbnail to its image path and attaches the video to the emitted
    /// info.
    /// </summary>
    public static IEnumerator StartDownloadCoroutineVideoImage(Video video, IObserver<VideoInfo> observer, CancellationToken cancellationToken, ScheduledNotifier<float> notifier = null)
    {
        return StartDownloadImageCoroutine(video.Thumbnail, video.PathImage, observer, cancellationToken, notifier,video);
    }


    /// <summary>
    /// Returns null when the video has no notifier, that is, when it is not downloading; otherwise
    /// the caller owns the subscription.
    /// </summary>
    public IDisposable ProgressVideoDownloadOf(Video video, Action<float> progress)
    {
        IDisposable subscription = null;

        if (listScheduledNotifier.ContainsKey(video))
        {
            var notifier = listScheduledNotifier[video];

            Debug.LogFormat("#DOWNLOADER-MANAGER# Found Notification of Video Download for URL: {0}", video.UrlVideo);

            subscription = notifier.Subscribe(progress);
        }

        return subscription;
    }

    public bool IsVideoDownloading(Video video)
    {
        // The notifier map and the observable map are filled together in
        // StartDownloadVideoObserver and emptied together in RemoveVideoFromCache, so this matches
        // IsDownloadingVideo.
        return listScheduledNotifier.ContainsKey(video);
    }

    public IObservable<VideoInfo> GetObservable(Video video)
    {
        IObservable<VideoInfo> observable = null;

        if (downloadingVideoCache.ContainsKey(video))
            observable = downloadingVideoCache[video];

        return observable;
    }

    /// <summary>
    /// Returns one observable per URL from the shared static map, under a lock; entries are never
    /// removed.
    /// </summary>
    public static IObservable<VideoInfo> StartDownloadImageObserver(string uriString, string keyImage, ScheduledNotifier<float> notifier = null)
    {
        IObservable<VideoInfo> result = null;

        lock (downloadingCache)
        {
            if (downloadingCache.ContainsKey(uriString))
            {
                result = downloadingCache[uriString];
            }
            else
            {
                result = Observable.FromCoroutine<VideoInfo>((observer, cancel) =>
                {
                    return DownloaderManager.StartDownloadImageCoroutine(uriString, keyImage, observer, cancel, notifier);
                });
                downloadingCache.Add(uriString, result);
            }
        }

        return result;
    }


    /// <summary>
    /// Starts or reuses a video download, allowing at most two entries in the cache. Beyond that it
    /// returns null and reports "Video Download Limit". For a new video it subscribes once itself,
    /// which starts the coroutine, then registers the observable and the notifier.
    /// </summary>
    public IObservable<VideoInfo> StartDownloadVideoObserver(Video videoToDownload, ScheduledNotifier<float> notifier, Action<string> onError, Action<VideoInfo> subscribe)
    {

        string uriString = videoToDownload.UrlVideo;

        IObservable<VideoInfo> result = null;

        // Example: with 0 or 1 entries the request proceeds; with 2 it is refused, even when the
        // video is one of those two.
        if (downloadingVideoCache == null || downloadingVideoCache.Count < 2)
        {
            if (downloadingVideoCache.ContainsKey(videoToDownload))
            {
                Debug.Log("#DOWNLOAD# This video is already being downloaded");

                result = downloadingVideoCache[videoToDownload];

            }
            else
            {
                result = Observable.FromCoroutine<VideoInfo>((observer, cancel) =>
                {
                    // lostConnectionListener is read when the coroutine starts and becomes its
                    // error callback.
                    return StartDownloadVideoCoroutine(videoToDownload, observer, cancel, notifier,lostConnectionListener);
                });

                if (!downloadingVideoSubscribeCache.ContainsKey(videoToDownload))
                {
                    downloadingVideoSubscribeCache.Add(videoToDownload, subscribe);
                }

                // The internal subscription raises OnDownloadVideoComplete and then runs the
                // stored callback once, removing it after use.
                result.Subscribe(videoInfo =>
                {
                    OnDownloadVideoComplete?.Invoke(videoInfo);

                    if (downloadingVideoSubscribeCache.ContainsKey(videoToDownload))
                    {
                        downloadingVideoSubscribeCache[videoToDownload]?.Invoke(videoInfo);
                        downloadingVideoSubscribeCache.Remove(videoToDownload);
                    }

                });

                downloadingVideoCache.Add(videoToDownload, result);

                Debug.LogFormat("#TAVO# uriVideo: {0} Not: {1}", uriString, notifier);

                listScheduledNotifier.Add(videoToDownload, notifier);
            }

            // Runs for both new and existing downloads, so the latest non-null callback replaces
            // any earlier one.
            SetSubscribeTo(videoToDownload, subscribe);
        }
        else
        {
            onError?.Invoke("Video Download Limit");
        }

        return result;
    }

    public void SetSubscribeTo(Video videoToDownload, Action<VideoInfo> subscribe)
    {
        // A null callback keeps the stored one.
        if (subscribe != null)
        {
            downloadingVideoSubscribeCache[videoToDownload] = subscribe;
        }
    }

    /// <summary>
    /// Starts the write without waiting and returns the resolved path at once, so the file may
    /// still be incomplete when the caller reads the result.
    /// </summary>
    public static string WriteBytesToFile(string pathFile, byte[] bytesDownloaded)
    {
        string saveDir = PathUtil.Instance.GetDocumentFilePath(pathFile);
        CreateDir(saveDir);
        Singleton<DownloaderManager>.Instance.StartCoroutine(WriteBytesToFileCo(saveDir, bytesDownloaded));
        return saveDir;
    }

    /// <summary>
    /// Deletes any existing file, creates a new one and writes the bytes in chunks of at most
    /// 1,073,741,824 bytes (2^30), pausing for frames around each step. Visibility is set at the
    /// start and at the end.
    /// </summary>
    public static IEnumerator WriteBytesToFileCo(string path, byte[] bytesDownloaded, bool toHide = true)
    {
        
        PathUtil.SetFileVisibility(path, false);
        yield return null;
        int length = bytesDownloaded.Length;

        if (File.Exists(path))
        {
            File.Delete(path);
        }

        FileStream file = File.Create(path, length);

        yield return null;

        int writed = 0;
        int buffer_size = 1073741824;
        // The loop also runs once when writed equals length, and the size check below ends it.
        // Example: for 10 bytes, the first pass writes 10, the second computes 0 and breaks. An
        // empty array creates an empty file.
        while (file.CanWrite && writed <= length)
        {
            yield return new WaitForEndOfFrame();

            int localBufferSize = Math.Min(buffer_size, length - writed);

            if (localBufferSize <= 0)
            {
                break;
            }

            file.Write(bytesDownloaded, writed, localBufferSize);
            writed += localBufferSize;

            yield return null;
        }

        file.Flush();
        yield return null;
        file.Close();
        yield return null;
        file.Dispose();
        yield return null;

        PathUtil.SetFileVisibility(path, false);

        yield return new WaitForEndOfFrame();
    }
    
    /// <summary>
    /// Treats the argument as a file path and creates its parent folder. It parses the path as a
    /// Uri, drops the last segment, joins the rest and unescapes it. Example: segments "/", "a/",
    /// "b/", "c.bin" give "/a/b/". A null, empty or whitespace argument only logs.
    /// </summary>
    public static void CreateDir(string dir)
    {
        if (dir == null || dir.Trim().Equals(string.Empty))
        {
            Debug.Log("#TAVO# dir empty");
        }
        else
        {
            Uri uri = new Uri(dir.Trim());

            dir = string.Join(string.Empty, uri.Segments.Take(uri.Segments.Length - 1).ToArray());

            dir = WWW.UnEscapeURL(dir);

            if (Directory.Exists(dir) == false)
            {
                Debug.LogFormat("#TAVO# Criando pasta:{0}", dir);
                Directory.CreateDirectory(dir);
            }
        }
    }

    /// <summary>
    /// Creates the root document folder if it is missing.
    /// </summary>
    public static void CreateDirDefault()
    {
        string dir = PathUtil.Instance.GetDocumentFolderPath();

        if (Directory.Exists(dir) == false)
        {
            Debug.LogFormat("#TAVO# Criando pasta:{0}", dir);
            Directory.CreateDirectory(dir);
        }
        else
        {
            Debug.LogFormat("#TAVO# Ja existe pasta:{0}", dir);
        }
    }

    /// <summary>
    /// Active video downloads by video. Its Count enforces the two-download limit in
    /// StartDownloadVideoObserver.
    /// </summary>
    private Dictionary<Video, IObservable<VideoInfo>> downloadingVideoCache = new Dictionary<Video, IObservable<VideoInfo>>();
    

    /// <summary>
    /// One-shot completion callbacks, run and removed by the internal subscription when the video
    /// is emitted.
    /// </summary>
    private Dictionary<Video, System.Action<VideoInfo>> downloadingVideoSubscribeCache = new Dictionary<Video, Action<VideoInfo>>();

    /// <summary>
    /// Static, so image downloads share one per-URL map.
    /// </summary>
    private static Dictionary<string, IObservable<VideoInfo>> downloadingCache = new Dictionary<string, IObservable<VideoInfo>>();

    private Dictionary<string, IObservable<Unit>> bundleDownloadingCache = new Dictionary<string, IObservable<Unit>>();

    /// <summary>
    /// Progress notifiers per video, read by ProgressVideoDownloadOf and IsVideoDownloading.
    /// </summary>
    private Dictionary<Video, ScheduledNotifier<float>> listScheduledNotifier = new Dictionary<Video, ScheduledNotifier<float>>();

    public bool IsDownloadingVideo(Video video)
    {
        return downloadingVideoCache.ContainsKey(video);
    }

    /// <summary>
    /// Raised for every emitted video, including one that was already on disk.
    /// </summary>
    public event Action<VideoInfo> OnDownloadVideoComplete;

    /// <summary>
    /// Error callback given to new video coroutines; a null argument means a stall rather than a
    /// request error.
    /// </summary>
    public System.Action<string> lostConnectionListener;

    /// <summary>
    /// Returns the live dictionary itself, so changes show through this property.
    /// </summary>
    public Dictionary<Video, IObservable<VideoInfo>> DowwnloadingVideoCache => downloadingVideoCache;

    /// <summary>
    /// Wrapper object for the incomplete paths, because JsonUtility serializes an object with
    /// fields rather than a bare list.
    /// </summary>
    [Serializable]
    private class IncompleteData
    {
        public List<string> IncompleteVideoDownloads;

        public IncompleteData()
        {
            IncompleteVideoDownloads = new List<string>();
        }
    }

    [SerializeField, HideInInspector]
    private IncompleteData _incompleteVideoDownloads;

  
}
