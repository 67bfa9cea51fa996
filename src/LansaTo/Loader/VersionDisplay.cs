/*
 * Shows the application version followed by the WebServices version-type suffix in the Text
 * component on the same object.
 */
using UnityEngine;
using UnityEngine.UI;
using LansaTo.Network;

namespace LansaTo.Loader
{
	public class VersionDisplay : MonoBehaviour
	{
		Text text;

		string versionTypeSuffix = $"{WebServices.DisplayVersionType}";
		void Start()
		{

			if (text == null)
				text = GetComponent<Text>();

			text.text = $"{Application.version}"+versionTypeSuffix;
		}
	}
}
