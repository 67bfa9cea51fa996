/*
 * Base for screens showing thumbnails. It holds the loaded sprites by key, the thumbnail canvas
 * and an optional section image. Initialize sets the section image first, only when one is
 * assigned, then calls SetTarget, and subclasses override both. ClearCache empties the cached
 * season data in DynamicContentCache.
 */
using System.Collections.Generic;

using EvvaRo;
using UnityEngine;
using UnityEngine.UI;

using System;

public class ThumbnailScreenManager : MonoBehaviour
{
	#region Private Fields

    protected Dictionary<string, Sprite> spritesDictionary = new Dictionary<string, Sprite>();
	
	protected VideoContainer targetObject;

	[SerializeField]
	protected bool onlyLoadExistingVideos = false;

	[SerializeField]
	protected Canvas thumbnailCanvas = null;

	[SerializeField]
	protected Image sectionSprite = null;

	private IDisposable disposable;

	#endregion

	#region Unity Methods

	protected virtual void OnDisable()
	{
		if(disposable != null)
		{
			disposable.Dispose();
		}
	}

	#endregion

	#region Public Methods

	public virtual void Initialize()
	{
		if (sectionSprite != null)
		{
			SetSectionImage();
		}

		SetTarget();
	}

	protected virtual void SetSectionImage()
	{
	}

	protected virtual void SetTarget()
	{
		
	}

	public void ClearCache()
	{
		DynamicContentCache.Instance.ClearCachedSeasonsFromCartoon();
		DynamicContentCache.Instance.ClearCachedCartoonSeasonThumbnails();
	}
	#endregion

	public Canvas ThumbnailCanvas => thumbnailCanvas;
}
