/*
 * Holds the app-wide session state: the video playlist, the cartoon catalogue, the saved user and
 * user settings, audio mixer snapshots, camera touch toggling, a sleep-timer coroutine and
 * promotion parameters. Awake loads the two mixers and their snapshots, then reads the user and
 * settings from PlayerPrefs, so they are ready before Start turns the sleep timer off and requests
 * promotion parameters. The nested PlaylistVideos and CartoonList classes read the settings and
 * cartoons back through Singleton<GameManagerSingleton>.Instance, so they depend on that instance
 * being set up. Most settings properties go through the UserSettings getter, which creates default
 * settings when none exist and otherwise runs CheckVideoFilters against the current cartoons on
 * every read. Settings are written to PlayerPrefs whenever the sleep-timer flag is assigned, and
 * the user is saved when the live instance is disabled.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using LansaTo;
using UnityEngine;
using UnityEngine.Audio;
using TouchScript.Layers;
using UnityEngine.SceneManagement;
using LansaTo.Core;
using LansaTo.Network;
using LansaTo.API;
using EvvaRo;
using System.IO;

#pragma warning disable 0114

/// <summary>
/// The nested classes reach this object through Singleton&lt;GameManagerSingleton&gt;.Instance
/// instead of holding a reference, so they read whatever state the current instance has.
/// </summary>
public class GameManagerSingleton : Singleton<GameManagerSingleton>
{
    /// <summary>
    /// Filled lazily from Camera.main by the three touch methods below and stays null while there
    /// is no main camera; once set, it is not looked up again.
    /// </summary>
    private CameraLayerBase cameraTouch;

    // UserSettings
    private UserSettings userSettings;

    private Profile profileToEdit;

    // Path to mixer
    string mixerPath = "Audio/Mixer/Master Mixer";
    /// <summary>
    /// Both paths are Resources paths loaded in Awake; if a load fails, Awake only logs it and the
    /// matching snapshot fields stay null.
    /// </summary>
    string sfxMixerPath = "Audio/Mixer/Sound Effects";

    // Autologin
    private string unauthToken;

    /// <summary>
    /// isPlayingLibrary is set to true by PlayVideoLibrary and is not reset anywhere in this class.
    /// </summary>
    public static bool isPlayingLibrary = false;
    public static bool isPlayingTutorial = false;

    private bool _looping;
    private int _currentVideoIndex;

    /// <summary>
    /// Replaced by a fresh instance in Awake, so anything stored here before Awake is lost.
    /// </summary>
    public CartoonList CartoonsList = new CartoonList();

    public int firstCabinId = 1000;

    #region Playlist

    /// <summary>
    /// Also replaced in Awake, like CartoonsList.
    /// </summary>
    public PlaylistVideos Playlist = new PlaylistVideos();
    /// <summary>
    /// Contém controle da playlist de videos que está sendo reproduzida na sessão.
    /// </summary>
    public class PlaylistVideos
    {
        /// <summary>
        /// Add writes to this field directly, while VideosClear swaps in a new list, so code
        /// holding the old list reference keeps the old contents.
        /// </summary>
        List<Video> videos = new List<Video>();

        /// <summary>
        /// Todos os vídeos da playlist.
        /// </summary>
        public List<Video> Videos { get { return videos; } set { videos = value; } }

        /// <summary>
        /// Next and Previous step through this list, not through Videos, and find their starting
        /// point with IndexOf(PlayingVideo).
        /// </summary>
        List<Video> currentVideos = new List<Video>();

        /// <summary>
        /// Lista com os últimos Videos reproduzidos.
        /// </summary>
        public List<Video> CurrentVideos { get { return currentVideos; } set { currentVideos = value; } }

        /// <summary>
        /// Builds a new list on every read, so each access queries the settings again;
        /// ExistingVideos reads it up to three times.
        /// </summary>
        public List<Video> FilteredVideos { get { return FilteredVideosImplementation(); } }

        List<Video> FilteredVideosImplementation()
        {
            // Goes through the UserSettings getter, which creates settings if none exist and
            // otherwise calls CheckVideoFilters before returning.
            var videoFilters = Singleton<GameManagerSingleton>.Instance.UserSettings.VideoFilters;

            // Keeps the videos whose CartoonId is not in the filter list, in their original order;
            // with filters {3} and videos of cartoons 1, 3, 3, only the cartoon-1 video remains.
            return Videos.Where(videoInfo => !videoFilters.Contains(videoInfo.CartoonId)).ToList();
        }


        public void VideosClear()
        {
            Videos = new List<Video>();
        }

        /// <summary>
        /// Video (Informação) sendo reproduzido.
        /// </summary>
        public Video PlayingVideo { get; set; }

        /// <summary>
        /// Lista de Vídeos reproduzível.
        /// </summary>
        /// <value>The existing videos.</value>
        public List<Video> ExistingVideos
        {
            get
            {
                var list = new List<Video>();

                // ToList never returns null, so in practice only the Count check matters here.
                if (FilteredVideos != null && FilteredVideos.Count > 0)
                {
                    var result = FilteredVideos.Where(v => v.VideoExists()).ToList();

                    list.AddRange(result);
                }

                return list;
            }
        }

        /// <summary>
        /// Reproduz o primeiro Video da lista.
        /// </summary>
        /// <param name="isToGoScene">Se vai ter transição de cena.</param>
        public void PlayFirst(bool isToGoScene = true)
        {
            // Plays the first video the filters show; with none shown, nothing plays.
            var first = Singleton<GameManagerSingleton>.Instance.Playlist.First();
            if (first != null)
                Play(first, isToGoScene);
        }

        /// <summary>
        /// Reproduz o Vídeo passado.
        /// </summary>
        /// <param name="video">Informação do Vídeo.</param>
        /// <param name="isToGoScene">Se vai ter transição de cena.</param>
        public void Play(Video video, bool isToGoScene = true)
        {
            Debug.LogFormat("Play: {0}", video);

            // Every filtered video gets its IsPlaying flag set: true for the one that Equals the
            // argument, false for the rest. The list is new, but the Video objects are shared, so
            // the flags stay on them. PlayingVideo changes only on a match, so passing null or a
            // filtered-out video clears every flag but leaves PlayingVideo as it was.
            FilteredVideos.ForEach(v =>
            {
                if (video != null && v.Equals(video))
                {
                    v.IsPlaying = true;
                    PlayingVideo = v;
                }
                else
                {
                    v.IsPlaying = false;
                }
            });

            // Navigation comes after the flags and PlayingVideo are updated, so the player scene
            // sees the new state.
            if (isToGoScene)
                Singleton<SceneNavigation>.Instance.GoToPlayerVideo();
        }

        /// <summary>
        /// Obtém o path do Vídeo atual.
        /// </summary>
        public string PlayingVideoPath()
        {
            if (PlayingVideo == null)
                return null;

            return PlayingVideo.VideoFullPath;
        }

        /// <summary>
        /// Obtém o próximo Vídeo.
        /// </summary>
        public Video Next()
        {
            Video result = null;

            if (PlayingVideo != null)
            {
                // IndexOf returns -1 when PlayingVideo is not in CurrentVideos, so the search then
                // starts from index 0.
                int posCurrent = CurrentVideos.IndexOf(PlayingVideo);
                Debug.LogFormat("#DUDA# posCurrent:{0}", posCurrent);

                // Skips entries that are missing on disk or still downloading, with no
                // wrap-around. With [A,B,C] and A playing, a downloading B is skipped and C is
                // returned; if C is missing too, the position reaches Count-1 and null is
                // returned.
                while (
                    result == null ||
                    (!result.VideoExists() || result.IsDownloading())
                )
                {
                    if (posCurrent < CurrentVideos.Count - 1)
                    {
                        Debug.Log("#Teo# Continue");

                        posCurrent = posCurrent + 1;
                        result = CurrentVideos[posCurrent];
                    }
                    else if (posCurrent == CurrentVideos.Count - 1)
                    {
                        Debug.Log("#DUDA# Sai loop infinito 1");
                        return null;
                    }
                    else
                    {
                        Debug.Log("#DUDA# Sai loop infinito 2");
                        return null;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Obtém o Vídeo anterior.
        /// </summary>
        public Video Previous()
        {
            Video result = null;

            if (PlayingVideo != null)
            {
                // With IndexOf -1, posCurrent-1 is -2, so null is returned straight away. With
                // [A,B,C] and C playing, a missing B is skipped and A is tried; if A fails too,
                // the index would go below 0 and null is returned.
                var posCurrent = CurrentVideos.IndexOf(PlayingVideo);
                while (
                    result == null ||
                    (!result.VideoExists() || result.IsDownloading())
                )
                {
                    if (posCurrent - 1 >= 0)
                        result = CurrentVideos[--posCurrent];
                    else
                    {
                        Debug.Log("#DUDA# Sai loop infinito");
                        return null;
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Obtém total de vídeos que realmente existem.
        /// </summary>
        /// <value>The count exists videos.</value>
        public int CountExistsVideos()
        {
            // Gives the same number as ExistingVideos.Count, since both apply VideoExists to the
            // filtered list.
            return FilteredVideos.FindAll(vi => vi.VideoExists()).Count;
        }

        /// <summary>
        /// Exclui todos os vídeos da lista
        /// </summary>
        public void DeleteAllVideos()
        {
            Debug.Log("#DUDA# DeleteAllVideos");
            // Works on the unfiltered Videos, so filtered-out videos are deleted as well; the
            // entries stay in the list and only DeleteVideo is called on each.
            Videos.ForEach(vi =>
            {
                vi.DeleteVideo();
            });
        }

        /// <summary>
        /// Exclui o vídeo que foi passado como parâmetro
        /// </summary>
        public void DeleteVideo(Video toDelete)
        {
            // Only the first match is deleted; when nothing matches, the null-conditional makes
            // the call do nothing.
            Videos.FirstOrDefault(v => v == toDelete)?.DeleteVideo();
        }

        /// <summary>
        /// Exclui o vídeo que foi passado como parâmetro de acordo com a Key
        /// </summary>
        public void DeleteVideo(string key)
        {
            // Matches on Key and deletes only the first such entry.
            Videos.FirstOrDefault(v => v.Key == key)?.DeleteVideo();
        }

        /// <summary>
        /// Exclui todos os vídeos que forem PPV na lista
        /// </summary>
        public void DeletePaidVideos()
        {
            Debug.Log("#DUDA# Delete paid Videos");
            // Like DeleteAllVideos, this covers the whole unfiltered list, but only entries
            // flagged IsPayPerView.
            Videos.ForEach(vi =>
            {
                if (vi.IsPayPerView)
                {
                    vi.DeleteVideo();
                }
            });
        }

        /// <summary>
        /// Adiciona um Vídeo a playlist.
        /// </summary>
        /// <param name="info">Informação do Vídeo</param>
        public void Add(Video info)
        {
            // Adds without a duplicate check, so the same video can appear twice.
            if (this.videos != null)
                this.videos.Add(info);
        }

        /// <summary>
        /// Obtém o primeiro Vídeo filtrado.
        /// </summary>
        public Video First()
        {
            // Returns null when every video is filtered out or the list is empty.
            return FilteredVideos.FirstOrDefault();
        }
    }

    #endregion

    #region Video List UI

    /// <summary>
    /// Contêm dados da lista de Stories usados no VideoListView.
    /// </summary>
    public class CartoonList
    {
        /// <summary>
        /// Pesistência de dados
        /// </summary>
        public int CurrentSeasonID { get; set; }

        /// <summary>
        /// Pesistência de dados
        /// </summary>
        public int CurrentCartoonID { get; set; }

        /// <summary>
        /// Obtém o Cartoon atual na exibição do VideoListView.
        /// </summary>
        /// <value>The current cartoon.</value>
        public Cartoon CurrentCartoon
        {
            get
            {
                // Looks up the singleton's CartoonsList by its CurrentCartoonID; an ID of -1 gives
                // null.
                return Singleton<GameManagerSingleton>.Instance.CartoonsList.FindCartoonByID(Singleton<GameManagerSingleton>.Instance.CartoonsList.CurrentCartoonID);
            }
        }

        /// <summary>
        /// Obtém o Season atual na exibição do VideoListView.
        /// </summary>
        public Season CurrentSeason
        {
            get
            {
                // Calls FindSeasonByID with the default cartoonId -1, so the season is searched
                // inside CurrentCartoon.
                return Singleton<GameManagerSingleton>.Instance.CartoonsList.FindSeasonByID(Singleton<GameManagerSingleton>.Instance.CartoonsList.CurrentSeasonID);
            }
        }

        /// <summary>
        /// Recarregar todos os dados da lista.
        /// </summary>
        public void Reload()
        {
            // Cartoons is cleared before the load result is checked, so a null load leaves the
            // list empty, not stale.
            Content contentValues = DataJsonUtil.LoadGameData();

            Cartoons.Clear();

            if (contentValues != null)
            {
                // Copies into the existing list instead of assigning a new one, so references to
                // Cartoons held elsewhere see the reloaded data.
                foreach (var newCartoon in contentValues.Cartoons.ToList())
                {
                    Cartoons.Add(newCartoon);
                }
            }
        }

        public Cartoon FindCartoonByID(int id)
        {

            // -1 is the "no cartoon" value and returns null; any other ID that is not found also
            // gives null through Find.
            if (id != -1)
            {
                return Singleton<GameManagerSingleton>.Instance.CartoonsList.Cartoons.Find(ca => ca.Id == id);
            }
            return null;
        }

        /// <summary>
        /// Localiza os dados de uma temporada dentro de outro cartoon ou dentro do currentCartoon.
        /// </summary>
        public Season FindSeasonByID(int seasonId, int cartoonId = -1)
        {
            // seasonId -1 returns null. With an explicit cartoonId the season comes from that
            // cartoon, otherwise from CurrentCartoon. The cartoon must exist, because Seasons is
            // read directly from the lookup result.
            if (seasonId != -1)
            {
                if (cartoonId != -1)
                {
                    return Singleton<GameManagerSingleton>.Instance.CartoonsList.FindCartoonByID(cartoonId).Seasons.FirstOrDefault(season => season.Id == seasonId);
                }
                else
                {
                    return Singleton<GameManagerSingleton>.Instance.CartoonsList.CurrentCartoon.Seasons.FirstOrDefault(season => season.Id == seasonId);
                }
            }

            return null;
        }

        /// <summary>
        /// Mantém os cartoons e os videos associados
        /// </summary>
        public List<Cartoon> Cartoons { get; set; } = new List<Cartoon>();
    }

    #endregion

    /// <summary>
    /// Set in Awake from SystemInfo.deviceUniqueIdentifier, or an empty string when the platform
    /// reports "n/a".
    /// </summary>
    public string DeviceId 
    {
        get 
        { 
            return deviceId; 
        }
    }

    public bool Looping
    {
        get
        {
            return _looping;
        }
        set
        {
            _looping = value;
            // Every assignment is logged, even when the value does not change.
            Debug.Log("#Teo# Looping ? " + _looping.ToString());
        }
    }

    public int CurrentVideoIndex
    {
        get
        {
            return _currentVideoIndex;
        }
        set
        {
            _currentVideoIndex = value;
        }
    }

    protected override void Awake()
    {
        base.Awake();

        Input.multiTouchEnabled = true;

        // UpdateAudio and ToggleSnapshot call TransitionTo on the snapshot fields without null
        // checks, so they rely on these loads succeeding.
        mixer = Resources.Load<AudioMixer>(mixerPath);

        Playlist = new PlaylistVideos();
        CartoonsList = new CartoonList();

        // Unity returns "n/a" on platforms with no unique identifier; that value is turned into an
        // empty string here.
        deviceId = "n/a" != SystemInfo.deviceUniqueIdentifier ? SystemInfo.deviceUniqueIdentifier : string.Empty;

        if (mixer != null)
        {
            bgmEnabled = mixer.FindSnapshot("EnabledBGM");
            bgmDisabled = mixer.FindSnapshot("DisabledBGM");
            tutorialSnapshot = mixer.FindSnapshot("Tutorial");
            lowVolume = mixer.FindSnapshot("LowVolume");
        }
        else
        {
            Debug.Log("#RAFAEL# MasterMixer is not located at Resources/Audio");
        }

        AudioMixer sfxMixer = Resources.Load<AudioMixer>(sfxMixerPath);

        if (sfxMixer != null)
        {
            sfxEnabled = sfxMixer.FindSnapshot("EnabledSFX");
            sfxDisabled = sfxMixer.FindSnapshot("DisabledSFX");
        }
        else
        {
            Debug.Log("#RAFAEL# Sound Effects Mixer is not located at Resources/Audio");
        }

        // Loads the saved user and settings during Awake so they are available before any Start runs.
        UserLoadFromData();
        // userSettings is assigned directly, which skips the setter's date comparison. It may be
        // null when no settings are saved, and the UserSettings getter then creates defaults on
        // first read.
        userSettings = PlayerPrefsUserSettings;
    }

    private void Start()
    {
        // The setter saves settings and calls CancelSleepTimer, so every launch writes SleepMode
        // false to PlayerPrefs before any timer can start.
        IsSleepTimerEnabled = false;
        // Starts with built-in defaults and keeps asking the server until a request succeeds.
        LoadPromotionParameters();
    }

    private void OnDisable()
    {
        // Only the live instance saves, so a duplicate being torn down cannot overwrite the stored
        // user.
        if (this == Singleton<GameManagerSingleton>.Instance)
        {
            if (Singleton<GameManagerSingleton>.Instance.User != null)
                Singleton<GameManagerSingleton>.Instance.SavePlayerPrefsUserForm(Singleton<GameManagerSingleton>.Instance.User);

            // Read only for the getter's side effects (creating settings or running
            // CheckVideoFilters); nothing is saved here.
            _ = Singleton<GameManagerSingleton>.Instance.UserSettings;
        }
    }

    protected override void ConfigureClass()
    {
    }

    /// <summary>
    /// The three touch methods share the same lazy lookup; when no CameraLayerBase is found, they
    /// do nothing.
    /// </summary>
    public void ToggleCamera()
    {
        if (cameraTouch == null && Camera.main != null)
            cameraTouch = Camera.main.GetComponent<CameraLayerBase>();

        if (cameraTouch != null)
            cameraTouch.enabled = !cameraTouch.enabled;
    }

    public void EnableCameraTouch()
    {
        if (cameraTouch == null && Camera.main != null)
            cameraTouch = Camera.main.GetComponent<CameraLayerBase>();

        if (cameraTouch != null)
            cameraTouch.enabled = true;
    }

    public void DisableCameraTouch()
    {
        if (cameraTouch == null && Camera.main != null)
            cameraTouch = Camera.main.GetComponent<CameraLayerBase>();

        if (cameraTouch != null)
            cameraTouch.enabled = false;
    }

    public string UnauthToken
    {
        get
        {
            return unauthToken;
        }
        set
        {
            unauthToken = value;
        }
    }

    public Profile ProfileToEdit
    {
        get
        {
            return profileToEdit;
        }
        set
        {
            profileToEdit = value;
        }
    }

    public UserForm User { get; set; }

    /// <summary>
    /// A missing key, an empty string, a null parse result or a form that is not IsComplete all
    /// leave User null, so later code only sees a complete user or none.
    /// </summary>
    private void UserLoadFromData()
    {
        if (PlayerPrefs.HasKey(LansaTo.API.APIConfig.USER_KEY))
        {
            string prefsUser = PlayerPrefs.GetString(LansaTo.API.APIConfig.USER_KEY);

            if (string.IsNullOrEmpty(prefsUser))
            {
                User = null;
                return;
            }

            User = UserForm.FromJson(prefsUser);

            if (User != null && User.IsComplete)
            {
                if (APIConfig.IS_DEBUG)
                    Debug.LogFormat("#RAFAEL# User {0} was loaded from PlayerPrefs!", User);
            }
            else
            {
                if (APIConfig.IS_DEBUG)
                    Debug.LogFormat("#RAFAEL# User {0} was incomplete at PlayerPrefs, and could not load!", User);

                User = null;
            }
        }
        else
        {
            if (APIConfig.IS_DEBUG)
                Debug.LogFormat("#RAFAEL# There's no user at PlayerPrefs");

            User = null;
        }
    }


    
    public void CheckDevicesList()
    {
        // Needs a non-null User, because Email is read before the call. On success, if no device
        // in the server list has this device's id, the user is logged out locally: User is
        // cleared, pay-per-view videos are deleted, and the prefs are saved. The error callback is
        // null.
        Singleton<WebServices>.Instance.GetDeviceList(User.Email,
            (devicesResponse) =>
            {
                // Compares against the WebServices device id, not the deviceId field of this
                // class.
                var deviceId = Singleton<WebServices>.Instance.GetDevideId();

                var devicesCount = devicesResponse.Devices.Where(d => d.DeviceId == deviceId).Count();

                if (devicesCount <= 0)
                {
                    User = null;

                    Playlist.DeletePaidVideos();

                    // No form is passed, so the method falls back to User, which was just set to
                    // null, and that null user is what gets serialized.
                    SavePlayerPrefsUserForm();
                }
            },
            null);
    }

    /// <summary>
    /// A null argument falls back to the current User. The saved form then becomes User, so saving
    /// a form also makes it the current user. PlayerPrefs.Save writes the change to disk right
    /// away.
    /// </summary>
    public void SavePlayerPrefsUserForm (UserForm _form = null)
    {
        if (APIConfig.IS_DEBUG)
            Debug.LogWarning("#RAFAEL# SavePlayerPrefsUserForm is a temp method! Please change this to local database when possible!");

        if (_form == null)
            _form = Singleton<GameManagerSingleton>.Instance.User;

        string jsonStr = UserForm.ToJson(_form);

        PlayerPrefs.SetString(LansaTo.API.APIConfig.USER_KEY, jsonStr);
        PlayerPrefs.Save();

        if (APIConfig.IS_DEBUG)
            Debug.LogFormat("#RAFAEL# User {0} saved to PlayerPrefs!", _form);

        User = _form;
    }

    /// <summary>
    /// Each read parses a new object from PlayerPrefs, or returns null when the key is missing; the
    /// cached userSettings is not touched.
    /// </summary>
    public UserSettings PlayerPrefsUserSettings
    {
        get
        {
            if (APIConfig.IS_DEBUG)
                Debug.LogWarning("#RAFAEL# PlayerPrefsUserSettings is a temp method! Please change this to local database when possible!");

            if (PlayerPrefs.HasKey(LansaTo.API.APIConfig.USER_PREFS))
            {
                UserSettings prefs = UserSettings.FromJson(PlayerPrefs.GetString(LansaTo.API.APIConfig.USER_PREFS));

                if (APIConfig.IS_DEBUG)
                    Debug.LogFormat("#RAFAEL# Settings {0} was loaded from PlayerPrefs!", prefs);

                return prefs;
            }
            else
            {
                if (APIConfig.IS_DEBUG)
                    Debug.LogFormat("#RAFAEL# There's no settings at PlayerPrefs");

                return null;
            }
        }
    }

    public void SavePlayerPrefsUserSettings(UserSettings _settings = null)
    {
        if (APIConfig.IS_DEBUG)
            Debug.LogWarning("#RAFAEL# SavePlayerPrefsUserSettings is a temp method! Please change this to local database when possible!");

        // The fallback uses the field, not the getter, so settings must already exist here:
        // LastUpdate is set on the result without a null check.
        if (_settings == null)
            _settings = Singleton<GameManagerSingleton>.Instance.userSettings;

        // Stamps the save time before serializing, so the stored JSON carries when it was written.
        _settings.LastUpdate = DateTime.Now;

        string jsonStr = UserSettings.ToJson(_settings);

        PlayerPrefs.SetString(LansaTo.API.APIConfig.USER_PREFS, jsonStr);
        PlayerPrefs.Save();

        if (APIConfig.IS_DEBUG)
            Debug.LogFormat("#RAFAEL# Settings {0} saved to PlayerPrefs!", _settings);
    }


    /// <summary>
    /// Paramêtro de configuração para exibição do controlador de shuffle.
    /// </summary>
    public static string PARAM_AUTO_REPETION = "PARAM_AUTO_REPETION";
    /// <summary>
    /// Paramêtro de configuração do estado do Modo Baby.
    /// </summary>
    public static string PARAM_BABY = "PARAM_BABY";
    /// <summary>
    /// Paramêtro de configuração se pode usar dados moveis de conexão.
    /// </summary>
    public static string PARAM_USE_MOBILE_DATA = "PARAM_USE_MOBILE_DATA";
    /// <summary>
    /// Paramêtro de configuração se pode tocar o BGM do jogo.
    /// </summary>
    public static string PARAM_BGM_ISENABLED = "PARAM_BGM_ISENABLED";
    /// <summary>
    /// Paramêtro de configuração se pode tocar os SFX do jogo.
    /// </summary>
    public static string PARAM_SFX_ISENABLED = "PARAM_SFX_ISENABLED";
    /// <summary>
    /// Paramêtro de configuração se pode o Tutorial está habilitado.
    /// </summary>
    public static string PARAM_TUTORIAL_ENABLED = "PARAM_TUTORIAL_ENABLED";

    //--------------------------------------------------------
    // Background music
    AudioMixer mixer;
    AudioMixerSnapshot bgmEnabled;
    AudioMixerSnapshot bgmDisabled;

    // Sound effects
    AudioMixerSnapshot sfxEnabled;
    AudioMixerSnapshot sfxDisabled;

    

    AudioMixerSnapshot lowVolume;

    AudioMixerSnapshot tutorialSnapshot;

    private string deviceId;

    /// <summary>
    /// This and the other settings-backed flags only change the in-memory settings; they are not
    /// saved, and the mixers change only when UpdateAudio is called.
    /// </summary>
    public bool IsEnabledBGM
    {
        get
        {
            return UserSettings.AllowedBGM;
        }
        set
        {
            UserSettings.AllowedBGM = value;
        }
    }

    public bool IsEnabledSFX
    {
        get
        {
            return UserSettings.AllowedSFX;
        }
        set
        {
            UserSettings.AllowedSFX = value;
        }
    }

    public AudioMixer MasterMixer
    {
        get { return mixer; }
    }

    /// <summary>
    /// Only "LowVolume" and "Tutorial" are recognized, and any other name is ignored. Nothing here
    /// reverses the change; a later UpdateAudio moves the master mixer back to a BGM snapshot.
    /// </summary>
    public void ToggleSnapshot(string snapshot)
    {
        if (snapshot == "LowVolume")
            lowVolume.TransitionTo(.1f);
        else if (snapshot == "Tutorial")
            tutorialSnapshot.TransitionTo(.1f);
    }

    /// <summary>
    /// Each mixer moves to its enabled or disabled snapshot over 0.1 seconds, based on the current
    /// settings.
    /// </summary>
    public void UpdateAudio()
    {
        // Music
        if (Singleton<GameManagerSingleton>.Instance.IsEnabledBGM)
        {
            bgmEnabled.TransitionTo(.1f);
        }
        else
        {
            bgmDisabled.TransitionTo(.1f);
        }

        // SFX
        if (Singleton<GameManagerSingleton>.Instance.IsEnabledSFX)
        {
            sfxEnabled.TransitionTo(.1f);
        }
        else
        {
            sfxDisabled.TransitionTo(.1f);
        }
    }

    public bool IsEnabledBabyMode
    {
        get
        {
            return UserSettings.BabyMode;
        }
        set
        {
            UserSettings.BabyMode = value;
        }
    }

    public bool IsEnabledMobileData
    {
        get
        {
            return UserSettings.AllowedMobileData;
        }
        set
        {
            UserSettings.AllowedMobileData = value;
        }
    }

    public string LastLoadedScene
    {
        // Defaults to "Main" when the key was never set; the setter does not call
        // PlayerPrefs.Save.
        get { return PlayerPrefs.GetString(PARAM_LAST_LOADED_SCENE, "Main"); }
        set { PlayerPrefs.SetString(PARAM_LAST_LOADED_SCENE, value); }
    }

    public static string PARAM_LAST_LOADED_SCENE = "LastLoadedScene";

    public bool IsTutorialEnabled
    {
        get
        {
            return UserSettings.Tutorial;
        }
        set
        {
            UserSettings.Tutorial = value;
        }
    }

    /// <summary>
    /// Indica se o Sleep Timer foi iniciado.
    /// </summary>
    public bool IsSleepTimerEnabled
    {
        // Reads SleepMode from the settings, so it shows the stored flag, not whether a coroutine
        // is actually running.
        get
        {
            return UserSettings.SleepMode;
        }
        set
        {
            UserSettings.SleepMode = value;

            // Saves on every assignment. Setting false also stops any running countdown, which is
            // how EndTimer and Start shut the timer down.
            SavePlayerPrefsUserSettings();

            if (!value)
                CancelSleepTimer();
        }
    }

    // SleepTimer
    /// <summary>
    /// Tempo usado para exibir na UI do slider.
    /// </summary>
    public float SleepTimerTime
    {
        get
        {
            // The setter stores minutes times 60 and the getter returns that stored value, so
            // writing 15 reads back as 900 seconds.
            return PlayerPrefs.GetFloat("PREFS_SLEEPTIMER_TIME", 0);
        }
        set
        {
            // Converte para segundos para usar no Timer.
            PlayerPrefs.SetFloat("PREFS_SLEEPTIMER_TIME", value * 60);
        }
    }

    /// <summary>
    /// Tempo usado para decrementar o tempo.
    /// </summary>
    private float _sleepTimer = 0;

    /// <summary>
    /// Referência do Coroutine para parar a contagem.
    /// </summary>
    Coroutine _sleepCoroutine;

    /// <summary>
    /// Raised once by EndTimer when the countdown reaches zero, before the timer flag is cleared.
    /// </summary>
    public event Action OnSleepTimerEnd;

    /// <summary>
    /// Runs from inside the coroutine as its last step; clearing IsSleepTimerEnabled then saves
    /// settings and calls CancelSleepTimer on that coroutine.
    /// </summary>
    public void EndTimer()
    {
        if (OnSleepTimerEnd != null)
            OnSleepTimerEnd();

        IsSleepTimerEnabled = false;
    }


    public void ResetAllTutorials()
    {
        // Removes only the keys that exist; PlayerPrefs.Save is not called here.
        foreach (var pref in Constants.ListPrefsTutorial())
        {
            if (PlayerPrefs.HasKey(pref))
            {
                PlayerPrefs.DeleteKey(pref);
            }
        }
    }

    public bool HasLogin
    {
        get
        {
            // A missing key counts as true, so HasLogin is true until something stores 0.
            return PlayerPrefs.GetInt("HasLogin", 1) == 1;
        }
        set
        {
            PlayerPrefs.SetInt("HasLogin", value? 1 : 0);
        }
    }

    /// <summary>
    /// Every settings-backed property goes through here, so each read runs CheckVideoFilters. The
    /// read that first creates default settings skips that check.
    /// </summary>
    public UserSettings UserSettings
    {
        get
        {
            if (userSettings == null)
            {
                userSettings = new UserSettings();
            }
            else if (CartoonsList != null)
            {
                userSettings.CheckVideoFilters(CartoonsList.Cartoons);
            }

            return userSettings;
        }
        set
        {
            // Keeps the current settings when CompareDates returns a positive result; when no
            // settings exist yet, any value is accepted, including null, and the getter then
            // recreates defaults.
            if (userSettings != null && userSettings.CompareDates(value) > 0)
            {
                return;
            }

            userSettings = value;
        }
    }

    /// <summary>
    /// Deleta os vídeos baixados
    /// </summary>
    public void DeleteAllVideos(bool isReloadAllPlayList = false)
    {
        Debug.Log("#DUDA# static DeleteAllVideos");

        // When reloading, the deletion and the erased-content popup run only in LoadContent's
        // success callback; the error callback is null.
        if (isReloadAllPlayList)
        {
            ContentLoader.LoadContent(() =>
            {
                Debug.Log("#DUDA# LoadFromDisk static DeleteAllVideos");
                Singleton<GameManagerSingleton>.Instance.Playlist.DeleteAllVideos();
                Singleton<NotificationPanelController>.Instance.DisplayPopupError(L10N.Get("erasedContent_message"), null);
            }, null);

        }

        else
        {
            Singleton<GameManagerSingleton>.Instance.Playlist.DeleteAllVideos();
        }
    }

    /// <summary>
    /// Deleta o vídeo passado, caso ele ainda exista no disco
    /// </summary>
    public void DeleteVideo(Video toDelete, bool isReloadAllPlayList = false)
    {
        // Same reload-then-delete pattern as DeleteAllVideos, acting only on the first matching
        // video.
        if (isReloadAllPlayList)
        {
            ContentLoader.LoadContent(() =>
            {
                Debug.Log("#DUDA# LoadFromDisk static DeleteVideo");
                Singleton<GameManagerSingleton>.Instance.Playlist.DeleteVideo(toDelete);
                Singleton<NotificationPanelController>.Instance.DisplayPopupError(L10N.Get("erasedContent_message"), null);
            }, null);

        }
        else
            Singleton<GameManagerSingleton>.Instance.Playlist.DeleteVideo(toDelete);
    }

    /// <summary>
    /// Deleta o vídeo que possuir a key passada, caso ele ainda exista no disco
    /// </summary>
    public void DeleteVideo(string key, bool isReloadAllPlayList = false)
    {
        // Same pattern again, matching on Key.
        if (isReloadAllPlayList)
        {
            ContentLoader.LoadContent(() =>
            {
                Debug.Log("#DUDA# LoadFromDisk static DeleteVideo");
                Singleton<GameManagerSingleton>.Instance.Playlist.DeleteVideo(key);
                Singleton<NotificationPanelController>.Instance.DisplayPopupError(L10N.Get("erasedContent_message"), null);
            }, null);
        }
        else
            Singleton<GameManagerSingleton>.Instance.Playlist.DeleteVideo(key);
    }

    /// <summary>
    /// Inicia o contador de Sleep Timer
    /// </summary>
    /// <param name="time">Tempo em minutos.</param>
    public void StartSleepTimer(float time)
    {
        // Order matters. The flag is saved first, SleepTimerTime stores minutes as seconds, and
        // _sleepTimer reads them back, so time 10 gives a 600-second countdown. The old coroutine
        // is stopped before the new one starts, so restarting never leaves two countdowns running.
        IsSleepTimerEnabled = true;

        SleepTimerTime = time;
        _sleepTimer = SleepTimerTime;

        CancelSleepTimer();
        _sleepCoroutine = StartCoroutine(UpdateSleepTimer());

        Debug.Log("#RAFAEL# Starting sleep timer");
    }

    /// <summary>
    /// Cancela a contagem de SleepTimer
    /// </summary>
    public void CancelSleepTimer()
    {
        // _sleepCoroutine keeps its reference after stopping, so later calls pass the same handle
        // again.
        if (_sleepCoroutine != null)
            StopCoroutine(_sleepCoroutine);
    }

    /// <summary>
    /// Coroutine que faz contagem de SleepTimer.
    /// </summary>
    private IEnumerator UpdateSleepTimer()
    {
        // unscaledDeltaTime keeps the countdown going while Time.timeScale is 0, and yield return
        // 0 waits one frame per step.
        while (_sleepTimer > 0)
        {
            _sleepTimer -= Time.unscaledDeltaTime;
            yield return 0;
        }

        EndTimer();
    }

    #region Promotion

    /// <summary>
    /// Parâmetros de promoção de novos vídeos.
    /// </summary>
    public PromotionParameters PromotionParameters { get; private set; }

    /// <summary>
    /// Inicializa os parâmetros de promoção. Coloca valores defalts antes de carregar do servidor.
    /// </summary>
    public void LoadPromotionParameters()
    {
        // Defaults are set on every attempt, so callers always see a value even while the request
        // is pending or failing.
        PromotionParameters = new PromotionParameters()
        {
            ShowPromotionDelay = 0.7f,
            ChanceToShowPromotion = 85,
            RandomVideos = false
        };
        
        Singleton<WebServices>.Instance.GetPromotionParameters(
            (parameters) => { PromotionParameters = parameters; }, 
            (error) => { Invoke("LoadPromotionParameters", 5f); });
    }

    #endregion

    public void PlayVideoLibrary()
    { 

        var amountOfExistVideos = Singleton<GameManagerSingleton>.Instance.Playlist.CountExistsVideos();

        // Returns without feedback when no filtered video exists on disk.
        if (amountOfExistVideos < 1) return;

        // Set before the download check, so the flag stays true even when the popup below is shown
        // and nothing plays.
        isPlayingLibrary = true;

        // Picks the first filtered, existing video that is not downloading; if all of them are
        // still downloading, the popup message is shown.
        Video video = Singleton<GameManagerSingleton>.Instance.Playlist.ExistingVideos.FirstOrDefault(v => v.IsDownloading() == false);

        if (video == null)
        {
            Singleton<NotificationPanelController>.Instance.DisplayPopupError("Espere terminar o download do vídeo", null);
            return;
        }
        
        // Uses the default isToGoScene, so playback always moves to the player scene.
        Singleton<GameManagerSingleton>.Instance.Playlist.Play(video);
    }
}
