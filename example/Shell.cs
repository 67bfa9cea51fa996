// The host's part for the app shell's screens: builds the objects the "SingletonInitialization", "Loading", "Main"
// and "Games" scenes hold (as their scene files would) when navigation loads them from their bundles, and the
// parental gate inside the notification panels.
using System;
using System.Collections.Generic;
using System.Linq;
using LansaTo.BalloonGame;
using LansaTo.Loader;
using LansaTo.PushNotificationService;
using TMPro;
using TouchScript.Gestures;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace LansaTo.Example
{
    public static class Shell
    {
        /// <summary>
        /// The order of this list is the carousel's order: BuildGames links the frames in a ring in
        /// this sequence and spaces them evenly. With 16 names, the frames sit 22.5 degrees apart.
        /// </summary>
        public static readonly string[] Games =
        {
            "BalloonGame", "MemoryGame", "JigsawGame", "PaintingGame", "MusicGame", "WritingGame", "WordGame", "TowerGame",
            "ShootTheDuckGame", "ShapeGame", "PieGame", "SaveTheCookieGame", "ClickerGame", "ClickerCarouselGame",
            "SteeringWheelGame", "CarGame",
        };

        /// <summary>
        /// Ties each scene name to the method that builds its objects. SceneManager runs that
        /// method when the named scene is loaded.
        /// </summary>
        public static void RegisterScenes()
        {
            SceneManager.Register("SingletonInitialization", BuildSingletons);
            SceneManager.Register("Loading", BuildLoading);
            SceneManager.Register("Main", BuildMain);
            SceneManager.Register("Games", BuildGames);
        }

        /// <summary>
        /// Both helpers pass the asset type and name to Placeholder.Create and cast the result.
        /// Sprite is also used as a method group in Select when building the profile sprites.
        /// </summary>
        public static Sprite Sprite(string name) => (Sprite)Placeholder.Create(typeof(Sprite), name);
        public static AudioClip Clip(string name) => (AudioClip)Placeholder.Create(typeof(AudioClip), name);

        /// <summary>
        /// SetParent with false keeps the new object's local values, so a localPosition set
        /// afterwards is measured from the parent.
        /// </summary>
        public static GameObject Child(Transform parent, string name, params Type[] components)
        {
            var go = new GameObject(name, components);
            go.transform.SetParent(parent, false);
            return go;
        }

        /// <summary>Sets a serialized field of a private enum type from its number.</summary>
        public static T SetEnum<T>(this T component, string field, int value) where T : Component
        {
            // Walks from T up through its base types and searches each with DeclaredOnly, because
            // GetField with NonPublic does not return private fields declared on a base class. It
            // searches the static type T, not component.GetType(). Enum.ToObject turns the number
            // into the field's own enum type before Set assigns it. For example, SetEnum("mySlot",
            // 2) on a CabinButton stores the enum value numbered 2.
            for (var t = typeof(T); t != null; t = t.BaseType)
            {
                var f = t.GetField(field, System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.DeclaredOnly);
                if (f != null) return component.Set(field, Enum.ToObject(f.FieldType, value));
            }
            // Reached only when no type in the chain declares the field.
            throw new MissingFieldException(typeof(T).Name, field);
        }

        /// <summary>
        /// Each manager gets its own root object. The BgmHandler object is created with an
        /// AudioSource already on it.
        /// </summary>
        static void BuildSingletons()
        {
            new GameObject("AnalyticsManager").AddComponent<AnalyticsManager>();
            new GameObject("BackButtonInput").AddComponent<BackButtonInput>();
            new GameObject("BgmHandler", typeof(AudioSource)).AddComponent<BgmHandler>();
            new GameObject("SFXController").AddComponent<SFXController>();
            new GameObject("PurchaseHandler").AddComponent<PurchaseHandler>();
            var push = new GameObject("PushActionController").AddComponent<PushActionController>();
            // The notification handler is a child of the action controller's object and is given
            // that controller through "_pushActionController".
            Child(push.transform, "PushNotificationHandler").AddComponent<PushNotificationHandler>().Set("_pushActionController", push);
        }

        /// <summary>The splash: progress text on a canvas, and the balloon that leads to the main menu.</summary>
        static void BuildLoading()
        {
            // The camera controller is created here so the same instance can be handed to the
            // balloon.
            var cameraController = Boot.BuildCamera().gameObject.AddComponent<BalloonGameCameraController>();
            var splash = new GameObject("SplashLoadingManager").AddComponent<SplashLoadingManager>();
            var canvas = Child(splash.transform, "LoadingCanvas", typeof(Canvas));
            var loader = new GameObject("MainLoader").AddComponent<MainLoader>();
            var button = new GameObject("ButtonToMain");
            // The tap gesture on this balloon is what Open taps to leave the splash; the collider
            // and renderer come with it.
            var balloon = Child(button.transform, "Balloon", typeof(SpriteRenderer), typeof(BoxCollider2D), typeof(TapGesture), typeof(AudioSource));
            balloon.transform.position = new Vector3(0, -6, 0);
            Child(balloon.transform, "PopParticles", typeof(ParticleSystem));
            // Set returns the component, so these calls chain. The balloon gets its container, the
            // loader and the camera controller.
            balloon.AddComponent<LoadingBalloonButton>().Set("balloonContainer", button).Set("manager", loader).Set("_cameraController", cameraController);
            splash.Set("_buttonToMain", button).Set("_loadingCanvas", canvas.GetComponent<Canvas>())
                .Set("_loadingText", Child(canvas.transform, "LoadingText", typeof(Text)).GetComponent<Text>());
        }

        static void BuildMain()
        {
            // Each scene builder makes its own camera through Boot.BuildCamera, and this one adds
            // CameraFOV.
            Boot.BuildCamera().gameObject.AddComponent<CameraFOV>();
            new GameObject("MainSceneOverride").AddComponent<MainSceneOverrideController>();
            new GameObject("Bgm").AddComponent<BgmController>().Set("clip", Clip("main_theme"));
            BuildWheel();
            Videos.BuildLibraryButton();
            new GameObject("Background", typeof(Image)).AddComponent<BackgroundImageSwitcher>()
                .Set("spritesList", new List<Sprite> { Sprite("park_morning"), Sprite("park_afternoon"), Sprite("park_sunset") });
            new GameObject("Night", typeof(SpriteRenderer)).AddComponent<DateHour>().Set("startNight", 19).Set("endNight", 5);
            // som is a public field, so it is assigned directly instead of through Set.
            new GameObject("RollerCoaster", typeof(Animator), typeof(AudioSource)).AddComponent<RollerCoasterControl>().som = Clip("coaster_ride");
            new GameObject("RollerCoasterCars", typeof(AudioSource)).AddComponent<RollerCoasterControl2>().som = Clip("coaster_rattle");
            // The name "GamesButton" matters: the tutorial below looks this object up by name with
            // GameObject.Find.
            new GameObject("GamesButton", typeof(SpriteRenderer), typeof(TapGesture)).AddComponent<CarouselButton>();
            Accounts.BuildNews();

            var canvas = new GameObject("MenuCanvas", typeof(Canvas)).transform;
            var top = Child(canvas, "TopPanel");
            var info = Child(top.transform, "BabyModeInfo", typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>();
            // The baby-mode button is built under the top panel, assigned to
            // TopPanel.babyModeButton, and given the info text created just above.
            top.AddComponent<TopPanel>().babyModeButton = Child(top.transform, "BabyModeButton", typeof(Image), typeof(ExtensionsToggle), typeof(LongPressGesture))
                .AddComponent<BabyModeButton>().Set("_infoModeBaby", info).Set("_onImage", Sprite("baby_on"));
            var profile = Child(top.transform, "ProfileButton", typeof(Image), typeof(Button));
            // The profile sprites list has one entry for each name of the Picture enum, in the
            // order Enum.GetNames returns them, which is by the enum's values.
            profile.AddComponent<ButtonToProfile>().Set("profileImage", profile.GetComponent<Image>())
                .Set("profileImagePressed", Child(profile.transform, "Pressed", typeof(Image)).GetComponent<Image>())
                .Set("sprites", Enum.GetNames(typeof(EvvaRo.Profile.Picture)).Select(Sprite).ToList());

            var menu = Child(canvas, "ConfigMenu", typeof(Animator), typeof(AudioSource));
            // The two clips are stored in this order, open first and then close.
            var anima = menu.AddComponent<AnimaButtonMenu>().Set("audioAnimConf", new[] { Clip("menu_open"), Clip("menu_close") }).Set("controlTimeButton", 5f);
            Child(canvas, "ConfigButton", typeof(Image), typeof(Button)).AddComponent<ButtonConfiguration>().Set("animMenuConfig", anima);
            var settings = Child(menu.transform, "SettingsButton", typeof(Image), typeof(Button));
            // The settings click is wired here in code, to GoToSettings on the newly added
            // component.
            settings.GetComponent<Button>().onClick.AddListener(settings.AddComponent<ButtonToSettings>().GoToSettings);
            Child(menu.transform, "SoundButton", typeof(Image), typeof(Button)).AddComponent<SoundSettingsButton>()
                .Set("onSound", Sprite("sound_on")).Set("onSoundPressed", Sprite("sound_on_pressed"))
                .Set("offSound", Sprite("sound_off")).Set("offSoundPressed", Sprite("sound_off_pressed"));
            Child(canvas, "Version", typeof(Text)).AddComponent<VersionDisplay>();
            // GameObject.Find only sees objects that already exist, so this line must stay after
            // BuildWheel and the GamesButton line. canvas.Find looks for a direct child of the
            // canvas named "ConfigButton", which is created above.
            GameParts.Tutorial<MainTutorialController>(4, GameObject.Find("FerrisWheel"), GameObject.Find("GamesButton"))
                .extendedHighlightedItems.AddRange(new[] { profile, canvas.Find("ConfigButton").gameObject });
        }

        /// <summary>Eight cabins around a wheel below the screen's centre: slots 0 to 2 are in view at first, and
        /// as the wheel turns clockwise each slot comes into view after the one before it.</summary>
        static void BuildWheel()
        {
            var wheel = new GameObject("FerrisWheel");
            // The hub sits six units below the origin, so only cabins on the upper part of the
            // wheel reach the screen's centre line.
            wheel.transform.position = new Vector3(0, -6, 0);
            wheel.AddComponent<WheelMenu>();
            for (int slot = 0; slot < 8; slot++)
            {
                // Slot s sits at 45 times (s + 1) degrees on a radius of 6. Slot 0 is at 45
                // degrees, local (4.24, 4.24), world (4.24, -1.76). Slot 1 is at 90 degrees, world
                // (0, 0). Slot 2 is at 135 degrees, world (-4.24, -1.76). Slot 7 wraps to 360
                // degrees, world (6, -6).
                float angle = 45f * (slot + 1) * Mathf.Deg2Rad;
                var cabin = Child(wheel.transform, "Cabin_" + slot, typeof(SpriteRenderer), typeof(Animator), typeof(TapGesture));
                cabin.transform.localPosition = new Vector3(Mathf.Cos(angle), Mathf.Sin(angle), 0) * 6f;
                var seat = Child(cabin.transform, "Seat", typeof(SpriteRenderer)).GetComponent<SpriteRenderer>();
                Child(cabin.transform, "Cartoon", typeof(SpriteRenderer)).AddComponent<CartoonButton>().backgroundRenderer = seat;
                var sign = Child(cabin.transform, "FreeSign", typeof(SpriteRenderer)).AddComponent<FreeSignController>();
                // mySlot has an enum type, so the loop index goes through SetEnum rather than Set.
                cabin.AddComponent<CabinButton>().SetEnum("mySlot", slot).Set("freeSign", sign);
            }
        }

        /// <summary>The games carousel: one frame a game around a spinner, the games linked in a ring, and a back button.</summary>
        static void BuildGames()
        {
            Boot.BuildCamera().gameObject.AddComponent<CameraFOV>();
            // Each game gets a FrameObject asset whose sprite name is the lowercased game name, so
            // "BalloonGame" uses "balloongame".
            var frames = Games.Select(game =>
            {
                var frame = ScriptableObject.CreateInstance<FrameObject>();
                frame.frameName = game;
                frame.image = Sprite(game.ToLower());
                return frame;
            }).ToList();
            // The frames form a ring. With 16 frames, frame 15's next frame is frame 0 and frame
            // 0's previous frame is frame 15. Count is added before subtracting because in C# -1 %
            // 16 is -1, not 15.
            for (int i = 0; i < frames.Count; i++)
            {
                frames[i].nextFrame = frames[(i + 1) % frames.Count];
                frames[i].previousFrame = frames[(i + frames.Count - 1) % frames.Count];
            }

            var carousel = new GameObject("Carousel", typeof(TransformGesture));
            var spinner = Child(carousel.transform, "Spinner");
            for (int i = 0; i < frames.Count; i++)
            {
                // The frames lie on a circle of radius 3 in the XZ plane, 22.5 degrees apart.
                // Frame 0 is at (0, 0, 3) and frame 4 is at (3, 0, 0).
                float angle = 360f / frames.Count * i * Mathf.Deg2Rad;
                var frame = Child(spinner.transform, "Frame_" + i, typeof(SpriteRenderer), typeof(TapGesture));
                frame.transform.localPosition = new Vector3(Mathf.Sin(angle), 0, Mathf.Cos(angle)) * 3f;
                frame.AddComponent<CarouselFrameController>().Set("spriteRenderer", frame.GetComponent<SpriteRenderer>()).Set("_clickAudio", Clip("frame_click"));
            }
            // The controller gets the ring of frames and the spinner that holds the frame objects.
            carousel.AddComponent<CarouselController>().Set("minigames", frames).Set("childController", spinner.transform);

            var back = new GameObject("BackButton", typeof(Image), typeof(Button));
            back.AddComponent<PlaySoundWithButton>().Set("_audioClip", Clip("back_click"));
            // sceneName is enum-typed, so the number is converted to that enum by SetEnum.
            back.AddComponent<ButtonGoToScene>().SetEnum("sceneName", 1);
        }

        /// <summary>From the splash (the app booted to "Loading"): taps the balloon to "Main", then goes to the scene
        /// through SceneNavigation as the app's buttons end up doing, and runs a few seconds there. 0 when the scene is
        /// active with its objects and nothing was thrown, 1 otherwise, 2 at the frame limit.</summary>
        public static int Open(string scene, int maxFrames)
        {
            // GetBalloon searches the scene again on every call. The is var pattern binds b even
            // when the search returns null, so the null check after it is what rejects a missing
            // balloon.
            bool Ready() => GetBalloon() is var b && b != null && b.gameObject.activeInHierarchy && b.GetComponent<Renderer>().enabled;
            LoadingBalloonButton GetBalloon() => UnityEngine.Object.FindObjectOfType<LoadingBalloonButton>();
            // A frame limit reached at any wait returns 2, before any tap or navigation happens.
            if (!EngineHost.RunUntil(Ready, maxFrames)) return 2;
            EngineHost.RunFor(0.5f);
            // The tap is raised on the balloon's TapGesture directly rather than through touch
            // input.
            GetBalloon().GetComponent<TapGesture>().Tap();
            if (!EngineHost.RunUntil(() => SceneManager.GetActiveScene().name == "Main", maxFrames)) return 2;
            EngineHost.RunFor(0.5f);
            // The navigation instance is read only after "Main" is active.
            var navigation = SceneNavigation.Instance;
            switch (scene)
            {
                case "Main": break;
                // Opens the first entry of the cartoon list, so that list must hold at least one
                // cartoon.
                case "Videos": navigation.GoToVideos(GameManagerSingleton.Instance.CartoonsList.Cartoons[0].Id); break;
                case "VideosLibrary": case "VideoPlayer": if (!Videos.Reach(scene, maxFrames)) return 2; break;
                // The balloon game is opened with the "no-scripts" flag set to true.
                case "BalloonGame": navigation.GoTo(scene, new Dictionary<string, bool> { { "no-scripts", true } }); break;
                case "ProfileManager": // the profiles of an account: logs in on "Register" first
                    // The login must succeed, and the user must report IsComplete, before the
                    // profile manager is opened. Either failing returns 2.
                    if (!Accounts.LogIn("familia@lansato.test", "senha123", maxFrames)
                        || !EngineHost.RunUntil(() => GameManagerSingleton.Instance.User?.IsComplete == true, maxFrames)) return 2;
                    EngineHost.RunFor(4f); // past the welcome pop-up
                    navigation.GoToProfileManger();
                    break;
                default: navigation.GoTo(scene); break;
            }
            // For "Main" this wait succeeds at once, because "Main" is already active.
            if (!EngineHost.RunUntil(() => SceneManager.GetActiveScene().name == scene, maxFrames)) return 2;
            EngineHost.RunFor(3f);
            // The result is 0 only if the scene has at least one root object and
            // EngineHost.Exceptions is empty. Otherwise it is 1.
            bool held = SceneManager.GetActiveScene().GetRootGameObjects().Length > 0;
            return held && EngineHost.Exceptions.Count == 0 ? 0 : 1;
        }

        /// <summary>The parental gate inside the security panel: a question, four answers, submit and close.</summary>
        public static void BuildGate(GameObject securityPanel)
        {
            var config = securityPanel.AddComponent<SecurityPanelConfig>();
            // The lambda's i belongs to each Select call, so answer k calls OnClickOption(k).
            // ToArray runs the builder exactly once; a lazy sequence would create new buttons and
            // listeners each time it was enumerated.
            var answers = Enumerable.Range(0, 4).Select(i =>
            {
                var answer = Child(securityPanel.transform, "Answer_" + i, typeof(Image), typeof(Button)).GetComponent<Button>();
                Child(answer.transform, "Label", typeof(TextMeshProUGUI));
                answer.onClick.AddListener(() => config.OnClickOption(i));
                return answer;
            }).ToArray();
            Child(securityPanel.transform, "Submit", typeof(Image), typeof(Button)).GetComponent<Button>().onClick.AddListener(config.OnClickSubmit);
            var close = Child(securityPanel.transform, "Close", typeof(Image), typeof(Button));
            close.GetComponent<Button>().onClick.AddListener(config.Close);
            // The PlaySoundWithButton added to the close button is itself passed in as
            // "_closeSound", which works because Set returns the component.
            config.Set("_buttons", answers).Set("_closeSound", close.AddComponent<PlaySoundWithButton>().Set("_audioClip", Clip("close_click")))
                .Set("_explanationText", Child(securityPanel.transform, "Explanation", typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>())
                .Set("_operationText", Child(securityPanel.transform, "Operation", typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>());
        }
    }
}
