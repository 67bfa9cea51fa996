/*
 * Boots the app from the Loader scene against StandInServer and checks what the content update
 * leaves on disk and in the settings: content and config files that read back through
 * Crypter.LoadAndDecryptRC4 with Key, downloaded bundles, the cache flag and localized text. Tests
 * that boot twice call EngineHost.Reset in between, which unlike TestApp.Reset does not delete the
 * data folder, so the second boot starts from the files the first one saved. The tests expect
 * Boot.Run to return 0 for a start that goes on and 1 where a failing bundle, or no connection and
 * no cache, blocks it.
 */
using System.IO;
using System.Text.RegularExpressions;
using LansaTo.Core;
using LansaTo.Example;
using LansaToCrypto;
using StandIn;
using UnityEngine;
using Xunit;

namespace LansaTo.Tests
{
    public class StartTests
    {
        const string Key = "RC4_KEY_PLACEHOLDER";

        public StartTests() => TestApp.Reset();

        /// <summary>
        /// Called again after every EngineHost.Reset, so the package and the scenes are set up anew
        /// for each boot.
        /// </summary>
        static int BootApp()
        {
            Boot.InstallPackage();
            Boot.RegisterScenes();
            return Boot.Run(20000);
        }

        /// <summary>
        /// Goes through PathUtil so the test reads the same files the app wrote under its data
        /// folder.
        /// </summary>
        static string Document(string name) => PathUtil.Instance.GetDocumentFilePath(name);

        [Fact]
        public void BootsFromLoaderToLoadingWithTheContentSaved()
        {
            Assert.Equal(0, BootApp());
            TestApp.RunUntil(() => ContentPatcher.Instance.IsReady);

            // content.json is kept encrypted: decrypted, it parses to the two cartoons in this
            // order, while its raw text, checked below, holds no "cartoons" key in clear.
            var content = EvvaRo.Content.FromJson(Crypter.LoadAndDecryptRC4(Document("content.json"), Key));
            Assert.Equal(new[] { "turma-do-lago", "estrelinhas" }, System.Array.ConvertAll(content.Cartoons, c => c.Key));
            Assert.StartsWith("{", Crypter.LoadAndDecryptRC4(Document("config.json"), Key));
            Assert.DoesNotContain("cartoons", File.ReadAllText(Document("content.json")));
            Assert.True(File.Exists(Document("main-scene")) && File.Exists(Document("lago-t1-thumbnails")));
            // The cache flag reads 1 once the content has been saved.
            Assert.Equal(1, PlayerPrefs.GetInt("CONTENT_CACHED"));
            // A result other than the key itself shows that localized text for this key was
            // loaded.
            Assert.NotEqual("erasedContent_message", L10N.Get("erasedContent_message"));
            Assert.Empty(EngineHost.Exceptions);
        }

        [Fact]
        public void ABundleWhoseUpdateFailedIsFetchedAtTheNextStart()
        {
            Assert.Equal(0, BootApp());
            TestApp.RunUntil(() => ContentPatcher.Instance.IsReady);
            EngineHost.Run(10);
            // "lago-t1-thumbnails" as an older build left it: older bytes under an older hash.
            File.WriteAllText(Document("lago-t1-thumbnails"), "old\n");
            var manifest = File.ReadAllText(Document("bundles-manifest"));
            // The regex keeps everything up to the bundle's hash value and replaces the value with
            // 0, so ..."lago-t1-thumbnails","hash":"abc123 becomes
            // ..."lago-t1-thumbnails","hash":"0 and the saved hash no longer matches the server's.
            File.WriteAllText(Document("bundles-manifest"), Regex.Replace(manifest, "(\"lago-t1-thumbnails\",\"hash\":\")\\w+", "${1}0"));

            EngineHost.Reset();
            // With this bundle failing on the server the update cannot replace the old file, and
            // the boot is expected to return 1.
            StandInServer.FailingBundle = "lago-t1-thumbnails";
            Assert.Equal(1, BootApp());

            EngineHost.Reset();
            StandInServer.FailingBundle = null;
            // Once the server serves the bundle again, the next boot fetches it, so the file no
            // longer holds the old bytes.
            Assert.Equal(0, BootApp());
            TestApp.RunUntil(() => ContentPatcher.Instance.IsReady);
            Assert.NotEqual("old\n", File.ReadAllText(Document("lago-t1-thumbnails")));
        }

        [Fact]
        public void OfflineWithACacheStartsFromTheSavedFiles()
        {
            Assert.Equal(0, BootApp());
            TestApp.RunUntil(() => ContentPatcher.Instance.IsReady);

            EngineHost.Reset();
            // After one full boot has saved everything, an offline boot must still return 0 and
            // load both cartoons from the saved files.
            StandInServer.Online = false;
            Assert.Equal(0, BootApp());
            TestApp.RunUntil(() => ContentPatcher.Instance.IsReady);
            Assert.Equal(2, App.Instance.Content.Cartoons.Length);
        }

        [Fact]
        public void AnUpdateRemovesTheFilesOfASeasonWhoseVersionChanged()
        {
            Assert.Equal(0, BootApp());
            TestApp.RunUntil(() => ContentPatcher.Instance.IsReady);
            var saved = DataJsonUtil.LoadGameData();
            // Lowering the saved version of the first season makes it differ from the server's
            // version at the next boot; the empty file at that season's thumbnail path must then
            // be removed.
            saved.Cartoons[0].Seasons[0].Version--;
            DataJsonUtil.SaveGameData(saved);
            var stale = Document(saved.Cartoons[0].Seasons[0].Thumbnail);
            // The thumbnail path may include folders, and they must exist before the file can be
            // written.
            Directory.CreateDirectory(Path.GetDirectoryName(stale));
            File.WriteAllText(stale, "");

            EngineHost.Reset();
            Assert.Equal(0, BootApp());
            TestApp.RunUntil(() => ContentPatcher.Instance.IsReady);
            Assert.False(File.Exists(stale));
        }

        [Fact]
        public void ASceneWithoutBundlesLetsTheUpdateFinish()
        {
            Assert.Equal(0, BootApp());
            TestApp.RunUntil(() => ContentPatcher.Instance.IsReady);
            var finished = false;
            ContentPatcher.Instance.Finished += () => finished = true;
            // The handler is attached before Connect so Finished cannot fire unseen; a scene with
            // only a name and no bundles is added, and the rerun update must still finish within
            // 5000 frames.
            App.Instance.Scenes.ScenesList.Add(new EvvaRo.Scene { Name = "Empty" });
            ContentPatcher.Instance.Connect();
            TestApp.RunUntil(() => finished, 5000);
        }

        [Fact]
        public void OfflineWithoutACacheShowsNoInternetAndRetries()
        {
            // Offline with no saved content the boot returns 1 and shows the no-internet panel;
            // once back online, Confirm retries and the app reaches Loading.
            StandInServer.Online = false;
            Assert.Equal(1, BootApp());
            Assert.Equal("no_internet", GameObject.Find("ErrorPanel").transform.Find("Icon").GetComponent<UnityEngine.UI.Image>().sprite.name);

            StandInServer.Online = true;
            GameObject.Find("ErrorPanel").transform.Find("Confirm").GetComponent<UnityEngine.UI.Button>().onClick.Invoke();
            TestApp.RunUntil(() => TestApp.ActiveScene == "Loading");
        }
    }
}
