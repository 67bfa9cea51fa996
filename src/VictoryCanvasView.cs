/*
 * Animates the end-of-round panel. After one second it triggers "doJump" on _pimpGameObject's
 * animator, and it pops in as many stars as were earned, each scaling up over 0.2 s after a
 * staggered delay and then enabling its matching particle object. OnClose kills the star tweens,
 * hides and shrinks the stars, and puts _pimpGameObject back at _pimpPosition. ResetGameScene
 * reloads the active scene through SceneNavigation.
 */
using System.Collections;
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;

public class VictoryCanvasView : MonoBehaviour
{
    [SerializeField] private Transform[] _stars;
    [SerializeField] private Transform[] _starsParticles;
    [SerializeField] private GameObject _pimpGameObject;
    [SerializeField] private Vector3 _pimpPosition = new Vector3(26, -234f, 0);
    
    private Animator _pimpAnimator;
    
    public void Start()
    {
    }
    
    public void OnShow(bool win, int stars)
    {
        if (_pimpAnimator == null)
        {
            // The Animator is fetched on first show and reused afterwards.
            _pimpAnimator = _pimpGameObject.GetComponent<Animator>();
        }
        
       StartCoroutine(PlayPimpAnimation());
       
       PlayStarsAnimation(stars);
    }
    
    public void OnClose()
    {
        _pimpGameObject.transform.position = _pimpPosition;
        ResetStars();
    }

    private void ResetStars()
    {
        for (int j = 0; j < _stars.Length; j++)
        {
            // Killing pending tweens stops a star from scaling back in or turning on its particles
            // after the reset.
            _stars[j].DOKill();
            _stars[j].gameObject.SetActive(false);

            _stars[j].localScale = Vector3.zero;

            // Indexes _starsParticles with the star index, so the two arrays are expected to match
            // in length.
            _starsParticles[j].gameObject.SetActive(false);
        }
    }

    // Stars Animation
    void PlayStarsAnimation(int stars)
    {
        for (int i = 0; i < _stars.Length; i++)
        {
            // Copies the loop index so each completion callback enables its own star's particles.
            var index = i;
            var _star = _stars[i];
            _star.gameObject.SetActive(i < stars);

            if (_star.gameObject.activeSelf)
            {
                // Delays are 1.0, 1.3 and 1.6 s for the first three stars, so they appear one
                // after another.
                _star.DOScale(Vector3.one, 0.2f).SetDelay(1 + index * 0.3f).SetEase(Ease.Linear).OnComplete(() =>
                {
                    _starsParticles[index].gameObject.SetActive(true);
                });
            }
        }
    }

    // Pimp's animation
    private IEnumerator PlayPimpAnimation()
    {
        yield return new WaitForSeconds(1);
        _pimpAnimator.SetTrigger("doJump");
    }

    public void ResetGameScene()
    {
        var currentSceneName = SceneManager.GetActiveScene().name;
        Singleton<SceneNavigation>.Instance.LoadSceneStack(currentSceneName, null, false, false);
    }
}
