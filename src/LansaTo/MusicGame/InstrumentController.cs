/*
 * Turns screen touches into presses on the InstrumentTouch keys under this object. Update calls
 * CheckTouch every frame, and CheckTouch sends each touch to CheckPressed or CheckReleased
 * according to its phase. CheckPressed raycasts the point against the instrument layer and keeps
 * one key per finger id in _pressedKeys. It releases the key a finger held before once that finger
 * moves to another key or off the keys. CheckReleased releases the finger's key and drops its
 * entry.
 */
using UnityEngine;
using System.Collections.Generic;
using System.Linq;

namespace LansaTo.MusicGame
{
    public class InstrumentController : MonoBehaviour
    {
        [SerializeField] protected LayerMask _instrumentLayer;

        [SerializeField] private Instrument _instrument;
        public Instrument Instrument { get { return _instrument; } }

        protected InstrumentTouch[] _keys;
        /// <summary>
        /// Maps a finger or mouse id to the key it holds, and CheckPressed replaces the whole
        /// dictionary on each call.
        /// </summary>
        protected Dictionary<int, InstrumentTouch> _pressedKeys;

        protected virtual void Awake()
        {
            _keys = GetComponentsInChildren<InstrumentTouch>(true);
            _pressedKeys = new Dictionary<int, InstrumentTouch>();
        }

        protected virtual void Start()
        {

        }

        protected virtual void Update()
        {
            CheckTouch();
        }

        protected virtual void CheckTouch()
        {
            if (UnityEngine.Input.touchCount < 1) return;

            foreach (Touch touch in UnityEngine.Input.touches)
            {
                // Moved counts as a press, so dragging across keys plays each new key, and Pressed
                // ignores repeats on a key already down.
                if (touch.phase == TouchPhase.Began || touch.phase == TouchPhase.Moved)
                {
                    CheckPressed(touch.fingerId, touch.position);
                }

                if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled)
                {
                    CheckReleased(touch.fingerId);
                }
            }
        }

        /// <summary>
        /// The mouse uses id 0 and presses on every frame the button is held, relying on Pressed to
        /// skip a key that is already down.
        /// </summary>
        protected virtual void CheckClick()
        {
            if (Input.GetMouseButton(0))
            {
                CheckPressed(0, Input.mousePosition);
            }
            if (Input.GetMouseButtonUp(0))
            {
                CheckReleased(0);
            }
        }

        protected virtual void CheckPressed(int id, Vector3 position)
        {
            // Works on a copy without this id, so afterwards the id maps only to the key hit now,
            // or to nothing.
            Dictionary<int, InstrumentTouch> currentKeys = new Dictionary<int, InstrumentTouch>(_pressedKeys);
            currentKeys.Remove(id);

            var ray = Camera.main.ScreenPointToRay(position);
            RaycastHit2D hit = Physics2D.GetRayIntersection(ray, 30, _instrumentLayer);

            if (hit.transform != null)
            {
                InstrumentTouch touchedKey = hit.transform.GetComponent<InstrumentTouch>();

                if (touchedKey != null)
                {
                    if (!currentKeys.ContainsKey(id))
                        currentKeys.Add(id, touchedKey);

                    touchedKey.Pressed();
                }
            }

            // Releases every old entry not kept as the same id and key pair. Example: finger 1
            // slides from key A to key B, so the pair (1, A) is gone and A is released, while a
            // finger that stays on A keeps (1, A) and A stays down.
            foreach (var key in _pressedKeys.Where(k => !currentKeys.Contains(k)).ToList())
            {
                key.Value.Released();
            }

            _pressedKeys = currentKeys;
        }

        /// <summary>
        /// An id with no entry, such as a touch that began off the keys, is ignored.
        /// </summary>
        protected virtual void CheckReleased(int id)
        {
            if (_pressedKeys.ContainsKey(id))
            {
                _pressedKeys[id]?.Released();
                _pressedKeys.Remove(id);
            }
        }
    }
}
