using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace LansaTo.WritingGame
{
    /// <summary>
    /// A letter to trace. Its LetterDot children, in order, are the stroke: Activate shows the letter
    /// in a colour and has the tracer run along the dots, and once every dot is passed the callback
    /// is told, once.
    /// </summary>
    public class Letter : MonoBehaviour
    {
        private List<LetterDot> dots = new List<LetterDot>();
        private TracerFlare tracer;
        private Action<Letter> onFinish;

        /// <summary>
        /// The first dot not yet passed, or null when the letter is done.
        /// </summary>
        public LetterDot CurrentDot
        {
            get { return dots.FirstOrDefault(d => !d.IsPassed); }
        }

        public void Activate(Color color, TracerFlare tracer, Action<Letter> onFinish)
        {
            gameObject.SetActive(true);
            dots = GetComponentsInChildren<LetterDot>().ToList();
            dots.ForEach(d => d.IsPassed = false);

            foreach (SpriteRenderer spriteRenderer in GetComponentsInChildren<SpriteRenderer>())
            {
                spriteRenderer.color = color;
            }

            this.tracer = tracer;
            this.onFinish = onFinish;
            tracer.RunInPath(dots.Select(d => d.transform).ToList());
            tracer.IsPlaying = true;
        }

        public void Deactivate()
        {
            onFinish = null;
            dots.ForEach(d => d.IsPassed = false);
            tracer?.StopAll();
            gameObject.SetActive(false);
        }

        private void Update()
        {
            if (onFinish != null && CurrentDot == null)
            {
                Action<Letter> finished = onFinish;
                onFinish = null;
                finished(this);
            }
        }
    }
}
