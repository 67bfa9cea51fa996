// The host's part for the account scenes ("Register", "RegisterObligatory"), "ProfileManager" and "Settings": builds the objects each of these scenes holds (as its scene file would) when the app's
// navigation loads it from its bundle; and Main's news button with its news canvas.
using System;
using System.Linq;
using LansaTo.Network;
using LansaTo.Settings;
using TMPro;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;
using UnityEngine.UI;
using static LansaTo.Example.GameParts;

namespace LansaTo.Example
{
    public static class Accounts
    {
        public static void RegisterScenes()
        {
            // Both login scenes use one builder. The flag only decides whether the first screen
            // gets a Back button, so "RegisterObligatory" offers no way out of the login flow.
            SceneManager.Register("Register", () => BuildRegister(false));
            SceneManager.Register("RegisterObligatory", () => BuildRegister(true));
            SceneManager.Register("ProfileManager", BuildProfileManager);
            SceneManager.Register("Settings", BuildSettings);
        }

        /// <summary>
        /// Canvases are created inactive unless asked otherwise, so a scene starts with every
        /// screen hidden. The canvas manager each builder fills in is the piece that receives the
        /// screens to show.
        /// </summary>
        static Canvas Canvas(Component parent, string name, bool active = false) => Obj(name, parent.transform, active, typeof(Canvas)).GetComponent<Canvas>();

        /// <summary>
        /// The form's manager of type T sits on the canvas's own game object. Callers that need it
        /// later fetch it with GetComponent&lt;T&gt;() on the returned canvas, as the recover and
        /// profile forms do.
        /// </summary>
        static Canvas Form<T>(Component parent, string name) where T : FormCanvasManager
        {
            var canvas = Canvas(parent, name);
            canvas.gameObject.AddComponent<T>();
            return canvas;
        }

        /// <summary>A form's text field of one kind, with its error sign.</summary>
        static LoginInputField Field(Component form, LoginInputField.Type type, bool toOverride = false)
        {
            // The field's object is named after its enum value. LogIn depends on that: it finds
            // the e-mail and password fields with Part("LoginCanvas", "Email") and
            // Part("LoginCanvas", "Password"). The error sign is a child made inactive, so it
            // stays hidden until something turns it on.
            var field = Obj(type.ToString(), form.transform, true, typeof(TMP_InputField)).AddComponent<LoginInputField>();
            // Each Set fills one named field and returns the same component, so the calls chain.
            // The field ends with its type, its toOverride flag and its error sign.
            return field.Set("myType", type).Set("toOverride", toOverride).Set("errorSign", Obj("Error", field.transform, false, typeof(Image)));
        }

        /// <summary>A profile form's name and age fields and its avatar.</summary>
        static LoginInputImage ProfileForm(Canvas form, bool toOverride)
        {
            // The avatar carries both an Image and a Button but gets no click here. Each caller
            // hooks it up: the login scene adds a listener to its onClick, and the profiles scene
            // adds a ProfileButton.
            var image = Obj("Avatar", form.transform, true, typeof(Image), typeof(Button)).AddComponent<LoginInputImage>();
            // Precondition: the canvas must carry a ProfileCreationCanvasManager, which holds for
            // every caller because each passes a canvas built by
            // Form<ProfileCreationCanvasManager>.
            form.GetComponent<ProfileCreationCanvasManager>().Set("nameInput", Field(form, LoginInputField.Type.ProfileName, toOverride))
                .Set("ageInput", Field(form, LoginInputField.Type.ProfileAge, toOverride)).Set("image", image);
            return image;
        }

        /// <summary>A picture canvas: one button a profile picture, each setting the form's avatar.</summary>
        static void Pictures(Canvas canvas, LoginInputImage image, bool toOverride)
        {
            // One button is made for each value of the picture enum. Its sprite is looked up by
            // the value's name in lower case, the same naming BuildProfileManager uses for the row
            // sprites, so a picture value maps to the same image in both places.
            foreach (EvvaRo.Profile.Picture picture in Enum.GetValues(typeof(EvvaRo.Profile.Picture)))
            {
                var face = Button(canvas, picture.ToString());
                face.image.sprite = Shell.Sprite(picture.ToString().ToLower());
                // Every selector points at the one avatar it was given. toOverride is false for
                // the creation form's picture canvas and true for the edit form's.
                face.gameObject.AddComponent<ProfilePictureSelector>().Set("myPicture", picture).Set("profileImage", image).Set("toOverride", toOverride);
            }
        }

        /// <summary>The login scene: the flow and its canvas manager, the first screen (register, login, Facebook, guest and,
        /// unless registering is obligatory, back), the register, login, lost-password and age forms, the first-profile,
        /// profile-creation and picture canvases.</summary>
        static void BuildRegister(bool obligatory)
        {
            Boot.BuildCamera();
            var root = new GameObject("LoginRegister");
            var manager = root.AddComponent<LoginRegisterCanvasManager>();
            var flow = root.AddComponent<LoginRegisterScreenFlow>();
            // The flow holds the canvas manager, and the manager is filled with every canvas at
            // the end of this method. The buttons below only pass flow methods as listeners.
            flow.canvasManager = manager;

            var start = Canvas(root.transform, "LoginRegisterCanvas");
            Button(start, "Register", flow.ToRegister);
            Button(start, "Login", flow.ToLogin);
            // The lambda reads LoginManager.Instance at click time rather than while the scene is
            // built, so the singleton only has to exist by the time Facebook is pressed.
            Button(start, "Facebook", () => LoginManager.Instance.FacebookLogin());
            Button(start, "Guest", flow.ToAgeConfirm);
            if (!obligatory)
            {
                // Only the optional scene gets this button. It plays the back click sound and
                // leaves through ButtonGoToScene, whose sceneName is set from the enum value 0.
                var back = Button(start, "Back").gameObject;
                back.AddComponent<PlaySoundWithButton>().Set("_audioClip", Shell.Clip("back_click"));
                back.AddComponent<ButtonGoToScene>().SetEnum("sceneName", 0);
            }

            var register = Form<RegisterCanvasManager>(root.transform, "RegisterCanvas");
            // The register form holds four fields in this order. Their object names match the enum
            // values: Email, Password, Name, Birthday.
            foreach (var type in new[] { LoginInputField.Type.Email, LoginInputField.Type.Password, LoginInputField.Type.Name, LoginInputField.Type.Birthday })
                Field(register, type);
            Button(register, "Confirm", () => flow.RegisterConditionalNavigation());
            Button(register, "Back", flow.ToLoginRegister);

            var login = Form<FormCanvasManager>(root.transform, "LoginCanvas");
            Field(login, LoginInputField.Type.Email);
            Field(login, LoginInputField.Type.Password);
            Button(login, "Confirm", () => flow.LoginConditionalNavigation());
            Button(login, "LostPassword", flow.ToRecoverPassword);
            Button(login, "Back", flow.ToLoginRegister);

            var recover = Form<RecoverPasswordCanvasManager>(root.transform, "RecoverCanvas");
            // Only the recover form's manager gets its field handed over directly. The other
            // forms' fields are just children of their canvas.
            recover.GetComponent<RecoverPasswordCanvasManager>().Set("emailInput", Field(recover, LoginInputField.Type.Email));
            Button(recover, "Confirm", flow.RecoverPasswordConfirm);
            Button(recover, "Back", flow.ToLogin);

            var age = Form<FormCanvasManager>(root.transform, "AgeCanvas");
            Field(age, LoginInputField.Type.Birthday);
            Button(age, "Confirm", flow.AgeConfirmNavigation);
            Button(age, "Back", flow.FromAgeConfirm);

            var firstProfile = Canvas(root.transform, "FirstProfileCanvas");
            Button(firstProfile, "Create", flow.ToProfileCreation);

            var creation = Form<ProfileCreationCanvasManager>(root.transform, "ProfileCreationCanvas");
            // The creation form writes a new profile, hence toOverride false for its fields and
            // its pictures.
            var avatar = ProfileForm(creation, false);
            avatar.GetComponent<Button>().onClick.AddListener(flow.ToProfilePicture);
            Button(creation, "Confirm", flow.ToProfileConfirmation);

            var picture = Canvas(root.transform, "PictureCanvas");
            Pictures(picture, avatar, false);

            // Every canvas built above, apart from none, is handed to the manager under its field
            // name. A canvas left out here would exist in the scene but never be shown by the
            // manager.
            manager.Set("loginRegisterCanvas", start).Set("registerCanvas", register).Set("ageConfirmCanvas", age)
                .Set("recoverPasswordCanvas", recover).Set("loginCanvas", login).Set("firstProfileCanvas", firstProfile)
                .Set("profileCreationCanvas", creation).Set("profilePictureCanvas", picture);
        }

        /// <summary>
        /// A button with no listener of its own. The ProfileButton added to it carries the type,
        /// which alone decides what pressing it does.
        /// </summary>
        static void Step(Component canvas, string name, ProfileButton.Type type) => Button(canvas, name).gameObject.AddComponent<ProfileButton>().myType = type;

        /// <summary>The profiles scene: the flow and its canvas manager, the first-profile canvas, the creation and edit
        /// forms with their picture canvases, and the manager canvas listing one row a profile (select, edit, delete).</summary>
        static void BuildProfileManager()
        {
            Boot.BuildCamera();
            var root = new GameObject("ProfileManager");
            var manager = root.AddComponent<ProfileCanvasManager>();
            // Unlike the login scene, the flow is reached only through the components that get it,
            // and its canvas manager is the ProfileCanvasManager filled at the end.
            root.AddComponent<ProfileScreenFlow>().canvasManager = manager;

            var first = Canvas(root.transform, "FirstProfileCanvas");
            Step(first, "Create", ProfileButton.Type.ToProfileCreation);

            var creation = Form<ProfileCreationCanvasManager>(root.transform, "ProfileCreationCanvas");
            var avatar = ProfileForm(creation, false);
            avatar.gameObject.AddComponent<ProfileButton>().myType = ProfileButton.Type.ToProfilePicture;
            Step(creation, "Confirm", ProfileButton.Type.ToProfileConfirmation);
            Step(creation, "Back", ProfileButton.Type.ToProfileManager);

            var edit = Form<ProfileCreationCanvasManager>(root.transform, "ProfileEditCanvas");
            var editAvatar = ProfileForm(edit, true);
            editAvatar.gameObject.AddComponent<ProfileButton>().myType = ProfileButton.Type.ToProfilePictureEdit;
            Step(edit, "Confirm", ProfileButton.Type.ToProfileConfirmation);
            Step(edit, "Back", ProfileButton.Type.ToProfileManager);

            var picture = Canvas(root.transform, "PictureCanvas");
            Pictures(picture, avatar, false);
            var pictureEdit = Canvas(root.transform, "PictureEditCanvas");
            Pictures(pictureEdit, editAvatar, true);

            var list = Canvas(root.transform, "ManagerCanvas");
            // The RectTransform that ProfileManagerCanvas receives as content. That is where the
            // rows of the list belong.
            var content = Obj("Rows", list.transform, true, typeof(RectTransform)).GetComponent<RectTransform>();
            var row = Obj("Row", Obj("Prefabs", root.transform, false).transform, true, typeof(Image), typeof(Button));
            var rowView = row.AddComponent<ProfileSelectionButton>().Set("profileImage", row.GetComponent<Image>())
                .Set("profileName", Add<Text>("Name", row.transform)).Set("profileAge", Add<Text>("Age", row.transform))
                .Set("sprites", Enum.GetNames(typeof(EvvaRo.Profile.Picture)).Select(n => Shell.Sprite(n.ToLower())).ToList());
            rowView.editButton = Button(row.transform, "Edit");
            rowView.editButton.gameObject.AddComponent<ProfileButton>().myType = ProfileButton.Type.ToProfileEdit;
            rowView.deleteButton = Button(row.transform, "Delete");
            list.gameObject.AddComponent<ProfileManagerCanvas>().Set("buttonProfile", rowView).Set("content", content);
            Step(list, "Add", ProfileButton.Type.ToProfileCreation);
            Step(list, "Quit", ProfileButton.Type.Quit);

            manager.Set("firstProfileCanvas", first).Set("profileCreationCanvas", creation).Set("profileEditCanvas", edit)
                .Set("profilePictureCanvas", picture).Set("profilePictureEditCanvas", pictureEdit)
                .Set("profileConfirmationCanvas", Canvas(root.transform, "ConfirmationCanvas")).Set("profileManagerCanvas", list);
        }

        /// <summary>A settings switch: a toggle drawn as a scrollbar, bound to one of the app's flags.</summary>
        static ScrollbarController Switch(Component parent, SettingsToggleController.Type type)
        {
            // The switch gets both background sprites, one for each state, from the shell.
            var toggle = Obj(type.ToString(), parent.transform, true, typeof(Image), typeof(Toggle)).AddComponent<ScrollbarController>()
                .Set("backScrollbarOn", Shell.Sprite("switch_on")).Set("backScrollbarOff", Shell.Sprite("switch_off"));
            // The SettingsToggleController on the same object holds which of the app's flags this
            // switch stands for.
            toggle.gameObject.AddComponent<SettingsToggleController>().myType = type;
            return toggle;
        }

        /// <summary>An overlay canvas of the settings, shut, with a close button.</summary>
        static Canvas Overlay(Component parent, string name)
        {
            var canvas = Canvas(parent, name);
            Button(canvas, "Close", () => canvas.gameObject.SetActive(false));
            return canvas;
        }

        /// <summary>The settings scene: who is logged in, the buttons (content filter, language, gift code, reset tutorials,
        /// delete content, privacy policy, terms, log-out, back), the switches (baby mode, mobile data, sleep timer), the
        /// sleep time canvas and the filter, language and gift-code canvases.</summary>
        static void BuildSettings()
        {
            Boot.BuildCamera();
            // The settings root is itself a Canvas. Its SettingsCanvasManager is the component
            // every settings button and switch is parented under.
            var settings = new GameObject("Settings", typeof(Canvas)).AddComponent<SettingsCanvasManager>();
            foreach (var type in new[] { SettingsButtonController.Type.FilterContent, SettingsButtonController.Type.Language,
                         SettingsButtonController.Type.RedeemGiftCode, SettingsButtonController.Type.ResetTutorial, SettingsButtonController.Type.DeleteContent,
                         SettingsButtonController.Type.PrivacyPolicy, SettingsButtonController.Type.ServiceTerms, SettingsButtonController.Type.Quit })
                Button(settings, type.ToString()).gameObject.AddComponent<SettingsButtonController>().myType = type;
            // Log-out is the only button placed in its own row with an Image background. It is
            // still driven by a SettingsButtonController, of type Logout.
            Button(Obj("LogoutRow", settings.transform, true, typeof(Image)).transform, "Logout").gameObject.AddComponent<SettingsButtonController>().myType = SettingsButtonController.Type.Logout;

            var baby = Switch(settings, SettingsToggleController.Type.BabyMode);
            // Only the baby-mode switch is handed to ControllerPanelScroolbar. The mobile-data and
            // sleep-timer switches rely on their controllers alone.
            settings.gameObject.AddComponent<ControllerPanelScroolbar>().Set("babyMode", baby);
            Switch(settings, SettingsToggleController.Type.MobileData);
            Switch(settings, SettingsToggleController.Type.SleepTimer);

            var sleepCanvas = Canvas(settings, "SleepTimeCanvas");
            var minutes = Obj("Minutes", sleepCanvas.transform, true, typeof(Image), typeof(Slider)).GetComponent<Slider>();
            // The slider allows 1 to 60 as set here, so zero cannot be chosen.
            minutes.minValue = 1;
            minutes.maxValue = 60;
            // SleepTimerTimeCanvas lives on the settings root, not on its canvas, and gets both
            // the canvas and the slider. Its Confirm is what the canvas's button calls.
            var sleepTime = settings.gameObject.AddComponent<SleepTimerTimeCanvas>().Set("canvas", sleepCanvas).Set("minutes", minutes);
            Button(sleepCanvas, "Confirm", sleepTime.Confirm);

            var redeemCanvas = Canvas(settings, "RedeemCanvas");
            var code = Obj("Code", redeemCanvas.transform, true, typeof(Image), typeof(InputField)).GetComponent<InputField>();
            var redeemButton = Button(redeemCanvas, "Redeem");
            var redeem = redeemCanvas.gameObject.AddComponent<RedeemCanvasController>().Set("_inputField", code).Set("_redeemButton", redeemButton)
                .Set("_redeemCanvas", redeemCanvas);
            // Both the redeem button and the controller are needed to wire this listener, so it is
            // added after the controller has been built.
            redeemButton.onClick.AddListener(redeem.RedeemCode);
            Button(redeemCanvas, "Close", redeem.CloseRedeemPopup);

            // The filter and language canvases come from Overlay, so they start shut and close
            // themselves. The redeem canvas closes through its controller instead.
            settings.Set("filterContentCanvas", Overlay(settings, "FilterCanvas")).Set("languageCanvas", Overlay(settings, "LanguageCanvas"))
                .Set("redeemCanvas", redeemCanvas).Set("loggedUserText", Add<Text>("LoggedAs", settings.transform));
        }

        /// <summary>Main's news: the news canvas (panel with its list, an inactive window template and a close button) and
        /// the news button with its unread badge.</summary>
        public static void BuildNews()
        {
            // The news canvas has no parent and is built on its own object, apart from any scene
            // root.
            var news = new GameObject("NewsCanvas", typeof(Canvas)).AddComponent<NewsCanvasManager>();
            var panel = Obj("Panel", news.transform);
            // The window is built inactive under the list and carries NewsItemClick from the
            // start. Since the window is inactive, that component's Awake waits until it is
            // activated, by which time the NewsWindowManager added on the next line exists.
            var window = Obj("Window", Obj("List", panel.transform, true, typeof(RectTransform)).transform, false, typeof(RectTransform), typeof(Image), typeof(Button), typeof(NewsItemClick));
            window.AddComponent<NewsWindowManager>().Set("header", Add<TextMeshProUGUI>("Header", window.transform)).Set("subheader", Add<TextMeshProUGUI>("Subheader", window.transform))
                .Set("content", Add<TextMeshProUGUI>("Content", window.transform)).Set("buttonCommand", window.GetComponent<Button>())
                .Set("commandImage", Add<Image>("Picture", window.transform));
            var close = Button(panel.transform, "Close", news.OnCloseClick);
            // The close button's sound component is made inside the chain and handed to the news
            // manager as _closeSound. The button's click itself goes to OnCloseClick.
            news.Set("_newPanel", panel).Set("_closeSound", close.gameObject.AddComponent<PlaySoundWithButton>().Set("_audioClip", Shell.Clip("close_click")));
            var button = new GameObject("ButtonNews", typeof(Image), typeof(Button));
            var badge = Obj("Badge", button.transform);
            // The badge object and its count text are handed over separately: one is the
            // background to show or hide, the other the text holding the unread count.
            button.AddComponent<ButtonNews>().Set("newsCanvas", news).Set("_unreadNewsBackground", badge).Set("_unreadNewsCountText", Add<TextMeshProUGUI>("Count", badge.transform));
        }

        /// <summary>
        /// The search includes inactive objects, which is required because canvases are built
        /// inactive. First throws if no object has the canvas name. Find looks only at direct
        /// children and gives null when the name is missing.
        /// </summary>
        static Transform Part(string canvas, string name) => UnityEngine.Object.FindObjectsOfType<Transform>(true).First(t => t.name == canvas).Find(name);

        /// <summary>Opens "Register" and logs in there as a person would: the login form, e-mail, password, confirm; false
        /// when "Register" does not open.</summary>
        public static bool LogIn(string email, string password, int maxFrames)
        {
            // Navigation starts the load. The builder registered for "Register" then runs as that
            // scene opens.
            SceneNavigation.Instance.GoToRegister();
            // Frames are run until the active scene reports the name "Register". If it has not
            // done so within maxFrames, the method gives up and returns false before touching any
            // UI.
            if (!EngineHost.RunUntil(() => SceneManager.GetActiveScene().name == "Register", maxFrames)) return false;
            // A short extra run lets the freshly built scene settle before the first button is
            // pressed.
            EngineHost.RunFor(0.2f);
            // Invoking onClick runs the button's listeners directly, here flow.ToLogin, with no
            // pointer event involved.
            Part("LoginRegisterCanvas", "Login").GetComponent<Button>().onClick.Invoke();
            Part("LoginCanvas", "Email").GetComponent<TMP_InputField>().SimulateTyping(email);
            Part("LoginCanvas", "Password").GetComponent<TMP_InputField>().SimulateTyping(password);
            // True means only that the form was filled and Confirm pressed. The outcome of the
            // login is not awaited or checked.
            Part("LoginCanvas", "Confirm").GetComponent<Button>().onClick.Invoke();
            return true;
        }
    }

    /// <summary>The news item prefab's click, on the item and on every copy the list makes: its button calls the item's
    /// OnClick.</summary>
    public class NewsItemClick : MonoBehaviour
    {
        /// <summary>
        /// Listeners added with AddListener at run time are not copied when an object is
        /// instantiated. Doing the wiring in Awake therefore gives each copy the list makes its own
        /// link to its own NewsWindowManager.
        /// </summary>
        void Awake() => GetComponent<Button>().onClick.AddListener(GetComponent<NewsWindowManager>().OnClick);
    }
}
