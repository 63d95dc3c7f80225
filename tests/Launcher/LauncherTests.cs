/*
 * Runs the launcher and opens a simulation by its code, either directly or by downloading its
 * asset bundle from a local HTTP server, and checks the loading of the platform's language. The
 * constructor points PROGRAM_DATA at a fresh temporary folder and empties AssetBundleTrial's
 * static lists of loaded scenes and bundles, so each test starts with nothing loaded. Dispose
 * writes back the launcher settings copied at construction, clears the shared static state and
 * deletes the folder. StartLauncher comes before Open, since it sets the bundle URL and the load
 * mode.
 */
using System;
using System.Collections;
using System.IO;
using System.Linq;
using System.Reflection;
using BundleServer;
using PelmeLix;
using Player;
using UnityEngine;
using UnityEngine.StandIn;
using UnityEngine.UI;
using Xunit;

namespace Tests.Launcher
{
    // The launcher (AssetBundleTrial) opening a simulation by its code, straight away and through its asset
    // bundle from a loopback server; and the language the platform's texts are shown in.
    public class LauncherTests : IDisposable
    {
        const string Code = "GARNOVO091001";
        const string Scene = "GARNOVO091001_UniversalLawOfGravitation";
        const BindingFlags Any = BindingFlags.Instance | BindingFlags.Static | BindingFlags.NonPublic | BindingFlags.Public;
        /// <summary>
        /// The GUID gives each test instance its own folder, so bundle caches don't carry over
        /// between tests.
        /// </summary>
        readonly string data = Path.Combine(Path.GetTempPath(), "program-tests-" + Guid.NewGuid().ToString("N"));
        /// <summary>
        /// A copy of the launcher settings taken before any test changes them, written back in
        /// Dispose.
        /// </summary>
        readonly System.Collections.Generic.Dictionary<string, string> settings = Scenes.LauncherSettings.ToDictionary(kv => kv.Key, kv => kv.Value);

        public LauncherTests()
        {
            // A fresh player: its own data folder and bundle cache, no bundle loaded in this process
            Environment.SetEnvironmentVariable("PROGRAM_DATA", data);
            var trial = Scenes.ProjectType("AssetBundleTrial");
            // These lists are static, so without clearing they would still hold what an earlier
            // test in the same process loaded.
            foreach (var f in new[] { "loadedSceneNames", "loadedScenePaths", "loadedAssetBundles" }) ((IList)trial.GetField(f, Any).GetValue(null)).Clear();
        }

        public void Dispose()
        {
            foreach (var kv in settings) Scenes.LauncherSettings[kv.Key] = kv.Value;
            Environment.SetEnvironmentVariable("PROGRAM_DATA", null);
            SceneController.currentExperiment = null;
            LanguageManager.languageData = null;
            if (Directory.Exists(data)) Directory.Delete(data, true);
        }

        static T Field<T>(string name)
        {
            var type = Scenes.ProjectType("AssetBundleTrial");
            // Reads a field, private or not, from the live AssetBundleTrial instance found in the
            // scene.
            return (T)type.GetField(name, Any).GetValue(UnityEngine.Object.FindObjectOfType(type));
        }

        static void StartLauncher(string url, bool fromBundles = true)
        {
            Scenes.LauncherSettings["assetBundleBaseURL"] = url;
            Scenes.LauncherSettings["shouldLoadFromAssetBundle"] = fromBundles.ToString();
            Assert.True(Driver.Start(null));
        }

        [Fact]
        public void OpensByCodeOnItsTabAndRefusesAnEmptyName()
        {
            // Bundles are off, so the unreachable URL goes unused. An empty name is logged as
            // invalid and leaves the launcher up; a code with @2 opens the scene on its second
            // tab, whose tip appears.
            StartLauncher("http://127.0.0.1:1", fromBundles: false);
            Player.Launcher.Open("");
            Assert.Contains("log: Invalid scene name", Engine.Logs);
            Assert.Equal(Scenes.Launcher, Engine.ActiveScene);

            Player.Launcher.Open(Code + "@2");
            Driver.Wait(2);
            Assert.Equal(Scene, Engine.ActiveScene);
            Assert.Equal(Code, SceneController.currentExperiment);
            Assert.Contains(Driver.Texts(), t => t.text == "tab2tip");
        }

        [Fact]
        public void OpensThroughItsBundleThenFromTheCacheWithTheServerStopped()
        {
            using (var server = new Server(Server.Files))
            {
                StartLauncher(server.Url);
                Player.Launcher.Open(Code);
                Driver.Wait(1);
                Assert.Equal(Scene, Engine.ActiveScene);
            }

            // The server is gone but the same base URL is reused, so the manifest and CRC come
            // from the data folder's cache and the scene still opens.
            StartLauncher(Scenes.LauncherSettings["assetBundleBaseURL"]);
            Player.Launcher.Open(Code);
            Assert.Contains("log: Linux manifest loaded from disk", Engine.Logs);
            Assert.Contains("log: CRC loaded from disk", Engine.Logs);
            Driver.Wait(1);
            Assert.Equal(Scene, Engine.ActiveScene);
        }

        [Fact]
        public void ShowsTheErrorAndRetriesWhenTheServerIsDown()
        {
            // A free port with nothing listening makes the first open fail with the retry button
            // and the connection message. A server then started on that port lets OnRetry, called
            // by reflection, load the scene.
            int port = Server.FreePort();
            StartLauncher("http://127.0.0.1:" + port);
            Player.Launcher.Open(Code);
            Assert.True(Field<GameObject>("go_retry").activeSelf);
            Assert.Contains("Please connect to internet and try again", Field<Text>("txt_error").text);

            using (new Server(Server.Files, port))
            {
                Scenes.ProjectType("AssetBundleTrial").GetMethod("OnRetry").Invoke(UnityEngine.Object.FindObjectOfType(Scenes.ProjectType("AssetBundleTrial")), null);
                Driver.Wait(1);
                Assert.Equal(Scene, Engine.ActiveScene);
            }
        }

        [Fact]
        public void LoadLanguageShowsTheWordsAndAMissingKeyAsItself()
        {
            Driver.Start(Scene);
            // English must show known words and show tab1tip, a key with no entry, as itself. It
            // must also load a font and store the choice in PlayerPrefs.
            Driver.Language("English");
            var texts = Driver.Texts().Select(t => t.text).ToList();
            Assert.Contains("Simulation", texts);
            Assert.Contains("tab1tip", texts);
            Assert.NotNull(LanguageManager.font);
            Assert.Equal("English", PlayerPrefs.GetString("language"));
        }
    }
}
