// The host's part of the start: installs what the app package carries, builds the objects the "Loader" scene
// holds (as the scene file would), and runs the player loop until "Loading" is the active scene.
using System;
using System.IO;
using System.Linq;
using TMPro;
using TouchScript.Layers;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace LansaTo.Example
{
    /// <summary>
    /// Sets up the start. InstallPackage writes the packaged scene entries, and RegisterScenes
    /// records a builder for each scene name. Run loads "Loader" and steps frames. The game scenes'
    /// builders also call BuildCamera.
    /// </summary>
    public static class Boot
    {
        /// <summary>Scenes the app package carries as bundles, so they open before anything is downloaded.</summary>
        static readonly string[] PackagedScenes = { "SingletonInitialization", "Loading" };

        /// <summary>
        /// Writes one text file per packaged scene into an "assets" folder under the data path,
        /// each holding that scene's asset path. A second call rewrites the same files, and
        /// CreateDirectory does nothing if the folder exists.
        /// </summary>
        public static void InstallPackage()
        {
            var assets = Path.Combine(Application.dataPath, "assets");
            Directory.CreateDirectory(assets);
            // For "SingletonInitialization" this writes "singletoninitialization-scene" containing
            // "Assets/Scenes/SingletonInitialization.unity" and a newline; WriteAllText replaces
            // any earlier content.
            foreach (var scene in PackagedScenes)
                File.WriteAllText(Path.Combine(assets, scene.ToLower() + "-scene"), "Assets/Scenes/" + scene + ".unity\n");
        }

        /// <summary>Registers the builders of every scene: "Loader" and those the app's navigation opens.</summary>
        public static void RegisterScenes()
        {
            // The check keeps "Loader" in the build list once, even when RegisterScenes runs
            // again.
            if (!SceneManager.BuildScenes.Contains("Loader")) SceneManager.BuildScenes.Add("Loader");
            // Only stores the builder. The lambda runs when the scene loads and creates the
            // camera, the notification panels and the Loader object, in that order.
            SceneManager.Register("Loader", () =>
            {
                BuildCamera();
                BuildNotificationPanels();
                new GameObject("Loader").AddComponent<Loader.Loader>();
            });
            // LearningGames, for one, registers six scene names with their builders here.
            Shell.RegisterScenes();
            Accounts.RegisterScenes();
            Videos.RegisterScenes();
            LearningGames.RegisterScenes();
            ActionGames.RegisterScenes();
        }

        public static Camera BuildCamera()
        {
            // The MainCamera tag lets Camera.main find it, and CameraLayer2D is the TouchScript
            // layer that hit-tests touches against 2D colliders through this camera.
            var camera = new GameObject("Main Camera", typeof(Camera), typeof(CameraLayer2D)) { tag = "MainCamera" };
            // The camera looks along +z, so from z -10 it sees objects placed at z 0.
            camera.transform.position = new Vector3(0, 0, -10);
            return camera.GetComponent<Camera>();
        }

        /// <summary>
        /// SetParent with false keeps the new object's local position at zero rather than its world
        /// position. On an inactive object, components added later don't run Awake until it is
        /// activated.
        /// </summary>
        static GameObject Child(Transform parent, string name, bool active, params Type[] components)
        {
            var go = new GameObject(name, components);
            go.transform.SetParent(parent, false);
            go.SetActive(active);
            return go;
        }

        /// <summary>
        /// The Image gives the button its graphic, and the child text shows the label.
        /// </summary>
        static Button LabelledButton(Transform parent, string name, string label)
        {
            var button = Child(parent, name, true, typeof(Image), typeof(Button)).GetComponent<Button>();
            Child(button.transform, "Label", true, typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>().text = label;
            return button;
        }

        /// <summary>The notification panels prefab: pop-up, parental gate, confirmation, promotion, error and loading.</summary>
        public static NotificationPanelController BuildNotificationPanels()
        {
            // Every panel controller lives on this active root, while each panel object is an
            // inactive child.
            var root = new GameObject("NotificationPanels", typeof(Canvas));
            var controller = root.AddComponent<NotificationPanelController>();

            var popUpPanel = Child(root.transform, "PopUpErrorPanel", false);
            var popUpConfig = popUpPanel.AddComponent<PopUpErrorPanelConfig>();
            popUpConfig.Set("content", Child(popUpPanel.transform, "Content", true, typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>());
            // Set returns the component it is called on, so the panel component gets its panel
            // object and is then handed to the controller's field in one line.
            controller.Set("_popUpErrorPanel", root.AddComponent<PopUpErrorPanel>().Set("popupErrorPanel", popUpPanel));

            var securityPanel = Child(root.transform, "SecurityPanel", false);
            Shell.BuildGate(securityPanel);
            controller.Set("_securityPanel", root.AddComponent<SecurityPanel>().Set("_securityPanel", securityPanel));

            // Confirmation and error panels each get their own copy of the DialogPanel layout.
            controller.Set("_confirmationPanel", root.AddComponent<ConfirmationPanel>().Set("_confirmationPanel", DialogPanel(root.transform, "ConfirmationPanel")));
            controller.Set("_errorPanel", root.AddComponent<ErrorPanel>().Set("_errorPanel", DialogPanel(root.transform, "ErrorPanel")));

            var promotionPanel = Child(root.transform, "PromotionPanel", false);
            // The config child is active itself but stays inactive in the hierarchy until the
            // promotion panel is shown.
            var promotionConfig = BuildPlans(Child(promotionPanel.transform, "Config", true).AddComponent<PromotionPanelConfig>());
            controller.Set("_promotionHandler", root.AddComponent<PromotionHandler>().Set("promotionPanel", promotionPanel).Set("config", promotionConfig));

            var loadingPanel = Child(root.transform, "LoadingPanel", false);
            loadingPanel.AddComponent<LoadingPanelConfig>();
            controller.Set("_loadingPanel", root.AddComponent<LoadingPanel>().Set("loadingPanel", loadingPanel));
            // Run finds this controller by type after every frame to see whether the error panel
            // is open.
            return controller;
        }

        /// <summary>The promotion panel's plans (monthly, yearly), their shared terms text and the subscribe button.</summary>
        static PromotionPanelConfig BuildPlans(PromotionPanelConfig config)
        {
            TextMeshProUGUI Text(Transform parent, string name, string text = "")
            {
                var label = Child(parent, name, true, typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>();
                label.text = text;
                return label;
            }
            // One terms text is shared: both plan controllers below get this same object as
            // subscriptionEula.
            var terms = Text(config.transform, "Terms", "Assine por # na $ após o período grátis de 7 dias.");
            terms.gameObject.AddComponent<PromotionLocalStoreNaming>();
            // Makes one plan per option, Monthly then Yearly, each an object named after the
            // option with its view and controller. The resulting two-controller array fills
            // _subscriptionItems.
            config.Set("_subscriptionItems", new[] { SubscriptionOption.Monthly, SubscriptionOption.Yearly }.Select(option =>
            {
                var plan = Child(config.transform, option.ToString(), true, typeof(Image), typeof(Button));
                plan.AddComponent<PromotionSubscriptionItemView>().Set("_planDurationText", Text(plan.transform, "Duration"))
                    .Set("_planPriceText", Text(plan.transform, "Price")).Set("_introductoryPriceText", Text(plan.transform, "Intro"))
                    .Set("_selectedSprite", Placeholder.Create(typeof(Sprite), "selected"));
                return plan.AddComponent<PromotionSubscriptionItemController>().Set("_type", option).Set("subscriptionEula", terms.gameObject);
            }).ToArray());
            Child(config.transform, "Subscribe", true, typeof(Image), typeof(Button)).GetComponent<Button>().onClick.AddListener(config.OnClickSubscribe);
            return config;
        }

        /// <summary>A dialog with an icon, a text, an optional toggle and confirm and cancel buttons wired to its config.</summary>
        static GameObject DialogPanel(Transform parent, string name)
        {
            // The panel starts inactive, and so does its optional toggle.
            var panel = Child(parent, name, false);
            var config = panel.AddComponent<ErrorPanelConfig>();
            var confirm = LabelledButton(panel.transform, "Confirm", "OK");
            var cancel = LabelledButton(panel.transform, "Cancel", "Cancelar");
            config.Set("errorIcon", Child(panel.transform, "Icon", true, typeof(Image)).GetComponent<Image>())
                .Set("instructions", Child(panel.transform, "Instructions", true, typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>())
                .Set("optionalToggle", Child(panel.transform, "Toggle", false, typeof(Toggle)).GetComponent<Toggle>())
                .Set("confirmButton", confirm).Set("cancelButton", cancel)
                .Set("noInternetImage", Placeholder.Create(typeof(Sprite), "no_internet"))
                .Set("warningImage", Placeholder.Create(typeof(Sprite), "warning"))
                .Set("defaultErrorImage", Placeholder.Create(typeof(Sprite), "error"));
            confirm.onClick.AddListener(config.OnConfirm);
            cancel.onClick.AddListener(config.OnCancel);
            return panel;
        }

        /// <summary>Loads "Loader" and runs frames: 0 once "Loading" is active, 1 on an error panel or a quit, 2 at the frame limit.</summary>
        public static int Run(int maxFrames)
        {
            SceneManager.LoadScene("Loader");
            // The active scene is checked after each step and before the error and quit checks. A
            // frame that reaches "Loading" therefore returns 0 even if an error panel opened. With
            // maxFrames 0, no frame runs and the result is 2.
            for (int frame = 0; frame < maxFrames; frame++)
            {
                EngineHost.Step();
                if (SceneManager.GetActiveScene().name == "Loading") return 0;
                var panels = UnityEngine.Object.FindObjectOfType<NotificationPanelController>();
                // Since && binds tighter than ||, this is a quit, or an open error panel when a
                // controller exists. FindObjectOfType skips inactive objects and gives null in
                // scenes without the panels.
                if (EngineHost.QuitRequested || panels != null && panels.ErrorPanelIsOpen) return 1;
            }
            return 2;
        }
    }
}
