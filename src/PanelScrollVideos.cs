using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class PanelScrollVideos : MonoBehaviour
{
	// la lista de marcas de agua en cada panel
	[SerializeField]
	List<GameObject> marks = new List<GameObject>();

	// la grilla de botones para poner los videos (dentro hay un grid layout group)
	private GridPanelScrollVideos grid;


	// datos del panel en la pantalla SCROLL 
	private RectTransform rectTransform;
	private LayoutElement layoutElement;
	
	// iniciar
	private float initialWidth;


	/// <summary>
	/// The initial width is captured after the layout element is cached, since Width reads it.
	/// </summary>
	private void Awake()
	{
		rectTransform = GetComponent<RectTransform>();
		layoutElement = GetComponent<LayoutElement>();
		grid = GetComponentInChildren<GridPanelScrollVideos>();
	
		initialWidth = Width;
	}

	public GridPanelScrollVideos Grid { get => grid;   }
	public List<GameObject> Marks { get => marks; }

	// ancho del panel
	public float Width
	{
		get => layoutElement.preferredWidth;
		// The setter fetches the layout element itself, so it works even if called before Awake.
		set {
			if(layoutElement == null)
			{
				layoutElement = GetComponent<LayoutElement>();
			}

			layoutElement.preferredWidth = value;
		}
	}

	// Funcion que devuelve el ancho inicial
	public float InitialWidth { get => initialWidth;  }
}
