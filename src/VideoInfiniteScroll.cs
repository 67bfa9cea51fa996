/*
 * Video-thumbnail version of the recycling scroll. Init maps each collected column to its
 * VideoThumbnailHandler children. The base scroll's recycle hooks then raise the left or right
 * event with the handlers of the column that moved.
 */
using UnityEngine;
using System.Collections.Generic;

public class VideoInfiniteScroll : ThumbnailInfiniteScroll {

	public delegate void GenerateColumnLeft(VideoThumbnailHandler[] thumbnails);
	public event GenerateColumnLeft OnGenerateColumnLeft;

	public delegate void GenerateColumnRight(VideoThumbnailHandler[] thumbnails);
	public event GenerateColumnRight OnGenerateColumnRight;

	[HideInInspector]
	public Dictionary<RectTransform, VideoThumbnailHandler[]> _columnsDictionary = new Dictionary<RectTransform, VideoThumbnailHandler[]>();

	public override void Init(int totalColumns) {
		base.Init(totalColumns);
		// The map is rebuilt on each Init. The ContainsKey check skips a column that appears twice
		// in Columns, which base.Init appends to without clearing it first.
		_columnsDictionary.Clear();
		foreach (RectTransform column in Columns) {
			VideoThumbnailHandler[] thumbnails = column.GetComponentsInChildren<VideoThumbnailHandler>();
			if (!_columnsDictionary.ContainsKey(column)) {
				_columnsDictionary.Add(column, thumbnails);
			}
		}

	}



	protected override void CallGenerateColumnLeft(RectTransform item) {
		if (OnGenerateColumnLeft != null) {
			// Throws KeyNotFoundException for a column that was not present when Init last ran.
			OnGenerateColumnLeft(_columnsDictionary[item]);
		}
	}

	protected override void CallGenerateColumnRight(RectTransform item) {
		if (OnGenerateColumnRight != null) {
			OnGenerateColumnRight(_columnsDictionary[item]);
		}
	}
}
