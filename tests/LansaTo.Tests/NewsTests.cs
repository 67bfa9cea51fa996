/*
 * Tests the news panel on Main. Server news are merged with the JSON cache in dataNews.json,
 * pictures are saved into the documents folder, the button shows a badge with the unread count,
 * and an item with a promotion link opens the promotion notice. Other tests cover showing the
 * cache offline, showing it after a failed news request, and not caching a picture the server
 * answers with an error.
 */
using System.IO;
using System.Linq;
using StandIn;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace LansaTo.Tests
{
    public class NewsTests
    {
        public NewsTests() => TestApp.Reset();

        static string Document(string name) => PathUtil.Instance.GetDocumentFilePath(name);

        /// <summary>Main as the app reaches it, with its news canvas and news button.</summary>
        static (NewsCanvasManager, ButtonNews) OpenMain()
        {
            ShellApp.BootToMain();
            return (TestApp.Find<NewsCanvasManager>(), TestApp.Find<ButtonNews>());
        }

        /// <summary>
        /// Searches inactive objects too, then keeps only the active windows sorted by sibling
        /// index, so index 0 is the first window in the list.
        /// </summary>
        static NewsWindowManager[] Windows => Object.FindObjectsOfType<NewsWindowManager>(true).Where(w => w.gameObject.activeSelf).OrderBy(w => w.transform.GetSiblingIndex()).ToArray();

        static string Header(NewsWindowManager w) => w.transform.Find("Header").GetComponent<TextMeshProUGUI>().text;

        /// <summary>
        /// Returns whether the badge is shown and, through count, its number text, which is read
        /// even while the badge is hidden.
        /// </summary>
        static bool Badge(ButtonNews button, out string count)
        {
            count = button.transform.Find("Badge/Count").GetComponent<TextMeshProUGUI>().text;
            return button.transform.Find("Badge").gameObject.activeSelf;
        }

        [Fact]
        public void NewsAreMergedWithTheCacheCountedAndOpenedFromTheButton()
        {
            // Seeds the cache with two read items before Main opens: id 4 without a picture, and
            // id 3 with a picture URL.
            File.WriteAllText(Document("dataNews.json"), "{\"array\":[{\"Id\":4,\"Header\":\"Antiga\",\"read\":true},{\"Id\":3,\"Header\":\"Novos episódios!\"," +
                "\"ImageUrl\":\"" + StandInServer.BaseUrl + "images/news-temporada.png\",\"read\":true}]}");
            var (news, button) = OpenMain();
            TestApp.RunUntil(() => Windows.Length == 3 && Windows.All(w => w.transform.Find("Picture").GetComponent<Image>().sprite != null));

            // After the merge id 4 is gone and id 3 keeps its header. The cache holds ids 3, 2, 1
            // in that order, and the two new items make the badge read 2.
            Assert.Equal(new[] { "Novos episódios!", "Assine o Lansato", "Jogo novo" }, Windows.Select(Header));
            Assert.True(Badge(button, out var count));
            Assert.Equal("2", count);
            Assert.True(button.GetComponent<Image>().enabled);
            Assert.True(File.Exists(Document("news-assinatura.png")));
            Assert.Equal(new[] { 3, 2, 1 }, JsonTools.JsonHelper.getJsonArray<News>(File.ReadAllText(Document("dataNews.json"))).Select(n => n.Id));

            button.GetComponent<Button>().onClick.Invoke();
            Assert.True(news.IsOpen);
            // Opening the panel hides the badge.
            Assert.False(Badge(button, out _));

            // Waits until the store offers its monthly item before the taps.
            TestApp.RunUntil(() => PurchaseHandler.Instance.GetItem(SubscriptionOption.Monthly) != null);
            VideoScreens.Tap(Windows[0].gameObject);  // an item without a promo link does nothing
            Assert.True(news.IsOpen && !NotificationPanelController.Instance.PromotionNotificationIsOpen);
            VideoScreens.Tap(Windows[1].gameObject);
            // The second window's item opens the promotion notice and closes the news panel.
            Assert.True(NotificationPanelController.Instance.PromotionNotificationIsOpen);
            Assert.False(news.IsOpen);
            Assert.Empty(EngineHost.Exceptions);
        }

        [Fact]
        public void OfflineTheCachedNewsAndPicturesAreShown()
        {
            var (news, button) = OpenMain();
            TestApp.RunUntil(() => Windows.Length == 3 && Windows.All(w => w.transform.Find("Picture").GetComponent<Image>().sprite != null));
            button.GetComponent<Button>().onClick.Invoke();

            // A second app run after the first one filled the cache: this time there is no server
            // and the user is premium.
            EngineHost.Reset();
            StandInServer.Requests.Clear();
            StandInServer.Online = false;
            GameManagerSingleton.Instance.User = new UserForm { PremiumAccount = true };
            (news, button) = OpenMain();
            EngineHost.Run(5);
            // Only two headers show this time, and each picture is the cached texture, 32 pixels
            // wide.
            Assert.Equal(new[] { "Novos episódios!", "Jogo novo" }, Windows.Select(Header));
            Assert.All(Windows, w => Assert.Equal(32, w.transform.Find("Picture").GetComponent<Image>().sprite.texture.width));
            Assert.False(Badge(button, out _));
            Assert.True(button.GetComponent<Image>().enabled);
            // No news or image request was made while offline.
            Assert.DoesNotContain(StandInServer.Requests, r => r.Contains("news") || r.Contains("images"));
        }

        [Fact]
        public void WhenTheNewsRequestFailsTheCachedNewsAreShown()
        {
            OpenMain();
            TestApp.RunUntil(() => Windows.Length == 3);

            EngineHost.Reset();
            ShellApp.BootToSplash();
            StandInServer.Online = false;
            ShellApp.Navigate(() => SceneNavigation.Instance.GoToMain(), "Main");
            TestApp.RunUntil(() => Windows.Length == 3, 2000);
            // The news-list request was tried and failed, yet all three cached windows appear.
            Assert.Contains(StandInServer.Requests, r => r.Contains("news-list"));
        }

        [Fact]
        public void APictureTheServerAnswersWithAnErrorIsNotCached()
        {
            var (news, _) = OpenMain();
            TestApp.RunUntil(() => Windows.Length == 3 && Windows.All(w => w.transform.Find("Picture").GetComponent<Image>().sprite != null));
            var window = Windows[0];
            var picture = window.transform.Find("Picture").GetComponent<Image>();
            var sprite = picture.sprite;

            // Runs the first window's setup again with a picture URL that the server answers with
            // an error. Each MoveNext call in the wait advances the enumerator by one step until
            // it finishes.
            var setup = window.Setup(new News(9, "Sem foto", "", "", StandInServer.BaseUrl + "images/nenhuma.png", "", "", false), news);
            TestApp.RunUntil(() => !setup.MoveNext());
            Assert.False(File.Exists(Document("nenhuma.png")));
            // No file is written and the window keeps its earlier sprite.
            Assert.Same(sprite, picture.sprite);
        }
    }
}
