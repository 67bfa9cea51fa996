/*
 * Relays a swatch tap from any ColorController to whoever subscribed to OnChanged, which
 * PaintMechanics does. With no subscriber the call does nothing.
 */
using UnityEngine;
using Es.InkPainter.Sample;

namespace LansaTo.PaintingGame
{
    public class PaletteController : MonoBehaviour
    {        
        public delegate void OnColorChanged(ColorController color);
        public OnColorChanged OnChanged;

        public void InformColorChanged(ColorController color)
        {
            if (OnChanged != null)
                OnChanged(color);
        }
    }
}
