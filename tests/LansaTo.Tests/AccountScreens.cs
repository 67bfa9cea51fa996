// Helpers of the account tests: the app as after its start (configuration and texts downloaded, camera and panels
// built), the login and profile scenes built as their scene files would hold them, and calls to the stand-in server.
using System;
using System.Linq;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
using EvvaRo;
using LansaTo.Core;
using LansaTo.Example;
using Newtonsoft.Json.Linq;
using StandIn;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace LansaTo.Tests
{
    public static class AccountScreens
    {
        public const string Password = "senha123";
        static readonly HttpClient Client = new HttpClient();

        /// <summary>The start's part: configuration and language file downloaded, camera and notification panels built.</summary>
        public static void Online()
        {
            App.Instance.Configuration = AppConfig.FromJson(Server("GET", "config"));
            System.IO.File.WriteAllText(PathUtil.Instance.GetDocumentFilePath("pt"), Server("GET", "languages/pt"));
            Boot.BuildCamera();
            Boot.BuildNotificationPanels();
        }

        public static T Child<T>(Transform parent, string name, bool active = true) where T : Component
        {
            var go = new GameObject(name);
            go.transform.SetParent(parent, false);
            go.SetActive(active);
            return go.GetComponent<T>() ?? go.AddComponent<T>();
        }

        public static TMP_InputField Field(Component form, LoginInputField.Type type, bool toOverride = false)
        {
            var input = Child<TMP_InputField>(form.transform, type.ToString());
            input.gameObject.AddComponent<LoginInputField>().Set("myType", type).Set("toOverride", toOverride);
            return input;
        }

        public static Canvas Form<T>(Component parent, string name) where T : FormCanvasManager
        {
            var canvas = Child<Canvas>(parent.transform, name, false);
            canvas.gameObject.AddComponent<T>();
            return canvas;
        }

        /// <summary>The text of the pop-up on screen, or null.</summary>
        public static string Popup => GameObject.Find("PopUpErrorPanel")?.GetComponentInChildren<PopUpErrorPanelConfig>().Content.text;

        public static void WaitPopup(string key) => TestApp.RunUntil(() => Popup == L10N.Get(key));

        public static void Click(string panel, string button) =>
            GameObject.Find(panel).transform.Find(button).GetComponent<Button>().onClick.Invoke();

        /// <summary>Logs in through the login scene, as a person typing on it would, and waits for the saved user.</summary>
        public static LoginScene LogIn(string email)
        {
            var scene = LoginScene.Build();
            scene.Flow.ToLogin();
            scene.LoginEmail.SimulateTyping(email);
            scene.LoginPassword.SimulateTyping(Password);
            scene.Flow.LoginConditionalNavigation();
            TestApp.RunUntil(() => GameManagerSingleton.Instance.User?.IsComplete == true);
            return scene;
        }

        /// <summary>Calls the stand-in server as another app would (the password is sent as the app sends it).</summary>
        public static string Server(string method, string path, object body = null, string token = null)
        {
            var request = new HttpRequestMessage(new HttpMethod(method), StandInServer.BaseUrl + path);
            if (body != null) request.Content = new StringContent(JObject.FromObject(body).ToString(), Encoding.UTF8, "application/json");
            if (token != null) request.Headers.Add("Auth", token);
            return Client.Send(request).Content.ReadAsStringAsync().Result;
        }

        public static string LoginElsewhere(string email) =>
            (string)JObject.Parse(Server("POST", "user/login", new
            {
                email,
                password = Convert.ToHexStringLower(SHA1.HashData(Encoding.UTF8.GetBytes(Password + "_lansatoapp"))),
            }))["data"]["idToken"];
    }

    /// <summary>The "Register" scene: the flow, its canvas manager and the forms on its canvases.</summary>
    public sealed class LoginScene
    {
        public LoginRegisterScreenFlow Flow;
        public Canvas LoginRegister, Register, Login, Recover, Age, FirstProfile, ProfileCreation, Picture;
        public TMP_InputField RegisterEmail, RegisterPassword, RegisterName, RegisterBirthday, LoginEmail, LoginPassword, RecoverEmail,
            AgeBirthday, ProfileName, ProfileAge;
        public Button Hippo;

        public static LoginScene Build()
        {
            var s = new LoginScene();
            EngineHost.Build(() =>
            {
                var root = new GameObject("LoginRegister").transform;
                var manager = root.gameObject.AddComponent<LoginRegisterCanvasManager>();
                s.Flow = root.gameObject.AddComponent<LoginRegisterScreenFlow>();
                s.Flow.canvasManager = manager;
                s.LoginRegister = AccountScreens.Child<Canvas>(root, "LoginRegisterCanvas", false);
                s.Register = AccountScreens.Form<RegisterCanvasManager>(root, "RegisterCanvas");
                s.RegisterEmail = AccountScreens.Field(s.Register, LoginInputField.Type.Email);
                s.RegisterPassword = AccountScreens.Field(s.Register, LoginInputField.Type.Password);
                s.RegisterName = AccountScreens.Field(s.Register, LoginInputField.Type.Name);
                s.RegisterBirthday = AccountScreens.Field(s.Register, LoginInputField.Type.Birthday);
                s.Login = AccountScreens.Form<FormCanvasManager>(root, "LoginCanvas");
                s.LoginEmail = AccountScreens.Field(s.Login, LoginInputField.Type.Email);
                s.LoginPassword = AccountScreens.Field(s.Login, LoginInputField.Type.Password);
                s.Recover = AccountScreens.Form<RecoverPasswordCanvasManager>(root, "RecoverCanvas");
                s.RecoverEmail = AccountScreens.Field(s.Recover, LoginInputField.Type.Email);
                s.Recover.GetComponent<RecoverPasswordCanvasManager>().Set("emailInput", s.RecoverEmail.GetComponent<LoginInputField>());
                s.Age = AccountScreens.Form<FormCanvasManager>(root, "AgeCanvas");
                s.AgeBirthday = AccountScreens.Field(s.Age, LoginInputField.Type.Birthday);
                s.FirstProfile = AccountScreens.Child<Canvas>(root, "FirstProfileCanvas", false);
                s.ProfileCreation = AccountScreens.Form<ProfileCreationCanvasManager>(root, "ProfileCreationCanvas");
                s.ProfileName = AccountScreens.Field(s.ProfileCreation, LoginInputField.Type.ProfileName);
                s.ProfileAge = AccountScreens.Field(s.ProfileCreation, LoginInputField.Type.ProfileAge);
                var image = AccountScreens.Child<Image>(s.ProfileCreation.transform, "Avatar").gameObject.AddComponent<LoginInputImage>();
                s.Picture = AccountScreens.Child<Canvas>(root, "PictureCanvas", false);
                var hippo = AccountScreens.Child<Image>(s.Picture.transform, "Hippo");
                hippo.sprite = Placeholder.Create(typeof(Sprite), "hippo") as Sprite;
                s.Hippo = hippo.gameObject.AddComponent<Button>();
                s.Hippo.gameObject.AddComponent<ProfilePictureSelector>().Set("myPicture", Profile.Picture.Hippo).Set("profileImage", image);
                manager.Set("loginRegisterCanvas", s.LoginRegister).Set("registerCanvas", s.Register).Set("ageConfirmCanvas", s.Age)
                    .Set("recoverPasswordCanvas", s.Recover).Set("loginCanvas", s.Login).Set("firstProfileCanvas", s.FirstProfile)
                    .Set("profileCreationCanvas", s.ProfileCreation).Set("profilePictureCanvas", s.Picture);
            });
            EngineHost.Step();
            return s;
        }
    }
    /// <summary>The "ProfileManager" scene: the flow, its canvases, the profile forms, the rows and the step buttons.</summary>
    public sealed class ProfileScene
    {
        public GameObject Root;
        public Canvas First, Creation, Edit, Manager;
        public TMP_InputField Name, Age, EditName;
        public Transform Rows;
        readonly System.Collections.Generic.Dictionary<ProfileButton.Type, Button> steps = new System.Collections.Generic.Dictionary<ProfileButton.Type, Button>();
        public Button Hippo, Dog;

        public void Press(ProfileButton.Type step) { steps[step].onClick.Invoke(); EngineHost.Step(); }

        public ProfileSelectionButton Row(string name) =>
            Rows.GetComponentsInChildren<ProfileSelectionButton>().First(r => r.profile.Name == name);

        static Button Picture(Canvas canvas, Profile.Picture picture, LoginInputImage image, bool toOverride)
        {
            var face = AccountScreens.Child<Image>(canvas.transform, picture.ToString());
            face.sprite = Placeholder.Create(typeof(Sprite), picture.ToString().ToLower()) as Sprite;
            face.gameObject.AddComponent<ProfilePictureSelector>().Set("myPicture", picture).Set("profileImage", image).Set("toOverride", toOverride);
            return face.gameObject.AddComponent<Button>();
        }

        static LoginInputImage Form(Canvas canvas, TMP_InputField name, TMP_InputField age)
        {
            var image = AccountScreens.Child<Image>(canvas.transform, "Avatar").gameObject.AddComponent<LoginInputImage>();
            canvas.GetComponent<ProfileCreationCanvasManager>().Set("nameInput", name.GetComponent<LoginInputField>())
                .Set("ageInput", age.GetComponent<LoginInputField>()).Set("image", image);
            return image;
        }

        public static ProfileScene Build()
        {
            var s = new ProfileScene();
            EngineHost.Build(() =>
            {
                s.Root = new GameObject("ProfileManager");
                var root = s.Root.transform;
                var manager = s.Root.AddComponent<ProfileCanvasManager>();
                s.Root.AddComponent<ProfileScreenFlow>().canvasManager = manager;
                s.First = AccountScreens.Child<Canvas>(root, "FirstProfileCanvas", false);
                s.Creation = AccountScreens.Form<ProfileCreationCanvasManager>(s.Root.transform, "CreationCanvas");
                s.Name = AccountScreens.Field(s.Creation, LoginInputField.Type.ProfileName);
                s.Age = AccountScreens.Field(s.Creation, LoginInputField.Type.ProfileAge);
                var image = Form(s.Creation, s.Name, s.Age);
                s.Edit = AccountScreens.Form<ProfileCreationCanvasManager>(s.Root.transform, "EditCanvas");
                s.EditName = AccountScreens.Field(s.Edit, LoginInputField.Type.ProfileName, true);
                var editImage = Form(s.Edit, s.EditName, AccountScreens.Field(s.Edit, LoginInputField.Type.ProfileAge, true));
                var picture = AccountScreens.Child<Canvas>(root, "PictureCanvas", false);
                s.Hippo = Picture(picture, Profile.Picture.Hippo, image, false);
                var pictureEdit = AccountScreens.Child<Canvas>(root, "PictureEditCanvas", false);
                s.Dog = Picture(pictureEdit, Profile.Picture.Dog, editImage, true);
                s.Manager = AccountScreens.Child<Canvas>(root, "ManagerCanvas", false);
                s.Rows = AccountScreens.Child<RectTransform>(s.Manager.transform, "Content");
                var row = AccountScreens.Child<Image>(AccountScreens.Child<RectTransform>(root, "Prefabs", false), "Row");
                row.gameObject.AddComponent<Button>();
                var rowView = row.gameObject.AddComponent<ProfileSelectionButton>().Set("profileImage", row)
                    .Set("profileName", AccountScreens.Child<Text>(row.transform, "Name")).Set("profileAge", AccountScreens.Child<Text>(row.transform, "Age"))
                    .Set("sprites", Enum.GetNames(typeof(Profile.Picture)).Select(n => Placeholder.Create(typeof(Sprite), n.ToLower()) as Sprite).ToList());
                rowView.editButton = AccountScreens.Child<Button>(row.transform, "Edit");
                rowView.deleteButton = AccountScreens.Child<Button>(row.transform, "Delete");
                s.Manager.gameObject.AddComponent<ProfileManagerCanvas>().Set("buttonProfile", rowView).Set("content", s.Rows);
                manager.Set("firstProfileCanvas", s.First).Set("profileCreationCanvas", s.Creation).Set("profileEditCanvas", s.Edit)
                    .Set("profilePictureCanvas", picture).Set("profilePictureEditCanvas", pictureEdit)
                    .Set("profileConfirmationCanvas", AccountScreens.Child<Canvas>(root, "ConfirmationCanvas", false)).Set("profileManagerCanvas", s.Manager);
                foreach (ProfileButton.Type step in Enum.GetValues(typeof(ProfileButton.Type)))
                {
                    s.steps[step] = AccountScreens.Child<Button>(root, step.ToString());
                    s.steps[step].gameObject.AddComponent<ProfileButton>().myType = step;
                }
            });
            EngineHost.Step();
            return s;
        }
    }
}
