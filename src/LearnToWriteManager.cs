/*
 * Runs a word puzzle. Deposit tiles spell a random word, draggable container tiles hold the same
 * letters in sorted order, and dropping a tile onto its matching letter completes both tiles.
 * Start collects the tiles from the two parent objects, and InitGame lays them out in two centred
 * rows. DragCompleted removes each matched character from listOfChars. Update ends the round once
 * that list is empty.
 */
using System.Collections.Generic;
using System;
using UnityEngine.UI;
using UnityEngine;

public class LearnToWriteManager : MonoBehaviour
{
    [SerializeField]
    private List<string> listOfWords = new List<string>();
    private List<char> listOfChars = new List<char>();
    private LetterBehavior letter;
    [SerializeField]
    private GameObject victoryCanvas;
    [SerializeField]
    private GameObject backButton;

    [SerializeField]
    private Transform container_obj;
    [SerializeField]
    private Transform deposit_obj;
    private List<LetterBehavior> container = new List<LetterBehavior>();
    private List<LetterBehavior> deposit = new List<LetterBehavior>();
    private string chosenWord;
    private bool initialized;
    private int level;

    private void Start()
    {
        GetChildren(container_obj, container);
        GetChildren(deposit_obj, deposit);
        InitGame();
    }

    private void Update()
    {
        // initialized stops EndGame from running again on every frame while the list stays empty.
        if (initialized && listOfChars.Count == 0)
            EndGame();
    }

    public void InitGame()
    {
        if(victoryCanvas != null)
        {
            victoryCanvas.SetActive(false);
            backButton.SetActive(true);
        }

        // listOfWords must not be empty, and each word can be no longer than either tile list.
        chosenWord = listOfWords[UnityEngine.Random.Range(0, listOfWords.Count)];

        for (int i = 0; i < chosenWord.Length; i++)
        {
            listOfChars.Add(chosenWord[i]);
            LetterBehavior _letter = deposit[i];
            _letter.transform.position = new Vector2(RibbonPos(i), (Screen.height) * 0.25f);
            _letter.letter.text = listOfChars[i].ToString();
            _letter.myType = LetterBehavior.Type.Static;
            _letter.InitGame();
        }
        // The deposit texts were set before this sort, so the deposit row keeps the word's order
        // while the container row gets the sorted letters. For example, "CAT" shows C A T above
        // and A C T below.
        listOfChars.Sort();

        for (int i = 0; i < chosenWord.Length; i++)
        {
            LetterBehavior _letter = container[i];
            _letter.transform.position = new Vector2(RibbonPos(i), (Screen.height) * 0.5f);
            _letter.initialpos = _letter.transform.position;
            _letter.gesture.TransformCompleted += DragCompleted;
            _letter.letter.text = listOfChars[i].ToString();
            _letter.myType = LetterBehavior.Type.Interactible;
            _letter.InitGame();
        }
        initialized = true;
        level++;
    }

    private void EndGame()
    {
        /*
         * Destrói o vinculo que o evento do LetterBehaviour tem neste Script.
         */
        for (int i = 0; i < container.Count; i++)
        {
            // Parks every tile at its parent's position and detaches the drag handler, so the next
            // InitGame can subscribe once more. deposit needs at least as many tiles as container.
            container[i].transform.position = container_obj.transform.position;
            container[i].gesture.TransformCompleted -= DragCompleted;
            deposit[i].transform.position = deposit_obj.transform.position;
        }
        if (victoryCanvas != null)
        {
            victoryCanvas.SetActive(true);
            backButton.SetActive(false);
        }
        initialized = false;
    }

    private void GetChildren(Transform parent, List<LetterBehavior> tiles)
    {
        foreach (Transform child in parent)
        {
            tiles.Add(child.GetComponent<LetterBehavior>());
        }
    }

    private int RibbonPos(int index)
    {
        int distance = 150; // Distance from one letter to another.
        // Centres the row with 150 pixels between letters. For a 3-letter word on a
        // 1080-pixel-wide screen: 540 - 150*4/2 = 240, so the x values are 390, 540 and 690.
        return (Screen.width / 2) - distance * (chosenWord.Length + 1) / 2 + distance * (index + 1);
    }

    public void DragCompleted(object sender, EventArgs e)
    {
        LetterBehavior draggedTile = (sender as TouchScript.Gestures.TransformGesture).gameObject.GetComponent<LetterBehavior>();
        if (draggedTile.myType == LetterBehavior.Type.Interactible)
        {
            Collider[] colliders = Physics.OverlapSphere(draggedTile.transform.position, 5);
            // A match needs exactly two colliders within radius 5, one of them a Static word tile,
            // compared by their text, so each tile needs a 3D collider and a single-character text
            // for char.Parse. Either way, the dragged tile then goes back to its start.
            if (colliders.Length == 2)
            {
                LetterBehavior other = colliders[1].GetComponent<LetterBehavior>();
                LetterBehavior main = colliders[0].GetComponent<LetterBehavior>();
                Debug.LogFormat("#ROBIN# Main: {0}, Other: {1}. {2}", other.letter.text, main.letter.text,
                    other.letter.text == main.letter.text ? "Completed." : "Nope.");
                if (other.letter.text == main.letter.text && (other.myType == LetterBehavior.Type.Static || main.myType == LetterBehavior.Type.Static))
                {
                    listOfChars.Remove(char.Parse(other.letter.text));
                    other.Completed();
                    main.Completed();
                }
            }
            draggedTile.transform.position = new Vector3(draggedTile.initialpos.x, draggedTile.initialpos.y, 10);
        }
    }
}
