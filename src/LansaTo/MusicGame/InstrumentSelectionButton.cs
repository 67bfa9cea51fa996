/*
 * UI button for one instrument. A click asks InstrumentSelectionController.Instance to select that
 * instrument, and the controller calls Select or Deselect to show or hide the button's highlight
 * object.
 */
using UnityEngine;

namespace LansaTo.MusicGame
{
    public class InstrumentSelectionButton : MonoBehaviour
    {
        [SerializeField] Instrument _instrument;

        [SerializeField] private GameObject _selectionGameObject;

        public Instrument Instrument { get { return _instrument; } }

        private void Start()
        {

        }

        public void OnClick()
        {
            InstrumentSelectionController.Instance.SelectInstrument(this.Instrument);
        }

        public void Select()
        {
            _selectionGameObject?.SetActive(true);
        }

        public void Deselect()
        {
            _selectionGameObject?.SetActive(false);
        }
    }
}
