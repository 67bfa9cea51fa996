using System.Collections;
using System.Collections.Generic;
using Firebase;
using Firebase.Messaging;
using LansaTo.PushNotificationService;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace LansaTo.Loader
{
    /// <summary>
    /// This class will be responsible for check if there is no Firebase availability and do the needed thing if there is.
    /// </summary>
    public class Loader : MonoBehaviour
    {
        static readonly WaitForEndOfFrame EndOfFrame = new WaitForEndOfFrame();
        static readonly WaitForSeconds TwoAndAHalfSeconds = new WaitForSeconds(2.5f);
        bool _canInitialize;
        bool HaveCache
        {
            // -1 is the default for the unset key, so a fresh install counts as having no cache.
            get => PlayerPrefs.GetInt("CONTENT_CACHED", -1) > 0;
            set => PlayerPrefs.SetInt("CONTENT_CACHED", value ? 1 : -1);
        }

        /// <summary>
        /// Check if there is not a issue with Firebase, will stop if there is one.
        /// </summary>
        void Start()
        {
            _canInitialize = false;

            // ContinueWith may run off the main thread. That is why the failure UI is marshalled
            // through MainThreadDispatcher, and why only a bool flag is set directly.
            FirebaseApp.CheckAndFixDependenciesAsync().ContinueWith(task =>
            {
                var dependencyStatus = task.Result;
                if (dependencyStatus == DependencyStatus.Available)
                {
                    _canInitialize = true;
                    Debug.Log("#FIREBASE# Firebase Ready");
                }
                else
                {
                    UniRx.MainThreadDispatcher.Send(() => {
                        Singleton<NotificationPanelController>.Instance.DisplayConfirmationPanel(
                        null,
                        null,
                        $"ERRO AO INICIALIZAR O FIREBASE, VERIFIQUE O SEU GOOGLE PLAY SERVICES, Erro:{dependencyStatus}");
                    });
                    
                    Debug.LogErrorFormat("#FIREBASE# Could not resolve all Firebase dependencies: {0}",
                        dependencyStatus);
                }
            });

            // Init starts right away but waits for _canInitialize, so if Firebase is unavailable
            // it polls forever.
            StartCoroutine(Init(0));
        }


        /// <summary>
        /// Coroutine that will check if we are able to proceed of if we should display a error panel for missing internet access.
        /// </summary>
        /// <param name="delay">Delay to give between first check</param>
        IEnumerator Init(float delay = 0f)
        {
            if (delay > 0)
                yield return new WaitForSecondsRealtime(delay);
            else
                yield return EndOfFrame;

            while (!_canInitialize)
                yield return null;

            // When offline with no cache, the error panel lets the user retry after 1.5 seconds or
            // quit.
            Singleton<InternetChecker>.Instance.StartPing(() =>
            {
                if (Singleton<InternetChecker>.Instance.IsOnline)
                {
                    Singleton<LansaTo.Core.ContentPatcher>.Instance.Connect();

                    StartCoroutine(WaitToStart());
                }
                else
                {
                    if (HaveCache)
                    {
                        Singleton<LansaTo.Core.ContentPatcher>.Instance.Connect();

                        StartCoroutine(WaitToStart());
                    }
                    else
                        Singleton<NotificationPanelController>.Instance.DisplayError(
                            () => StartCoroutine(Init(1.5f)), () => Application.Quit(), false, null,
                            ErrorPanel.Type.NoInternet);
                }

                return true;
            });
        }

        /// <summary>
        /// Coroutine that will check if we should wait a little bit more before fading to the Loading Screen.
        /// </summary>
        IEnumerator WaitToStart()
        {
            // The wait has no timeout. Loading only continues once SceneNavigation reports the
            // asset bundle as ready.
            while (!Singleton<SceneNavigation>.Instance.IsAssetBundleInitialized)
                yield return null;

            Singleton<SceneNavigation>.Instance.LoadSingletonInitializer();

            yield return TwoAndAHalfSeconds;

            Singleton<SceneNavigation>.Instance.GoToLoading();

            // The loader scene is unloaded last, after navigation has been requested, so this
            // object is gone after this point.
            SceneManager.UnloadSceneAsync("Loader");
        }
    }
}
