/*
 * Wraps the Unity VideoPlayer on the same object. It forwards the player's prepare and end events,
 * publishes formatted elapsed and total time every frame once prepared, and mirrors play, pause and
 * stop into VideoAnalytics when that singleton exists. Seeking pauses playback and sets a flag; Update
 * resumes once the press is released. When a clip ends, EndReached uses the shared playlist and
 * the global Looping setting to choose what plays next, or navigates back.
 */
using UnityEngine;

namespace LansaTo.UnityVideoPlayer
{
	public class VideoPlayerManager : MonoBehaviour
	{
		public delegate void OnVideoTimeUpdateEvent(string curTime, string duration);
		public event OnVideoTimeUpdateEvent OnVideoTimeUpdate;

		public delegate void OnPrepareCompletedEvent();
		public event OnPrepareCompletedEvent OnPrepareCompleted;

		public delegate void OnEndReachedEvent();
		public event OnEndReachedEvent OnEndReached;

		private bool _onSeekingProcess;
		private UnityEngine.Video.VideoPlayer _vPlayer;
		private EvvaRo.Video _nextVideo;

		public bool Looping
		{
			get
			{
				// The getter reads the global setting and caches it in _looping. Any assignment
				// toggles the global flag; the assigned value is not read.
				_looping = GameManagerSingleton.Instance.Looping;
				return _looping;
			}
			set => GameManagerSingleton.Instance.Looping = !GameManagerSingleton.Instance.Looping;
		}

		bool _looping;
		/// <summary>
		/// Filled in Update the first time the player is prepared while the text is empty.
		/// </summary>
		private string _vDuration;

		#region Monobehaviour

		void Awake()
		{
			_vPlayer = GetComponent<UnityEngine.Video.VideoPlayer>();
		}

		void OnEnable()
		{
			_vPlayer.seekCompleted += OnSeekReady;
			_vPlayer.prepareCompleted += PrepareCompletedHandler;
			_vPlayer.errorReceived += ErrorReceived;
			_vPlayer.loopPointReached += EndReached;
		}

		void OnDisable()
		{
			_vPlayer.seekCompleted -= OnSeekReady;
			_vPlayer.prepareCompleted -= PrepareCompletedHandler;
			_vPlayer.errorReceived -= ErrorReceived;
			_vPlayer.loopPointReached -= EndReached;
		}

		/// <summary>
		/// Hands the playing video to the player: its downloaded file, else its address.
		/// </summary>
		void Start()
		{
			var playlist = GameManagerSingleton.Instance.Playlist;
			var control = GetComponent<VideoPlayerControl>();
			control.SetUrl(playlist.PlayingVideo.VideoExists() ? playlist.PlayingVideoPath() : playlist.PlayingVideo.UrlVideo);
			control.Prepare();
		}

		/// <summary>
		/// Minutes are not capped at 59: 125.7 s gives "02:05", and 3725 s gives "62:05".
		/// </summary>
		private string GetTimeFormated(double timeInSeconds)
		{
			int minutes = (int)(timeInSeconds / 60);
			int seconds = (int)(timeInSeconds % 60);
			return string.Format("{0:00}:{1:00}", minutes, seconds);
		}

		void Update()
		{
			if (_vPlayer.isPrepared)
			{
				if (string.IsNullOrEmpty(_vDuration))
				{
					_vDuration = GetTimeFormated(_vPlayer.length);
				}

				string curTime = GetTimeFormated(_vPlayer.time);

				if (OnVideoTimeUpdate != null)
					OnVideoTimeUpdate(curTime, _vDuration);

			}

			// Only a pending seek triggers Play here, so ordinary taps never resume a paused
			// video. In the editor that happens on mouse release; on a device, when no touches
			// remain.
			if ((Input.GetMouseButtonUp(0) && _onSeekingProcess) || (!Application.isEditor && Input.touches.Length == 0 && _onSeekingProcess))
			{
				_onSeekingProcess = false;
				Play();
			}
		}

		/// <summary>
		/// Plays current video file
		/// </summary>
		public void Play()
		{
			_vPlayer.Play();

			if (VideoAnalytics.Instance != null)
				VideoAnalytics.Instance.ResumeTimer();
		}

		/// <summary>
		/// Pauses video playback
		/// </summary>
		public void Pause()
		{
			_vPlayer.Pause();

			if (VideoAnalytics.Instance != null)
				VideoAnalytics.Instance.PauseTimer();

		}

		/// <summary>
		/// Fully stops video. Similar to Pause, but has different effect.
		/// </summary>
		public void Stop()
		{
			_vPlayer.Stop();

			if (VideoAnalytics.Instance != null)
				VideoAnalytics.Instance.PauseTimer();
		}

		/// <summary>
		/// Seeks a video frame by float value.
		/// </summary>
		/// <param name="time">Float value between start and end of video, e.g. 0 and 1</param>
		public void SeekFrame(float time)
		{
			_onSeekingProcess = true;
			Pause();
			// Clamped to 0 to 1, then scaled to seconds: 0.5 on a 600-frame, 30 fps clip seeks to
			// 10 s.
			time = Mathf.Clamp(time, 0, 1);
			_vPlayer.time = time * Duration;
		}

		/// <summary>
		/// Current video frame.
		/// </summary>
		/// <returns></returns>
		public long GetCurrentFrame()
		{
			return _vPlayer.frame;
		}

		/// <summary>
		/// Total amount of frames
		/// </summary>
		/// <returns></returns>
		public ulong GetTotalFrames()
		{
			return _vPlayer.frameCount;
		}

		/// <summary>
		/// Playes or Pauses current video file.
		/// </summary>
		/// <returns>Returns true if video is playing</returns>
		public bool TogglePause()
		{
			if (_vPlayer.isPlaying)
			{
				Pause();
			}
			else
			{
				Play();
			}

			return _vPlayer.isPlaying;
		}

		#endregion

		#region Events

		private void OnSeekReady(UnityEngine.Video.VideoPlayer player)
		{
		}

		private void PrepareCompletedHandler(UnityEngine.Video.VideoPlayer player)
		{
			Debug.Log("#VIDEO-PLAYER# Video's preparation is completed");
			if (OnPrepareCompleted != null)
				OnPrepareCompleted();

			if (VideoAnalytics.Instance != null)
				VideoAnalytics.Instance.StartTimer();
		}

		private void ErrorReceived(UnityEngine.Video.VideoPlayer player, string message)
		{
			Debug.LogErrorFormat("#VIDEO-PLAYER# Error during video playback, error was: {0}", message);
		}

		private void EndReached(UnityEngine.Video.VideoPlayer player)
		{
			Debug.Log("#VIDEO-PLAYER# Video's end was reached");
			if (OnEndReached != null)
				OnEndReached();

			if (VideoAnalytics.Instance != null)
				VideoAnalytics.Instance.EndTimer();

			// In library mode the clip advances through the playlist. At its end, the player
			// restarts from the first entry when looping; otherwise it leaves library mode and
			// navigates back.
			if (GameManagerSingleton.isPlayingLibrary == true)
			{
				Debug.Log("#VIDEO-PLAYER# Keep playing Library");
				EvvaRo.Video nextVideo = GameManagerSingleton.Instance.Playlist.Next();

				if (nextVideo != null)
				{
					GameManagerSingleton.Instance.Playlist.Play(nextVideo, true);
					return;
				}
				else if (nextVideo == null && Looping == false)
				{
					GameManagerSingleton.isPlayingLibrary = false;
					SceneNavigation.Instance.GoToBack();
					return;
				}
				else if (nextVideo == null && Looping)
				{
					// Takes the first playlist entry, so it needs CurrentVideos to hold at least
					// one video.
					nextVideo = GameManagerSingleton.Instance.Playlist.CurrentVideos[0];
					GameManagerSingleton.Instance.Playlist.Play(nextVideo, true);
					return;
				}
			}
			else
			{
				if (Looping)
				{
					// In single-video mode, looping replays the playing video.
					GameManagerSingleton.Instance.Playlist.Play(GameManagerSingleton.Instance.Playlist.PlayingVideo, true);
					return;
				}
				else if (Looping == false)
				{
					Debug.Log("#Alex# Looping ? " + _looping);
					Debug.Log("#Alex# Go Back");
					SceneNavigation.Instance.GoToBack();
					return;
				}
			}

		}

		#endregion

		public bool IsPlaying
		{
			get { return _vPlayer.isPlaying; }
		}

		public float Duration
		{
			// Length in seconds from frames and rate: 600 frames at 30 fps gives 20 s; ElapsedTime
			// at 5 s is then 0.25.
			get { return (float)_vPlayer.frameCount / _vPlayer.frameRate; }
		}

		public float ElapsedTime
		{
			get { return (float)_vPlayer.time / Duration; }
		}
	}
}
