// Stand-in for TextMesh Pro (TMPro): the UI text, the input field and its validator base. The input field takes typed
// characters from the host (SimulateTyping) and passes each through its validator.
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.UI;

namespace TMPro
{
    public abstract class TMP_Text : MaskableGraphic
    {
        string _text = "";
        public virtual string text { get => _text; set => _text = value ?? ""; }
        public void SetText(string sourceText) => text = sourceText;
    }

    public class TextMeshProUGUI : TMP_Text { }

    /// <summary>Checks one typed character: it may change the text and the caret itself; 0 rejects the character.</summary>
    public abstract class TMP_InputValidator : ScriptableObject
    {
        public abstract char Validate(ref string text, ref int pos, char ch);
    }

    public class TMP_InputField : Selectable
    {
        public class OnChangeEvent : UnityEvent<string> { }
        string _text = "";
        OnChangeEvent _onValueChanged = new OnChangeEvent();
        public OnChangeEvent onValueChanged { get => _onValueChanged; set => _onValueChanged = value; }
        public string text { get => _text; set { value ??= ""; if (_text == value) return; _text = value; onValueChanged.Invoke(value); } }
        public TMP_InputValidator inputValidator { get; set; }
        public int caretPosition { get; set; }

        /// <summary>Host side: types the characters one by one. With a validator each goes through it, which gives the new
        /// text and caret (0 rejects the character); without one it is inserted at the caret.</summary>
        public void SimulateTyping(string characters)
        {
            foreach (var ch in characters)
            {
                var newText = _text;
                var pos = Mathf.Clamp(caretPosition, 0, _text.Length);
                if (inputValidator != null) { if (inputValidator.Validate(ref newText, ref pos, ch) == 0) continue; }
                else newText = newText.Insert(pos++, ch.ToString());
                caretPosition = pos;
                text = newText;
            }
        }
    }
}
