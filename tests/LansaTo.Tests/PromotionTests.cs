using System;
using StandIn;
using TMPro;
using UnityEngine;
using UnityEngine.Purchasing;
using Xunit;

namespace LansaTo.Tests
{
    public class PromotionTests : IDisposable
    {
        public PromotionTests() { TestApp.Reset(); UnityPurchasing.Paid = false; }

        /// <summary>
        /// Paid and internet reachability are static and outlive a test. Resetting them here keeps
        /// a paid store or carrier-data reachability from carrying into the next test.
        /// </summary>
        public void Dispose()
        {
            UnityPurchasing.Paid = false;
            Application.internetReachability = NetworkReachability.ReachableViaLocalAreaNetwork;
        }

        static NotificationPanelController Panels => NotificationPanelController.Instance;

        static string Label(Component screen, string path) => screen.transform.Find(path).GetComponent<TextMeshProUGUI>().text;

        static void Subscribe(PromotionPanelConfig config)
        {
            OfferScreens.Button(config, "Subscribe").onClick.Invoke();
            ShellApp.AnswerGate(true);
        }

        static Transform ErrorPanel => GameObject.Find("ErrorPanel").transform;

        [Fact]
        public void PaidSubscriptionSendsTheReceiptAndMakesTheUserPremium()
        {
            OfferScreens.Boot();
            OfferScreens.SignIn("familia@lansato.test");
            var config = TestApp.Find<PromotionPanelConfig>();
            UnityPurchasing.Paid = true;
            int succeeded = 0;
            // Once open, the panel shows the yearly plan's duration and price before any plan is
            // chosen.
            Panels.DisplayPromotion(onSuccess: () => succeeded++);
            Assert.True(Panels.PromotionNotificationIsOpen);
            Assert.Equal("Anual", Label(config, "Yearly/Duration"));
            Assert.Equal("R$ 89,90", Label(config, "Yearly/Price"));

            OfferScreens.Button(config, "Yearly").onClick.Invoke();
            // Choosing the yearly plan fills the terms text with that plan's price and a seven-day
            // free period.
            Assert.Equal("Assine por R$ 89,90 na Google após o período grátis de 7 dias.", Label(config, "Terms"));
            Subscribe(config);
            TestApp.RunUntil(() => succeeded > 0);

            // A paid purchase must send the receipt to the server as a PUT to user/payment.
            Assert.Contains("PUT /user/payment", StandInServer.Requests);
            Assert.True(GameManagerSingleton.Instance.User.PremiumAccount);
            Assert.Equal(OfferScreens.Yearly, GameManagerSingleton.Instance.User.ItemId);
            Assert.True(UserForm.FromJson(PlayerPrefs.GetString("current_user")).PremiumAccount);
            // After success the panel closes, no loading panel is left, the success callback has
            // run exactly once and no engine exceptions were logged.
            TestApp.RunUntil(() => !Panels.PromotionNotificationIsOpen);
            Assert.False(Panels.LoadingPanelIsOpen);
            Assert.Equal(1, succeeded);
            Assert.Empty(EngineHost.Exceptions);
        }

        [Fact]
        public void UnpaidStoreIsRefusedAndAPaidRetrySucceedsOnce()
        {
            OfferScreens.Boot();
            OfferScreens.SignIn("familia@lansato.test");
            var config = TestApp.Find<PromotionPanelConfig>();
            int succeeded = 0;
            Panels.DisplayPromotion(onSuccess: () => succeeded++);
            Subscribe(config);
            // An unpaid store ends in the generic error panel. The promotion stays open behind it,
            // so the user can try again from there.
            TestApp.RunUntil(() => Panels.ErrorPanelIsOpen);

            Assert.Equal("error", ErrorPanel.Find("Icon").GetComponent<UnityEngine.UI.Image>().sprite.name);
            Assert.False(Panels.LoadingPanelIsOpen);
            Assert.False(GameManagerSingleton.Instance.User.PremiumAccount);
            Assert.DoesNotContain("PUT /user/payment", StandInServer.Requests);
            Assert.True(Panels.PromotionNotificationIsOpen);

            // After the error is dismissed, the paid retry succeeds. The success count still
            // totals one, so the failed attempt never called it.
            ErrorPanel.Find("Confirm").GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
            UnityPurchasing.Paid = true;
            Subscribe(config);
            TestApp.RunUntil(() => !Panels.PromotionNotificationIsOpen);
            Assert.True(GameManagerSingleton.Instance.User.PremiumAccount);
            Assert.Equal(1, succeeded);
        }

        [Fact]
        public void GuestsGoToRegistrationAndPremiumUsersSkipTheStore()
        {
            OfferScreens.Boot();
            var config = TestApp.Find<PromotionPanelConfig>();
            // With nobody signed in, subscribing loads the Register scene with the alternative
            // scene parameter set.
            Panels.DisplayPromotion();
            Subscribe(config);
            TestApp.RunUntil(() => TestApp.ActiveScene == "Register");
            Assert.True(SceneNavigation.Instance.SceneParameters["alternative"]);

            // A user who is already premium gets the success callback without any payment request
            // being sent.
            OfferScreens.SignIn("assinante@lansato.test");
            int succeeded = 0;
            Panels.DisplayPromotion(onSuccess: () => succeeded++);
            Subscribe(config);
            TestApp.RunUntil(() => succeeded == 1);
            Assert.DoesNotContain("PUT /user/payment", StandInServer.Requests);
        }

        [Fact]
        public void OfflineOrOnUnallowedMobileDataTheStoreWaits()
        {
            OfferScreens.Boot();
            OfferScreens.SignIn("familia@lansato.test");
            var config = TestApp.Find<PromotionPanelConfig>();
            Panels.DisplayPromotion();
            // With the server offline, subscribing shows the no-internet error.
            StandInServer.Online = false;
            Subscribe(config);
            TestApp.RunUntil(() => Panels.ErrorPanelIsOpen);
            Assert.Equal("no_internet", ErrorPanel.Find("Icon").GetComponent<UnityEngine.UI.Image>().sprite.name);
            ErrorPanel.Find("Cancel").GetComponent<UnityEngine.UI.Button>().onClick.Invoke();

            StandInServer.Online = true;
            // Online but on carrier data, the warning error appears first. Ticking its toggle and
            // confirming enables mobile data in the game manager. The purchase then goes on
            // through the gate and ends in the generic error, because the store is unpaid here.
            Application.internetReachability = NetworkReachability.ReachableViaCarrierDataNetwork;
            Subscribe(config);
            TestApp.RunUntil(() => Panels.ErrorPanelIsOpen);
            Assert.Equal("warning", ErrorPanel.Find("Icon").GetComponent<UnityEngine.UI.Image>().sprite.name);
            ErrorPanel.Find("Toggle").GetComponent<UnityEngine.UI.Toggle>().isOn = true;
            ErrorPanel.Find("Confirm").GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
            Assert.True(GameManagerSingleton.Instance.IsEnabledMobileData);
            ShellApp.AnswerGate(true);
            TestApp.RunUntil(() => Panels.ErrorPanelIsOpen);
            Assert.Equal("error", ErrorPanel.Find("Icon").GetComponent<UnityEngine.UI.Image>().sprite.name);
        }

        [Fact]
        public void PromotionParametersComeFromTheServerAndStayCachedOffline()
        {
            var game = GameManagerSingleton.Instance;
            // The test waits for randomVideos to arrive from the server. It then checks the chance
            // of 85, the 0.7 delay, and that the raw JSON is cached under PROMOTION_PARAM.
            TestApp.RunUntil(() => game.PromotionParameters?.RandomVideos == true);
            Assert.Equal(85, game.PromotionParameters.ChanceToShowPromotion);
            Assert.Equal(0.7f, game.PromotionParameters.ShowPromotionDelay);
            Assert.Contains("\"randomVideos\":true", PlayerPrefs.GetString("PROMOTION_PARAM"));

            // After an engine reset with the server offline, RandomVideos is still false one frame
            // in, yet it later turns true with no server, so the value comes from the cache.
            EngineHost.Reset();
            StandInServer.Online = false;
            game = GameManagerSingleton.Instance;
            EngineHost.Step();
            Assert.False(game.PromotionParameters.RandomVideos);
            TestApp.RunUntil(() => game.PromotionParameters.RandomVideos);

            PlayerPrefs.DeleteKey("PROMOTION_PARAM");  // nothing cached: the request is asked again, not at once
            StandInServer.Requests.Clear();
            // With the cache gone, one call to LoadPromotionParameters yields exactly one
            // parameters request within three seconds.
            game.LoadPromotionParameters();
            EngineHost.RunFor(3f);
            Assert.Single(StandInServer.Requests, r => r.EndsWith("/parameters"));
        }
    }
}
