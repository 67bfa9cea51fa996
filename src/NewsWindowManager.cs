/*
 * Fills a news window with header, subheader, body text and a picture, then sizes the window to
 * fit the body. Setup runs as a coroutine. It sets the texts, waits a frame and clears the body
 * height. It then loads the picture from GetImagePath if that file exists. Otherwise it downloads
 * the picture, writes it to that path as PNG and turns it into a sprite. When the window is
 * enabled with a zero body height, ForceUpdateSize waits a frame and UpdateSize sets the window
 * height. OnClick opens the promotion panel for news with a promo link, with the manager's
 * OnCloseClick as its onOpen callback.
 */
using System.Collections;
using System.Collections.Generic;
using System.IO;
using TMPro;
using UnityEngine;
using UnityEngine.Networking;
using UnityEngine.UI;

public class NewsWindowManager : MonoBehaviour
{
    /// <summary>
    /// Lower bound for the window height; _offset is added to the body text height to make room for
    /// the rest of the window.
    /// </summary>
    [SerializeField]
    private float _minSize = 340;
    [SerializeField]
    private float _offset = 167;
    private News _news;

    [SerializeField]
    private TextMeshProUGUI header;

    [SerializeField]
    private TextMeshProUGUI subheader;

    [SerializeField]
    private TextMeshProUGUI content;

    [SerializeField]
    private Button buttonCommand;

    [SerializeField]
    private Image commandImage;

    private NewsCanvasManager _manager;

    private void Awake()
    {

    }

    private void OnEnable()
    {
        // A zero height, as Setup leaves it, means the body has not been measured yet, so the
        // resize waits one frame.
        if (content.rectTransform.sizeDelta.y == 0f)
        {
            StartCoroutine(ForceUpdateSize());
        }
    }

    private IEnumerator ForceUpdateSize()
    {
        yield return 0;
        UpdateSize();
    }

    private void UpdateSize()
    {
        // With the defaults, a body 120 high gives 287, which is raised to 340; a body 250 high
        // gives 417.
        float contentHeight = content.rectTransform.sizeDelta.y + _offset;
        if(contentHeight < _minSize)
        {
            contentHeight = _minSize;
        }
        RectTransform rt = GetComponent<RectTransform>();
        Vector2 newSize = rt.sizeDelta;
        newSize.y = contentHeight;
        rt.sizeDelta = newSize;
        // Rebuilding the parent at once moves sibling windows to the new height in this frame.
        LayoutRebuilder.ForceRebuildLayoutImmediate(transform.parent.GetComponent<RectTransform>());
    }
    public IEnumerator Setup(News news, NewsCanvasManager manager)
    {
        _manager = manager;
        _news = news;

        header.text = _news.Header;
        subheader.text = _news.Subheader;
        content.text = _news.Content;
        yield return 0;
        // Clearing the height makes the next OnEnable resize the window from the new text.
        content.rectTransform.sizeDelta = new Vector2(content.rectTransform.sizeDelta.x, 0);

        Texture2D texture = null;
        // A file at this path is used in place of a download, and a successful download is written
        // back to it.
        if (File.Exists(_news.GetImagePath))
        {
            byte[] byteArrayIn = File.ReadAllBytes(_news.GetImagePath);
            // LoadImage replaces the 2x2 placeholder size with the image's own dimensions.
            texture = new Texture2D(2, 2);
            texture.LoadImage(byteArrayIn);
        }
        else
        {
            System.Uri uri = new System.Uri(_news.ImageUrl);
            string key = _news.GetImageKey;
            UnityWebRequest www = UnityWebRequestTexture.GetTexture(uri.AbsoluteUri, false);
            UnityWebRequestAsyncOperation progress = www.SendWebRequest();
            // The loop yields each frame until the request ends, so Setup must be started as a
            // coroutine for the download to finish.
            while (!progress.isDone)
            {
                Debug.Log("#MARCOS# Downloading image");
                yield return null;
            }

            if (www.isNetworkError || www.isHttpError)
            {
                Debug.LogFormat("#MARCOS# There was an error:D {0}", www.error);
            }
            else
            {
                byte[] byteArrayIn = www.downloadHandler.data;
                texture = new Texture2D(2, 2);
                texture.LoadImage(byteArrayIn);
                File.WriteAllBytes(_news.GetImagePath, texture.EncodeToPNG());

            }
        }
        // On a network or HTTP error the texture stays null and the image keeps its previous sprite.
        if (texture != null)
        {
            commandImage.sprite = TextureExtensions.ToSprite(texture, TextureExtensions.HALF_CENTER_VECTOR, 100);
        }

    }

    public void OnClick()
    {
        if (_news.HasPromoLink)
        {
            NotificationPanelController.Instance.DisplayPromotion(onOpen: () =>
            {
                _manager?.OnCloseClick();
            });
        }
    }
}
