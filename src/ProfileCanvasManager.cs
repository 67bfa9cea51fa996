/*
 * Switches among the profile screens, each a Canvas assigned in the inspector, by activating one
 * and deactivating the others. Awake collects the assigned canvases into canvasList, logging an
 * error for each missing one, and fetches the ProfileCreationCanvasManager of the creation and
 * edit canvases. Each To method walks that list; the two picture screens leave the creation or
 * edit canvas under them untouched. ToProfileEdit also loads GameManagerSingleton's ProfileToEdit
 * into the edit form. ToProfileConfirmation changes no canvas: it validates whichever form is
 * active and returns whether it passed.
 */
using System.Collections.Generic;
using UnityEngine;

public class ProfileCanvasManager : MonoBehaviour
{
    /// <summary>
    /// Holds only the canvases that were assigned, in Awake's order; the To methods never touch a
    /// canvas outside it.
    /// </summary>
    private List<Canvas> canvasList = new List<Canvas>();

    [SerializeField]
    private Canvas firstProfileCanvas;

    [SerializeField]
    private Canvas profileCreationCanvas;
    /// <summary>
    /// These are set in Awake from the creation and edit canvases. ToProfileEdit and
    /// ToProfileConfirmation expect them, and the canvases themselves, to be set.
    /// </summary>
    private ProfileCreationCanvasManager profileCreationCanvasManager;

    [SerializeField]
    private Canvas profileEditCanvas;
    private ProfileCreationCanvasManager profileEditCanvasManager;

    [SerializeField]
    private Canvas profilePictureCanvas;

    [SerializeField]
    private Canvas profilePictureEditCanvas;

    [SerializeField]
    private Canvas profileConfirmationCanvas;

    [SerializeField]
    private Canvas profileManagerCanvas;

    private void Awake()
    {
        if (firstProfileCanvas != null)
        {
            canvasList.Add(firstProfileCanvas);
        }
        else
        {
            Debug.LogError("#MARCOS# toFirstProfileCanvas is not set");
        }

        if (profileCreationCanvas != null)
        {
            canvasList.Add(profileCreationCanvas);
            profileCreationCanvasManager = profileCreationCanvas.GetComponent<ProfileCreationCanvasManager>();
        }
        else
        {
            Debug.LogError("#MARCOS# toProfileCreationCanvas is not set");
        }

        if (profilePictureCanvas != null)
        {
            canvasList.Add(profilePictureCanvas);
        }
        else
        {
            Debug.LogError("#MARCOS# toProfilePictureCanvas is not set");

        }

        if (profileEditCanvas != null)
        {
            canvasList.Add(profileEditCanvas);
            profileEditCanvasManager = profileEditCanvas.GetComponent<ProfileCreationCanvasManager>();
        }
        else
        {
            Debug.LogError("#MARCOS# toProfileEditCanvas is not set");
        }

        if (profilePictureEditCanvas != null)
        {
            canvasList.Add(profilePictureEditCanvas);
        }
        else
        {
            Debug.LogError("#MARCOS# toProfilePictureCanvas is not set");
        }

        if (profileConfirmationCanvas != null)
        {
            canvasList.Add(profileConfirmationCanvas);
        }
        else
        {
            Debug.LogError("#MARCOS# toProfileConfirmationCanvas is not set");
        }

        if (profileManagerCanvas != null)
        {
            canvasList.Add(profileManagerCanvas);
        }
        else
        {
            Debug.LogError("#MARCOS# toProfileManagerCanvas is not set");
        }
    }

    public void ToFirstProfile()
    {
        for (int i = 0; i < canvasList.Count; i++)
        {
            Canvas canvas = canvasList[i];

            // Each canvas is compared with the field, so list order does not matter and only the
            // matching canvas stays active.
            if (canvas == firstProfileCanvas)
            {
                canvas.gameObject.SetActive(true);
            }
            else
            {
                canvas.gameObject.SetActive(false);
            }
        }
    }

    public void ToProfileCreation()
    {
        for (int i = 0; i < canvasList.Count; i++)
        {
            Canvas canvas = canvasList[i];

            if (canvas == profileCreationCanvas)
            {
                canvas.gameObject.SetActive(true);
            }
            else
            {
                canvas.gameObject.SetActive(false);
            }
        }
    }

    public void ToProfileEdit()
    {
        for (int i = 0; i < canvasList.Count; i++)
        {
            Canvas canvas = canvasList[i];

            if (canvas == profileEditCanvas)
            {
                canvas.gameObject.SetActive(true);
                // The edit form is filled from ProfileToEdit every time this screen opens, right
                // after its canvas is activated.
                profileEditCanvasManager.SetupInput(GameManagerSingleton.Instance.ProfileToEdit);
            }
            else
            {
                canvas.gameObject.SetActive(false);
            }
        }
    }

    public void ToProfilePicture()
    {
        for (int i = 0; i < canvasList.Count; i++)
        {
            Canvas canvas = canvasList[i];

            if (canvas == profilePictureCanvas)
            {
                canvas.gameObject.SetActive(true);
            }
            else if (canvas != profileCreationCanvas)
            {
                canvas.gameObject.SetActive(false);
            }
        }
    }

    public void ToProfilePictureEdit()
    {
        for (int i = 0; i < canvasList.Count; i++)
        {
            Canvas canvas = canvasList[i];

            if (canvas == profilePictureEditCanvas)
            {
                canvas.gameObject.SetActive(true);
            }
            else if (canvas != profileEditCanvas)
            {
                canvas.gameObject.SetActive(false);
            }
        }
    }

    public bool ToProfileConfirmation()
    {
        bool done = false;

        // Creation is checked before edit. If both are active, only the creation form is
        // validated; if neither is, the result is false.
        if (profileCreationCanvas.gameObject.activeInHierarchy)
        {
            if (profileCreationCanvasManager.ValidateAll())
            {
                done = true;
            }
            else
            {
                Debug.Log("#MARCOS# There are blank fields on Profile Creation Canvas");
            }
        }
        else if (profileEditCanvas.gameObject.activeInHierarchy)
        {
            if (profileEditCanvasManager.ValidateAll())
            {
                done = true;
            }
            else
            {
                Debug.Log("#MARCOS# There are blank fields on Profile Edit Canvas");
            }
        }

        return done;

    }
    public void ToProfileManager()
    {
        for (int i = 0; i < canvasList.Count; i++)
        {
            Canvas canvas = canvasList[i];

            if (canvas == profileManagerCanvas)
            {
                canvas.gameObject.SetActive(true);
            }
            else
            {
                canvas.gameObject.SetActive(false);
            }
        }
    }

    /// <summary>
    /// ProfileScreenFlow reads this to choose between its edit and new-profile confirmation
    /// branches.
    /// </summary>
    public bool InProfileEditCanvas { get => profileEditCanvas.gameObject.activeInHierarchy; }
}
