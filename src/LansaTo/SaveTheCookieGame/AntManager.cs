using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

namespace LansaTo.SaveTheCookieGame
{
    /// <summary>
    /// Sends the ants in waves. Each wave shows its "FASE n" banner, puts every ant back on its
    /// spawn spot and starts it toward the plate, a little faster than the wave before. The wave
    /// ends through SaveTheCookieManager.EndGame once every ant has left the table. Points for
    /// smashed ants and saved cookies go to the score canvas.
    /// </summary>
    public class AntManager : MonoBehaviour
    {
        [SerializeField] private SaveTheCookieManager _manager;
        [SerializeField] private GameObject _pointsFeedB;
        [SerializeField] private float _waveDelay = 3f;

        private List<AntController> _ants;
        private List<Vector3> _spawnPoints;
        private int _antsOut;

        private void Awake()
        {
            _manager.AntManager = this;
            _ants = GetComponentsInChildren<AntController>(true).ToList();
            _spawnPoints = _ants.Select(ant => ant.transform.position).ToList();
        }

        public void InitGame()
        {
            // A wave already under way is called off: its ants leave the table at once, at the
            // first wave's speed.
            StopAllCoroutines();
            _ants.ForEach(ant => ant.gameObject.SetActive(false));
            ResetWave();
            CanvasScore.canvas.ResetScore();
            StartCoroutine(NextWave());
        }

        public IEnumerator NextWave()
        {
            _manager.WaveCounter++;
            WavePanel.wave.ActivateWavePanel(_manager.WaveCounter);
            yield return new WaitForSeconds(_waveDelay);

            _antsOut = 0;
            for (int i = 0; i < _ants.Count; i++)
            {
                _ants[i].transform.position = _spawnPoints[i];
                _ants[i].Initialize();
            }
        }

        public void ResetWave()
        {
            _manager.WaveCounter = 0;
            _ants.ForEach(ant => ant.ResetAntSpeed());
        }

        public void AntKilled(AntController ant)
        {
            _antsOut++;
            if (_antsOut == _ants.Count)
                _manager.EndGame();
        }

        public void AddPoints(int points)
        {
            CanvasScore.canvas.AddScore(points);
        }

        public void ShowPointsFeedB(Transform at, int points)
        {
            var feedB = Instantiate(_pointsFeedB, at.position, Quaternion.identity);
            feedB.SetActive(true);
            feedB.GetComponentInChildren<Text>().text = "+" + points;
            feedB.transform.DOMoveY(at.position.y + 1f, 1f).OnComplete(() => Destroy(feedB));
        }
    }
}
