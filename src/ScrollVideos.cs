/*
 * Collects every PanelScrollVideos under the ScrollRect's content once, in Awake, and exposes that
 * list; the list stays empty when no content is assigned.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public class ScrollVideos : MonoBehaviour
{
	private ScrollRect scrollRect;

	// La lista de paneles dentro del scroll
	private List<PanelScrollVideos> listPanels = new List<PanelScrollVideos>();

	private void Awake()
	{
		scrollRect = GetComponent<ScrollRect>();

		if (scrollRect.content != null)
		{
			// Inactive panels are left out, since GetComponentsInChildren skips them by default.
			listPanels = scrollRect.content.GetComponentsInChildren<PanelScrollVideos>().ToList();
		}
	}

	private void Start()
	{
	}

	public List<PanelScrollVideos> ListPanels { get => listPanels; }
}
