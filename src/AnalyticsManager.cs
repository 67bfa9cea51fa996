using System;
using System.Diagnostics;
using Firebase;
using Firebase.Analytics;
using UnityEngine;
using UnityEngine.SceneManagement;
using Debug = UnityEngine.Debug;
using Parameter = Firebase.Analytics.Parameter;

/// <summary>
/// Singleton Class of AnalyticsManager
/// </summary>
public class AnalyticsManager : MonoBehaviour
{
    /// <summary>
    /// AnalyticsManager static instance
    /// </summary>
    public static AnalyticsManager Instance;

    private void Awake()
    {
        if (Instance == null)
        {
            Instance = this;
        }
        else if (Instance != null && Instance != this)
        {
            Destroy(gameObject);
            return;
        }

        DontDestroyOnLoad(gameObject);
    }

    // Start is called before the first frame update
    void Start()
    {
    }

    /// <summary>
    /// Log a Screen on the FireBase Console
    /// </summary>
    /// <param name="title">Screen Name</param>
    public void LogScreen(string title)
    {
        Debug.Log("#FIREBASE# Log Screen: " + title);
        FirebaseAnalytics.SetCurrentScreen(SceneManager.GetActiveScene().name, title);
    }

    /// <summary>
    /// Log a Button event on FireBase Console 
    /// </summary>
    /// <param name="category">Scene name</param>
    /// <param name="action">Button action</param>
    /// <param name="label">Scene type called by a Button</param>
    /// <param name="givenEmail"> Email from User</param>
    /// <param name="interval">Interval of time</param>
    public void LogEvent(string category, string action, string label, string givenEmail, long interval = 1, int isPremiumUser = 0)
    {
        string userName = "Not Registered";
        string gender = "No User";
        string hasProfile = "false";
        string profileName = "No Profile";
        string ageName = "None";
        string device = SystemInfo.deviceModel;

        if (GameManagerSingleton.Instance.User != null)
        {
            var user = GameManagerSingleton.Instance.User;

            userName = user.Information.name;

            gender = user.Information.gender ?? (user.Information.gender = "");


            hasProfile = user.ActiveProfile != null ? "true" : "false";
            if (user.ActiveProfile != null)
            {
                profileName = user.ActiveProfile.Name;
                ageName = user.ActiveProfile.Age.ToString();
            }
        }

        var parameters = new[]
        {
            new Parameter("Time", interval),
            new Parameter("Action", action),
            new Parameter("Label", label),
            new Parameter("User_Email", givenEmail),
            new Parameter("User_Name", userName),
            new Parameter("User_Gender", gender),
            new Parameter("Using_Profile", hasProfile),
            new Parameter("Profile_Name", profileName),
            new Parameter("Profile_Age", ageName),
            new Parameter("Device", device),
            new Parameter("Is_Premium", isPremiumUser)
        };

        FirebaseAnalytics.LogEvent(category, parameters);
        Debug.Log("#FIREBASE# Log Event " + category + " Action: " + action + " Label: " + label + " , Email: " + givenEmail + " Name: " + userName 
                  + " Gênero: " + gender + " Profile Name: " + profileName + " Profile Age: " + ageName +" Time: " + interval + " Device: " + device + " Is_Premium:  " + isPremiumUser);
    }
}
