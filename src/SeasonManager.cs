using System.Collections.Generic;

using System.Linq;
using UnityEngine;

using EvvaRo;

using System;
using System.Text;
using LansaTo.Core;

/// <summary>
/// Season picker for the current cartoon. It shows the seasons in an endless horizontal scroll.
/// </summary>
public class SeasonManager : ThumbnailScreenManager
{
	#region Private Fields

	private const string SEASON_THUMBNAIL_MODEL = "{0}_season_thumbnail";
	private const string SEASON_SECTION_DEFAULT = "section_default";

	
	private List<Season> _seasonsList;

	[SerializeField]
	private List<SeasonThumbnailHandler> _thumbnails = new List<SeasonThumbnailHandler>();

	private bool _isInitialized;

	[SerializeField]
	private SeasonVideosManager _seasonVideosManager;

	[SerializeField]
	private SeasonInfiniteScroll _infiniteScrollManager;

	#endregion


	#region Public Fields

	public List<SeasonThumbnailHandler> Thumbnails {
		get { return _thumbnails; }
	}

	#endregion


	#region Unity Methods

	/// <summary>
	/// SceneParameters must contain "alternative". Bundle content and single-season cartoons skip
	/// the season grid and go straight to the videos.
	/// </summary>
	protected virtual void Awake()
	{
		bool isBundleContent = SceneNavigation.Instance.SceneParameters ["alternative"];

		if (!isBundleContent)
		{
			if (GameManagerSingleton.Instance.CartoonsList.CurrentCartoon.IsSingleSeason)
			{
				List<Video> videos = new List<Video>();
				// The only season's videos become the playlist.
				Season season = GameManagerSingleton.Instance.CartoonsList.CurrentCartoon.Seasons[0];

				foreach (var v in season.Videos) videos.Add(v);

				GameManagerSingleton.Instance.Playlist.CurrentVideos = videos;
				GameManagerSingleton.Instance.CartoonsList.CurrentSeasonID = season.Id;

				CallVideoThumbnails();
			}
			else // normal
			{
				// Season sprites load only when the dictionary is empty. Initialize runs in the
				// callback and binds the seasons, then their images are set.
				if (spritesDictionary.Count == 0)
				{
					DynamicContentCache.Instance.LoadAllSeasonsFromCartoon(GameManagerSingleton.Instance.CartoonsList.CurrentCartoon, (Dictionary<string, Sprite> response) =>
						{
							// A null or empty response keeps the existing dictionary.
							if (response != null && response.Count > 0)
							{
								spritesDictionary = response;
							}
                           
							if (sectionSprite != null) {
								SetSectionImage();
							}
                   
							Initialize();
							SetThumbnailImages();
						});
				}

				if (_seasonVideosManager.ThumbnailCanvas.gameObject.activeInHierarchy)
				{
					_seasonVideosManager.ThumbnailCanvas.gameObject.SetActive(false);
				}
			}
		}
		else
		{
			CallVideoThumbnails();
		}
	}

	private void OnEnable()
	{
		_infiniteScrollManager.OnGenerateColumnLeft += OnGenerateColumnLeftHandler;
		_infiniteScrollManager.OnGenerateColumnRight += OnGenerateColumnRightHandler;
	}

	private void OnDisable()
	{
		_infiniteScrollManager.OnGenerateColumnLeft -= OnGenerateColumnLeftHandler;
		_infiniteScrollManager.OnGenerateColumnRight -= OnGenerateColumnRightHandler;
	}
    
	#endregion


	#region Public Methods

	public override void Initialize()
	{
		base.Initialize();

		//  If the season number is even (e.g. 14), the last rows of the horizontal scroll is added as two images, which is the same as the rows at the beggining.
		//  If it's odd (e.g. 15), only one image is added (the middle one).

		bool oddSeasons = _seasonsList.Count % 2 != 0;
		// Integer division happens before FloorToInt. With 14 seasons: (14-4)/2 = 5 columns. With
		// 15: 11/2 = 5, plus 1 = 6. Fewer than 4 seasons gives zero or a negative count.
		int colCount = Mathf.FloorToInt((_seasonsList.Count - 4) / 2);
		colCount += oddSeasons ? 1 : 0;
		_infiniteScrollManager.Init(colCount);
		_isInitialized = true;
	}

	protected override void SetSectionImage()
	{
		targetObject = GameManagerSingleton.Instance.CartoonsList.CurrentCartoon;

		thumbnailCanvas.gameObject.SetActive(true);

		if (targetObject != null && !string.IsNullOrEmpty(targetObject.SectionImage))
		{
			// spritesDictionary must hold the "section_default" key.
			sectionSprite.sprite = spritesDictionary [SEASON_SECTION_DEFAULT];
		}
	}

	protected override void SetTarget()
	{
		_seasonsList = GameManagerSingleton.Instance.CartoonsList.CurrentCartoon.Seasons.ToList();

		// When the list is empty, thumbnails are created only after ContentLoader finishes, from
		// the seasons it loaded.
		if (_seasonsList.Count == 0)
		{
			ContentLoader.LoadContent(() =>
			{
				_seasonsList = GameManagerSingleton.Instance.CartoonsList.CurrentCartoon.Seasons.ToList();
				CreateThumbnails(_seasonsList.Count);
			});
		}
		else
		{
			CreateThumbnails(_seasonsList.Count);
		}
	}

	/// <summary>
	/// Binds seasons to the existing thumbnails in order. Extra thumbnails are hidden and extra
	/// seasons get none. The tutorial needs at least one thumbnail.
	/// </summary>
	protected virtual void CreateThumbnails(int thumbnailCount)
	{
		for (int i = 0; i < _seasonsList.Count; ++i)
		{
			var season = _seasonsList[i];

			if (i < _thumbnails.Count)
			{
				var thumbnail = _thumbnails[i];
				thumbnail.SeasonManager = this;
				thumbnail.SeasonInfo = season;
			}
		}

		for (int i = 0; i < _thumbnails.Count; ++i)
		{
			SeasonThumbnailHandler thumbnail = _thumbnails[i];
			if(i >= _seasonsList.Count)
			{
				thumbnail.gameObject.SetActive(false);
			}

		}

		if (GameManagerSingleton.Instance.IsTutorialEnabled && VideosTutorialController.Instance != null)
		{
			VideosTutorialController.Instance.CallTutorial(VideosTutorialController.Steps.FIRST_SEASON, new List<GameObject> { _thumbnails [0].gameObject }, _thumbnails [0].transform.parent);
		}
	}

	/// <summary>
	/// Every thumbnail bound to a season gets that season's sprite, keyed as
	/// "&lt;Key&gt;_season_thumbnail". That key must be in the dictionary.
	/// </summary>
	private void SetThumbnailImages()
	{
		foreach (var thumbnail in _thumbnails.Where(t => t.SeasonInfo != null))
		{
			StringBuilder builder = new StringBuilder();
			builder.AppendFormat(SEASON_THUMBNAIL_MODEL, thumbnail.SeasonInfo.Key);

			thumbnail.SetThumbnailImage(spritesDictionary [builder.ToString()]);
		}
	}

	public void CallVideoThumbnails()
	{
		_seasonVideosManager.Initialize();
		thumbnailCanvas.gameObject.SetActive(false);
	}

	public void CallSeasonThumbnails()
	{
		thumbnailCanvas.gameObject.SetActive(true);

		if (!_isInitialized)
		{
			Initialize();
		}
	}

	#endregion

	private void OnGenerateColumnRightHandler(SeasonThumbnailHandler[] thumbnails)
	{
		// Right-hand columns continue after the first six seasons. With 0 columns recreated they
		// get seasons 6 and 7; with 2, seasons 10 and 11. Slots past the end are hidden.
		int start = _infiniteScrollManager.ColumnsRecreated * 2 + 6;

		// If the next 2 images are within the range of the seasonsList, they will show.
		// Otherwise, they will be disabled.
		bool showImage = start < _seasonsList.Count;
		bool showSecondImage = start + 1 < _seasonsList.Count;

		thumbnails[0].gameObject.SetActive(showImage);
		thumbnails[1].gameObject.SetActive(showSecondImage);

		if (showImage)
			thumbnails[0].SeasonInfo = _seasonsList[start];

		if (showSecondImage)
			thumbnails[1].SeasonInfo = _seasonsList[start + 1];

		SetThumbnailImages();
	}

	private void OnGenerateColumnLeftHandler(SeasonThumbnailHandler[] thumbnails)
	{
		// With 3 columns recreated, left-hand columns get seasons 6 and 7. Slots past the end are
		// hidden.
		int start = _infiniteScrollManager.ColumnsRecreated * 2;

		thumbnails[0].gameObject.SetActive(start < _seasonsList.Count);
		thumbnails[1].gameObject.SetActive(start + 1 < _seasonsList.Count);

		if (start < _seasonsList.Count)
			thumbnails[0].SeasonInfo = _seasonsList[start];

		if (start + 1 < _seasonsList.Count)
			thumbnails[1].SeasonInfo = _seasonsList[start + 1];

		SetThumbnailImages();
	}
}
