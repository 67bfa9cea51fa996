/*
 * Runs the main-screen tutorial as a sequence of steps indexed by tutorialCounter, where each step
 * plays a clip and shows a pose. The first highlightedItems.Count steps move an item's whole
 * hierarchy onto the tutorial layer. The remaining steps walk through extendedHighlightedItems,
 * showing each item and making only its button interactable. LazyStart disables every extended
 * button in advance. TapToPass restores the layers, advances the counter and either sets up the
 * next step or, after the last extended item, re-enables all those buttons and ends the tutorial.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class MainTutorialController : TutorialController
{

    public List<GameObject> extendedHighlightedItems = new List<GameObject>();
    /// <summary>
    /// Filled in LazyStart with the first Button found under each extended item. Items without one
    /// are skipped, so indexes here need not match extendedHighlightedItems.
    /// </summary>
    private List<Button> extendedHighlightedButtons = new List<Button>();

    protected override void LazyStart()
    {
        base.LazyStart();


        foreach (GameObject item in extendedHighlightedItems)
        {
            Button itemButton = item.GetComponentInChildren<Button>();
            if (itemButton != null)
            {
                extendedHighlightedButtons.Add(itemButton);
                itemButton.interactable = false;
                // An item whose button sits on a child object is hidden until its step. An item
                // that is itself the button stays visible but cannot be pressed.
                if (itemButton.gameObject != item)
                {
                    item.SetActive(false);
                }
            }
        }
    }

    protected override void Start()
    {
        Debug.Log("#MAIN# Tutorial state: " + Singleton<GameManagerSingleton>.Instance.IsTutorialEnabled);
        base.Start();
    }

    protected override void SetNextStep()
    {
        // tutorialTracks and pimpaoPoses are indexed by the step number, so each needs one entry
        // per step across both highlighted lists.
        source.clip = tutorialTracks[tutorialCounter];
        source.Play();

        if (tutorialCounter > 0) pimpaoPoses[tutorialCounter - 1].SetActive(false); //Deactivate previous step
        pimpaoPoses[tutorialCounter].SetActive(true);


        if (tutorialCounter < highlightedItems.Count)
        {
            foreach (Transform t in highlightedItems[tutorialCounter].GetComponentsInChildren<Transform>().ToList())
            {
                t.gameObject.layer = (int)activeTutorialLayer;
            }
        }
        else
        {
            // Steps past the regular items map onto the extended list. Example: with 3 highlighted
            // items, counter 4 selects extendedHighlightedItems[1].
            int extendedIndex = tutorialCounter - highlightedItems.Count;
            extendedHighlightedItems[extendedIndex].SetActive(true);

            if (!extendedHighlightedItems[extendedIndex].activeInHierarchy)
            {
                extendedHighlightedItems[extendedIndex].SetActive(true);
            }

            foreach (Button b in extendedHighlightedButtons)
            {
                // Only the button of this step's item is enabled; an item with none enables none.
                if (b != extendedHighlightedItems[extendedIndex].GetComponentInChildren<Button>())
                {
                    b.interactable = false;
                }
                else
                {
                    b.interactable = true;
                }
            }
        }
    }

    public override void TapToPass()
    {
        if (tutorialCounter < highlightedItems.Count)
        {
            //Set layer back to original
            foreach (Transform t in highlightedItems[tutorialCounter].GetComponentsInChildren<Transform>().ToList())
            {
                // Every child gets the single layer stored for the step's root item in
                // defaultHighlightedSettings, not a layer of its own.
                t.gameObject.layer = (int)defaultHighlightedSettings[highlightedItems[tutorialCounter]];
            }
        }

        tutorialCounter++;
        // Example: 3 regular plus 2 extended items end the tutorial when the counter reaches 5.
        if (tutorialCounter >= highlightedItems.Count + extendedHighlightedItems.Count)
        {
            extendedHighlightedButtons.ForEach(b => b.interactable = true);
            EndTutorial();
            return;
        }
        else
        {
            SetNextStep();
        }
    }

}
