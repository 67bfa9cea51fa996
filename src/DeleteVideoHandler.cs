/*
 * Turns a press-and-hold on a video thumbnail into a shared delete mode. A hold of
 * TIME_TO_SHOW_DELETE seconds raises OnEnableDelete, while a shorter press raises OnClick. Awake
 * subscribes to the child DeleteVideoButton's events, a coroutine times the hold, and DOTween
 * tweens show press scaling and a wobble while the delete button is visible. DeleteVideo asks for
 * confirmation, then removes the video and its cached sprite, refreshes the season list, and goes
 * to the main scene when no videos remain.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.Events;

[RequireComponent(typeof(VideoThumbnailHandler))]
public class DeleteVideoHandler : MonoBehaviour
{
    /// <summary>
    /// Seconds a press must be held before delete mode is raised. OnPointerUp uses the same value
    /// as the line between a tap and a hold.
    /// </summary>
    public const float TIME_TO_SHOW_DELETE = 1f;
    /// <summary>
    /// SetSpeedBased makes the rotate tweens read this value as 12 degrees per second. Tilting from
    /// 0 to 3 degrees therefore takes 0.25 s, and each swing from 3 to -3 degrees takes 0.5 s.
    /// </summary>
    public const float ROTATE_TWEEN_SPEED = 12f;

    
    private VideoThumbnailHandler _videoHandler;
    /// <summary>
    /// Seconds held in the current press. It is reset only when a hold coroutine starts, so after a
    /// full hold it stays at 1 or more and the click that follows is not taken as a tap.
    /// </summary>
    private float _clickTime;
    [SerializeField] private GameObject _deleteButton;
    [SerializeField] private bool _enableDelete;
    [SerializeField]
    AudioClip _deleteAudio;

    public UnityEvent OnClick;
    public UnityEvent OnEnableDelete;
    public UnityEvent OnDisableDelete;
    
    /// <summary>
    /// Set when a press starts while the delete button is already showing. The next OnPointerUp
    /// then raises OnDisableDelete instead of handling a tap.
    /// </summary>
    private bool _doDisableDelete;

    private SeasonVideosManager _manager;
    public bool EnableDelete => _enableDelete;

    private Tweener _deleteAnimation;
    private Tweener _clickAnimation;

    private void Awake()
    {
        // Hides the delete button and resets the rotation before any lookups happen. This only
        // needs this object's transform.
        DisableDeleteButton();
        _manager = FindObjectOfType<SeasonVideosManager>();
        _videoHandler = GetComponent<VideoThumbnailHandler>();
        DeleteVideoButton deleteVideoButton = GetComponentInChildren<DeleteVideoButton>(true);
        if (deleteVideoButton != null)
        {
            deleteVideoButton.OnPointerDown.AddListener(OnPointerDown);
            deleteVideoButton.OnPointerUp.AddListener(OnPointerUp);
            deleteVideoButton.OnCancelClick.AddListener(CancelCLick);
            // Unity's event system sends no pointer events to a disabled component, so thumbnails
            // without delete ignore presses here.
            deleteVideoButton.enabled = EnableDelete;
        }
    }

    /// <summary>
    /// Runs on release through OnCancelClick. It restores the scale and stops the hold timer, so a
    /// release that never becomes a click, such as a drag off the element, ends the press without
    /// raising OnClick.
    /// </summary>
    private void CancelCLick()
    {
        OnPointerUpAnimation();
        StopAllCoroutines();
    }

    private void OnPointerDown()
    {
        if (!EnableDelete)
        {
            return;
        }

        // A press while delete mode is showing is only flagged and not animated; the matching
        // OnPointerUp leaves delete mode.
        if (_deleteButton.activeSelf)
        {
            _doDisableDelete = true;
            return;
        }
        
        OnPointerDownAnimation();
        
        
        // The old coroutine is stopped first so each press runs one hold timer. StopAllCoroutines
        // also ends any other coroutine on this component.
        StopAllCoroutines();
        StartCoroutine(UpdateHoldTime());
    }

    /// <summary>
    /// Adds frame time until the threshold is reached; at 60 fps that is about 60 frames. A release
    /// before then stops the coroutine, so OnEnableDelete is not raised.
    /// </summary>
    IEnumerator UpdateHoldTime()
    {
        _clickTime = 0;
        while (_clickTime < TIME_TO_SHOW_DELETE)
        {
            _clickTime += Time.deltaTime;
            yield return 0;
        }
        
        // The scale is restored here because the finger may still be down when delete mode
        // appears.
        OnPointerUpAnimation();
        
        OnEnableDelete?.Invoke();
        
    }

    void OnPointerUp()
    {
        if (!EnableDelete)
        {
            return;
        }
        
        StopAllCoroutines();
        // This branch returns before the scale reset, which matches OnPointerDown returning before
        // it shrank the thumbnail.
        if (_doDisableDelete)
        {
            _doDisableDelete = false;
            OnDisableDelete?.Invoke();
            return;
        }
        OnPointerUpAnimation();
        
        // A release after 0.4 s leaves _clickTime at 0.4, which counts as a tap, so OnClick fires.
        // After a full hold, _clickTime is at least 1 and nothing fires.
        if (_clickTime < TIME_TO_SHOW_DELETE)
        {
            OnClick?.Invoke();
        }
    }
    
    
    /// <summary>
    /// Shows the button and starts the wobble only when delete is allowed, a video is bound, and
    /// that video is not downloading.
    /// </summary>
    public void EnableDeleteButton()
    {
        if (!EnableDelete)
        {
            return;
        }
        
        if (_videoHandler == null || _videoHandler.Video == null)
            return;

        if (_videoHandler.Video.IsDownloading())
        {
            return;
        }
        
        _deleteButton?.SetActive(true);

        StartDeleteAnimation();
    }
    public void DisableDeleteButton()
    {
        _deleteButton?.SetActive(false);

        StopDeleteAnimation();
    }

    void StartDeleteAnimation()
    {
        // Tweens are skipped while this object is inactive. activeSelf ignores parents, so an
        // inactive parent does not block them.
        if (!gameObject.activeSelf)
        {
            return;
        }
        
        // First tilts to 3 degrees, then swings between -3 and 3 forever; a running wobble is
        // killed and the stored tween replaced, so StopDeleteAnimation can kill the loop.
        _deleteAnimation?.Kill();
        _deleteAnimation = transform.DORotate(new Vector3(0, 0, 3f), ROTATE_TWEEN_SPEED).SetEase(Ease.InOutSine).SetSpeedBased()
            .OnComplete(() =>
            {
                _deleteAnimation = transform.DORotate(new Vector3(0, 0, -3f), ROTATE_TWEEN_SPEED).SetEase(Ease.InOutSine)
                    .SetLoops(-1, LoopType.Yoyo).SetSpeedBased();
            });
    }

    void StopDeleteAnimation()
    {
        if (!gameObject.activeSelf)
        {
            return;
        }

        // The loop created in the OnComplete callback is stored in the same field, so this Kill
        // also stops an endless wobble. The thumbnail then turns back to zero at the same speed.
        _deleteAnimation?.Kill();
        _deleteAnimation = transform.DORotate(Vector3.zero, ROTATE_TWEEN_SPEED).SetEase(Ease.InOutSine).SetSpeedBased();
    }

    void OnPointerDownAnimation()
    {
        _clickAnimation?.Kill();
        // Shrinks to 95% over 0.15 s as press feedback. Killing the previous scale tween first
        // keeps the press and release tweens from running against each other.
        _clickAnimation = transform.DOScale(0.95f, 0.15f).SetEase(Ease.InOutSine);
        
    }
    void OnPointerUpAnimation()
    {
        _clickAnimation?.Kill();
        _clickAnimation = transform.DOScale(1f, 0.15f).SetEase(Ease.InOutSine);
    }

    public void DeleteVideo()
    {
        if (!EnableDelete)
        {
            return;
        }
        if (_videoHandler == null)
        {
            _videoHandler = GetComponent<VideoThumbnailHandler>();
        }

        // Nothing is deleted until the confirmation panel runs this callback.
        Singleton<NotificationPanelController>.Instance.DisplayConfirmationPanel(() =>
        {
            Singleton<SFXController>.Instance.PlaySfx(_deleteAudio);
            Singleton<GameManagerSingleton>.Instance.DeleteVideo(_videoHandler.Video);
            // The cache key comes from the same helper that SubscribeDownload in
            // VideoThumbnailHandler uses when it adds the sprite, so this removes that entry.
            Singleton<DynamicContentCache>.Instance.ClearCacheSingleVideoLibrary(NamePatternHelper.GetSpriteNameByVideo(_videoHandler.Video));
            
            // The manager is looked up again here in case Awake found none.
            if (_manager == null)
            {
                _manager = FindObjectOfType<SeasonVideosManager>();
            }

            _manager?.UpdateVideos();

            // When no existing videos are left, navigation goes to the main scene.
            if (Singleton<GameManagerSingleton>.Instance.Playlist.CountExistsVideos() < 1)
            {
                Singleton<SceneNavigation>.Instance.GoToMain();
            }
        }, null, "Tem certeza que quer deletar este vídeo?");
    }
}
