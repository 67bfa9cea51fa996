/*
 * A letter tile in one of three states. Static tiles are white with black text and cannot be
 * dragged, Interactible tiles are red with white text and can be dragged, and Completed tiles turn
 * green and lose their text and drag gesture. The manager sets myType and then calls InitGame to
 * apply the look for that state.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using TouchScript.Gestures;
using TouchScript.Behaviors;

public class LetterBehavior : MonoBehaviour
{
    public enum Type : byte
    {
        Static,
        Interactible,
        Completed
    };

    public Type myType;
    [HideInInspector]
    public TransformGesture gesture;
    [HideInInspector]
    public Transformer transformer;
    public RawImage bg;
    public Text letter;
    [HideInInspector]
    public Vector3 initialpos;

    private void Awake()
    {
        gesture = GetComponent<TransformGesture>();
        transformer = GetComponent<Transformer>();
        // bg and letter must be assigned in the Inspector, because these lines only fetch
        // components from them again.
        bg = bg.GetComponent<RawImage>();
        letter = letter.GetComponent<Text>();
        InitGame();
    }

    public void InitGame()
    {
        if (myType == Type.Interactible)
            SetAppearance(Color.red, Color.white, true);
        else
            SetAppearance(Color.white, Color.black, false);
        gesture.TransformStarted += DragStarted;
    }

    public void Completed()
    {
        myType = Type.Completed;
        bg.color = Color.green;
        letter.text = null;
        gesture.enabled = false;
        gesture.TransformStarted -= DragStarted;
    }

    private void SetAppearance(Color _bgcolor, Color _txtcolor, bool _gesture)
    {
        bg.color = _bgcolor;
        letter.color = _txtcolor;
        gesture.enabled = _gesture;
    }

    public void DragStarted(object sender, EventArgs e)
    {
        // Sets local z to 1 when a drag begins. The manager sets z to 10 when it puts a tile back.
        transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y, 1);
    }
}
