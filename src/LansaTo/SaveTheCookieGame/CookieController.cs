/*
 * Tracks the sweets on the plate, gathered once in Awake from its children. It hands ants the
 * first sweet nobody is carrying, counts the ones still active, plays the win particles and puts
 * every sweet back for a new wave.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace LansaTo.SaveTheCookieGame
{
    public class CookieController : MonoBehaviour
    {
        private List<SweetController> _sweetsList = new List<SweetController>();

        private int _index;
        private ParticleSystem _particles;

        private void Awake() {
            
            _sweetsList = GetComponentsInChildren<SweetController>().ToList();
            _particles = GetComponentInChildren<ParticleSystem>();
        }

        private void Update()
        {
            var resp = _sweetsList.All(sweet => !sweet.gameObject.activeInHierarchy);
        }

        public SweetController GetCookie()
        {
            // A stolen sweet is inactive but keeps BeingCarriedAway set, so it is not handed out
            // again until ResetAllCookies. Returns null when every sweet is taken.
            return _sweetsList.FirstOrDefault(s => !s.BeingCarriedAway);
        }

        public void WaveVictory()
        {
            _particles.Clear();
            _particles.Play();
        }

        public void ResetAllCookies()
        {
            for (int i = 0; i < _sweetsList.Count; i++)
            {
                _sweetsList[i].BeingCarriedAway = false;
                _sweetsList[i].transform.position = _sweetsList[i].InitialPosition;
                _sweetsList[i].gameObject.SetActive(true);
            }
        }        

        public int GetCookiesCount()
        {
            return _sweetsList.Where(sweet => sweet.gameObject.activeSelf).Count();
        }
    }
}
