/*
 * Holds app-wide data reached through Singleton<App>: a density variant, configuration, scenes,
 * and Content, which ContentLoader fills when null; ConfigureClass adds nothing.
 */
using LansaTo;
using UnityEngine;

namespace LansaTo.Core
{
    public class App : Singleton<App>
    {
        public enum Variants : byte
        {
            XHDPI,
            HDPI,
            MDPI,
            LDPI
        }

		public Variants AppVariant;

		public EvvaRo.AppConfig Configuration;

		public EvvaRo.Scenes Scenes;

		public EvvaRo.Content Content;

		protected override void ConfigureClass()
		{
			
		}
    }
}
