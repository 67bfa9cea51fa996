/*
 * Drives the videos part of the app against StandInServer: season and episode lists, download
 * states and limits, the library of downloaded videos, the player and its controls, the sleep
 * timer, the videos tutorial, and a few components built on their own (LocalServer, CryptoTest,
 * DownloadImage, the screen slide and the video scroll). Most tests boot with BootToContent,
 * navigate with Open, and read a video's tile, button state and model through Tile, State and
 * Video from VideoScreens. As the tests use them, ids 1001 to 1003 are cartoon 1's first season,
 * 1004 and 1005 its second, and 2001 and 2004 belong to cartoon 2.
 */
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Threading;
using Firebase.Analytics;
using LansaTo.Network;
using LansaTo.UnityVideoPlayer;
using StandIn;
using TMPro;
using TouchScript.Gestures;
using TouchScript.Layers;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using UnityEngine.Video;
using Xunit;
using static LansaTo.Tests.VideoScreens;
using State = ControlStateButtons.StateVideo;

namespace LansaTo.Tests
{
    public class VideoLibraryTests
    {
        public VideoLibraryTests()
        {
            TestApp.Reset();
            // Every test starts on a local network, so downloads are allowed unless a test
            // switches to mobile data.
            Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        }

        static GameManagerSingleton Gms => GameManagerSingleton.Instance;

        /// <summary>
        /// Opens the cartoon's Videos scene and waits until the first season thumbnail has its
        /// info, so the seasons are filled. It then taps the season at the given index and lets
        /// five frames pass for the episode tiles to appear.
        /// </summary>
        static void OpenSeason(int cartoon, int seasonIndex)
        {
            Open(() => SceneNavigation.Instance.GoToVideos(cartoon), "Videos");
            var seasons = TestApp.Find<SeasonManager>();
            TestApp.RunUntil(() => seasons.Thumbnails[0].SeasonInfo != null);
            Tap(seasons.Thumbnails[seasonIndex].gameObject);
            EngineHost.Run(5);
        }

        /// <summary>
        /// Null until the tile's image has loaded, which is why tests wait on it before checking
        /// names.
        /// </summary>
        static Sprite Thumb(int id) => Tile(id).transform.Find("Thumb").GetComponent<Image>().sprite;

        [Fact]
        public void SeasonsShowWithTheirSpritesAndATappedSeasonShowsItsVideos()
        {
            BootToContent();
            Open(() => SceneNavigation.Instance.GoToVideos(1), "Videos");
            var seasons = TestApp.Find<SeasonManager>();
            // Waiting on the second thumbnail's sprite makes sure both season images are in; the
            // third thumbnail stays inactive because cartoon 1 has two seasons.
            TestApp.RunUntil(() => seasons.Thumbnails[1].ImageThumb.sprite != null);
            Assert.Equal(new[] { "lago-t1", "lago-t2" }, seasons.Thumbnails.Take(2).Select(t => t.SeasonInfo.Key));
            Assert.Equal("turma-do-lago_lago-t2_season_thumbnail", seasons.Thumbnails[1].ImageThumb.sprite.name);
            Assert.Equal("turma-do-lago_section_default", Obj("SeasonsSection").GetComponent<Image>().sprite.name);
            Assert.False(seasons.Thumbnails[2].gameObject.activeSelf);

            Tap(seasons.Thumbnails[0].gameObject);
            TestApp.RunUntil(() => Thumb(1003) != null);
            Assert.Equal(new[] { 1001, 1002, 1003 }, Gms.Playlist.CurrentVideos.Select(v => v.Id));
            // Opening the first season sets its id, 101, as the current season. Sprite names join
            // the cartoon key, the season key and the asset, as in
            // turma-do-lago_lago-t1_lago-t1-e3.
            Assert.Equal(101, Gms.CartoonsList.CurrentSeasonID);
            Assert.Equal("turma-do-lago_lago-t1_lago-t1-e3", Thumb(1003).name);
            Assert.Equal("turma-do-lago_lago-t1_season_section", Obj("VideosSection").GetComponent<Image>().sprite.name);
            // The seasons canvas is hidden while the episode list shows.
            Assert.False(Obj("SeasonsCanvas").activeSelf);

            // Back to the seasons, the second season (two videos), back, the first again (three shown).
            foreach (var season in new[] { 1, 0 })
            {
                // Escape pressed and released over two steps acts as the back key and returns to
                // the seasons. Tapping season 1 and then season 0 then shows 3 - season tiles: 2
                // for the second season, then 3 for the first.
                Input.SetKey(KeyCode.Escape, true);
                EngineHost.Step();
                Input.SetKey(KeyCode.Escape, false);
                EngineHost.Step();
                Assert.True(Obj("SeasonsCanvas").activeSelf);
                Tap(seasons.Thumbnails[season].gameObject);
                EngineHost.Run(5);
                Assert.Equal(3 - season, ActiveTiles);
            }
            // After switching seasons the third episode's tile shows its own thumbnail again, not
            // one left over from the other season.
            Assert.Equal("turma-do-lago_lago-t1_lago-t1-e3", Thumb(1003).name);
            Assert.Empty(EngineHost.Exceptions);
        }

        [Fact]
        public void ACartoonWithoutSeasonsYetShowsThemOnceTheContentIsLoaded()
        {
            BootToContent();
            var cartoons = Gms.CartoonsList.Cartoons;
            var lago = cartoons.First(c => c.Id == 1);
            // Cartoon 1 is replaced by a copy with an empty Seasons array. The Videos scene must
            // still list both seasons and show the second one once the content is loaded.
            cartoons[cartoons.IndexOf(lago)] = new EvvaRo.Cartoon { Id = 1, Title = lago.Title, AssetBundle = lago.AssetBundle, SectionImage = lago.SectionImage, Seasons = new EvvaRo.Season[0] };
            Open(() => SceneNavigation.Instance.GoToVideos(1), "Videos");
            var seasons = TestApp.Find<SeasonManager>();
            TestApp.RunUntil(() => seasons.Thumbnails[1].ImageThumb.sprite != null);
            Assert.Equal(new[] { "lago-t1", "lago-t2" }, seasons.Thumbnails.Take(2).Select(t => t.SeasonInfo.Key));
            Assert.True(seasons.Thumbnails[1].gameObject.activeSelf);
        }

        [Fact]
        public void PaidVideoWithoutPremiumShowsBuyAndOpensTheOffer()
        {
            BootToContent();
            OpenSeason(1, 1);
            TestApp.RunUntil(() => State(1005) == State.ToBuy && State(1004) == State.ToDownload);
            Assert.False(Tile(1005).transform.Find("Free").gameObject.activeSelf);
            Assert.True(Tile(1004).transform.Find("Free").gameObject.activeSelf);
            EngineHost.RunFor(1);
            Assert.False(NotificationPanelController.Instance.PromotionNotificationIsOpen);

            // Tapping a paid tile opens the offer instead of starting a download.
            Tap(Tile(1005).transform.Find("Tap").gameObject);
            Assert.True(NotificationPanelController.Instance.PromotionNotificationIsOpen);
            Assert.False(Video(1005).IsDownloading());
        }

        [Fact]
        public void ThePromotionPopsUpAtRandomOnlyWithoutPremium()
        {
            BootToContent();
            // With true as the third argument of Open, the promotion opens within a second for a
            // user without premium.
            Open(() => SceneNavigation.Instance.GoToVideos(1), "Videos", true);
            EngineHost.RunFor(1);
            Assert.True(NotificationPanelController.Instance.PromotionNotificationIsOpen);

            // The panel is closed by hand first, so a panel left open cannot pass the check made
            // for the premium user.
            Obj("PromotionPanel").SetActive(false);
            Gms.User = new UserForm { PremiumAccount = true };
            Open(SceneNavigation.Instance.GoToMain, "Main");
            Open(() => SceneNavigation.Instance.GoToVideos(1), "Videos", true);
            EngineHost.RunFor(1);
            Assert.False(NotificationPanelController.Instance.PromotionNotificationIsOpen);
        }

        [Fact]
        public void TappingADownloadShowsItsProgressThenPlay()
        {
            BootToContent();
            OpenSeason(1, 1);
            // HoldVideos keeps the server from finishing video bodies, so the download stays in
            // progress. The bar reaches 0.5 while held, and the tap has played one sound.
            StandInServer.HoldVideos = true;
            Tap(Tile(1004).transform.Find("Tap").gameObject);
            Assert.Equal(State.ToDownloading, State(1004));
            var progress = Tile(1004).GetComponentInChildren<ImageProgress>();
            TestApp.RunUntil(() => progress.Progress == 0.5f);
            Assert.Single(Tile(1004).GetComponent<AudioSource>().OneShots);

            StandInServer.HoldVideos = false;
            // Once released, the download ends: the tile offers Play, the bar is back at 0, and
            // the saved file begins with the server's body line "duration=4".
            TestApp.RunUntil(() => State(1004) == State.ToPlay);
            Assert.Equal(0, progress.Progress);
            Assert.StartsWith("duration=4\n", File.ReadAllText(Video(1004).VideoFullPath));
        }

        [Fact]
        public void AThirdDownloadWaitsForOneOfTheTwoRunning()
        {
            BootToContent();
            OpenSeason(1, 0);
            StandInServer.HoldVideos = true;
            foreach (var id in new[] { 1001, 1002 })
            {
                Tap(Tile(id).transform.Find("Tap").gameObject);
                TestApp.RunUntil(() => Video(id).IsDownloading());
            }
            Tap(Tile(1003).transform.Find("Tap").gameObject);
            TestApp.RunUntil(() => Popup == L10N.Get("downloadLimit_message"));
            Assert.Equal(State.ToDownload, State(1003));
            Assert.True(Video(1001).IsDownloading() && Video(1002).IsDownloading());

            StandInServer.HoldVideos = false;
            TestApp.RunUntil(() => State(1001) == State.ToPlay && State(1002) == State.ToPlay);
            Tap(Tile(1003).transform.Find("Tap").gameObject);
            TestApp.RunUntil(() => State(1003) == State.ToPlay);
        }

        /// <summary>
        /// Runs once with no crypted suffix and once with ".enc" set on 1004; both cases must end
        /// the same way.
        /// </summary>
        [Theory]
        [InlineData("")]
        [InlineData(".enc")]
        public void AStalledDownloadIsDroppedWithItsFileAndCanBeRetried(string crypted)
        {
            BootToContent();
            OpenSeason(1, 1);
            Video(1004).HasCryptedVersion = crypted;
            StandInServer.HoldVideos = true;
            Tap(Tile(1004).transform.Find("Tap").gameObject);
            TestApp.RunUntil(() => File.Exists(Video(1004).VideoFullPath));
            EngineHost.RunFor(5);
            DownloaderManager.Instance.StartDownloadVideoObserver(Video(1001), new UniRx.ScheduledNotifier<float>(), null, null);
            TestApp.RunUntil(() => Popup == L10N.Get("downloadLostConnection_message"));
            Assert.Equal(State.ToDownload, State(1004));
            Assert.False(Video(1004).IsDownloading() || File.Exists(Video(1004).VideoFullPath));

            // The download started later was not stalled: it ends whole.
            StandInServer.HoldVideos = false;
            TestApp.RunUntil(() => !Video(1001).IsDownloading());
            Assert.True(File.Exists(Video(1001).VideoFullPath));
            Tap(Tile(1004).transform.Find("Tap").gameObject);
            TestApp.RunUntil(() => State(1004) == State.ToPlay);
            // The retried download's file must equal the bytes the server returns for UrlVideo, in
            // both theory cases.
            Assert.Equal(new HttpClient().GetByteArrayAsync(Video(1004).UrlVideo).Result, File.ReadAllBytes(Video(1004).VideoFullPath));
            Assert.Empty(EngineHost.Exceptions);
        }

        [Fact]
        public void VideosOfOneFileAreOneAndACartoonWithoutSeasonsIsNotSingleSeason()
        {
            // Two videos with different titles but one PathVideo and suffix count as one under
            // Distinct, and PathVideo reads back unchanged. A cartoon parsed from JSON with only
            // an id has no seasons and is not single-season.
            var videos = new[] { "a", "b" }.Select(title => new EvvaRo.Video { Title = title, PathVideo = "ep.mp4", HasCryptedVersion = ".enc" }).ToList();
            Assert.Single(videos.Distinct());
            Assert.All(videos, video => Assert.Equal("ep.mp4", video.PathVideo));
            Assert.False(EvvaRo.Content.FromJson("{\"cartoons\":[{\"id\":1}]}").Cartoons[0].IsSingleSeason);
        }

        [Fact]
        public void AForbiddenVideoShowsTheRegionMessage()
        {
            BootToContent();
            OpenSeason(2, 1);
            Tap(Tile(2004).transform.Find("Tap").gameObject);
            TestApp.RunUntil(() => Popup == "Este conteúdo está dísponivel somente no Brasil");
            Assert.Equal(State.ToDownload, State(2004));
            Assert.False(File.Exists(Video(2004).VideoFullPath));
        }

        [Fact]
        public void MobileDataIsRefusedUnlessTheUserAllowsIt()
        {
            BootToContent();
            OpenSeason(1, 1);
            // On carrier data, a tap opens the error panel instead of downloading; Confirm on that
            // panel allows it, and the download completes.
            Application.internetReachability = NetworkReachability.ReachableViaCarrierDataNetwork;
            Tap(Tile(1004).transform.Find("Tap").gameObject);
            TestApp.RunUntil(() => NotificationPanelController.Instance.ErrorPanelIsOpen);
            Assert.Equal(State.ToDownload, State(1004));
            Assert.False(Video(1004).IsDownloading());

            GameObject.Find("ErrorPanel").transform.Find("Confirm").GetComponent<Button>().onClick.Invoke();
            TestApp.RunUntil(() => State(1004) == State.ToPlay);
        }

        [Fact]
        public void APartialDownloadIsDeletedAtTheNextStart()
        {
            BootToContent();
            StandInServer.HoldVideos = true;
            // A held download leaves a partial file. EngineHost.Reset keeps the data folder, so
            // the next BootToContent starts with that file and must delete it.
            DownloaderManager.Instance.StartDownloadVideoObserver(Video(1004), new UniRx.ScheduledNotifier<float>(), null, null);
            var path = Video(1004).VideoFullPath;
            TestApp.RunUntil(() => File.Exists(path));

            EngineHost.Reset();
            BootToContent();
            Assert.False(File.Exists(path));
        }

        [Fact]
        public void DownloadImageShowsTheImageAndKeepsACopyForOffline()
        {
            // Load puts a DownloadImage on a new Image, starts it and waits for the 32-pixel-wide
            // sprite from the server's image.
            DownloadImage Load()
            {
                var loader = new GameObject("Image", typeof(Image)).AddComponent<DownloadImage>();
                loader.uriString = StandInServer.BaseUrl + "images/lago-t1-e1.png";
                loader.StartDownload();
                TestApp.RunUntil(() => loader.GetComponent<Image>().sprite != null);
                Assert.Equal(32, loader.GetComponent<Image>().sprite.texture.width);
                return loader;
            }
            Load();
            // A copy is written one folder above Application.dataPath.
            Assert.True(File.Exists(Path.Combine(Application.dataPath, "..", "lago-t1-e1.png")));
            // Offline, the second Load must still produce the sprite, so it comes from that copy.
            StandInServer.Online = false;
            Load();
        }

        [Fact]
        public void ADownloadedThumbnailIsHandedOverUsable()
        {
            Texture2D texture = null;
            // The texture is checked again after five more frames to show it stays usable after
            // being handed over, and the image is also saved under the documents path.
            System.ObservableExtensions.Subscribe(DownloaderManager.StartDownloadImageObserver(
                StandInServer.BaseUrl + "images/lago-t1-e1.png", "lago-t1-e1.png"), info => texture = info.texture);
            TestApp.RunUntil(() => texture != null);
            EngineHost.Run(5);
            Assert.True(texture != null && texture.width == 32);
            Assert.True(File.Exists(PathUtil.Instance.GetDocumentFilePath("lago-t1-e1.png")));
        }

        /// <summary>
        /// Tiles left inactive are not counted, so this is the number of tiles actually shown.
        /// </summary>
        static int ActiveTiles => UnityEngine.Object.FindObjectsOfType<VideoThumbnailHandler>().Count(t => t.gameObject.activeInHierarchy);

        [Fact]
        public void TheLibraryButtonShowsWithDownloadsAndPlaysThemInOrder()
        {
            BootToContent();
            Open(SceneNavigation.Instance.GoToMain, "Main");
            var button = Obj("ButtonVideoLibrary");
            Assert.False(button.activeSelf);
            // Two downloads make the library button on Main, hidden until now, appear.
            Download(1001, 1004);
            Assert.True(button.activeSelf);

            Tap(button);
            TestApp.RunUntil(() => TestApp.ActiveScene == "VideosLibrary" && Thumb(1004) != null);
            Assert.Equal("turma-do-lago_lago-t1_lago-t1-e1", Thumb(1001).name);
            Assert.Equal(2, ActiveTiles);

            // A wait of 0.2 s passes the navigation throttle before PlayAll is tapped.
            EngineHost.RunFor(0.2f);
            // PlayAll starts with 1001, goes on to 1004 played from its local file, and returns to
            // the library with isPlayingLibrary cleared.
            Tap(Obj("PlayAll"));
            TestApp.RunUntil(() => TestApp.ActiveScene == "VideoPlayer");
            Assert.Equal(1001, Gms.Playlist.PlayingVideo.Id);
            TestApp.RunUntil(() => Gms.Playlist.PlayingVideo.Id == 1004 && TestApp.Find<VideoPlayer>().isPlaying);
            Assert.Equal(Video(1004).VideoFullPath, TestApp.Find<VideoPlayer>().url);
            TestApp.RunUntil(() => TestApp.ActiveScene == "VideosLibrary");
            Assert.False(GameManagerSingleton.isPlayingLibrary);
        }

        [Fact]
        public void PlayFirstPlaysTheFirstVideoTheFiltersShow()
        {
            BootToContent();
            // A filter on the first playlist video's cartoon makes PlayFirst start a video of
            // another cartoon.
            var hidden = Gms.Playlist.Videos[0].CartoonId;
            Gms.UserSettings.VideoFilters.Add(hidden);
            Gms.Playlist.PlayFirst(false);
            Assert.NotEqual(hidden, Gms.Playlist.PlayingVideo.CartoonId);
        }

        [Fact]
        public void ANewDownloadJoinsTheOpenLibrary()
        {
            BootToContent();
            Download(1001);
            StandInServer.HoldVideos = true;
            DownloaderManager.Instance.StartDownloadVideoObserver(Video(2001), new UniRx.ScheduledNotifier<float>(), null, null);
            TestApp.RunUntil(() => File.Exists(Video(2001).VideoFullPath));
            Open(SceneNavigation.Instance.GoToVideoLibrary, "VideosLibrary");
            TestApp.RunUntil(() => Thumb(2001) != null);
            Assert.Equal(State.ToDownloading, State(2001));
            Assert.Equal("estrelinhas_estrelinhas-t1_estrelinhas-t1-e1", Thumb(2001).name);

            StandInServer.HoldVideos = false;
            TestApp.RunUntil(() => State(2001) == State.ToPlay);
        }

        [Fact]
        public void HoldingALibraryVideoDeletesItAfterConfirmingAndTheLastLeadsToMain()
        {
            BootToContent();
            Download(1001, 1004);
            Open(SceneNavigation.Instance.GoToVideoLibrary, "VideosLibrary");
            var press = Tile(1001).transform.Find("Tap").gameObject;
            // Pointer down on 1001 for 0.5 s does not yet show Delete. After 1.1 s in all, the
            // release and click show Delete on the other tile too and do not leave the library.
            var pointer = new PointerEventData(EventSystem.current);
            ExecuteEvents.Execute(press, pointer, ExecuteEvents.pointerDownHandler);
            EngineHost.RunFor(0.5f);
            Assert.False(Tile(1004).transform.Find("Delete").gameObject.activeSelf);
            EngineHost.RunFor(0.6f);
            ExecuteEvents.Execute(press, pointer, ExecuteEvents.pointerUpHandler);
            ExecuteEvents.Execute(press, pointer, ExecuteEvents.pointerClickHandler);
            Assert.True(Tile(1004).transform.Find("Delete").gameObject.activeSelf);
            EngineHost.Run(5);
            Assert.Equal("VideosLibrary", TestApp.ActiveScene);

            // Confirming the delete of 1001 removes its file and leaves one tile, which still
            // shows 1004's own thumbnail. Deleting the last one leads to Main.
            var confirm = Obj("ConfirmationPanel").transform.Find("Confirm").GetComponent<Button>();
            Tap(Tile(1001).transform.Find("Delete").gameObject);
            confirm.onClick.Invoke();
            Assert.False(File.Exists(Video(1001).VideoFullPath));
            Assert.Equal(1, ActiveTiles);
            Assert.Equal("turma-do-lago_lago-t2_lago-t2-e1", Thumb(1004).name);

            Tap(Tile(1004).transform.Find("Delete").gameObject);
            confirm.onClick.Invoke();
            TestApp.RunUntil(() => TestApp.ActiveScene == "Main");
        }

        [Fact]
        public void TheLibraryOpenedBeforeThePlaylistLoadsShowsTheDownloadsInItsScroll()
        {
            BootToContent();
            Download(1001, 1004);
            // With the playlist cleared, the library still shows both downloads, and its scroll
            // content is 400 wide for the two tiles.
            Gms.Playlist.VideosClear();
            Open(SceneNavigation.Instance.GoToVideoLibrary, "VideosLibrary");
            TestApp.RunUntil(() => Thumb(1004) != null);
            Assert.Equal(2, ActiveTiles);
            Assert.Equal(400, Obj("VideoScroll").GetComponent<ScrollRect>().content.sizeDelta.x);
        }

        [Fact]
        public void DeleteModeRaisedTwiceStopsWobblingWhenLeft()
        {
            BootToContent();
            Download(1001);
            Open(SceneNavigation.Instance.GoToVideoLibrary, "VideosLibrary");
            var manager = TestApp.Find<DeleteVideoManager>();
            // Delete mode is raised twice, 0.1 s apart, then left once; after two seconds the tile
            // must be upright, at 0 degrees on z.
            manager.EnableDelete();
            EngineHost.RunFor(0.1f);
            manager.EnableDelete();
            manager.DisableDelete();
            EngineHost.RunFor(2);
            Assert.Equal(0, Tile(1001).transform.localEulerAngles.z, 3);
        }

        [Fact]
        public void LeftThumbnailsNoLongerListenForSubscriptionChanges()
        {
            BootToContent();
            OpenSeason(1, 0);
            Open(SceneNavigation.Instance.GoToMain, "Main");
            // The private onSubscriptionChange delegate must be null once the Videos scene is
            // left, so no thumbnail of it still listens.
            var listeners = typeof(PurchaseHandler).GetField("onSubscriptionChange", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance);
            Assert.Null(listeners.GetValue(PurchaseHandler.Instance));
        }

        [Fact]
        public void ThePlayerPlaysTheChosenFileWithItsControls()
        {
            BootToContent();
            Download(1001, 1002);
            OpenSeason(1, 0);
            // 1001 and 1002 are downloaded, and the first is played from its file. After just over
            // a second of the 4 s video the label reads 00:01 / 00:04; as the first of two, it has
            // Next enabled and Previous disabled.
            TestApp.RunUntil(() => State(1001) == State.ToPlay);
            Tap(Tile(1001).transform.Find("Tap").gameObject);
            TestApp.RunUntil(() => TestApp.ActiveScene == "VideoPlayer" && TestApp.Find<VideoPlayer>().isPlaying);
            var vp = TestApp.Find<VideoPlayer>();
            Assert.Equal(Video(1001).VideoFullPath, vp.url);
            EngineHost.RunFor(1.01f);
            Assert.Equal("00:01 / 00:04", Obj("Time").GetComponent<TextMeshProUGUI>().text);
            Assert.True(Obj("Next").GetComponent<Button>().enabled);
            Assert.False(Obj("Previous").GetComponent<Button>().enabled);

            Tap(Obj("Pause"));
            Assert.False(vp.isPlaying);
            Assert.True(Obj("Play").activeSelf);
            // Tapping the canvas sets Show. Once forced into the shown idle state, 3.1 s without
            // input sets Hide.
            var animator = Obj("PlayerCanvas").GetComponent<Animator>();
            Tap(Obj("CanvasTap"));
            Assert.Equal("Show", animator.TriggersSet.Last());
            animator.Play("VideoPlayerCanvas_Show_Idle");
            EngineHost.RunFor(3.1f);
            Assert.Equal("Hide", animator.TriggersSet.Last());

            // Baby mode hides play, progress, back and the Next image within one frame; it is
            // turned off again before the bar is used.
            Gms.IsEnabledBabyMode = true;
            EngineHost.Step();
            Assert.False(Obj("Play").activeSelf || Obj("Progress").activeSelf || Obj("BackButton").activeSelf || Obj("Next").GetComponent<Image>().enabled);
            Gms.IsEnabledBabyMode = false;
            EngineHost.Step();

            // A finger on the bar, dragged to its middle: the video waits at 2 s of 4 while the finger is down, and plays on
            // from there when it is lifted.
            var bar = Obj("Progress");
            // The finger starts 40 units left of the bar's centre and is dragged to the centre,
            // value 0.5. On a 4 s video that seeks to 2 s, and the player stays paused while
            // SetTouches reports the finger down.
            var finger = new PointerEventData(EventSystem.current) { position = bar.transform.position + new Vector3(-40, 0) };
            Input.SetTouches(new Touch { position = finger.position });
            ExecuteEvents.Execute(bar, finger, ExecuteEvents.pointerDownHandler);
            finger.position = bar.transform.position;
            ExecuteEvents.Execute(bar, finger, ExecuteEvents.dragHandler);
            EngineHost.Run(3);
            Assert.Equal((2, false, 0.5f), (vp.time, vp.isPlaying, bar.GetComponent<Slider>().value));
            // With no touches reported the finger is lifted, and playback goes on from about 2 s.
            Input.SetTouches();
            EngineHost.Run(3);
            Assert.True(vp.isPlaying);
            Assert.InRange(vp.time, 2, 2.1);

            // Next plays 1002 from its file; when it ends the app returns to Videos, where season
            // 2's first tile shows its own thumbnail.
            Tap(Obj("Next"));
            TestApp.RunUntil(() => TestApp.Find<VideoPlayer>()?.url == Video(1002).VideoFullPath && TestApp.Find<VideoPlayer>().isPlaying);
            TestApp.RunUntil(() => TestApp.ActiveScene == "Videos");
            var seasons = TestApp.Find<SeasonManager>();
            TestApp.RunUntil(() => seasons.Thumbnails[1].SeasonInfo != null);
            Tap(seasons.Thumbnails[1].gameObject);
            EngineHost.Run(5);
            Assert.Equal("turma-do-lago_lago-t2_lago-t2-e1", Thumb(1004).name);
        }

        [Fact]
        public void AVideoNotDownloadedPlaysFromItsAddressAndItsWatchTimeIsSent()
        {
            BootToContent();
            OpenSeason(1, 0);
            // 1003 was never downloaded, so the player uses its UrlVideo. When it ends,
            // Video_Watched is logged once with 9 to 10 seconds, the cartoon and episode titles,
            // and Is_Premium 0.
            Open(() => Gms.Playlist.Play(Video(1003)), "VideoPlayer");
            var vp = TestApp.Find<VideoPlayer>();
            TestApp.RunUntil(() => vp.isPlaying);
            Assert.Equal(Video(1003).UrlVideo, vp.url);

            TestApp.RunUntil(() => TestApp.ActiveScene == "Videos");
            var watched = FirebaseAnalytics.Calls.Single(c => c.Name == "Video_Watched").Parameters.ToDictionary(p => p.Name, p => p.Value);
            Assert.InRange((long)watched["Time"], 9, 10);
            Assert.Equal("Turma do Lago", watched["Action"]);
            Assert.Equal("Festa na Lagoa", watched["Label"]);
            Assert.Equal(0L, System.Convert.ToInt64(watched["Is_Premium"]));
        }

        [Fact]
        public void TheLocalServerServesTheClipItWasHanded()
        {
            // StartServer, then SendFileToLocalServer hands over 4096 bytes and calls back at
            // once. The returned URL uses the filename= form on port 3000. The GET is retried up
            // to 50 times, 100 ms apart, until it succeeds, and must return the same bytes; the
            // plain /clip.mp4 path gives 404.
            var server = new GameObject("LocalServer").AddComponent<LocalServer>();
            var clip = Enumerable.Range(0, 4096).Select(i => (byte)(i * 7)).ToArray();
            server.StartServer();
            bool handed = false;
            server.SendFileToLocalServer("clip", clip, () => handed = true);
            Assert.True(handed);
            var url = server.RetrieveFileUrl("clip");
            Assert.Equal("http://localhost:3000/filename=clip.mp4", url);
            using (var http = new HttpClient())
            {
                byte[] body = null;
                for (int i = 0; body == null && i < 50; i++)
                    try { body = http.GetByteArrayAsync(url).Result; } catch (System.AggregateException) { Thread.Sleep(100); }
                Assert.Equal(clip, body);
                Assert.Equal(HttpStatusCode.NotFound, http.GetAsync("http://localhost:3000/clip.mp4").Result.StatusCode);
            }
            server.StopServer();
        }

        [Fact]
        public void CryptoTestEncryptsAndDecryptsAStreamingAssetsFile()
        {
            // After one step, CryptoTest has read video2.avi from streaming assets. It has written
            // encoded.enc 8 bytes longer, 5008 for 5000, with different leading bytes, and
            // decoded.avi equal to the input.
            var original = Enumerable.Range(0, 5000).Select(i => (byte)(i * 13)).ToArray();
            string File_(string name) => Path.Combine(Application.streamingAssetsPath, name);
            File.WriteAllBytes(File_("video2.avi"), original);
            new GameObject("CryptoTest").AddComponent<CryptoTest>();
            EngineHost.Step();
            var encoded = File.ReadAllBytes(File_("encoded.enc"));
            Assert.Equal(5008, encoded.Length);
            Assert.NotEqual(original, encoded.Take(5000));
            Assert.Equal(original, File.ReadAllBytes(File_("decoded.avi")));
        }

        [Fact]
        public void TheSleepTimerEndPausesTheVideoUntilExtendedOrStopped()
        {
            BootToContent();
            Download(1001);
            Open(() => Gms.Playlist.Play(Video(1001)), "VideoPlayer");
            var vp = TestApp.Find<VideoPlayer>();
            TestApp.RunUntil(() => vp.isPlaying);
            // A timer of 0.01 ends almost at once: the sleep screen shows, the video pauses, the
            // sleep sound plays and the camera's touch layer is turned off.
            Gms.StartSleepTimer(0.01f);
            TestApp.RunUntil(() => Obj("SleepBackground").activeSelf);
            Assert.False(vp.isPlaying);
            Assert.True(Obj("SleepMode").GetComponent<AudioSource>().isPlaying);
            Assert.False(Camera.main.GetComponent<CameraLayerBase>().enabled);

            Tap(Obj("Wake"));
            Assert.True(NotificationPanelController.Instance.SecurityPanelIsOpen);
            ShellApp.AnswerGate(true);
            Tap(Obj("Extend"));  // no minutes typed: the panel stays open
            Assert.True(Obj("AddTimer").activeSelf);
            // With one minute typed, Extend closes the sleep screen, resumes the video and sets
            // the timer to 60 seconds.
            Obj("Minutes").GetComponent<InputField>().text = "1";
            Tap(Obj("Extend"));
            Assert.False(Obj("SleepBackground").activeSelf);
            Assert.True(vp.isPlaying && Gms.IsSleepTimerEnabled);
            Assert.Equal(60, Gms.SleepTimerTime);

            Gms.StartSleepTimer(0.01f);
            TestApp.RunUntil(() => Obj("SleepBackground").activeSelf);
            Tap(Obj("Wake"));
            ShellApp.AnswerGate(true);
            // Stop, after the gate is answered again, closes the screen, turns the timer off and
            // leaves the video playing.
            Tap(Obj("Stop"));
            Assert.False(Obj("SleepBackground").activeSelf || Gms.IsSleepTimerEnabled);
            Assert.True(vp.isPlaying);
        }

        [Fact]
        public void TheVideosTutorialSpeaksEachStepAndSavesHowFarItGot()
        {
            // The first step lifts the first season thumbnail into Container and switches the
            // mixer to the Tutorial snapshot; a tap puts it back in Column0 with EnabledBGM.
            BootToContent(true);
            Open(() => SceneNavigation.Instance.GoToVideos(1), "Videos");
            var tutorial = TestApp.Find<VideosTutorialController>();
            var voice = tutorial.GetComponent<AudioSource>();
            var overlay = tutorial.GetComponentInChildren<TapGesture>();
            TestApp.RunUntil(() => tutorial.background.activeSelf);
            Assert.Equal("step0", voice.clip.name);
            var season = TestApp.Find<SeasonManager>().Thumbnails[0].transform;
            Assert.Equal(("Container", "Tutorial"), (season.parent.name, Gms.MasterMixer.CurrentSnapshot.name));
            overlay.Tap();
            Assert.False(tutorial.background.activeSelf);
            Assert.Equal(("Column0", "EnabledBGM"), (season.parent.name, Gms.MasterMixer.CurrentSnapshot.name));

            Tap(TestApp.Find<SeasonManager>().Thumbnails[0].gameObject);
            TestApp.RunUntil(() => tutorial.background.activeSelf);
            Assert.Equal("step1", voice.clip.name);
            overlay.Tap();
            // The flag is saved as 1 after step 1. A tile tap then brings step 3, step 4 follows
            // without a tap, and its tap saves 4.
            Assert.Equal(1, PlayerPrefs.GetInt(Constants.PrefsConcatNameTutorial("Videos")));
            Assert.Equal("step2", voice.clip.name);
            overlay.Tap();
            Assert.True(tutorial.background.activeSelf);

            Tap(Tile(1001).transform.Find("Tap").gameObject);
            TestApp.RunUntil(() => voice.clip.name == "step3");
            TestApp.RunUntil(() => voice.clip.name == "step4");
            overlay.Tap();
            Assert.False(tutorial.background.activeSelf);
            Assert.Equal(4, PlayerPrefs.GetInt(Constants.PrefsConcatNameTutorial("Videos")));
        }

        [Fact]
        public void TheScreenSlideSwapsItsTwoScreensAndScrollVideosListsItsPanels()
        {
            ScreenSlideManager slide = null;
            Transform container = null, trigger = null, pivotA = null;
            ScrollVideos scroll = null;
            // The objects are built in one EngineHost.Build call before the first step; the
            // slide's private fields are set by name.
            EngineHost.Build(() =>
            {
                Transform Child(string name, Transform parent, float x = 0, params System.Type[] types)
                {
                    var go = new GameObject(name, types);
                    go.transform.SetParent(parent, false);
                    go.transform.localPosition = new Vector3(x, 0, 0);
                    return go.transform;
                }
                slide = new GameObject("Slide", typeof(Animator)).AddComponent<ScreenSlideManager>();
                trigger = Child("Trigger", slide.transform);
                Child("ToRight", trigger);
                Child("ToLeft", trigger).gameObject.SetActive(false);
                container = Child("Buttons", slide.transform, 100);
                container.localPosition = new Vector3(100, 50, 0);
                for (int i = 0; i < 3; i++) Child("Screen" + i, container, 10 * i);
                pivotA = Child("PivotA", slide.transform, -300);
                slide.Set("trigger", trigger.gameObject).Set("buttonContainer", container).Set("pivotA", pivotA).Set("pivotB", Child("PivotB", slide.transform, 300));

                scroll = new GameObject("Scroll", typeof(RectTransform), typeof(ScrollRect)).AddComponent<ScrollVideos>();
                var content = Child("Content", scroll.transform, 0, typeof(RectTransform));
                scroll.GetComponent<ScrollRect>().content = (RectTransform)content;
                for (int i = 0; i < 2; i++)
                {
                    Child("Panel" + i, content, 0, typeof(RectTransform), typeof(LayoutElement)).GetComponent<LayoutElement>().preferredWidth = 300;
                    Child("Grid", content.GetChild(i), 0, typeof(GridPanelScrollVideos));
                    content.GetChild(i).gameObject.AddComponent<PanelScrollVideos>();
                }
            });
            EngineHost.Step();
            // Transition swaps the trigger's active child and sets State. Over 2.5 s it moves the
            // container from x 100 to 880, where Screen2 lines up with pivotA in world x; a second
            // Transition brings it back to 100, with the trigger at scale one.
            slide.Transition();
            EngineHost.RunFor(2.5f);
            Assert.True(trigger.GetChild(1).gameObject.activeSelf && !trigger.GetChild(0).gameObject.activeSelf);
            Assert.True(slide.GetComponent<Animator>().GetBool("State"));
            Assert.Equal(new Vector3(880, 50, 0), container.localPosition);
            Assert.Equal(pivotA.position.x, container.GetChild(2).position.x, 3);
            slide.Transition();
            EngineHost.RunFor(2.5f);
            Assert.Equal(new Vector3(100, 50, 0), container.localPosition);
            Assert.Equal(Vector3.one, trigger.localScale);

            // ScrollVideos lists both panels, each with its Grid and an initial width of 300 taken
            // from its LayoutElement.
            Assert.Equal(2, scroll.ListPanels.Count);
            Assert.All(scroll.ListPanels, p => Assert.True(p.Grid != null && p.InitialWidth == 300));
        }
    }
}
