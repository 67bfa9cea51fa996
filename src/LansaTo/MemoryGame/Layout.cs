/*
 * Maps a card count to a prebuilt layout object. GetLayoutFromSlotsCount finds the first
 * LayoutInfo whose Key equals the count written as a string. It activates that layout and refills
 * Slots with every Slot beneath it. When no key matches, it returns null and Slots is left empty.
 */
using System.Collections.Generic;
using UnityEngine;
using System;
using UnityEngine.UI;

namespace LansaTo.MemoryGame {
    [Serializable]
    public class LayoutInfo {
        public string Key;
        public GameObject Layout;
    }

    public class Layout : MonoBehaviour {

        #region Attributes

        [SerializeField] private List<LayoutInfo> _layouts = new List<LayoutInfo>();
        
        private List<Slot> _slots = new List<Slot>();

        public List<Slot> Slots
        {
            get { return _slots; }
        }



        public GameObject GetLayoutFromSlotsCount(int count)
        {

            _slots.Clear();
            _slots = null;
            _slots = new List<Slot>();
            
            GameObject _returnedLayout = null;
            foreach (LayoutInfo layout in _layouts)
            {
                // Keys are compared as text, so a key of "04" would not match a count of 4.
                if (layout.Key == count.ToString())
                {
                    _returnedLayout = layout.Layout;
                    break;
                }
            }
            if (_returnedLayout != null)
            {
                _returnedLayout.SetActive(true);
                Slot[] mySlots = _returnedLayout.GetComponentsInChildren<Slot>();
                foreach(Slot slot in mySlots)
                {
                    _slots.Add(slot);
                }
            }
            return _returnedLayout;
        }
        #endregion
    }
}
