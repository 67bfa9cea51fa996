using System.Linq;
using EvvaRo;
using UnityEngine;

/// <summary>
/// The "free" badge on a ferris-wheel cabin: shown to a user without a premium account when none of
/// the cabin's cartoon videos is pay-per-view.
/// </summary>
public class FreeSignController : MonoBehaviour
{
    public void Refresh(Cartoon cartoon)
    {
        var user = GameManagerSingleton.Instance.User;
        gameObject.SetActive((user == null || !user.PremiumAccount) && !cartoon.AllVideos().Any(video => video.IsPayPerView));
    }
}
