/*
 * Holds the current language and raises OnChanged whenever a language is reported; language
 * buttons and PaintMechanics listen to it. Start reports Portuguese, so listeners that subscribed
 * in Awake receive the starting state.
 */
using UnityEngine;

namespace LansaTo.PaintingGame
{
    public class LanguageController : MonoBehaviour
    {
        public Language myLanguage = Language.PT_BR;

        /// <summary>
        /// Byte-backed. None marks a button that was never set, and InformNewLanguage never stores
        /// it as the current language.
        /// </summary>
        public enum Language : byte { None = 0, PT_BR = 1, US_EN = 2, ES_SP = 3};
        public delegate void ChangedLanguage(Language language);
        public event ChangedLanguage OnChanged;

        void Awake()
        {            
            
        }

        void Start()
        {
            InformNewLanguage(Language.PT_BR);
        }

        public void InformNewLanguage(Language language)
        {
            // Switches on the new value, so a button left at None logs the error and keeps the stored
            // language; the event is raised in every case.
            switch (language)
            {
                case Language.PT_BR:
                    myLanguage = language;
                    break;
                case Language.US_EN:
                    myLanguage = language;
                    break;
                case Language.ES_SP:
                    myLanguage = language;
                    break;
                case Language.None:
                default:
                    Debug.LogError("#PAINTING-GAME# The Language Button pressed is not properly set. Please set proper language at Language Button object");
                    break;
            }

            // Listeners get the value that was passed in, which can be None. In that case
            // GetLanguage still returns the earlier language.
            if (OnChanged != null)
                OnChanged(language);
        }

        public Language GetLanguage
        {
            get
            {
                return myLanguage;
            }
        }
    }
}
