// Video library helpers: the app booted to its content, and the screens of "Main", "Videos", "VideosLibrary" and
// "VideoPlayer" built in code as the scenes hold them.
using System;
using System.Collections.Generic;
using System.Linq;
using EvvaRo;
using LansaTo.Core;
using LansaTo.Example;
using LansaTo.UnityVideoPlayer;
using TMPro;
using TouchScript.Gestures;
using UniRx;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Video;
using Xunit;

namespace LansaTo.Tests
{
    static class VideoScreens
    {

        /// <summary>Boots to "Loading" with the content and bundles saved, adds the offer's plan and the analytics the app's
        /// persistent scenes hold, then fills the playlist as the loading screen does.</summary>
        public static void BootToContent()
        {
            Boot.InstallPackage();
            Boot.RegisterScenes();
            SceneManager.Register("Main", () => { Boot.BuildCamera(); Node("Library", null, typeof(Image), typeof(Button), typeof(ButtonVideoLibrary)); });
            SceneManager.Register("Videos", () => BuildVideos(false));
            SceneManager.Register("VideosLibrary", () => BuildVideos(true));
            SceneManager.Register("VideoPlayer", BuildPlayer);
            Assert.Equal(0, Boot.Run(20000));
            Node("AnalyticsManager", null, typeof(AnalyticsManager));
            TestApp.RunUntil(() => ContentPatcher.Instance.IsReady);
            ContentLoader.LoadContent();
            TestApp.RunUntil(() => GameManagerSingleton.Instance.PromotionParameters.RandomVideos);
        }

        /// <summary>Navigates; the random promotion of the videos screen shows always or never.</summary>
        public static void Open(Action navigate, string scene, bool promotion = false)
        {
            GameManagerSingleton.Instance.PromotionParameters.ChanceToShowPromotion = promotion ? 100 : -1;
            TestApp.RunUntil(() => { navigate(); return TestApp.ActiveScene == scene; });
            EngineHost.Run(5);
        }

        public static Video Video(int id) => GameManagerSingleton.Instance.Playlist.Videos.First(v => v.Id == id);

        /// <summary>Downloads through the downloader as a thumbnail does, and waits for the file.</summary>
        public static void Download(params int[] ids)
        {
            foreach (var id in ids)
            {
                DownloaderManager.Instance.StartDownloadVideoObserver(Video(id), new ScheduledNotifier<float>(), null, null);
                TestApp.RunUntil(() => !Video(id).IsDownloading());
            }
        }

        /// <summary>A tap as the event system sends it: down, up, click.</summary>
        public static void Tap(GameObject target)
        {
            var data = new PointerEventData(EventSystem.current);
            ExecuteEvents.Execute(target, data, ExecuteEvents.pointerDownHandler);
            ExecuteEvents.Execute(target, data, ExecuteEvents.pointerUpHandler);
            ExecuteEvents.Execute(target, data, ExecuteEvents.pointerClickHandler);
        }

        public static T Find<T>(Func<T, bool> match) where T : UnityEngine.Object => UnityEngine.Object.FindObjectsOfType<T>(true).First(match);

        public static GameObject Obj(string name) => Find<Transform>(t => t.name == name).gameObject;

        public static VideoThumbnailHandler Tile(int id) => Find<VideoThumbnailHandler>(t => t.Video != null && t.Video.Id == id && t.gameObject.activeSelf);

        public static ControlStateButtons.StateVideo State(int id) => Tile(id).GetComponentInChildren<ControlStateButtons>(true).CurrentState;

        public static string Popup => Obj("PopUpErrorPanel").GetComponentInChildren<TextMeshProUGUI>(true).text;

        static GameObject Node(string name, Transform parent, params Type[] components)
        {
            var go = new GameObject(name, components);
            if (parent != null) go.transform.SetParent(parent, false);
            return go;
        }

        static Image Img(string name, Transform parent, bool active = true)
        {
            var go = Node(name, parent, typeof(RectTransform), typeof(Image));
            go.SetActive(active);
            return go.GetComponent<Image>();
        }

        static GameObject LoadingIcon(Transform parent) => Node("Loading", parent, typeof(Animator));

        /// <summary>A scroll of four columns of two thumbnails each, made by <paramref name="thumbnail"/>.</summary>
        static T Scroll<T>(string name, Action<Transform> thumbnail) where T : ThumbnailInfiniteScroll
        {
            var scroll = Node(name, null, typeof(RectTransform), typeof(ScrollRect));
            var content = Node("Content", scroll.transform, typeof(RectTransform)).GetComponent<RectTransform>();
            scroll.GetComponent<ScrollRect>().content = content;
            for (int i = 0; i < 4; i++)
            {
                var column = Node("Column" + i, content, typeof(RectTransform), typeof(ThumbnailColumn));
                column.GetComponent<RectTransform>().anchoredPosition = new Vector2(200 * i, 0);
                thumbnail(column.transform);
                thumbnail(column.transform);
            }
            return scroll.AddComponent<T>();
        }

        static void SeasonTile(Transform column)
        {
            var tile = Node("Season", column, typeof(RectTransform), typeof(Image), typeof(Button), typeof(SeasonThumbnailHandler));
            tile.GetComponent<SeasonThumbnailHandler>().Set("imageThumb", Img("Thumb", tile.transform)).Set("loadingIcon", LoadingIcon(tile.transform));
        }

        static void VideoTile(Transform column, bool library)
        {
            var tile = Node("Video", column, typeof(RectTransform), typeof(AudioSource));
            var handler = tile.AddComponent<VideoThumbnailHandler>();
            var delete = tile.AddComponent<DeleteVideoHandler>();
            var tap = Node("Tap", tile.transform, typeof(RectTransform), typeof(Image), typeof(Button), typeof(DeleteVideoButton));
            tap.GetComponent<Button>().interactable = !library;
            tap.GetComponent<DeleteVideoButton>().Set("OnPointerDown", new UnityEvent()).Set("OnPointerUp", new UnityEvent()).Set("OnCancelClick", new UnityEvent());
            var deleteButton = Node("Delete", tile.transform, typeof(RectTransform), typeof(Image), typeof(Button));
            deleteButton.GetComponent<Button>().onClick.AddListener(delete.DeleteVideo);
            delete.Set("OnClick", new UnityEvent()).Set("OnEnableDelete", new UnityEvent()).Set("OnDisableDelete", new UnityEvent())
                .Set("_deleteButton", deleteButton).Set("_enableDelete", library).Set("_deleteAudio", Placeholder.Create(typeof(AudioClip), "delete"));
            var state = Node("State", tile.transform, typeof(RectTransform), typeof(ControlStateButtons)).GetComponent<ControlStateButtons>();
            foreach (var image in new[] { "_imageBuy", "_imageDownload", "_imageDownloading", "_imagePlay" }) state.Set(image, Img(image, state.transform, false));
            var progress = Img("Progress", tile.transform).gameObject.AddComponent<ImageProgress>();
            handler.Set("cartoonFrame", Img("Frame", tile.transform)).Set("iconBg", Img("IconBg", tile.transform)).Set("imageThumb", Img("Thumb", tile.transform))
                .Set("episodeFragment", Img("Fragment", tile.transform)).Set("progress", progress).Set("stateFrame", state)
                .Set("freeSign", Img("Free", tile.transform)).Set("loadingIcon", LoadingIcon(tile.transform))
                .Set("downloadSounds", new List<AudioClip> { (AudioClip)Placeholder.Create(typeof(AudioClip), "download") });
        }

        /// <summary>"Videos": the season picker and the season's videos; "VideosLibrary": the downloaded videos, deletable.</summary>
        public static void BuildVideos(bool library)
        {
            Boot.BuildCamera();
            Node("BackButtonInput", null, typeof(BackButtonInput));
            var seasonScroll = library ? null : Scroll<SeasonInfiniteScroll>("SeasonScroll", SeasonTile);
            var videoScroll = Scroll<VideoInfiniteScroll>("VideoScroll", c => VideoTile(c, library));
            var deleteManager = Node("DeleteVideoManager", null).AddComponent<DeleteVideoManager>();
            deleteManager.Set("_thumbnails", videoScroll.GetComponentsInChildren<DeleteVideoHandler>());
            if (library) Node("LibraryDownloadVideoHandler", null, typeof(LibraryDownloadVideoHandler));
            var sectionButton = Node("PlayAll", null, typeof(Image), typeof(Button));
            sectionButton.GetComponent<Button>().onClick.AddListener(GameManagerSingleton.Instance.PlayVideoLibrary);
            sectionButton.SetActive(false);
            var videos = Node("SeasonVideosManager", null).AddComponent<SeasonVideosManager>();
            videos.Set("thumbnailCanvas", Node("VideosCanvas", null, typeof(Canvas)).GetComponent<Canvas>()).Set("sectionSprite", Img("VideosSection", null))
                .Set("_sectionButton", sectionButton.GetComponent<Button>()).Set("_playAllSprite", Placeholder.Create(typeof(Sprite), "play_all"))
                .Set("_infiniteScrollManager", videoScroll).Set("_thumbnails", videoScroll.GetComponentsInChildren<VideoThumbnailHandler>().ToList());
            if (library) return;
            var seasons = Node("SeasonManager", null).AddComponent<SeasonManager>();
            seasons.Set("thumbnailCanvas", Node("SeasonsCanvas", null, typeof(Canvas)).GetComponent<Canvas>()).Set("sectionSprite", Img("SeasonsSection", null))
                .Set("_seasonVideosManager", videos).Set("_infiniteScrollManager", seasonScroll)
                .Set("_thumbnails", seasonScroll.GetComponentsInChildren<SeasonThumbnailHandler>().ToList());
            videos.Set("_seasonManager", seasons);
        }

        /// <summary>The video tutorial: overlay, object container, canvas, a tap area and one voice clip a step.</summary>
        public static VideosTutorialController BuildTutorial()
        {
            var root = Node("VideosTutorial", null, typeof(AudioSource));
            Node("TapArea", root.transform, typeof(BoxCollider2D), typeof(TapGesture));
            var tutorial = root.AddComponent<VideosTutorialController>();
            tutorial.background = Node("Background", root.transform);
            tutorial.Set("objectContainer", Node("Container", root.transform).transform).Set("tutorialCanvas", Node("Canvas", root.transform, typeof(Canvas)).GetComponent<Canvas>())
                .Set("tutorialStepsClips", Enumerable.Range(0, 6).Select(i => (AudioClip)Placeholder.Create(typeof(AudioClip), "step" + i)).ToList());
            return tutorial;
        }

        static void BuildPlayer()
        {
            Boot.BuildCamera();
            var sleep = Node("SleepMode", null, typeof(AudioSource));
            sleep.AddComponent<SleepMode>().Set("background", Node("SleepBackground", sleep.transform, typeof(Canvas)).GetComponent<Canvas>())
                .Set("addTimerCanvas", Node("AddTimer", sleep.transform, typeof(Canvas)).GetComponent<Canvas>())
                .Set("inputfield", Node("Minutes", sleep.transform, typeof(InputField)).GetComponent<InputField>());
            var canvas = Node("PlayerCanvas", null, typeof(Canvas), typeof(Animator));
            GameObject Control(string name) => Node(name, canvas.transform, typeof(RectTransform), typeof(Image), typeof(Button));
            var player = Node("VideoPlayer", null, typeof(VideoPlayer));
            var vp = player.GetComponent<VideoPlayer>();
            vp.playOnAwake = false;
            player.AddComponent<VideoPlayerControl>().Set("vp", vp).Set("render", new Material(Shader.Find("Sprites/Default")));
            player.AddComponent<VideoPlayerManager>();
            var ui = player.AddComponent<VideoPlayerInterfaceController>();
            GameObject Wired(string name, UnityAction action) { var c = Control(name); c.GetComponent<Button>().onClick.AddListener(action); return c; }
            ui.Set("_playButton", Wired("Play", ui.TogglePause)).Set("_pauseButton", Wired("Pause", ui.TogglePause))
                .Set("_nextClipButton", Wired("Next", () => ui.NavigateVideo(1))).Set("_previousClipButton", Wired("Previous", () => ui.NavigateVideo(-1))).Set("_backButton", Control("Back")).Set("_replayButton", Control("Replay"))
                .Set("_progressSlider", Node("Progress", canvas.transform, typeof(Slider)).GetComponent<Slider>())
                .Set("_canvasAnimator", canvas.GetComponent<Animator>()).Set("_canvasButton", Control("CanvasTap").GetComponent<Button>())
                .Set("_timeText", Node("Time", canvas.transform, typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>());
        }
    }
}
