// Video library helpers: the app booted to its content (its scenes built by the example), navigation, downloads,
// taps and lookups.
using System;
using System.Linq;
using EvvaRo;
using LansaTo.Core;
using LansaTo.Example;
using TMPro;
using UniRx;
using UnityEngine;
using UnityEngine.EventSystems;
using Xunit;

namespace LansaTo.Tests
{
    static class VideoScreens
    {
        /// <summary>Boots to "Loading" with the content and bundles saved, then fills the playlist as the loading screen does;
        /// the videos tutorial is off unless asked for.</summary>
        public static void BootToContent(bool tutorial = false)
        {
            Boot.InstallPackage();
            Boot.RegisterScenes();
            Assert.Equal(0, Boot.Run(20000));
            TestApp.RunUntil(() => ContentPatcher.Instance.IsReady);
            ContentLoader.LoadContent();
            TestApp.RunUntil(() => GameManagerSingleton.Instance.PromotionParameters.RandomVideos);
            GameManagerSingleton.Instance.IsTutorialEnabled = tutorial;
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
    }
}
