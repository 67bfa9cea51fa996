/*
 * Runs a tap-through tutorial of character poses with one audio clip per pose. It shows only while
 * the scene's tutorial value in PlayerPrefs is 0 and tutorials are enabled. Starting disables
 * camera touch, hides the back button and slides the first pose to the anchor height. Each
 * NextStep shows the next pose at that height and plays its clip, and taps are ignored while audio
 * plays. After the last pose, 1 is saved, cameras and the back button come back, and the canvas is
 * hidden once the last pose slides away.
 */
using DG.Tweening;
using System.Collections.Generic;
using TouchScript.Layers;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

public class TutorialCaller : MonoBehaviour
{
    [SerializeField]
    Camera adittiontalCamera;
    [SerializeField]
    GameObject TutorialCanvas;
    [SerializeField]
    GameObject _btn;
    [SerializeField]
    GameObject _backBtn;
    [SerializeField]
    Transform anchor;
    /// <summary>
    /// Local Y of the anchor, read once in Start, that each pose is placed at.
    /// </summary>
    float anchorPos;

    public List<GameObject> pimpsPoses = new List<GameObject>();
    public List<AudioClip> pimpsAudios = new List<AudioClip>();

    private AudioSource source;
    int stepCount;
    int tapcount;
    string variableName;

    private void Start()
    {
        source = GetComponent<AudioSource>();
        anchorPos = anchor.localPosition.y;
        StartTutorial();
    }

    public void NextStep()
    {
        if (source.isPlaying)
            return;

        // Example: with 3 poses, pose 0 shows at start, the first two taps take tapcount to 1 and
        // 2 and show those poses, and the third tap ends the tutorial.
        tapcount += 1;
        // stepCount is set only when the tutorial starts; if it was skipped it stays 0 and the first
        // tap ends at once.
        if (tapcount >= stepCount)
        {
            _btn.GetComponent<Button>().enabled = false;
            EndTutorial();
            pimpsPoses[pimpsPoses.Count - 1].transform.DOLocalMoveY(-1500, 0.5f).OnComplete
                (() =>{
                    TutorialCanvas.gameObject.SetActive(false);
                }
            );
            return;
        }
        foreach (GameObject g in pimpsPoses)
        {
            g.SetActive(false);
        }
        // Poses and clips share the same index, so pimpsAudios needs at least as many clips as
        // there are poses.
        var proxpimps = pimpsPoses[tapcount];

        var poseTransform = proxpimps.transform;
        // Keeps the pose's local X and sets it at the anchor's local height.
        poseTransform.localPosition = new Vector2(poseTransform.transform.localPosition.x, anchorPos);

        proxpimps.gameObject.SetActive(true);
        source.Stop();
        source.PlayOneShot(pimpsAudios[tapcount]);
    }

    private void StartTutorial()
    {
        variableName = Constants.PrefsConcatNameTutorial(SceneManager.GetActiveScene().name);
        if (PlayerPrefs.GetInt(variableName, 0) == 0 && Singleton<GameManagerSingleton>.Instance.IsTutorialEnabled)
        {
            DisableCameras();
            if (_backBtn != null)
            {
                _backBtn.SetActive(false);
            }
            GameManagerSingleton.isPlayingTutorial = true;
            stepCount = pimpsPoses.Count;
            TutorialCanvas.gameObject.SetActive(true);
            source.PlayOneShot(pimpsAudios[0]);
            pimpsPoses[0].transform.DOLocalMoveY(anchorPos, 0.5f);
        }
    }

    private void EnableCameras()
    {
        Singleton<GameManagerSingleton>.Instance.EnableCameraTouch();

        if (adittiontalCamera != null)
        {
            adittiontalCamera.GetComponent<CameraLayer2D>().enabled = true;
        }
    }

    private void DisableCameras()
    {
        Singleton<GameManagerSingleton>.Instance.DisableCameraTouch();

        if (adittiontalCamera != null)
        {
            adittiontalCamera.GetComponent<CameraLayer2D>().enabled = false;
        }
    }

    private void EndTutorial()
    {
        source.Stop();
        PlayerPrefs.SetInt(variableName, 1);
        PlayerPrefs.Save();
        EnableCameras();
        if (_backBtn != null)
        {
            _backBtn.SetActive(true);
        }
        GameManagerSingleton.isPlayingTutorial = false;
    }
}
