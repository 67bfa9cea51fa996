/*
 * Drives one tappable cabin on the wheel menu: Awake caches its renderers, animator and tap
 * gesture, and the tap handler stays subscribed while the component is enabled. Each frame, Update
 * finds the parent WheelMenu if none is set. It turns the tap gesture back on once the animator
 * reaches the opened-window state and reports visibility changes to the wheel. LateUpdate then
 * pins the cabin to the local position it had in Awake. A tap outside the tutorial fills the
 * season or thumbnail cache for this cabin's cartoon and moves to the videos scene.
 */
using UnityEngine;
using TouchScript.Gestures;
using LansaTo.BalloonGame;
#pragma warning disable 0649
public class CabinButton : MonoBehaviour {

	public const string WINDOW_OPEN_TRIGGER = "Open"; //trigger name to open window
	/// <summary>
	/// State name on animator layer 0; while tap is off, Update waits for this state before turning
	/// tap back on.
	/// </summary>
	public const string WINDOW_OPENED_STATE = "WindowIdle_Opened"; //state name to check if animator is ready

	//	Enum defined to allow the Cabins to be organized in specific orders, not sucessibly
	private enum Slot : byte {
		Cabin_0 = 0,
		Cabin_1 = 1,
		Cabin_2 = 2,
		Cabin_3 = 3,
		Cabin_4 = 4,
		Cabin_5 = 5,
		Cabin_6 = 6,
		Cabin_7 = 7
	}

	[SerializeField] Slot mySlot;
	[SerializeField] private string _cartoonName;
	[SerializeField] private int _cartoonID;
	[SerializeField] private int _cartoonOrder;
	[SerializeField] private CabinButton _next;
	[SerializeField] private CabinButton _previous;
	[SerializeField] FreeSignController freeSign;
	[SerializeField] public CartoonButton cartoonButton;
	
	/// <summary>
	/// -1 means no sprite position recorded; UpdateSprite sets it, or resets it to -1 when there is
	/// no sprite renderer to draw on.
	/// </summary>
	private int _posSprite = -1; 
	private bool _isVisible;
	private Renderer spriteRenderer;
	private SpriteRenderer cartoonSprite;
	[HideInInspector] public WheelMenu ferrisWheel;
	[HideInInspector] public Animator animator;
	private TapGesture tap;
	private Vector3 myPositon;

	void Awake () {
		spriteRenderer = GetComponent<Renderer> ();
		cartoonButton = GetComponentInChildren<CartoonButton>();
		// Needs a child CartoonButton; if none is found, this call on the null reference throws.
		cartoonSprite = cartoonButton.GetComponent<SpriteRenderer>();
		animator = GetComponent<Animator> ();
		tap = GetComponent<TapGesture> ();
		myPositon = transform.localPosition;
	}
	
	private void OnEnable()
	{
		tap.Tapped += TapHandler;
	}

	private void OnDisable()
	{
		tap.Tapped -= TapHandler;
	}
	
	void Update () {
		// Setting enabled to false stops Update for good, so the override switches off this
		// cabin's per-frame logic on the first frame it is seen.
		if (MainSceneOverrideController.IsNoScripts) {
			enabled = false;
			return;
		}
	
		if(ferrisWheel == null)
		{
		 	// The parent search runs only while the field is null, so a wheel assigned from
		 	// outside is kept.
		 	ferrisWheel = this.GetComponentInParent <WheelMenu>();
		}
		
		//If it's ready to Open (checking if animator won't delay the Open trigger
		if (tap != null && tap.enabled == false && animator != null)
		{
			if(animator.GetCurrentAnimatorStateInfo(0).IsName(WINDOW_OPENED_STATE)) 
			{
				tap.enabled = true;
			}
		} else if (tap == null || animator == null) {
			Debug.Log("#DEV# tap is NULL || animator is NULL");
		}
		
		CheckVisible();
	}

	void LateUpdate () {
		// LateUpdate runs after animation is applied, so this overrides any position the animator
		// or other scripts gave the cabin this frame.
		transform.localPosition = myPositon;
	}

	public int GetNumeral() {
		// Casting the enum through byte gives its declared number; for example, Cabin_3 returns 3.
		return (byte)mySlot;
	}

	public CabinButton Next {
		get { return _next; }
		set { _next = value; }
	}

	public CabinButton Previous
	{
		get { return _previous; }
		set { _previous = value; }
	}

	public void StartDownloadImage()
	{
		
	}
 
	public TapGesture Tap
	{
		get { return tap; }
	}

	public int PositionSprite
    {
		get { return _posSprite; }
		set { _posSprite = value; }
	}

	public bool IsVisible
	{
		get { return _isVisible; }
		set { _isVisible = value; }
	}

	public string CartoonName
	{
		set { _cartoonName = value; }
	}
	public int CartoonID {
		get {
			return _cartoonID;
		}
		set {
			_cartoonID = value;
			// Keeps the child button's ID in step with the cabin's; when no child button is set,
			// only the cabin field changes.
			if(cartoonButton != null )
			{
				cartoonButton.CartoonID = _cartoonID;	
			}
		}
	}
    

    
    public int CartoonOrder
    {
		set { _cartoonOrder = value; }
	}

    public EvvaRo.Cartoon Cartoon
	{
		get {
			// Looked up through the game manager's list on each access, so a changed ID is seen at
			// once; TapHandler reads it several times per tap.
			return GameManagerSingleton.Instance.CartoonsList.FindCartoonByID (_cartoonID);
		}
	}

	public FreeSignController FreeSign
	{
		get { return freeSign; }
	}

	public System.Action<CartoonButton, Sprite> OnCartoonSpriteLoaded
	{
		set
		{
			if (cartoonButton != null)
			{
				cartoonButton.OnSpriteLoaded = value;
			}
		}
	}

	public void UpdateSprite (Sprite sprite, int posSprite) {
		if (cartoonSprite != null) {
			cartoonSprite.sprite = sprite;
			_posSprite = posSprite;
		} else {
			Debug.LogWarning ("spritePersona is NULL");
			_posSprite = -1;
		}
	}

	public bool CheckVisible() 
	{
		bool nextVal = spriteRenderer.IsVisibleFrom(Camera.main);
		
		// Compares against the stored value so the wheel is told only when visibility flips, not
		// every frame.
		if (_isVisible != nextVal) 
		{
			_isVisible = nextVal;
			
			if(ferrisWheel != null)
			{
				ferrisWheel.CabinVisibilityChange(this);
			}
	   }
	   
       _isVisible = nextVal;
       return _isVisible;
	}
	
	private void TapHandler (object sender, System.EventArgs e)
	{
		// Taps are ignored while the tutorial plays.
		if (!GameManagerSingleton.isPlayingTutorial) {
			if (Cartoon.IsSingleSeason) {
				// The null callback only fills the cache for later requests; a single-season
				// cartoon skips the season list and loads its first season's thumbnails.
				DynamicContentCache.Instance.LoadAllThumbnailsFromSeason (Cartoon.Seasons[0], null);
			}
			else {
				DynamicContentCache.Instance.LoadAllSeasonsFromCartoon (Cartoon, null);
			}
			GameManagerSingleton.Instance.firstCabinId = _cartoonID;
			SceneNavigation.Instance.GoToVideos (Cartoon.Id, false);
		}
	}

}
