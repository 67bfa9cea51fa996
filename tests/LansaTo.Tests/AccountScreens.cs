// Helpers of the account tests: the app booted and an account scene opened or logged into as the app does it (the
// scenes built by the example's builders), their parts found by name, the pop-up on screen, and calls to the
// stand-in server.
using System;
using System.Net.Http;
using System.Security.Cryptography;
using System.Text;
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

        /// <summary>Boots the app and opens the scene from its bundle through scene navigation.</summary>
        public static void Open(string scene)
        {
            GameScenes.OpenThroughApp(scene);
            EngineHost.RunFor(0.2f);
        }

        /// <summary>Boots the app to Main and logs in on "Register" as a person typing there would; waits for the saved user.</summary>
        public static void LogIn(string email)
        {
            ShellApp.BootToMain();
            Xunit.Assert.True(Accounts.LogIn(email, Password, 20000));
            TestApp.RunUntil(() => GameManagerSingleton.Instance.User?.IsComplete == true);
        }

        /// <summary>The child of an object of the open scenes (found even while shut).</summary>
        public static T Part<T>(string parent, string name) where T : Component => ShellApp.Find<Transform>(parent).Find(name).GetComponent<T>();

        /// <summary>Lets a frame pass (a tap comes after what is on screen has started), then clicks a button.</summary>
        public static void Press(string parent, string button)
        {
            EngineHost.Step();
            Part<Button>(parent, button).onClick.Invoke();
        }

        public static TMP_InputField Field(string form, LoginInputField.Type type) => Part<TMP_InputField>(form, type.ToString());

        public static bool Shown(string name) => ShellApp.Find<Transform>(name).gameObject.activeSelf;

        /// <summary>The text of the pop-up on screen, or null.</summary>
        public static string Popup => GameObject.Find("PopUpErrorPanel")?.GetComponentInChildren<PopUpErrorPanelConfig>().Content.text;

        public static void WaitPopup(string key) => TestApp.RunUntil(() => Popup == L10N.Get(key));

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
}
