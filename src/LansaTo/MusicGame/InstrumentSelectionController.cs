/*
 * Keeps at most one instrument active and exposes itself through a static Instance. Start
 * deactivates every configured instrument and button, then selects Piano. SelectInstrument
 * deactivates the previous entry, activates the new one and raises OnChangeInstrument, which the
 * audio and theme selection controllers subscribe to.
 */
using UnityEngine;
using System;
using System.Linq;

namespace LansaTo.MusicGame
{
    public class InstrumentSelectionController : MonoBehaviour
    {
        [SerializeField] private InstrumentData[] _instruments;


        private InstrumentData _currentInstrument;

        public static InstrumentSelectionController Instance { get; private set; }

        /// <summary>
        /// Throws until a selection has succeeded, because _currentInstrument starts out null.
        /// </summary>
        public Instrument CurrentInstrument { get { return _currentInstrument.Instrument; } }

        public event Action<Instrument> OnChangeInstrument;

        private void Awake()
        {
            Instance = this;
        }

        private void Start()
        {
            foreach(var instrument in _instruments)
            {
                instrument.Deselect();
            }

            this.SelectInstrument(Instrument.Piano);
        }

        public void SelectInstrument(Instrument instrument)
        {
            var instrumentToSelect = _instruments.FirstOrDefault(i => i.Instrument == instrument);

            // An instrument missing from _instruments, or one without a controller object, is
            // ignored and the current one stays active.
            if (instrumentToSelect == null || instrumentToSelect.InstrumentObject == null)
                return;

            // Choosing the current instrument again raises no event.
            if (instrumentToSelect == _currentInstrument)
                return;

            _currentInstrument?.Deselect();
            _currentInstrument = instrumentToSelect;
            _currentInstrument?.Select();

            OnChangeInstrument?.Invoke(instrument);
        }

        /// <summary>
        /// Inspector entry that ties an instrument to its controller object, whose GameObject is
        /// switched on or off, and to its button.
        /// </summary>
        [Serializable]
        public class InstrumentData
        {
            public Instrument Instrument;
            public InstrumentController InstrumentObject;
            public InstrumentSelectionButton Button;

            public void Select()
            {
                InstrumentObject?.gameObject.SetActive(true);
                Button?.Select();
            }

            public void Deselect()
            {
                InstrumentObject?.gameObject.SetActive(false);
                Button?.Deselect();
            }
        }


    }
}  
