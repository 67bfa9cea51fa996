/*
 * Opens and closes the end-of-round canvas and passes the win state and star count to the view and
 * audio components on the same object. Init lazily caches the components and switches the canvas
 * to screen-space-camera mode, using the main camera when none is set. Show and Close call it
 * first because they can run before OnEnable.
 */
using UnityEngine;

public class VictoryCanvasController : MonoBehaviour
{
    private VictoryCanvasView _view;
    private VictoryCanvasAudioController _audioController;

    private Canvas _canvas;

    public bool IsOpen => (gameObject.activeSelf);
    
    private void OnEnable()
    {
        Init();
    }

    private void Init()
    {
        if (_canvas == null)
        {
            _canvas = GetComponent<Canvas>();
            _canvas.renderMode = RenderMode.ScreenSpaceCamera;
            if (_canvas.worldCamera == null)
            {
                _canvas.worldCamera = Camera.main;
            }
        }
        
        if (_view == null)
        {
            _view = GetComponent<VictoryCanvasView>();
        }

        if (_audioController == null)
        {
            _audioController = GetComponent<VictoryCanvasAudioController>();
        }
    }
    
    public void Show(bool win, int stars)
    {
        Init();

        // The object is activated before the view's OnShow, which starts a coroutine; Unity cannot
        // start coroutines on an inactive object.
        gameObject.SetActive(true);
        _view?.OnShow(win, stars);
        _audioController?.OnShow(win);
    }

    public void Close()
    {
        Init();
        
        _view?.OnClose();
        _audioController?.OnClose();
        // Deactivation comes after the view and audio have reset, so they run while still active.
        gameObject.SetActive(false);

    }
}
