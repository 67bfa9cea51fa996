/*
 * Picks a graphics-quality variant from the screen aspect ratio and video memory, initializes the
 * AssetBundleManager with it, then loads every screen as a scene from an asset bundle. The bundle
 * comes from the documents folder when a copy exists there and from the app's assets otherwise.
 * LoadSceneStack is the single entry point behind the GoTo helpers: it throttles repeated taps,
 * merges or resets SceneParameters, records the previous screen and starts the load coroutines.
 * Loads run one at a time through the shared _request field. After each load, two
 * most-recently-used lists decide which scenes and bundles to unload, and SceneChangedHandler
 * hides the root objects of every scene that is not active.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using AssetBundles;
using LansaTo.Core;
using UnityEngine;
using UnityEngine.SceneManagement;

public class SceneNavigation : Singleton<SceneNavigation>
{
	#region Asset Bundle Variables
	/// <summary>
	/// Bundle name for a scene: the lower-cased scene name plus "-scene", e.g. "Main" gives
	/// "main-scene".
	/// </summary>
	private const string ASSET_BUNDLE_STRING_MODEL = "{0}-scene";
	/// <summary>
	/// jar: URL into the assets folder inside the application archive at Application.dataPath; used
	/// as the bundle source unless a local copy is found.
	/// </summary>
	private const string JAR_FILE_ASSETS_PATH_MODEL = "jar:file://{0}!/assets/";
	#endregion
	/// <summary>
	/// Screens never recorded as LastLoadedScene, so going back never returns to them.
	/// </summary>
	private static readonly List<string> ScenesToBeIgnoredAsLastScene = new List<string> { "RegisterObligatory", "Register", "VideoPlayer" };
	/// <summary>
	/// ManageStack unloads these as soon as a different scene has been loaded, while the list it
	/// manages holds two entries or fewer.
	/// </summary>
	private static readonly List<string> ScenesToBeImmediatelyUnloaded = new List<string> { "Loading", "SingletonInitialization", "VideoPlayer" };
	/// <summary>
	/// ManageStack never unloads these, even when they reach the end of a list.
	/// </summary>
	private static readonly List<string> ScenesToNeverUnload = new List<string> { "Main" };

	#region Navigation Variables
	/// <summary>
	/// Flags merged or reset by every LoadSceneStack call; keys stay once added, and a null
	/// parameters argument sets all of them back to false.
	/// </summary>
	private Dictionary<string, bool> _sceneParameters = new Dictionary<string, bool>()
	{
		{"alternative", false}
	};

	public bool IsAssetBundleInitialized => _isAssetBundleInitialized;
	public Dictionary<string, bool> SceneParameters
	{
		get { return _sceneParameters; }
		set { _sceneParameters = value; }
	}
	/// <summary>
	/// Stored on GameManagerSingleton; GoToBack reads the same value there directly.
	/// </summary>
	private string LastLoadedScene
	{
		get { return GameManagerSingleton.Instance.LastLoadedScene; }
		set { GameManagerSingleton.Instance.LastLoadedScene = value; }
	}
	#endregion
	#region Everytime Unloaded Variables
	/// <summary>
	/// Most recent first; every completed load is added here, and ManageStack caps the length.
	/// </summary>
	private List<string> _stackedBundles = new List<string>();
	/// <summary>
	/// Same ordering, but only for additive loads; a scene found here is re-activated instead of
	/// loaded again.
	/// </summary>
	private List<string> _stackedScenes = new List<string>();
	#endregion
	#region AssetBundle Settings
	private const string HDPI = "hdpi";
	private const string MDPI = "mdpi";
	private const string LDPI = "ldpi";
	private const string XHDPI = "xhdpi";

	/// <summary>
	/// Non-null while a bundle scene load is running; AssetBundleSetup waits for it to be cleared,
	/// so only one load runs at a time.
	/// </summary>
	private AssetBundleLoadOperation _request;
	private string _screenVariant;
	private List<string> _activeVariants;
	private bool _isAssetBundleInitialized;
	/// <summary>
	/// Set for 0.15 s after a navigation; LoadSceneStack ignores calls while it is set.
	/// </summary>
	private bool _onNavigationDelay;
	private string _filePath;

	private void OnEnable()
	{
		// Adding a delegate that should be called any time the active scene changes.
		UnityEngine.SceneManagement.SceneManager.activeSceneChanged += SceneChangedHandler;
	}
	private void OnDisable()
	{
		UnityEngine.SceneManagement.SceneManager.activeSceneChanged -= SceneChangedHandler;
	}
	#endregion

	#region Start Methods

	/// <summary>
	/// Variant selection must come first, because AssetBundleInitialize hands _screenVariant to the
	/// manager as the only active variant.
	/// </summary>
	private void Start()
	{
		AssetBundleVariantSetup();
		StartCoroutine(AssetBundleInitialize());
	}
	
	private void AssetBundleVariantSetup()
	{
		// Width over height, e.g. 1280x800 gives 1.6 and 1920x1080 gives about 1.778.
		var aspectRatio = (float)Screen.width / (float)Screen.height;

		_screenVariant = MDPI;
		// Each band is a narrow window around a common ratio: 1.6 falls in the 1.59–1.61 band and
		// picks HDPI, while 1.778 falls in the 1.76–1.78 band and picks XHDPI.
		if (((aspectRatio > 1.31f) && (aspectRatio < 1.33f)))
		{
			_screenVariant = MDPI;
			Debug.Log("#SCENE-NAVIGATION# 4:3 asks for a SD AssetBundleVariant");
		}
		else if (((aspectRatio > 1.49f) && (aspectRatio < 1.51f)))
		{
			_screenVariant = MDPI;
			Debug.Log("#SCENE-NAVIGATION# 3:2 asks for a SD AssetBundleVariant");
		}
		else if (((aspectRatio > 1.59f) && (aspectRatio < 1.61f)))
		{
			_screenVariant = HDPI;
			Debug.Log("#SCENE-NAVIGATION# 16:10 asks for a HD AssetBundleVariant");
		}
		else if (((aspectRatio > 1.65f) && (aspectRatio < 1.67f)))
		{
			_screenVariant = MDPI;
			Debug.Log("#SCENE-NAVIGATION# 5:3 asks for a SD AssetBundleVariant");
		}
		else if (((aspectRatio > 1.69f) && (aspectRatio < 1.71f)))
		{
			_screenVariant = XHDPI;
			Debug.Log("#SCENE-NAVIGATION# 128:75 asks for a Ultra HD AssetBundleVariant");
		}
		else if (((aspectRatio > 1.76f) && (aspectRatio < 1.78f)))
		{
			_screenVariant = XHDPI;
			Debug.Log("#SCENE-NAVIGATION# 16:9 asks for a Ultra HD AssetBundleVariant");
		}
		else if ((aspectRatio > 1.78f))
		{
			_screenVariant = XHDPI;
			Debug.LogWarning("#SCENE-NAVIGATION# Ultra Wide resolution AssetBundleVariant");
		}
		else
		{
			// Any ratio outside every band, such as a portrait screen or one in the gaps between
			// bands, gets the highest variant, which DoubleCheckVariantSetup may lower.
			_screenVariant = XHDPI;
		}

		DoubleCheckVariantSetup();
	}
	/// <summary>
	/// Lowers the variant by at most one step when video memory in MB is below that variant's
	/// threshold: XHDPI under 512 becomes HDPI, HDPI under 256 becomes MDPI, MDPI under 128 becomes
	/// LDPI. The branches exclude each other, so an XHDPI screen with 100 MB ends at HDPI and goes
	/// no lower.
	/// </summary>
	private void DoubleCheckVariantSetup()
	{
		if (_screenVariant == XHDPI)
		{
			if (SystemInfo.graphicsMemorySize < 512)
			{
				_screenVariant = HDPI;
				Debug.Log("#SCENE-NAVIGATION# Device requested for HD AssetBundleVariant due to graphicsMemorySize < 512");
			}
		}
		else if (_screenVariant == HDPI)
		{
			if (SystemInfo.graphicsMemorySize < 256)
			{
				_screenVariant = MDPI;
				Debug.Log("#SCENE-NAVIGATION# Device requested for SD AssetBundleVariant due to graphicsMemorySize < 256");
			}
		}
		else if (_screenVariant == MDPI)
		{
			if (SystemInfo.graphicsMemorySize < 128)
			{
				_screenVariant = LDPI;
				Debug.Log("#SCENE-NAVIGATION# Device requested for LD AssetBundleVariant due to graphicsMemorySize < 128");
			}
		}
		// Maps the string to App.Variants by upper-casing it, e.g. "xhdpi" to XHDPI; Enum.Parse
		// throws if no member has that name.
		App.Instance.AppVariant = (App.Variants)Enum.Parse(typeof(App.Variants), _screenVariant.ToUpper());
	}
	/// <summary>
	/// Sets the bundle source to the app assets, waits for the manifest request, then makes the
	/// chosen variant the only active one. _isAssetBundleInitialized becomes true only after that,
	/// and onFinish runs last.
	/// </summary>
	private IEnumerator AssetBundleInitialize(Action onFinish = null)
	{
		Debug.Log("#SCENE-NAVIGATION# Asset Bundle Initialization.");

		_activeVariants = new List<string> { _screenVariant };
		UpdateSourceURL(false);

		// Initialize AssetBundleManifest which loads the AssetBundleManifest object.
		var request = AssetBundleManager.Initialize();
		// A null request skips the wait.
		while (request != null && !request.IsDone())
		{
			Debug.Log("#SCENE-NAVIGATION# Waiting for Initialize request to finish.");
			yield return new WaitForEndOfFrame();
		}

		AssetBundleManager.ActiveVariants = _activeVariants.ToArray();
		for (int index = 0; index < AssetBundleManager.ActiveVariants.Length; index++)
		{
			Debug.Log("#SCENE-NAVIGATION# Asset Bundle Active Variant " + index + ": " + AssetBundleManager.ActiveVariants[index]);
		}

		_isAssetBundleInitialized = true;

		Debug.Log("#SCENE-NAVIGATION# Initialization Finished.");
		onFinish?.Invoke();
	}

	/// <summary>
	/// Sets _filePath and passes it with the isLocal flag to AssetBundleManager; every later bundle
	/// load uses this source until it is set again.
	/// </summary>
	private void UpdateSourceURL(bool isLocal = false)
	{
		Debug.Log("#SCENE-NAVIGATION# Initializing SourceURL");
		_filePath = string.Format(JAR_FILE_ASSETS_PATH_MODEL, Application.dataPath);

		if (isLocal)
		{
			_filePath = PathUtil.Instance.GetDocumentFolderPath();
		}

		Debug.LogFormat("#SCENE-NAVIGATION# Was any scene found locally? {0}. Loading bundles at: {1}", isLocal, _filePath);

		// Set the base URL for the Asset Bundles to be retrieved
		AssetBundleManager.SetSourceAssetBundleURL(_filePath, isLocal);
	}

	/// <summary>
	/// Builds the bundle name, picks the source, then loads. If another load holds _request, it
	/// waits half a second and starts a fresh copy of itself, repeating until the running load
	/// clears _request.
	/// </summary>
	private IEnumerator AssetBundleSetup(string scene, bool isAdditive)
	{
		Debug.Log("#SCENE-NAVIGATION# Asset Bundle Setup scene: " + scene);
		if (_request == null)
		{
			// Convert the scene to a valid Asset Bundle name (lower case)
			var sceneAsset = scene;
			// E.g. "Videos" gives the bundle "videos-scene", and that name is first checked for a
			// copy in the documents folder.
			var sceneAssetBundle = sceneAsset.ToLower() + "-scene";

			// check if the bundle file exists in the local documents folder
			if (File.Exists(PathUtil.Instance.GetDocumentFilePath(sceneAssetBundle, true)))
			{
				Debug.Log("#SCENE-NAVIGATION# Scene: " + scene + " HAVE LOCAL FILE");
				// Switches the source for this load to the documents folder.
				UpdateSourceURL(true);
			}
			else
			{
				UpdateSourceURL(false);
				sceneAssetBundle = string.Format(ASSET_BUNDLE_STRING_MODEL, sceneAsset.ToLower());
				Debug.Log("#SCENE-NAVIGATION# Scene: " + scene + " DON'T HAVE LOCAL FILE");
			}

			Debug.Log("#SCENE-NAVIGATION# All AssetBundle variables set!");
			yield return StartCoroutine(InitializeLevelAsync(sceneAssetBundle, sceneAsset, isAdditive));
		}
		else
		{
			Debug.Log("#SCENE-NAVIGATION# Delaying load as another Scene is being loaded");
			yield return new WaitForSeconds(.5f);
			StartCoroutine(AssetBundleSetup(scene, isAdditive));
		}
	}

	/// <summary>
	/// Either re-activates an additively loaded scene still in memory or loads it from its bundle,
	/// then updates the most-recently-used lists and notifies analytics and background music. A
	/// null request from the manager ends the coroutine early, with no list updates and no
	/// notifications.
	/// </summary>
	private IEnumerator InitializeLevelAsync(string sceneAssetBundle, string sceneAsset, bool isAdditive = false)
	{
		Debug.LogFormat("#SCENE-NAVIGATION# Initializing LevelAsync, bundle: {0} , scene: {1}", sceneAssetBundle, sceneAsset);
		// Load level from assetBundle.

		if (_stackedScenes.Contains(sceneAsset) && UnityEngine.SceneManagement.SceneManager.GetSceneByName(sceneAsset).isLoaded)
		{
			Debug.LogFormat("#SCENE-NAVIGATION# Scene was stacked, reloading. , bundle: {0} , scene: {1}", sceneAssetBundle, sceneAsset);
			// Becoming active fires SceneChangedHandler, which hides the other scenes; the loop
			// below shows this scene's root objects, which were hidden when it lost focus.
			UnityEngine.SceneManagement.SceneManager.SetActiveScene(UnityEngine.SceneManagement.SceneManager.GetSceneByName(sceneAsset));
			UnityEngine.SceneManagement.SceneManager.GetActiveScene();
			var objects = UnityEngine.SceneManagement.SceneManager.GetActiveScene().GetRootGameObjects();

			foreach (GameObject rootObject in objects)
			{
				rootObject.SetActive(true);
			}

			if (isAdditive)
			{
				ManageStack(_stackedScenes, sceneAsset);
			}

			// Both paths pass the scene name, not the bundle name, to ManageStack.
			ManageStack(_stackedBundles, sceneAsset);
		}
		else
		{
			Debug.LogFormat("#SCENE-NAVIGATION# Scene needed to be loaded, starting to load {0}, bundle: {1}", sceneAsset, sceneAssetBundle);
			_request = AssetBundleManager.LoadLevelAsync(sceneAssetBundle, sceneAsset, isAdditive);

			if (ReferenceEquals(_request, null))
			{
				Debug.LogErrorFormat("#SCENE-NAVIGATION# Load Level request is null , bundle: {0} , scene: {1}", sceneAssetBundle, sceneAsset);
				yield break;
			}

			// Yielding the operation inside a nested coroutine waits until the scene load
			// completes.
			yield return StartCoroutine(_request);

			// When BalloonGame is still active after the load, the new scene is made active unless
			// it is Main.
			if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name == "BalloonGame")
			{
				if (sceneAsset != "Main")
				{
					UnityEngine.SceneManagement.SceneManager.SetActiveScene(UnityEngine.SceneManagement.SceneManager.GetSceneByName(sceneAsset));
				}
			}

			if (isAdditive)
			{
				ManageStack(_stackedScenes, sceneAsset);
			}

			ManageStack(_stackedBundles, sceneAsset);

			// Cleared only after the lists are updated; this releases any AssetBundleSetup that is
			// waiting to load.
			_request = null;
		}

		if (AnalyticsManager.Instance != null)
		{
			AnalyticsManager.Instance.LogScreen(sceneAsset);
		}

		if (BgmHandler.Instance != null)
		{
			BgmHandler.Instance.HandleSource(sceneAsset);
		}
	}
	#endregion

	/// <summary>
	/// Entry point for all navigation. Example: with SceneParameters at {alternative: true},
	/// GoToMain passes null, so the dictionary becomes {alternative: false}; GoToRegister(true)
	/// passes {alternative: true}, which overwrites that key and keeps any others.
	/// </summary>
	public void LoadSceneStack(string sceneToGo, Dictionary<string, bool> parameters = null, bool isAdditive = false, bool overrideNavigationDelay = false)
	{
		if (_onNavigationDelay)
		{
			return;
		}
		Debug.Log("#SCENE-NAVIGATION# LoadSceneStack: " + sceneToGo);

		// Before initialization, it runs variant setup and initialization itself, then calls back
		// in with isAdditive false once the manifest is ready.
		if (!_isAssetBundleInitialized)
		{
			AssetBundleVariantSetup();
			StartCoroutine(AssetBundleInitialize(() => { LoadSceneStack(sceneToGo, parameters, false, false); }));
		}
		else
		{
			if (parameters != null)
			{
				foreach (var parameter in parameters.Keys)
				{
					lock (_sceneParameters)
					{
						var actual = _sceneParameters;
						if (actual.ContainsKey(parameter))
						{
							actual[parameter] = parameters[parameter];
						}
						else
						{
							actual.Add(parameter, parameters[parameter]);
						}
					}
				}
			}
			else
			{
				lock (_sceneParameters)
				{
					var normalized = new Dictionary<string, bool>();

					foreach (var key in _sceneParameters.Keys)
					{
						normalized.Add(key, false);
					}

					_sceneParameters = normalized;
				}
			}

			// The scene active before the load starts is stored as the previous screen, unless its
			// name is in ScenesToBeIgnoredAsLastScene; a stacked scene is re-activated at once.
			var activeScene = UnityEngine.SceneManagement.SceneManager.GetActiveScene();
			StartCoroutine(AssetBundleSetup(sceneToGo, isAdditive));

			if (ScenesToBeIgnoredAsLastScene.TrueForAll(delegate (string ignored) { return activeScene.name != ignored; }))
			{
				LastLoadedScene = activeScene.name;
			}
		}

		// overrideNavigationDelay only skips starting a new delay window; it does not bypass a
		// window that is already running.
		if (!overrideNavigationDelay)
		{
			StartCoroutine(CallNavigationDelay());
		}
	}

	/// <summary>
	/// On every active-scene change, the root objects of all other loaded scenes are deactivated,
	/// so only the active scene shows. Nothing is hidden while SingletonInitialization or
	/// BalloonGame is the active scene.
	/// </summary>
	private void SceneChangedHandler(UnityEngine.SceneManagement.Scene previousActiveScene, UnityEngine.SceneManagement.Scene newActiveScene)
	{
		if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name != "SingletonInitialization")
		{
			if (UnityEngine.SceneManagement.SceneManager.GetActiveScene().name != "BalloonGame")
			{
				for (int i = 0; i < UnityEngine.SceneManagement.SceneManager.sceneCount; i++)
				{
					if (UnityEngine.SceneManagement.SceneManager.GetSceneAt(i).name != UnityEngine.SceneManagement.SceneManager.GetActiveScene().name)
					{
						UnityEngine.SceneManagement.Scene otherScene = UnityEngine.SceneManagement.SceneManager.GetSceneAt(i);
						foreach (GameObject rootObject in otherScene.GetRootGameObjects())
						{
							rootObject.SetActive(false);
						}
					}
				}
			}
		}
	}

	/// <summary>
	/// Moves sceneAsset to the front of the list, dropping any earlier copy so there are no
	/// duplicates. Above two entries, the oldest not in ScenesToNeverUnload is unloaded as scene
	/// and bundle and removed, and unused assets are released. Example: [Videos, Games] plus
	/// Settings gives [Settings, Videos, Games]; Games is unloaded, leaving [Settings, Videos].
	/// With Main at the tail, [Settings, Videos, Main] drops Videos, leaving [Settings, Main].
	/// </summary>
	private void ManageStack(List<string> stackToManage, string sceneAsset)
	{
		if (stackToManage.Contains(sceneAsset))
		{
			stackToManage.Remove(sceneAsset);
		}
		stackToManage.Insert(0, sceneAsset);

		if (stackToManage.Count > 2)
		{
			var toBeRemoved = stackToManage.LastOrDefault(scene => !ScenesToNeverUnload.Contains(scene));
			if (!string.IsNullOrEmpty(toBeRemoved) && !ScenesToNeverUnload.Contains(toBeRemoved))
			{
				Debug.LogFormat("#SCENE-NAVIGATION# Request to Unload AssetBundle {0}", toBeRemoved);
				var sceneToBeRemoved = UnityEngine.SceneManagement.SceneManager.GetSceneByName(toBeRemoved);
				// The scene unload is skipped when that scene is not loaded, but the bundle is
				// still unloaded.
				if (sceneToBeRemoved.IsValid())
				{
					UnityEngine.SceneManagement.SceneManager.UnloadSceneAsync(toBeRemoved);
				}
				AssetBundleManager.UnloadAssetBundle(string.Format(ASSET_BUNDLE_STRING_MODEL, toBeRemoved.ToLower()));
				stackToManage.Remove(toBeRemoved);
			}

			Resources.UnloadUnusedAssets();
		}
		else
		{
			// With two or fewer entries, it searches _stackedBundles, whichever list is being
			// managed, for a scene from ScenesToBeImmediatelyUnloaded other than the one just
			// loaded; if several match, the last one found is unloaded and removed.
			var sceneToBeRemoved = string.Empty;
			foreach (var observableScene in _stackedBundles)
			{
				if (ScenesToBeImmediatelyUnloaded.Contains(observableScene) && observableScene != sceneAsset)
				{
					sceneToBeRemoved = observableScene;
				}
			}

			if (!string.IsNullOrEmpty(sceneToBeRemoved))
			{
				Debug.LogFormat("#SCENE-NAVIGATION# Request to Unload AssetBundle {0} as it should be immediately unloaded", sceneToBeRemoved);
				var sceneToBeRemovedValidation = UnityEngine.SceneManagement.SceneManager.GetSceneByName(sceneToBeRemoved);
				if (sceneToBeRemovedValidation.IsValid())
				{
					UnityEngine.SceneManagement.SceneManager.UnloadSceneAsync(sceneToBeRemoved);
				}
				AssetBundleManager.UnloadAssetBundle(string.Format(ASSET_BUNDLE_STRING_MODEL, sceneToBeRemoved.ToLower()));
				stackToManage.Remove(sceneToBeRemoved);
			}
		}
	}

	#region Specific Scenes Handlers
	public void LoadSingletonInitializer()
	{
		LoadSceneStack("SingletonInitialization", null, true);
	}
	public void GoToLoading()
	{
		LoadSceneStack("Loading");
	}
	public void GoToMain()
	{
		LoadSceneStack("Main");
	}
	public void GoToRegister(bool isAlternative = false)
	{
		Dictionary<string, bool> param = null;
		if (isAlternative)
		{
			param = new Dictionary<string, bool>() { { "alternative", true } };
		}
		LoadSceneStack("Register", param);
	}
	/// <summary>
	/// -1 keeps the current cartoon selection.
	/// </summary>
	public void GoToVideos(int cartoonId = -1, bool isAlternative = false)
	{
		Dictionary<string, bool> param = null;
		if (cartoonId != -1)
		{
			GameManagerSingleton.Instance.CartoonsList.CurrentCartoonID = cartoonId;
		}
		if (isAlternative)
		{
			param = new Dictionary<string, bool>() { { "alternative", true } };
		}
		LoadSceneStack("Videos", param);
	}
	public void GoToPlayerVideo()
	{
		LoadSceneStack("VideoPlayer");
	}
	public void GoToProfileManger()
	{
		LoadSceneStack("ProfileManager");
	}
	public void GoToVideoLibrary()
	{
		// The library always lists every existing video and opens with the alternative flag set.
		GameManagerSingleton.Instance.Playlist.CurrentVideos = GameManagerSingleton.Instance.Playlist.ExistingVideos;
		var param = new Dictionary<string, bool>() { { "alternative", true } };
		LoadSceneStack("VideosLibrary", param);
	}
	public void GoToGames()
	{
		LoadSceneStack("Games");
	}
	public void GoToConfiguration()
	{
		// The Settings load runs only through the callback handed to the security panel.
		NotificationPanelController.Instance.DisplaySecurityPanel(GoToConfigurationCleared);
	}

	private void GoToConfigurationCleared()
	{
		LoadSceneStack("Settings");
	}
	public void GoToBack()
	{
		// VideosLibrary goes through GoToVideoLibrary so its playlist and alternative flag are set
		// again.
		if (GameManagerSingleton.Instance.LastLoadedScene == "VideosLibrary")
		{
			GoToVideoLibrary();
		}
		else
		{
			LoadSceneStack(GameManagerSingleton.Instance.LastLoadedScene);
		}
	}
	public void GoToConditional()
	{
		// If the previous screen is the one already showing, Main is loaded instead of reloading
		// it.
		if (LastLoadedScene != UnityEngine.SceneManagement.SceneManager.GetActiveScene().name)
		{
			LoadSceneStack(LastLoadedScene);
		}
		else
		{
			Debug.Log("#SCENE-MANAGER# Avoiding infinite loop at GoToConditional");
			GoToMain();
		}
	}
	public void GoTo(string sceneName, Dictionary<string, bool> parameters = null, bool isAdditive = false, bool overrideNavigationDelay = false)
	{
		LoadSceneStack(sceneName, parameters, isAdditive, overrideNavigationDelay);
	}
	/// <summary>
	/// Opens a 0.15 s window during which LoadSceneStack drops calls, so a double tap starts only
	/// one navigation.
	/// </summary>
	private IEnumerator CallNavigationDelay()
	{
		_onNavigationDelay = true;
		yield return new WaitForSeconds(.15f);
		_onNavigationDelay = false;
	}
	#endregion

	protected override void ConfigureClass()
	{

	}
}
