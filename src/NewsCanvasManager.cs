/*
 * Runs the news panel. On start it loads saved news from a JSON file in the documents folder,
 * merges it with the server list when online, and saves the result. It then builds one window per
 * visible item from a hidden template and reports total and unread counts through OnGetNews.
 * Opening the panel marks every item read and saves again. The back button closes the panel if it
 * is open and otherwise offers to quit.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using UnityEngine;
using JsonTools;
using Newtonsoft.Json.Linq;
using SimpleJSON;
using UnityEngine.SceneManagement;
using System.Linq;

public class NewsCanvasManager : MonoBehaviour
{
    [SerializeField] GameObject _newPanel;
    public List<News> newsList;

    public bool IsOpen { get { return _newPanel.activeSelf; } }

    readonly string newsUrl = WebServicesEndpoints.ApiUrl + "news-list";
    string jsonPath = "dataNews.json";

    NewsWindowManager _newsWindowModel;

    [SerializeField] PlaySoundWithButton _closeSound;

    /// <summary>
    /// Subscribers receive the total item count and the unread count, after each parse and each
    /// time the panel is opened.
    /// </summary>
    public event NewsDelegate OnGetNews;
    public delegate void NewsDelegate(int newsCount, int unreadNews);

    void Start()
    {
        Setup();
        CloseWindow();
        // Setup starts the fetch coroutine, and CloseWindow hides the panel and re-enables camera
        // touch before the first frame.
        BackButtonInput.OnBackButtonDown += OnBackButtonPress;
    }

    private void OnDestroy()
    {
        BackButtonInput.OnBackButtonDown -= OnBackButtonPress;
    }

    private void OnBackButtonPress()
    {
        _closeSound?.PlaySound();

        if (IsOpen)
        {
            CloseWindow();
        }
        else
        {
            //Close game
            CloseGame();
        }
    }

    void CloseGame()
    {
        // The quit prompt is suppressed while any notification or the promotion panel is open, or
        // while baby mode is on.
        if (NotificationPanelController.Instance.IsAnyOpen() ||
            NotificationPanelController.Instance.PromotionNotificationIsOpen ||
            GameManagerSingleton.Instance.IsEnabledBabyMode)
        {
            return;
        }

        NotificationPanelController.Instance.DisplayConfirmationPanel(() => { Application.Quit(); }, null,
            "Deseja sair do aplicativo?", "Sim", "Não");
    }

    public void Setup()
    {
        if (_newsWindowModel == null)
        {
            // The template lookup includes inactive children. The template is then deactivated so
            // that only its clones show.
            _newsWindowModel = GetComponentInChildren<NewsWindowManager>(true);
            _newsWindowModel.gameObject.SetActive(false);
        }

        StartCoroutine(TryCatchNews());
    }

    IEnumerator TryCatchNews()
    {
        // Saved items load first, so the offline and error paths still have a list to sort, save
        // and show.
        LoadNewsData();
        if (InternetChecker.Instance.IsOnline)
        {
            var www = new WWW(newsUrl);
            yield return www;

            if (string.IsNullOrEmpty(www.error))
            {
                ParseNews(www.text);
            }
            else
            {
                Debug.LogError("#NEWS# Error on get news, " + www.error);
                ParseNews();
            }

            www.Dispose();
        }
        else
        {
            ParseNews();
        }
    }

    /// <summary>
    /// When JSON is given, server items not yet saved are inserted as unread. Items already saved
    /// keep their stored copy and read flag, because Contains matches by Id. Saved items missing
    /// from the server are dropped. Example: saved ids 3 and 2, both read, and server ids 4 and 3
    /// give the list [4, 3] with one unread. Without JSON, the saved list is only re-sorted.
    /// </summary>
    private void ParseNews(string json = null)
    {
        if (!string.IsNullOrEmpty(json))
        {
            Debug.Log("#NEWS# PARSE NEWS: " + json);

            var root = JSON.Parse(json);

            var serverNews = new List<News>();
            // Expects the items array under body.items in the response.
            var items = root["body"]["items"].AsArray;

            Debug.LogFormat("#NEWS# Got {0} news", items.Count);

            if (items.Count > 0)
            {
                for (int i = 0; i < items.Count; i++)
                {
                    var news = new News(items[i]["id"].AsInt, items[i]["header"].Value, items[i]["subheader"].Value,
                        items[i]["content"].Value, items[i]["imageUrl"].Value, items[i]["cmd"].Value,
                        items[i]["imageKey"].Value,
                        items[i]["hasPromoLink"].AsBool);
                    serverNews.Add(news);
                    if (!newsList.Contains(news))
                    {
                        news.read = false;
                        newsList.Insert(0, news);
                        Debug.LogFormat("#NEWS# Adding News of id {0}", news.Id);

                    }
                    else
                    {
                        Debug.LogFormat("#NEWS# The {0} News is already saved", news.Id);
                    }
                }
            }

            // ToList takes a snapshot of the matches before removing them, because removing while
            // enumerating the Where query would break the enumeration.
            foreach (var deprecatedNews in newsList.Where(n => !serverNews.Contains(n)).ToList())
            {
                newsList.Remove(deprecatedNews);
            }
        }

        // Sorting by descending Id puts the newest ids first, whichever path filled the list.
        newsList = newsList.OrderByDescending(n => n.Id).ToList();

        SaveNewsData();

        GenerateNewsWindows();

        OnGetNews?.Invoke(newsList.Count, newsList.Where(n => !n.read).Count());
    }

    private void LoadNewsData()
    {
        newsList = new List<News>();
        string path = PathUtil.Instance.GetDocumentFilePath(jsonPath);
        if (File.Exists(path))
        {
            string dataAsJson = File.ReadAllText(path);
            newsList = JsonHelper.getJsonArray<News>(dataAsJson).ToList();
        }
        else
        {
            Debug.Log("#NEWS# There are no news saved locally");
        }
    }

    void SaveNewsData()
    {
        string dataAsJson = JsonHelper.arrayToJson<News>(newsList.ToArray());
        File.WriteAllText(PathUtil.Instance.GetDocumentFilePath(jsonPath), dataAsJson);
    }

    void GenerateNewsWindows()
    {
        if (transform == null) return;
        if (newsList != null)
        {
            for (int i = 0; i < newsList.Count; i++)
            {
                News news = newsList[i];
                // Promo-link items are hidden from premium users and Apple subscribers, but they
                // stay in the list and still count toward the reported totals.
                if (news.HasPromoLink &&
                    ((GameManagerSingleton.Instance.User != null &&
                      GameManagerSingleton.Instance.User.PremiumAccount) ||
                     PurchaseHandler.Instance.HasAppleSubscription))
                {
                    continue;
                }

                // Each clone is placed next to the template with unit scale, and its setup
                // coroutine runs on this manager.
                NewsWindowManager child = Instantiate(_newsWindowModel);
                child.transform.SetParent(_newsWindowModel.transform.parent);
                child.transform.localScale = Vector3.one;
                child.gameObject.SetActive(true);

                StartCoroutine(child.Setup(news, this));
            }
        }
        else
        {
            Debug.Log("#NEWS# NO NEWS");
        }
    }

    public void Open()
    {
        _newPanel.SetActive(true);
        GameManagerSingleton.Instance.DisableCameraTouch();
        // Marking all items read and saving means the unread count reported on open is zero.
        SetNewsRead();
    }

    public void OnCloseClick()
    {
        CloseWindow();
    }

    void CloseWindow()
    {
        GameManagerSingleton.Instance.EnableCameraTouch();
        _newPanel.SetActive(false);
    }

    void SetNewsRead()
    {
        foreach (var n in newsList)
        {
            n.read = true;
        }
        SaveNewsData();
        OnGetNews?.Invoke(newsList.Count, newsList.Where(n => !n.read).Count());
    }
}
