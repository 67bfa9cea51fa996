// The host's part for the video library ("Videos", "VideosLibrary", "VideoPlayer"): builds the objects each of these scenes holds (as its scene file would) when the app's
// navigation loads it from its bundle, and the library button of "Main".
using System;
using System.Collections.Generic;
using System.Linq;
using LansaTo.UnityVideoPlayer;
using TMPro;
using TouchScript.Gestures;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Video;
using static LansaTo.Example.GameParts;

namespace LansaTo.Example
{
    /// <summary>
    /// Builds the objects of the video scenes and drives the app from Main into them. Each builder
    /// creates objects and their links, and the components added to them do the rest.
    /// </summary>
    public static class Videos
    {
        /// <summary>
        /// "Videos" and "VideosLibrary" share BuildVideos and differ only in the library flag. Only
        /// "Videos" also gets the tutorial.
        /// </summary>
        public static void RegisterScenes()
        {
            SceneManager.Register("Videos", () => { BuildVideos(false); BuildTutorial(); });
            SceneManager.Register("VideosLibrary", () => BuildVideos(true));
            SceneManager.Register("VideoPlayer", BuildPlayer);
        }

        /// <summary>From "Main", as a user reaches "VideosLibrary" or "VideoPlayer": in the first cartoon's Videos screen taps the
        /// first season and its first video, which downloads; then taps that video again to play it, or goes back to Main and
        /// taps the library button. False at the frame limit.</summary>
        public static bool Reach(string scene, int maxFrames)
        {
            // Precondition: the cartoon list is loaded and not empty, or indexing the first
            // cartoon throws.
            SceneNavigation.Instance.GoToVideos(GameManagerSingleton.Instance.CartoonsList.Cartoons[0].Id);
            SeasonManager seasons = null;
            // The assignment inside the condition keeps the found SeasonManager for the steps
            // below. Waiting for SeasonInfo means waiting until the first season tile has its
            // data, not just until the tile exists.
            if (!EngineHost.RunUntil(() => (seasons = UnityEngine.Object.FindObjectOfType<SeasonManager>()) != null && seasons.Thumbnails[0].SeasonInfo != null, maxFrames)) return false;
            EngineHost.RunFor(0.5f); // as a person looks before tapping (navigation drops taps for 0.15 s)
            // Invoking onClick runs the season tap directly, without input or raycasts.
            seasons.Thumbnails[0].GetComponent<Button>().onClick.Invoke();
            // No frames run between the season tap and this search. First finds a tile only if the
            // tap fills a video at once, and throws otherwise.
            var tile = UnityEngine.Object.FindObjectsOfType<VideoThumbnailHandler>().First(t => t.Video != null);
            // The tile's root has no Button, and Tap is created before Delete, so this finds the
            // tap area.
            var tap = tile.GetComponentInChildren<Button>();
            // ToPlay on the tile's state control is taken to mean the video is on the device.
            bool Downloaded() => tile.GetComponentInChildren<ControlStateButtons>().CurrentState == ControlStateButtons.StateVideo.ToPlay;
            // A video that is already downloaded, for example from an earlier run, skips the
            // download tap and the wait.
            if (!Downloaded())
            {
                tap.onClick.Invoke();
                Debug.Log("#EXAMPLE# Downloading " + tile.Video.Title);
                if (!EngineHost.RunUntil(Downloaded, maxFrames)) return false;
            }
            // For the player, a second tap on the now-downloaded tile plays it. True only means
            // the tap was made, not that the player scene has loaded.
            if (scene == "VideoPlayer")
            {
                EngineHost.RunFor(0.5f);
                tap.onClick.Invoke();
                return true;
            }
            SceneNavigation.Instance.GoToMain();
            // The library button is shown while a downloaded video exists, and the steps above
            // ensure one. The is-var pattern always matches, so the explicit null check is what
            // rejects a missing button.
            if (!EngineHost.RunUntil(() => UnityEngine.Object.FindObjectOfType<ButtonVideoLibrary>() is var b && b != null && b.gameObject.activeSelf, maxFrames)) return false;
            EngineHost.RunFor(0.5f);
            // The button is looked up again because the variable found in the wait exists only
            // inside that lambda.
            UnityEngine.Object.FindObjectOfType<ButtonVideoLibrary>().GetComponent<Button>().onClick.Invoke();
            return true;
        }

        /// <summary>Main's library button: shown while a downloaded video exists; a click opens the library.</summary>
        public static void BuildLibraryButton() => Obj("ButtonVideoLibrary", null, true, typeof(Image), typeof(Button)).AddComponent<ButtonVideoLibrary>();

        /// <summary>
        /// Inactive images let hidden parts be built, such as the state icons.
        /// </summary>
        static Image Img(string name, Transform parent, bool active = true) => Obj(name, parent, active, typeof(RectTransform), typeof(Image)).GetComponent<Image>();

        static GameObject LoadingIcon(Transform parent) => Obj("Loading", parent, true, typeof(Animator));

        /// <summary>A scroll of four columns of two thumbnails each, made by <paramref name="thumbnail"/>.</summary>
        static T Scroll<T>(string name, Action<Transform> thumbnail) where T : ThumbnailInfiniteScroll
        {
            // Root of the scroll. Content is a separate child, assigned to the ScrollRect so that
            // the ScrollRect moves it.
            var scroll = Obj(name, null, true, typeof(RectTransform), typeof(ScrollRect));
            var content = Obj("Content", scroll.transform, true, typeof(RectTransform)).GetComponent<RectTransform>();
            scroll.GetComponent<ScrollRect>().content = content;
            for (int i = 0; i < 4; i++)
            {
                var column = Obj("Column" + i, content, true, typeof(RectTransform), typeof(ThumbnailColumn));
                // Columns sit 200 units apart: x = 0, 200, 400 and 600.
                column.GetComponent<RectTransform>().anchoredPosition = new Vector2(200 * i, 0);
                // Two calls per column give eight thumbnails in all, four columns of two.
                thumbnail(column.transform);
                thumbnail(column.transform);
            }
            // The scroll component is added last, once all eight tiles are already under Content.
            return scroll.AddComponent<T>();
        }

        static void SeasonTile(Transform column)
        {
            var tile = Obj("Season", column, true, typeof(RectTransform), typeof(Image), typeof(Button), typeof(SeasonThumbnailHandler));
            // Each thumbnail gets its own picture and loading icon as children.
            tile.GetComponent<SeasonThumbnailHandler>().Set("imageThumb", Img("Thumb", tile.transform)).Set("loadingIcon", LoadingIcon(tile.transform));
        }

        /// <summary>A video thumbnail: tap area (deletable in the library), state icons, progress, frame and free sign.</summary>
        static void VideoTile(Transform column, bool library)
        {
            // The tile root carries the handler, the delete handler and an AudioSource. The tap
            // area, the delete button and the icons are its children.
            var tile = Obj("Video", column, true, typeof(RectTransform), typeof(AudioSource));
            var handler = tile.AddComponent<VideoThumbnailHandler>();
            var delete = tile.AddComponent<DeleteVideoHandler>();
            var tap = Obj("Tap", tile.transform, true, typeof(RectTransform), typeof(Image), typeof(Button), typeof(DeleteVideoButton));
            // In the library the tap area is not interactable, and delete is enabled instead,
            // through _enableDelete below.
            tap.GetComponent<Button>().interactable = !library;
            // The three events get fresh, empty UnityEvent instances, so each is set even though
            // it has no listeners.
            tap.GetComponent<DeleteVideoButton>().Set("OnPointerDown", new UnityEvent()).Set("OnPointerUp", new UnityEvent()).Set("OnCancelClick", new UnityEvent());
            var deleteButton = Obj("Delete", tile.transform, true, typeof(RectTransform), typeof(Image), typeof(Button));
            // The delete button acts on its own tile's DeleteVideoHandler.
            deleteButton.GetComponent<Button>().onClick.AddListener(delete.DeleteVideo);
            delete.Set("OnClick", new UnityEvent()).Set("OnEnableDelete", new UnityEvent()).Set("OnDisableDelete", new UnityEvent())
                .Set("_deleteButton", deleteButton).Set("_enableDelete", library).Set("_deleteAudio", Shell.Clip("delete"));
            var state = Obj("State", tile.transform, true, typeof(RectTransform), typeof(ControlStateButtons)).GetComponent<ControlStateButtons>();
            // The four state icons start hidden. Each is named after the field it fills.
            foreach (var image in new[] { "_imageBuy", "_imageDownload", "_imageDownloading", "_imagePlay" }) state.Set(image, Img(image, state.transform, false));
            var progress = Img("Progress", tile.transform).gameObject.AddComponent<ImageProgress>();
            handler.Set("cartoonFrame", Img("Frame", tile.transform)).Set("iconBg", Img("IconBg", tile.transform)).Set("imageThumb", Img("Thumb", tile.transform))
                .Set("episodeFragment", Img("Fragment", tile.transform)).Set("progress", progress).Set("stateFrame", state)
                .Set("freeSign", Img("Free", tile.transform)).Set("loadingIcon", LoadingIcon(tile.transform))
                .Set("downloadSounds", new List<AudioClip> { Shell.Clip("download") });
        }

        /// <summary>"Videos": the season picker and the season's videos; "VideosLibrary": the downloaded videos, deletable, and play all.</summary>
        static void BuildVideos(bool library)
        {
            Boot.BuildCamera();
            // The season scroll exists only in "Videos". In the library it stays null, and it is
            // used only after the library return below.
            var seasonScroll = library ? null : Scroll<SeasonInfiniteScroll>("SeasonScroll", SeasonTile);
            var videoScroll = Scroll<VideoInfiniteScroll>("VideoScroll", c => VideoTile(c, library));
            // Built after the video scroll, so the array holds the delete handlers of all eight
            // tiles.
            Obj("DeleteVideoManager").AddComponent<DeleteVideoManager>().Set("_thumbnails", videoScroll.GetComponentsInChildren<DeleteVideoHandler>());
            if (library) Obj("LibraryDownloadVideoHandler", null, true, typeof(LibraryDownloadVideoHandler));
            // Play-all starts inactive. A click starts the library playback.
            var sectionButton = Obj("PlayAll", null, false, typeof(Image), typeof(Button));
            sectionButton.GetComponent<Button>().onClick.AddListener(() => GameManagerSingleton.Instance.PlayVideoLibrary());
            var videos = Obj("SeasonVideosManager").AddComponent<SeasonVideosManager>();
            var videosCanvas = Obj("VideosCanvas", null, true, typeof(Canvas));
            // In "Videos" the back button goes on the seasons canvas instead.
            if (library) BackButton(videosCanvas.transform, 1);
            // The thumbnails list has eight entries, in hierarchy order, column by column.
            videos.Set("thumbnailCanvas", videosCanvas.GetComponent<Canvas>()).Set("sectionSprite", Img("VideosSection", null))
                .Set("_sectionButton", sectionButton.GetComponent<Button>()).Set("_playAllSprite", Shell.Sprite("play_all"))
                .Set("_infiniteScrollManager", videoScroll).Set("_thumbnails", videoScroll.GetComponentsInChildren<VideoThumbnailHandler>().ToList());
            // The library stops here: it has no SeasonManager, so the videos manager's
            // _seasonManager stays unset.
            if (library) return;
            var seasons = Obj("SeasonManager").AddComponent<SeasonManager>();
            var seasonsCanvas = Obj("SeasonsCanvas", null, true, typeof(Canvas));
            BackButton(seasonsCanvas.transform, 1);
            seasons.Set("thumbnailCanvas", seasonsCanvas.GetComponent<Canvas>()).Set("sectionSprite", Img("SeasonsSection", null))
                .Set("_seasonVideosManager", videos).Set("_infiniteScrollManager", seasonScroll)
                .Set("_thumbnails", seasonScroll.GetComponentsInChildren<SeasonThumbnailHandler>().ToList());
            // This back link can only be set once SeasonManager exists, which makes the two
            // managers refer to each other.
            videos.Set("_seasonManager", seasons);
        }

        /// <summary>The videos tutorial: overlay, object container, canvas, a tap area and one voice clip a step.</summary>
        static void BuildTutorial()
        {
            var root = Obj("VideosTutorial", null, true, typeof(AudioSource));
            // A 2D collider with a TapGesture gives the tutorial an area that receives taps.
            Obj("TapArea", root.transform, true, typeof(BoxCollider2D), typeof(TapGesture));
            var tutorial = root.AddComponent<VideosTutorialController>();
            // Set directly, unlike the fields below.
            tutorial.background = Obj("Background", root.transform);
            tutorial.Set("objectContainer", Obj("Container", root.transform).transform).Set("tutorialCanvas", Obj("Canvas", root.transform, true, typeof(Canvas)).GetComponent<Canvas>())
                .Set("tutorialStepsClips", Enumerable.Range(0, 6).Select(i => Shell.Clip("step" + i)).ToList());
        }

        /// <summary>"VideoPlayer": the player with its controls canvas (back, loop, play, pause, next, previous, progress,
        /// time), and the sleep-mode screen with its wake, extend and stop buttons.</summary>
        static void BuildPlayer()
        {
            Boot.BuildCamera();
            var sleep = Obj("SleepMode", null, true, typeof(AudioSource)).AddComponent<SleepMode>();
            var sleepBackground = Obj("SleepBackground", sleep.transform, true, typeof(Canvas));
            var addTimer = Obj("AddTimer", sleep.transform, true, typeof(Canvas));
            // The wake button sits on the sleep background. Extend, Stop and the minutes field sit
            // on the timer canvas.
            Button(sleepBackground.transform, "Wake", sleep.DisplaySecurityPanel);
            Button(addTimer.transform, "Extend", sleep.ExtendTimer);
            Button(addTimer.transform, "Stop", sleep.CancelTimer);
            sleep.Set("background", sleepBackground.GetComponent<Canvas>()).Set("addTimerCanvas", addTimer.GetComponent<Canvas>())
                .Set("inputfield", Obj("Minutes", addTimer.transform, true, typeof(InputField)).GetComponent<InputField>());

            // The canvas carries an Animator, which is handed to the interface controller below as
            // _canvasAnimator.
            var canvas = Obj("PlayerCanvas", null, true, typeof(Canvas), typeof(Animator)).transform;
            // A clickable image on the player canvas. It is used only for the full-canvas tap
            // area.
            GameObject Control(string name) => Obj(name, canvas, true, typeof(RectTransform), typeof(Image), typeof(Button));
            var player = Obj("VideoPlayer", null, true, typeof(VideoPlayer));
            var vp = player.GetComponent<VideoPlayer>();
            // With playOnAwake off, the VideoPlayer does not start by itself when it is enabled.
            vp.playOnAwake = false;
            player.AddComponent<VideoPlayerControl>().Set("vp", vp).Set("render", new Material(Shader.Find("Sprites/Default")));
            var manager = player.AddComponent<VideoPlayerManager>();
            var ui = player.AddComponent<VideoPlayerInterfaceController>();
            var progress = Obj("Progress", canvas, true, typeof(Slider), typeof(EventTrigger));
            foreach (var id in new[] { EventTriggerType.PointerDown, EventTriggerType.Drag })  // a press or drag on the bar seeks
            {
                var entry = new EventTrigger.Entry { eventID = id };
                // Both a press and each drag step call OnSliderMoved.
                entry.callback.AddListener(_ => ui.OnSliderMoved());
                progress.GetComponent<EventTrigger>().triggers.Add(entry);
            }
            // Created before the chained Set below, which looks it up by the name "BackButton".
            BackButton(canvas, 0);
            // Each click sets Looping to true. The sprite switcher, marked as a looping button, is
            // hooked to the same click.
            var loop = Button(canvas, "Replay", () => manager.Looping = true);
            var loopSprite = loop.gameObject.AddComponent<SimpleSpriteSwitcher>().Set("isALoopingButton", true);
            loopSprite.targetSprite = Shell.Sprite("replay_on");
            loop.onClick.AddListener(loopSprite.SpriteSwitch);
            // Play and Pause both call TogglePause. Next and Previous move by +1 and -1.
            ui.Set("_playButton", Button(canvas, "Play", ui.TogglePause).gameObject).Set("_pauseButton", Button(canvas, "Pause", ui.TogglePause).gameObject)
                .Set("_nextClipButton", Button(canvas, "Next", () => ui.NavigateVideo(1)).gameObject).Set("_previousClipButton", Button(canvas, "Previous", () => ui.NavigateVideo(-1)).gameObject)
                .Set("_backButton", canvas.Find("BackButton").gameObject).Set("_replayButton", loop.gameObject)
                .Set("_progressSlider", progress.GetComponent<Slider>())
                .Set("_canvasAnimator", canvas.GetComponent<Animator>()).Set("_canvasButton", Control("CanvasTap").GetComponent<Button>())
                .Set("_timeText", Obj("Time", canvas, true, typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>());
        }
    }
}
