// Test helpers for the subscription offer: the app booted with its store open, a signed-in account, a button of a screen.
using LansaTo.Network;
using UnityEngine;
using UnityEngine.Purchasing;
using UnityEngine.UI;
using Xunit;

namespace LansaTo.Tests
{
    static class OfferScreens
    {
        public const string Yearly = "com.melvodor.lansato.assinatura.yearly";

        /// <summary>Boots from "Loader" (configuration, content); the store opens in the singletons scene.</summary>
        public static void Boot()
        {
            UnityPurchasing.Prices[Yearly] = 89.90m;
            LansaTo.Example.Boot.InstallPackage();
            LansaTo.Example.Boot.RegisterScenes();
            Assert.Equal(0, LansaTo.Example.Boot.Run(20000));
            EngineHost.RunFor(0.5f);
            TestApp.RunUntil(() => TestApp.Find<PurchaseHandler>().GetItem(SubscriptionOption.Monthly) != null);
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

        public static Button Button(Component screen, string name) => screen.transform.Find(name).GetComponent<Button>();
    }
}
