/*
 * Counts the whole seconds of the playing video that were watched and sends the total as a
 * Video_Watched analytics event. StartTimer takes the playlist's playing video, resets the count
 * and starts a one-second coroutine that relaunches itself. PauseTimer and ResumeTimer stop and
 * restart that coroutine. EndTimer stops it and sends the result once per StartTimer, guarded by
 * _hasToSend, while _onCoroutine marks a pending tick.
 */
using EvvaRo;
using System.Collections;
using UnityEngine;

public class VideoAnalytics : Singleton<VideoAnalytics>
{
    private bool _isIncreasingTime = false;
    private bool _hasToSend;
    private Video _video;

    public Video Video { get { return _video; } }

    /// <summary>
    /// One cached WaitForSeconds is reused by every timer tick.
    /// </summary>
    private WaitForSeconds _timerDelay = new WaitForSeconds(1);
    private float _totalTime;
    private bool _onCoroutine;
    private Coroutine _timerRoutine;

    void Start()
    {
    }

    private void OnDisable()
    {
    }

    public void StartTimer()
    {
        _video = Singleton<GameManagerSingleton>.Instance.Playlist.PlayingVideo;
        _totalTime = 0;
        _isIncreasingTime = true;
        _hasToSend = true;
        // _onCoroutine stops a second timer chain from starting while one is already waiting.
        if (!_onCoroutine) _timerRoutine = base.StartCoroutine(Timer());
        Debug.Log("#VIDEO-ANALYTICS# Starting timer");
    }

    public void ResumeTimer()
    {
        if (!_isIncreasingTime)
        {
            _isIncreasingTime = true;
            if (!_onCoroutine) _timerRoutine = base.StartCoroutine(Timer());
            Debug.LogFormat("#VIDEO-ANALYTICS# Resuming timer, current time viewed is {0}", _totalTime);
        }
    }

    public void PauseTimer()
    {
        if (_isIncreasingTime)
        {
            _isIncreasingTime = false;
            // Pausing mid-wait discards the partial second, so only full uninterrupted seconds
            // count.
            if (_timerRoutine != null) base.StopCoroutine(_timerRoutine);
            _onCoroutine = false;
            Debug.LogFormat("#VIDEO-ANALYTICS# Pausing timer, current time viewed is {0}", _totalTime);
        }
    }

    public void EndTimer()
    {
        if (_hasToSend)
        {
            if (_timerRoutine != null) base.StopCoroutine(_timerRoutine);
            _onCoroutine = false;
            _isIncreasingTime = false;    
            Debug.LogFormat("#VIDEO-ANALYTICS# Time viewed: {0}", _totalTime);
            SendTime();
            _hasToSend = false;
        }
    }

    private IEnumerator Timer()
    {
        _onCoroutine = true;
        yield return _timerDelay;
        if (!_isIncreasingTime)
            yield break;

        // Example: playing 5.5 s, pausing, resuming and playing 2 s counts 5 + 2 = 7.
        _totalTime++;
        _onCoroutine = false;
        // Each tick starts the next coroutine and stores it, so Pause and End can stop the pending
        // one.
        _timerRoutine = base.StartCoroutine(Timer());
    }

    protected override void ConfigureClass()
    {
        // Ignore
    }

    public void SendTime()
    {
        if (Singleton<GameManagerSingleton>.Instance != null && Singleton<GameManagerSingleton>.Instance.CartoonsList.CurrentCartoon != null)
        {
           
            // The cartoon title is looked up by the video's own CartoonId; CurrentCartoon only
            // decides whether anything is sent.
            int cartoonID = _video.CartoonId;
            string title = Singleton<GameManagerSingleton>.Instance.CartoonsList.FindCartoonByID(cartoonID).Title;
            string videoTitle = _video.Title;
            bool premiumUser = false;
            Debug.Log("#Robin# SendTime Titulo Cartoon: " + title);
            Debug.Log("#Robin# SendTime ID Cartoon: " + cartoonID);
            string mail;
            if (Singleton<GameManagerSingleton>.Instance.User == null)
            {
                // Without a signed-in user, a localized placeholder string is logged in place of
                // the email.
                mail = L10N.Get("unregisteredUser_message");
            }
            else
            {
                mail = Singleton<GameManagerSingleton>.Instance.User.Email;
            }

            premiumUser = Singleton<GameManagerSingleton>.Instance.User != null && Singleton<GameManagerSingleton>.Instance.User.PremiumAccount;

            Debug.LogFormat("#VIDEO-ANALYTICS# Sending {0} from {1} viewed time - Total time: {2} - User: {3} - isPremiumUser: {4}", videoTitle, title, (long)_totalTime, mail, (premiumUser) ? 1 : 0);
            // Seconds are sent as a long, and premium status as 1 or 0.
            AnalyticsManager.Instance.LogEvent("Video_Watched", title, videoTitle, mail, (long)_totalTime, (premiumUser) ? 1 : 0);
        }
    }
}
