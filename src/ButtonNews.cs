/*
 * Shows the news button only when there is news and a badge with the unread count, both updated
 * through the canvas's OnGetNews event; a click opens the canvas.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

public class ButtonNews : ButtonMenu
{
    [SerializeField] NewsCanvasManager newsCanvas;

    [SerializeField] GameObject _unreadNewsBackground;
    [SerializeField] TextMeshProUGUI _unreadNewsCountText;

    Image _buttonImage;

    protected override void Awake()
    {
        base.Awake();
        
        _buttonImage = GetComponent<Image>();
        // Hidden until an OnGetNews call reports at least one news item.
        _buttonImage.enabled = false;
        _unreadNewsBackground.SetActive(false);

        newsCanvas.OnGetNews += OnGetNews;
    }

    void Start()
    {
    }

    void OnGetNews(int newsCount, int unreadNews)
    {
        _buttonImage.enabled = newsCount > 0;
        _unreadNewsBackground.SetActive(unreadNews > 0);
        _unreadNewsCountText.text = $"{unreadNews}";
    }

    public override void ButtonOnClick()
    {
        newsCanvas.Open();
    }
}
