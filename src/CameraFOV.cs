/*
 * Adjusts the camera framing to the screen shape once, at start. Every scene except the
 * memory-game scene gets an orthographic-size tweak on this object's camera, and that scene gets a
 * field-of-view tweak on the main camera. Both paths divide screen width by height and match the
 * result against narrow bands around common aspect ratios. They then offset the value already set
 * on the camera, so the inspector value is the baseline.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

public class CameraFOV : MonoBehaviour
{
    // Use this for initialization
    void Start()
    {
        // The scene name is compared exactly, so any scene whose name differs even slightly takes
        // the orthographic branch.
        if (SceneManager.GetActiveScene().name != "MemoryGame")
            OrtographicCameraSetup();
        else
            PerspectiveCameraSetup();
    }

    void OrtographicCameraSetup()
    {
        // Requires a Camera component on the same object as this script.
        Camera cam = GetComponent<Camera>();
        // The casts avoid integer division. For example, 1920x1080 gives 1.777…, which falls in
        // the 16:9 band (1.76 to 1.78).
        float aspectRatio = (float) Screen.width / (float) Screen.height;

        //com esse valor como base, foi calculado riscando a tela
        float baseOrthoSize = cam.orthographicSize;

        // The bands are open intervals and do not overlap, so at most one branch runs. A ratio
        // between bands, such as 1.55, reaches the final else and leaves the size unchanged.
        if (aspectRatio > 1.31f && aspectRatio < 1.34f)
        {
            //4:3
            Debug.Log("#MARCO# There is no current setting for 4:3");
            cam.orthographicSize = baseOrthoSize + 0.72f;
        }
        else if (aspectRatio > 1.49f && aspectRatio < 1.51f)
        {
            //3:2
            cam.orthographicSize = baseOrthoSize;
            Debug.Log("#MARCO# Setting ortographic size for 3:2");
        }
        else if (aspectRatio > 1.59f && aspectRatio < 1.61f)
        {
            //16:10
            cam.orthographicSize = baseOrthoSize;
            
            Debug.Log("#MARCO# Setting ortographic size for 16:10");
        }
        else if (aspectRatio > 1.65f && aspectRatio < 1.67f)
        {
            //5:3
            cam.orthographicSize = baseOrthoSize - 0.07f;
            
            Debug.Log("#MARCO# Setting ortographic size for 5:3");
        }
        else if (aspectRatio > 1.69f && aspectRatio < 1.71f)
        {
            //128:75
            cam.orthographicSize = baseOrthoSize - 0.1f;
            
            Debug.Log("#MARCO# Setting ortographic size for 128:75");
        }
        else if (aspectRatio > 1.76f && aspectRatio < 1.78f)
        {
            //16:9
            if (Mathf.Approximately(baseOrthoSize, 1.5f))
            {
                cam.orthographicSize = baseOrthoSize - 0.1f;
            }
            else if (SceneManager.GetActiveScene().name != "Main")
            {
                cam.orthographicSize = baseOrthoSize - 0.44f;
            }

            Debug.Log("#MARCO# Setting ortographic size for 16:9");
        }
        else
        {
            Debug.Log("#MARCO# Oops!");
        }
    }

    void PerspectiveCameraSetup()
    {
        // Uses Camera.main rather than this object's camera, so the scene needs a camera tagged
        // MainCamera.
        Camera cam = Camera.main;
        float aspectRatio = (float) Screen.width / (float) Screen.height;

        //com esse valor como base, foi calculado riscando a tela
        float baseFieldOfView = cam.fieldOfView;

        // Unlike the orthographic path, the 4:3 band leaves the field of view untouched, and there
        // is no fallback branch for unmatched ratios.
        if (aspectRatio > 1.31f && aspectRatio < 1.34f)
        {
            //4:3
            Debug.Log("#MARCO# There is no current setting for 4:3");
        }
        else if (aspectRatio > 1.49f && aspectRatio < 1.51f)
        {
            //3:2
            cam.fieldOfView = baseFieldOfView;
            Debug.Log("#MARCO# Setting FoV size for 3:2");
        }
        else if (aspectRatio > 1.59f && aspectRatio < 1.61f)
        {
            //16:10

            cam.fieldOfView = baseFieldOfView;

            Debug.Log("#MARCO# Setting FoV size for 16:10");
        }
        else if (aspectRatio > 1.65f && aspectRatio < 1.67f)
        {
            //5:3
            cam.fieldOfView = baseFieldOfView - 1;
            Debug.Log("#MARCO# Setting FoV size for 5:3");
        }
        else if (aspectRatio > 1.69f && aspectRatio < 1.71f)
        {
            //128:75
            cam.fieldOfView = baseFieldOfView - 3;
            Debug.Log("#MARCO# Setting FoV size for 128:75");
        }
        else if (aspectRatio > 1.76f && aspectRatio < 1.78f)
        {
            //16:9
            cam.fieldOfView = baseFieldOfView - 6;
            Debug.Log("#MARCO# Setting FoV size for 16:9");
        }
    }
}
