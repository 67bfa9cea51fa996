/*
 * Runs the tower game's state: the first click starts play, each later click drops the block on
 * the hook, and a click after game over restarts. Blocks are reused in turn from list indices 0 to
 * 4. GetNewBlock hangs the next one, and blocks call back into GameOver, Score, FloorUp and
 * PlayParticleCenterFeedBack. LateUpdate keeps the background following a block as the tower
 * grows, and GameOver scatters the blocks and reloads the scene.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using DG.Tweening;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class TowerGameManager : MonoBehaviour
{
    public bool _inGame = false;
    public bool _gameOver = false;

    [SerializeField] private Transform _scenery;
    [SerializeField] private GameObject _blockContainer;
    [SerializeField] private GameObject _gObjBackGround;
    [SerializeField] private Text _gameText;
    [SerializeField] private Hook_Script _hook;
    [SerializeField] private List<Block_Script> _blockList;
    [SerializeField] private int _indexBlock = 0;
    [SerializeField] private List<Sprite> CakeType = new List<Sprite>();
    [SerializeField] private List<Sprite> CakeCover = new List<Sprite>();
    [SerializeField] private ParticleSystem particleCenter;
    private bool _buttonPressed = false;
    private List<GameObject> _orderBlockList;
    private GameObject _gObjBGtoFollow;
    private float newScaleBlock = 0;
    public float NextBlockScaleX { get { return newScaleBlock; } set { newScaleBlock = value; } }
    bool moveBG = false;
    int FloorCounter = 0;
    [SerializeField] private Text scoreTxt;
    [SerializeField] private GameObject perfectGObj;
    private float IncreaseFactor = 0;
    public GameObject GetFirstBlock()
    {
        // Sorts by height and returns the second-highest block, which is the top of the tower,
        // since the highest hangs on the hook. The list needs at least two blocks.
        return _blockList.OrderByDescending(b => b.transform.position.y).ToList()[1].gameObject;
    }
 
    void Update()
    {
        // ButtonDelay blocks further drops for one second after each drop.
        if (Input.GetMouseButtonDown(0) && _buttonPressed == false && _inGame == true)
            StartCoroutine(ButtonDelay());
        // The starting click doesn't also drop a block, because the drop check above ran while
        // _inGame was still false.
        if (Input.GetMouseButtonDown(0) && _inGame == false && _gameOver == false)
        {
            _inGame = true;
            StartGame();
        }

        if (Input.GetMouseButtonDown(0) && _inGame == false && _gameOver == true)
        {
            _gameOver = false;
            StartCoroutine(RestartDelay());
        }
    }

    private void LateUpdate()
    {
        if (moveBG && !_gameOver)
        {
            CheckTimeToChangeObjToFollow();
            // The background tracks the followed block's height minus IncreaseFactor, and stops
            // once it reaches -67.
            _gObjBackGround.transform.position = new Vector3(0, _gObjBGtoFollow.transform.position.y - IncreaseFactor, 0);

            if(_gObjBackGround.transform.position.y <= -67)
            {
                moveBG = false;
                print("PAROU DE MEXER");
            }
        }
    }


    void CheckTimeToChangeObjToFollow()
    {
        // When the followed block has become the highest (the one on the hook), the background
        // switches to the current tower top and keeps its current height as the new offset.
        if (_gObjBGtoFollow == _blockList.OrderByDescending(b => b.transform.position.y).ToList()[0].gameObject)
        {
            IncreaseFactor = Mathf.Abs(_gObjBackGround.transform.position.y);
            _gObjBGtoFollow = GetFirstBlock().gameObject;
        }
    }

    void StartGame()
    {
        score = 0;
        // The hook starts at 3 seconds per leg, and each drop shortens this through SpeedIncrease.
        _hook._speed = 3;
        _gameText.text = "";
        _hook.MoveHook();
        _gObjBackGround.transform.position = new Vector3(0, 0, 0);

        for (int i = 0; i < _blockList.Count; i++)
        {
            _blockList[i].SetInicialPosition();
            _blockList[i]._collisionDetect = true;
        }

        _indexBlock = 0;
        _blockList[_indexBlock].SetToHook();
        _gObjBGtoFollow = GetFirstBlock().gameObject;
        moveBG = true;
        Invoke("ActivateInGame", 1f);
    }
    void ActivateInGame()
    {
        _inGame = true;
        _gameOver = false;
    }

    public void GetNewBlock()
    {
        // Wraps the index after 4, giving the order 0, 1, 2, 3, 4, 0, and so on.
        if (_indexBlock < 4)
        {
            _indexBlock++;
        }
        else if (_indexBlock >= 4)
        {
            _indexBlock = 0;
        }
        _blockList[_indexBlock].SetToHook();
    }

    IEnumerator ButtonDelay()
    {
        _buttonPressed = true;
        _hook.SpeedIncrease();
        _blockList[_indexBlock].Drop();
        yield return new WaitForSeconds(1f);
        _buttonPressed = false;
    }

    IEnumerator RestartDelay()
    {
        _gameText.text = "Recomeçando";
        yield return new WaitForSeconds(1f);
        StartGame();
    }

    public void GameOver()
    {
        if (_gameOver == false && _inGame == true)
        {
            _gameOver = true;
            _inGame = false;
            _hook._Mov = null;

            // The loop starts at 1, so the block at list index 0 isn't pushed.
            for (int i = 1; i < _blockList.Count; i++)
            {
                _blockList[i].RandomForce();
            }
            moveBG = false;
            Invoke("Restart", 1);
        }
    }
    void Restart()
    {
        // Reloading the scene resets this manager's fields, including NextBlockScaleX and
        // FloorCounter.
        SceneManager.LoadScene("TowerGame");
    }
    public void PlayParticleCenterFeedBack()
    {
        particleCenter.Play();
        perfectGObj.SetActive(true);
        Invoke("DesactivatePerfectText", 1.5f);
    }
    int score = 0;
    public int Score
    {
        get { return score; }
        set
        {
            // Any assignment adds one to score and redraws; the assigned value isn't used, so
            // Score++ counts exactly one.
            score++;
            WriteScore();
        }
    }

    private void WriteScore()
    {
        // The "00" format pads to at least two digits, so 7 shows as "07".
        scoreTxt.text = score.ToString("00");
    }

    private void DesactivatePerfectText()
    {
        perfectGObj.SetActive(false);
    }

    public void FloorUp(float blockHeight)
    {
        // The first call (the first block hung) leaves the scenery in place. Each later call
        // lowers it by the block's height over half a second.
        if (FloorCounter != 0)
            _scenery.DOMoveY(_scenery.transform.position.y - blockHeight, 0.5f);
        FloorCounter++;
    }
}
