/*
 * Season-thumbnail version of the recycling scroll. After the base Init gathers the columns, each
 * column is mapped to its SeasonThumbnailHandler children. When the base scroll moves a column to
 * the other end, that column's handlers are passed through the left or right event so listeners
 * can refill them.
 */
using System.Collections.Generic;
using UnityEngine;

public class SeasonInfiniteScroll : ThumbnailInfiniteScroll {

	public delegate void GenerateColumnLeft(SeasonThumbnailHandler[] thumbnails);
	public event GenerateColumnLeft OnGenerateColumnLeft;

	public delegate void GenerateColumnRight(SeasonThumbnailHandler[] thumbnails);
	public event GenerateColumnRight OnGenerateColumnRight;

	private Dictionary<RectTransform, SeasonThumbnailHandler[]> _columnsDictionary = new Dictionary<RectTransform, SeasonThumbnailHandler[]>();

	public override void Init(int totalColumns) {
		base.Init(totalColumns);
		for (int i = 0; i < Columns.Count; i++) {
			RectTransform column = Columns[i];
			SeasonThumbnailHandler[] thumbnails = column.GetComponentsInChildren<SeasonThumbnailHandler>();
			// Init must run only once per instance, because Dictionary.Add throws when a column is
			// already a key.
			_columnsDictionary.Add(column, thumbnails);
		}
	}

	protected override void CallGenerateColumnLeft(RectTransform item) {
		if (OnGenerateColumnLeft != null) {
			// Throws KeyNotFoundException for a column that Init did not register.
			OnGenerateColumnLeft(_columnsDictionary[item]);
		}
	}

	protected override void CallGenerateColumnRight(RectTransform item) {
		if (OnGenerateColumnRight != null) {
			OnGenerateColumnRight(_columnsDictionary[item]);
		}
	}

}
