/*
 * One palette colour swatch. When tapped, it bursts a splatter particle tinted by its gradient and
 * makes its colour the brush colour of the shared MousePainter. It then reports itself to the
 * PaletteController above it in the hierarchy. Its per-language clips are not played here;
 * PaintMechanics reads them when the palette raises its change.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using TouchScript.Gestures;
using Es.InkPainter.Sample;

namespace LansaTo.PaintingGame
{
    public class ColorController : MonoBehaviour
    {
        private PaletteController paletteController;
        private ParticleSystem splatter;
        private ParticleSystem.MainModule splatterMainModule;

        [SerializeField] private List<Material> splatterPatterns = new List<Material>();
        [SerializeField] private Color myColor = Color.white;

        public Color MyColor { get { return myColor; } }

        public AudioClip portugueseClip;
        public AudioClip englishClip;
        public AudioClip spanishClip;

        [SerializeField] private Gradient mySplatter;

        private TapGesture tapGesture;

        void Awake()
        {
            paletteController = GetComponentInParent<PaletteController>();
            splatter = GetComponentInChildren<ParticleSystem>();
            // The MainModule is cached once. Assigning through it later still changes the particle
            // system, because the module forwards its setters to the system.
            splatterMainModule = splatter.main;
            tapGesture = GetComponent<TapGesture>();

            tapGesture.Tapped += TapHandler;
        }

        void Start()
        {
        }

        public void EmitSplatter()
        {
            var randomSplatter = splatterPatterns[UnityEngine.Random.Range(0, splatterPatterns.Count)];
            splatterMainModule.startColor = mySplatter;
            splatter.Emit(1);
        }

        private void TapHandler(object sender, System.EventArgs e)
        {
            EmitSplatter();
            // The brush colour is set before the palette is told, so listeners reacting to the
            // change already find the new colour in place.
            Singleton<MousePainter>.Instance.brush.Color = MyColor;
            paletteController.InformColorChanged(this);
        }
    }
}
