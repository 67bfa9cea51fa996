/*
 * Serializable record tying a string key to a list of textures.
 */
using System.Collections.Generic;
using System;
using UnityEngine;

namespace LansaTo.JigsawGame
{
    [Serializable]
    public class JigsawIllustration
    {
        public string Key;
        public List<Texture2D> Images = new List<Texture2D>();
    }
}
