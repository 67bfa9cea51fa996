// Test helpers for the subscription offer, the news and the gift-card redeem: their screens built in code as their
// scenes hold them and a signed-in account.
using System;
using System.Linq;
using System.Reflection;
using LansaTo.Network;
using TMPro;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

namespace LansaTo.Tests
{
    static class OfferScreens
    {
        public const string Yearly = "com.melvodor.lansato.assinatura.yearly";

        static GameObject Child(Transform parent, string name, bool active = true, params Type[] components)
        {
            var go = new GameObject(name, components);
            go.transform.SetParent(parent, false);
            go.SetActive(active);
            return go;
        }

        static TextMeshProUGUI Text(Transform parent, string name, string text = "")
        {
            var label = Child(parent, name, true, typeof(TextMeshProUGUI)).GetComponent<TextMeshProUGUI>();
            label.text = text;
            return label;
        }

        /// <summary>Boots from "Loader" (configuration, content); the store opens as the singleton scene does.</summary>
        public static void Boot()
        {
            UnityPurchasing.Prices[Yearly] = 89.90m;
            LansaTo.Example.Boot.InstallPackage();
            LansaTo.Example.Boot.RegisterScenes();
            Assert.Equal(0, LansaTo.Example.Boot.Run(20000));
            EngineHost.RunFor(0.5f);
            TestApp.RunUntil(() => PurchaseHandler.Instance.GetItem(SubscriptionOption.Monthly) != null);
        }

        /// <summary>Signs in through WebServices and keeps the account as the current user.</summary>
        public static UserForm SignIn(string email)
        {
            UserForm user = null;
            WebServices.Instance.UserLogin(email, "senha123", (r, e) => user = new UserForm
            {
                UserId = r.UserId, Email = email, IdToken = r.IdToken, AccessToken = r.AccessToken, RefreshToken = r.RefreshToken,
                PremiumAccount = r.Authorized, ItemId = r.ItemId, Information = new UserInformation(r.User.Name, r.User.Gender, r.User.Birthday)
            });
            TestApp.RunUntil(() => user != null);
            GameManagerSingleton.Instance.SavePlayerPrefsUserForm(user);
            return user;
        }

        /// <summary>The promotion panel's config, with its plans as the notification panels prefab holds them.</summary>
        public static PromotionPanelConfig BuildPlans() => TestApp.Find<PromotionPanelConfig>();

        public static Button Button(Component screen, string name) => screen.transform.Find(name).GetComponent<Button>();

        /// <summary>The Main scene's news canvas (panel, list, an inactive window template) and the news button with its badge.</summary>
        public static (NewsCanvasManager, ButtonNews) BuildNews()
        {
            NewsCanvasManager news = null;
            ButtonNews button = null;
            EngineHost.Build(() =>
            {
                news = new GameObject("NewsCanvas", typeof(Canvas)).AddComponent<NewsCanvasManager>();
                var panel = Child(news.transform, "Panel");
                var window = Child(Child(panel.transform, "List", true, typeof(RectTransform)).transform, "Window", false, typeof(RectTransform), typeof(Image), typeof(Button));
                window.AddComponent<NewsWindowManager>().Set("header", Text(window.transform, "Header")).Set("subheader", Text(window.transform, "Subheader"))
                    .Set("content", Text(window.transform, "Content")).Set("buttonCommand", window.GetComponent<Button>())
                    .Set("commandImage", Child(window.transform, "Picture", true, typeof(Image)).GetComponent<Image>());
                news.Set("_newPanel", panel);
                var go = new GameObject("ButtonNews", typeof(Image), typeof(Button));
                var badge = Child(go.transform, "Badge");
                button = go.AddComponent<ButtonNews>().Set("newsCanvas", news).Set("_unreadNewsBackground", badge).Set("_unreadNewsCountText", Text(badge.transform, "Count"));
            });
            return (news, button);
        }

        /// <summary>The settings' redeem canvas: the code field, the redeem and close buttons.</summary>
        public static RedeemCanvasScreen BuildRedeem()
        {
            var screen = new RedeemCanvasScreen();
            EngineHost.Build(() =>
            {
                var canvas = new GameObject("RedeemCanvas", typeof(Canvas));
                screen.Code = Child(canvas.transform, "Code", true, typeof(InputField)).GetComponent<InputField>();
                screen.Redeem = Child(canvas.transform, "Redeem", true, typeof(Image), typeof(Button)).GetComponent<Button>();
                var controller = canvas.AddComponent<LansaTo.Settings.RedeemCanvasController>().Set("_inputField", screen.Code)
                    .Set("_redeemButton", screen.Redeem).Set("_redeemCanvas", canvas.GetComponent<Canvas>());
                screen.Redeem.onClick.AddListener(controller.RedeemCode);
                screen.Close = Child(canvas.transform, "Close", true, typeof(Image), typeof(Button)).GetComponent<Button>();
                screen.Close.onClick.AddListener(controller.CloseRedeemPopup);
            });
            return screen;
        }

        public sealed class RedeemCanvasScreen
        {
            public InputField Code;
            public Button Redeem, Close;

            /// <summary>Types the code one character at a time.</summary>
            public void Type(string code)
            {
                Code.text = "";
                foreach (var c in code) Code.text += c;
            }
        }
    }
}
