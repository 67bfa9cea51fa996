using System.Linq;
using UnityEngine;
using Firebase.Messaging;

namespace LansaTo.PushNotificationService
{
    /// <summary>
    /// Notifications and Push handler from the Firebase Plugin
    /// </summary>
    public class PushNotificationHandler : MonoBehaviour
    {
        /// <summary>
        /// Instance of this <see cref="PushNotificationHandler"/>
        /// </summary>
        static PushNotificationHandler m_instance;

        /// <summary>
        /// Reference for the <see cref="PushActionController"/> (the parent of this object)
        /// </summary>
        [SerializeField]
        PushActionController _pushActionController;

        /// <summary>
        /// This is the same singleton pattern as PushActionController, and it protects against
        /// registering the Firebase events twice.
        /// </summary>
        private void Awake()
        {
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
        }


        /// <summary>
        /// Initializes the Notification Handler.
        /// </summary>
        /// <remarks>
        /// Monobehaviour start.
        /// </remarks>
        private void Start()
        {
            Debug.Log("#FIREBASE-PUSH# Initializing");

            // Handlers are attached before registration on init is enabled, so the first token is
            // not missed.
            FirebaseMessaging.TokenReceived += OnTokenReceived;

            FirebaseMessaging.MessageReceived += OnMessageReceived;

            FirebaseMessaging.TokenRegistrationOnInitEnabled = true;
        }

        /// <summary>
        /// When a message is received.
        /// </summary>
        private void OnMessageReceived(object sender, MessageReceivedEventArgs message)
        {
            Debug.Log("#FIREBASE-PUSH# Received a new message from: " + message.Message.From);

            // The message's data carries the actions; one that opened the app may also go to a scene.
            var data = message.Message.Data.ToDictionary(pair => pair.Key, pair => (object)pair.Value);
            if (message.Message.NotificationOpened)
                _pushActionController.ProcessAditionalDataWhenOpened(data);
            _pushActionController.ProcessAditionalData(data);
        }

        /// <summary>
        /// When Firebase Messaging gets a new token.
        /// </summary>
        private void OnTokenReceived(object sender, TokenReceivedEventArgs token)
        {
            Debug.Log("#FIREBASE-PUSH# Received Registration Token: " + token.Token);
        }
    }
}
