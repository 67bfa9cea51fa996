using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using Firebase.Messaging;
using LansaTo.Utility;

namespace LansaTo.PushNotificationService
{
    /// <summary>
    /// Action Controller for Push Notifications, it will retain a instance of itself and will be parent of <see cref="PushNotificationHandler"/>
    /// </summary>
    public class PushActionController : MonoBehaviour
    {
        /// <summary>
        /// Instance of <see cref="PushActionController"/> itself
        /// </summary>
        private static PushActionController m_instance;

        /// <summary>
        /// Class that helps in passing GoToScene attribute
        /// </summary>
        private class GoToSceneData
        {
            /// <summary>
            /// Scene to load
            /// </summary>
            public string scene;

            /// <summary>
            /// Id of the content to be loaded
            /// </summary>
            public int cartoonId;

            /// <summary>
            /// Extra parameters for configuring the scene
            /// </summary>
            public Dictionary<string, bool> parameters;
        }

        /// <summary>
        /// Construct <see cref="PushActionController"/> and checks if there is already a instance of it, if there was: will destroy it.
        /// </summary>
        void Awake()
        {
            // Only the first instance survives a scene reload. Later copies destroy themselves and
            // return before reaching the second DontDestroyOnLoad.
            if (m_instance == null)
            {
                // first instance
                m_instance = this;
                DontDestroyOnLoad(gameObject);
            }
            else
            {
                // second instance
                Destroy(gameObject);
                return;
            }

            DontDestroyOnLoad(gameObject);
        }

        #region ACTIONS

        /// <summary>
        /// Action string for changing the current scene
        /// </summary>
        private const string ACTION_GOTOSCENE = "go-to-scene";

        /// <summary>
        /// Action string for editing the current system settings
        /// </summary>
        private const string ACTION_UPDATE_SETTINGS = "update-settings";

        /// <summary>
        /// Action string for editing the current system filter
        /// </summary>
        private const string ACTION_UPDATE_FILTER = "update-filter";

        /// <summary>
        /// Action string for editing the current sleep mode
        /// </summary>
        private const string ACTION_UPDATE_SLEEPMODE = "update-sleep-mode";

        /// <summary>
        /// Action string for deleting the current local Content data file
        /// </summary>
        private const string ACTION_ERASE_LOCAL_CONTENT = "erase-local-content";

        /// <summary>
        /// Processes the request to change the current scene, using SceneNavigation.
        /// </summary>
        private void GoToScene(object data)
        {
            // JsonUtility cannot fill Dictionary fields, so parameters stays null and only scene
            // is used here.
            GoToSceneData gotoSceneData = JsonUtility.FromJson<GoToSceneData>(data.ToString());

            Singleton<SceneNavigation>.Instance.GoTo(gotoSceneData.scene);
        }

        /// <summary>
        /// Will try to process the request to edit the current system settings, using a delayed coroutine.
        /// </summary>
        private IEnumerator TryProcessSettingsUpdate(UserSettings settings)
        {
            // Waiting one frame lets a singleton that is created in the same frame finish setting
            // up first.
            yield return null;

            // The existing UserSettings must be non-null too, so the settings are not applied
            // before the game manager has loaded its own.
            if (Singleton<GameManagerSingleton>.Instance != null &&
                Singleton<GameManagerSingleton>.Instance.UserSettings != null)
            {
                Singleton<GameManagerSingleton>.Instance.UserSettings = settings;

                Debug.LogFormat("#PUSH-ACTION-CONTROLLER# Successfully edited Settings");
            }
            else
            {
                // This retries every 5 seconds with no limit, and each retry is a new coroutine.
                // It stops if this object is destroyed.
                yield return new WaitForSeconds(5f);

                Debug.LogFormat("#PUSH-ACTION-CONTROLLER# Delayed to edit Settings, as GameManagerSingleton was null");

                StartCoroutine(TryProcessSettingsUpdate(settings));
            }
        }

        /// <summary>
        /// Will verify and process the push notification
        /// </summary>
        public void ProcessAditionalData(Dictionary<string, object> additionalData)
        {
            // The checks are independent ifs, so one message can carry several actions. Each
            // settings action replaces the whole UserSettings object, and the last coroutine to
            // run wins.
            if (additionalData.ContainsKey(ACTION_UPDATE_SETTINGS))
            {
                UserSettings settings = UserSettings.FromJson(additionalData[ACTION_UPDATE_SETTINGS].ToString());

                Debug.LogFormat("#PUSH-ACTION-CONTROLLER# Push Action requested to edit Settings, with body: {0}", settings);

                StartCoroutine(TryProcessSettingsUpdate(settings));
            }

            if (additionalData.ContainsKey(ACTION_UPDATE_FILTER))
            {
                UserSettings settings = UserSettings.FromJson(additionalData[ACTION_UPDATE_FILTER].ToString());

                Debug.LogFormat("#PUSH-ACTION-CONTROLLER# Push Action requested to edit Filters, with body: {0}", settings);

                StartCoroutine(TryProcessSettingsUpdate(settings));
            }

            if (additionalData.ContainsKey(ACTION_UPDATE_SLEEPMODE))
            {
                UserSettings settings = UserSettings.FromJson(additionalData[ACTION_UPDATE_SLEEPMODE].ToString());

                Debug.LogFormat("#PUSH-ACTION-CONTROLLER# Push Action requested to edit Sleep Mode, with body: {0}", settings);

                StartCoroutine(TryProcessSettingsUpdate(settings));
            }

            if (additionalData.ContainsKey(ACTION_ERASE_LOCAL_CONTENT))
            {
                Debug.LogFormat("#PUSH-ACTION-CONTROLLER# Push Action requested to erase all local data");

                // Only the content file is removed. The in-memory App.Content stays loaded until
                // the next start.
                FileManager.DeleteFile(FileManager.contentFileName);
            }
        }

        /// <summary>
        /// Will verify and process an notification that requested the App to open.
        /// </summary>
        public void ProcessAditionalDataWhenOpened(Dictionary<string, object> additionalData)
        {
            // This method handles only scene navigation, and only when the app was opened from a
            // notification. The other actions go through ProcessAditionalData.
            if (additionalData.ContainsKey(ACTION_GOTOSCENE))
            {
                GoToScene(additionalData[ACTION_GOTOSCENE]);
            }
        }

        #endregion
    }
}
