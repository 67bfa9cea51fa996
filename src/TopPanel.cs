using UnityEngine;
using UnityEngine.EventSystems;

/// <summary>
/// Applies the baby-mode state held by the game manager to the top bar button once, on start.
/// </summary>
public class TopPanel : MonoBehaviour
{
	//Botón que se encarga del modo bebé
	public BabyModeButton babyModeButton;

	void Start ()
	{	
		//Se coocoloca el estado del botón de modo bebé con el estado que me está diciendo el GameManager
		babyModeButton.SetOn(Singleton<GameManagerSingleton>.Instance.IsEnabledBabyMode);
	}

}
