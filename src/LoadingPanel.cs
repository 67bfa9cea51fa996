/*
 * Shows a loading panel and disables camera touch through GameManagerSingleton while it is open.
 * Show records the active scene name. Each frame while the panel is open, Update hides the panel
 * and re-enables touch once the active scene name differs.
 */
using UnityEngine;
using UnityEngine.SceneManagement;

/// <summary>
/// Make the loading panel
/// </summary>
public class LoadingPanel : MonoBehaviour
{
	[SerializeField] private GameObject loadingPanel;
	[SerializeField] private LoadingPanelConfig config;
	private string activeSceneName;
	
	/// <summary>
	/// Reads loadingPanel directly, so it needs a panel object assigned.
	/// </summary>
	public bool IsOpen => (loadingPanel.activeSelf);

	public void Show()
	{
		if (loadingPanel == null)
		{
			CreatePanel();
		}

		loadingPanel.SetActive(true);
		config = loadingPanel.GetComponentInChildren<LoadingPanelConfig>();
		loadingPanel.transform.localScale = new Vector3(1, 1, 1);
		Singleton<GameManagerSingleton>.Instance.DisableCameraTouch();
		

		var scene = SceneManager.GetActiveScene();
		activeSceneName = scene.name;
	}

	private void CreatePanel()
	{
	}

	public void SelfDestroy()
	{
		Singleton<GameManagerSingleton>.Instance.EnableCameraTouch();
		if (loadingPanel != null)
		{
			loadingPanel.SetActive(false);
		}
	}

	private void Update ()
	{
		if (IsOpen) {
			var scene = SceneManager.GetActiveScene();
			// A scene change is what closes the panel automatically.
			if (activeSceneName != scene.name) {
				SelfDestroy();
			}
		}
	}
}
