/*
 * Drives the video player's on-screen controls from the VideoPlayerManager on the same object,
 * reacting to its prepare, end and time events, plus download and sleep events from singletons.
 * Tapping the canvas plays the "Show" animation and starts a HideControls coroutine that, after
 * three seconds, triggers "Hide" if no press is held; otherwise it reschedules itself. Every
 * frame, Update feeds the progress slider and applies baby mode. Baby mode hides all playback
 * controls; when it is off, they are restored from the play state and from the next/previous
 * videos cached by ConfigNextPrevButtons. OnDisable undoes the manager and singleton subscriptions
 * made in OnEnable.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using TMPro;

namespace LansaTo.UnityVideoPlayer
{
	public class VideoPlayerInterfaceController : MonoBehaviour
	{
		[SerializeField]
		private GameObject _playButton;

		[SerializeField]
		private GameObject _pauseButton;

		[SerializeField]
		private GameObject _nextClipButton;
		private Button _nextClipButtonComponent;
		private Image _nextClipButtonImage;

		[SerializeField]
		private GameObject _previousClipButton;
		private Button _previousClipButtonComponent;
		private Image _previousClipButtonImage;

		[SerializeField]
		private GameObject _backButton;

		[SerializeField]
		private GameObject _replayButton;

		[SerializeField]
		private Slider _progressSlider;

		private bool _areControlsBeingShown = false;
		private bool _isBabyModeEnabled = false;
		private EvvaRo.Video _nextVideo;
		private EvvaRo.Video _previousVideo;
		private VideoPlayerManager _manager;

		[SerializeField]
		private Animator _canvasAnimator;

		[SerializeField]
		private Button _canvasButton;

		[SerializeField]
		private TextMeshProUGUI _timeText;

		/// <summary>
		/// One WaitForSeconds is reused by every HideControls run, so the hide delay is always
		/// three seconds.
		/// </summary>
		private WaitForSeconds _delayToHide = new WaitForSeconds(3f);
		/// <summary>
		/// Update rewrites this every frame from pointer state; false while a finger or mouse
		/// button is held, which makes HideControls postpone hiding.
		/// </summary>
		private bool _canControlsBeHidden = true;
		private bool _canPressHideButton = false;


		private void Awake()
		{
			_manager = GetComponent<VideoPlayerManager>();
			_nextClipButtonComponent = _nextClipButton.GetComponent<Button>();
			_nextClipButtonImage = _nextClipButton.GetComponent<Image>();
			_previousClipButtonComponent = _previousClipButton.GetComponent<Button>();
			_previousClipButtonImage = _previousClipButton.GetComponent<Image>();
		}

		void OnEnable()
		{
			_manager.OnPrepareCompleted += OnVideoPreparedHandler;
			_manager.OnEndReached += OnVideoFinished;
			_manager.OnVideoTimeUpdate += SetTimeText;

			DownloaderManager.Instance.OnDownloadVideoComplete += OnVideoDownloaded;
			GameManagerSingleton.Instance.OnSleepTimerEnd += OnEnterSleepMode;
			SleepMode.Instance.OnClose += OnExitSleepMode;

			_canvasButton.onClick.AddListener(() => CanvasButtonClick());

			// Controls start hidden each time the component is enabled, and the flag is reset to
			// match.
			_canvasAnimator.SetTrigger("Hide");
			_areControlsBeingShown = false;
		}

		void OnDisable()
		{
			_manager.OnPrepareCompleted -= OnVideoPreparedHandler;
			_manager.OnEndReached -= OnVideoFinished;
			_manager.OnVideoTimeUpdate -= SetTimeText;

			DownloaderManager.Instance.OnDownloadVideoComplete -= OnVideoDownloaded;
			GameManagerSingleton.Instance.OnSleepTimerEnd -= OnEnterSleepMode;
			SleepMode.Instance.OnClose -= OnExitSleepMode;

			_progressSlider.onValueChanged.RemoveAllListeners();
		}

		void Start()
		{
			ConfigNextPrevButtons();
			UpdateGraphics();
		}

		private void ConfigNextPrevButtons()
		{
			// Next and previous are read only here, at Start and after each download;
			// NavigateVideo plays these cached values.
			_nextVideo = GameManagerSingleton.Instance.Playlist.Next();
			_previousVideo = GameManagerSingleton.Instance.Playlist.Previous();
			ConfigureNavigationButton(_nextClipButtonComponent, _nextClipButtonImage, _nextVideo);
			ConfigureNavigationButton(_previousClipButtonComponent, _previousClipButtonImage, _previousVideo);
		}

		private void OnVideoDownloaded(VideoInfo video)
		{
			ConfigNextPrevButtons();
		}

		void Update()
		{
			// Set every frame, so the device screen never dims while this controller is enabled.
			Screen.sleepTimeout = SleepTimeout.NeverSleep;

			if (_progressSlider != null)
			{
				// ElapsedTime is normalized (time / Duration), matching the slider's maxValue of
				// 1; 30 s into a 120 s clip gives 0.25.
				_progressSlider.value = _manager.ElapsedTime;
			}

			_isBabyModeEnabled = GameManagerSingleton.Instance.IsEnabledBabyMode;

			// In the editor only the press and release frames change the flag; on a device it
			// follows the touch count each frame, true when no finger is down.
			if (Input.GetMouseButtonUp(0) || (!Application.isEditor && Input.touches.Length == 0))
			{
				_canControlsBeHidden = true;
			}
			else if (Input.GetMouseButtonDown(0) || (!Application.isEditor && Input.touches.Length != 0))
			{
				_canControlsBeHidden = false;
			}

			HandleBabyMode();
		}

		/// <summary>
		/// Toggles video playback.
		/// </summary>
		public void TogglePause()
		{
			_manager.TogglePause();

			// Stopping by name before starting restarts the three-second countdown instead of
			// running two timers; a string stop only affects coroutines started with the same
			// string.
			StopCoroutine("HideControls");
			StartCoroutine("HideControls");

			UpdateGraphics();
		}

		private void OnEnterSleepMode()
		{
			if (_manager.IsPlaying == false)
				return;
			_manager.Pause();
			UpdateGraphics();
		}

		private void OnExitSleepMode()
		{
			if (_manager.IsPlaying == true)
				return;
			_manager.Play();
			UpdateGraphics();
		}

		private void UpdateGraphics()
		{
			if (_manager.IsPlaying)
			{
				_pauseButton.SetActive(true);
				_playButton.SetActive(false);
				return;
			}
			_playButton.SetActive(true);
			_pauseButton.SetActive(false);
		}

		public void NavigateVideo(int index)
		{
			// Any positive index plays the cached next video; zero or negative plays the previous
			// one.
			if (index > 0)
			{
				GameManagerSingleton.Instance.Playlist.Play(_nextVideo, true);
				return;
			}
			GameManagerSingleton.Instance.Playlist.Play(_previousVideo, true);
		}

		private void ConfigureNavigationButton(Button button, Image image, EvvaRo.Video videoInfo)
		{
			// A button is usable only when its video exists and is not still downloading; a null
			// video, such as at a playlist end, disables it.
			button.enabled = videoInfo != null && videoInfo.VideoExists() && !videoInfo.IsDownloading();
			image.enabled = videoInfo != null && videoInfo.VideoExists() && !videoInfo.IsDownloading();
		}

		private void HandleBabyMode()
		{
			// Runs every frame; each branch checks the current state first so SetActive or enabled
			// is only written on a change. Next/previous are hidden through their Button and Image
			// components, the same way ConfigureNavigationButton does it.
			if (_isBabyModeEnabled)
			{
				if (_playButton.activeInHierarchy)
					_playButton.SetActive(false);

				if (_pauseButton.activeInHierarchy)
					_pauseButton.SetActive(false);

				if (_nextClipButtonImage.enabled)
				{
					_nextClipButtonComponent.enabled = false;
					_nextClipButtonImage.enabled = false;
				}
				if (_previousClipButtonImage.enabled)
				{
					_previousClipButtonComponent.enabled = false;
					_previousClipButtonImage.enabled = false;
				}
				if (_replayButton.activeInHierarchy)
					_replayButton.SetActive(false);

				if (_backButton.activeInHierarchy)
					_backButton.SetActive(false);

				if (_progressSlider.gameObject.activeInHierarchy)
					_progressSlider.gameObject.SetActive(false);
			}
			else
			{
				UpdateGraphics();
				// Re-enables a navigation button only if its cached video exists, is not still
				// downloading and the button is currently off.
				if (_nextVideo != null && !_nextClipButtonImage.enabled && _nextVideo.VideoExists() && !_nextVideo.IsDownloading())
				{
					_nextClipButtonComponent.enabled = true;
					_nextClipButtonImage.enabled = true;
				}

				if (_previousVideo != null && !_previousClipButtonImage.enabled && _previousVideo.VideoExists() && !_previousVideo.IsDownloading())
				{
					_previousClipButtonComponent.enabled = true;
					_previousClipButtonImage.enabled = true;
				}

				if (_backButton.activeInHierarchy == false)
					_backButton.SetActive(true);

				if (_replayButton.activeInHierarchy == false)
					_replayButton.SetActive(true);

				if (_progressSlider.gameObject.activeInHierarchy == false)
					_progressSlider.gameObject.SetActive(true);
			}
		}

		public void HideButton()
		{
			// Acts only when the animator is in the fully shown idle state; in any other state the
			// call does nothing.
			if (_canvasAnimator.GetCurrentAnimatorStateInfo(0).IsName("VideoPlayerCanvas_Show_Idle"))
			{
				_canControlsBeHidden = false;
				_canvasAnimator.SetTrigger("Hide");
				_areControlsBeingShown = false;
				StopCoroutine("HideControls");
				StartCoroutine("HideControls");
				Debug.Log("#Alex# Hide.");
				return;
			}
		}

		/// <summary>
		/// Refreshes play/pause, waits three seconds, then hides only if no press is held and the
		/// canvas is in the shown idle state. In every other case it stops and restarts itself, so
		/// one instance keeps checking every three seconds until a hide fires.
		/// </summary>
		private IEnumerator HideControls()
		{
			UpdateGraphics();

			yield return _delayToHide;

			if (_canControlsBeHidden)
			{
				if (_canvasAnimator.GetCurrentAnimatorStateInfo(0).IsName("VideoPlayerCanvas_Show_Idle"))
				{
					_canvasAnimator.SetTrigger("Hide");
					_areControlsBeingShown = false;
					yield break;
				}
			}
			StopCoroutine("HideControls");
			StartCoroutine("HideControls");
		}

		public void SetTimeText (string curTime, string duration)
		{
			// Produces text such as "01:05 / 03:20" from the manager's preformatted strings.
			_timeText.text = curTime + " / " + duration;
		}

		public void OnSliderMoved()
		{
			// The slider value (0 to 1) is a fraction of the clip length; the manager pauses here
			// and resumes playback when the press ends.
			_manager.SeekFrame(_progressSlider.value);
		}

		private void OnVideoPreparedHandler()
		{
			// Keeps the slider range at 0 to 1, the scale of ElapsedTime.
			_progressSlider.maxValue = 1;
		}

		private void OnVideoFinished()
		{
			_playButton.SetActive(true);
			_pauseButton.SetActive(false);
		}

		private void CanvasButtonClick()
		{
			// A tap while controls are hidden shows them and starts the timer. Any other tap stops
			// every coroutine on this behaviour and restarts the hide countdown.
			if (_areControlsBeingShown == false)
			{
				if (_canvasAnimator.GetCurrentAnimatorStateInfo(0).IsName("VideoPlayerCanvas_Show_Idle") == false)
				{
					_canvasAnimator.SetTrigger("Show");
					_areControlsBeingShown = true;
					StartCoroutine("HideControls");
					return;
				}
			}

			StopAllCoroutines();
			StartCoroutine("HideControls");
		}
	}
}
