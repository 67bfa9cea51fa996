/*
 * Recycles a fixed pool of thumbnail columns inside a horizontal ScrollRect so a long list needs
 * only a few objects. Init runs after Awake: it gathers the columns, measures their spacing from
 * the first two and sizes the content for the full column count, and UpdateScroll later resizes
 * it. From the first scroll event on, any column that leaves one edge moves by the whole pool's
 * width to the other end. ColumnsRecreated is then adjusted and a subclass hook regenerates that
 * column's content.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

public abstract class ThumbnailInfiniteScroll: MonoBehaviour {
	/// <summary>
	/// Extra slack in ScrollRect-local units, added only to the right edge before a column is moved
	/// leftwards.
	/// </summary>
	private const float Threshold = 25f;

	private ScrollRect _scrollRect;
	private ContentSizeFitter _contentSizeFitter;
	private HorizontalLayoutGroup _horizontalLayoutGroup;
	private GridLayoutGroup _gridLayoutGroup;
	private bool _hasDisabledGridComponents;

	private int _columnsCount;
	private Vector2 _disableMargin = Vector2.zero;
	private Vector2 _padding = Vector2.zero;

	[SerializeField]
	private float _rightLimit;

	private float _leftLimit;

	[HideInInspector]
	public List<RectTransform> Columns = new List<RectTransform>();
	/// <summary>
	/// Net count of columns moved to the right end; leftward recycling stops at zero and rightward
	/// recycling stops once it passes _totalColumnsNeeded.
	/// </summary>
	public int ColumnsRecreated = 0;
	private float _totalColumnsNeeded;

	protected abstract void CallGenerateColumnLeft(RectTransform item);
	protected abstract void CallGenerateColumnRight(RectTransform item);

	// Use this for initialization
	private void Awake() {
		_scrollRect = GetComponent<ScrollRect>();
		_leftLimit = _scrollRect.normalizedPosition.x;
		_horizontalLayoutGroup = _scrollRect.content.GetComponent<HorizontalLayoutGroup>();
		_gridLayoutGroup = _scrollRect.content.GetComponent<GridLayoutGroup>();
		_contentSizeFitter = _scrollRect.content.GetComponent<ContentSizeFitter>();
	}

	public virtual void Init(int totalColumns) {

		if (_scrollRect != null) {
			foreach (ThumbnailColumn column in _scrollRect.content.GetComponentsInChildren<ThumbnailColumn>().ToList()) {
				Columns.Add(column.RectTransform);
			}

			_columnsCount = Columns.Count;
			
			if (Columns.Count >= 2) {
				float secondColumnX = Columns[1].anchoredPosition.x;
				float firstColumnX = Columns[0].anchoredPosition.x;
				
				// Spacing comes from the first two columns: x 0 and 200 gives 200, and with 6
				// columns the disable margin becomes 600.
				_padding.x = secondColumnX - firstColumnX;

				_disableMargin.x = _padding.x * _columnsCount / 2f;

				Vector2 tempSize = _scrollRect.content.sizeDelta;
				// One extra column of width is added, so 20 columns at 200 spacing give content
				// 4200 wide.
				tempSize.x = _padding.x * (totalColumns + 1);
				_scrollRect.content.sizeDelta = tempSize;

				Vector2 tempPos = _scrollRect.content.anchoredPosition;
				tempPos.x = 0;
				_scrollRect.content.anchoredPosition = tempPos;
			}

			if (totalColumns > 2) {
				_scrollRect.inertia = true;
				_scrollRect.horizontal = true;
			} else {
				_scrollRect.horizontal = false;
			}

		} else {
			Debug.LogError("#THUMBNAIL-INFINITE-SCROLL# ScrollRect was not assigned");
		}

		_scrollRect.onValueChanged.AddListener(OnScrollHandler);

		_totalColumnsNeeded = totalColumns;
	}

	protected void ReorderColumns() {
		// Sorting by x makes the list order match the on-screen order after columns have been
		// moved.
		Columns = Columns.OrderBy(c => c.localPosition.x).ToList();
	}

	public virtual void UpdateScroll(int totalColumns) {

		if (_scrollRect != null) {

			ReorderColumns();
			_columnsCount = Columns.Count;

			if (Columns.Count >= 2) {
				Vector2 tempSize = _scrollRect.content.sizeDelta;
				tempSize.x = _padding.x * (totalColumns + 1);
				_scrollRect.content.sizeDelta = tempSize;
			}

			if (totalColumns > 2) {
				_scrollRect.inertia = true;
				_scrollRect.horizontal = true;
			} else {
				_scrollRect.horizontal = false;
				_scrollRect.horizontalNormalizedPosition = 0;
			}

		} else {
			Debug.LogError("#THUMBNAIL-INFINITE-SCROLL# ScrollRect was not assigned");
		}

		_totalColumnsNeeded = totalColumns;
	}

	private void DisableGridComponents() {
		if (_horizontalLayoutGroup) {
			_horizontalLayoutGroup.enabled = false;
		}

		if (_contentSizeFitter) {
			_contentSizeFitter.enabled = false;
		}

		if (_gridLayoutGroup) {
			_gridLayoutGroup.enabled = false;
		}

		_hasDisabledGridComponents = true;
	}

	void OnScrollHandler(Vector2 pos) {
		if (!_hasDisabledGridComponents) {
			// Layout groups and the size fitter would reposition the children and undo the manual
			// anchoredPosition changes below, so they are switched off once, on the first scroll.
			DisableGridComponents();
		}

		float rightEdge = _disableMargin.x + Threshold;
		float leftEdge = -_disableMargin.x;

		foreach (RectTransform item in Columns) {
			// The world position is converted into the ScrollRect's local space so it can be
			// compared with edges placed around that transform's pivot.
			Vector3 itemPos = _scrollRect.transform.InverseTransformPoint(item.gameObject.transform.position);
			Vector2 newPos = item.anchoredPosition;


			if (itemPos.x > rightEdge && ColumnsRecreated > 0) {
				// With 6 columns at 200 spacing the column jumps 1200 units left and becomes the
				// leftmost one.
				newPos.x -= _columnsCount * _padding.x;
				ColumnsRecreated--;
				CallGenerateColumnLeft(item);
			} else if (itemPos.x < leftEdge && ColumnsRecreated <= _totalColumnsNeeded && _totalColumnsNeeded > 4) {
				newPos.x += _columnsCount * _padding.x;
				ColumnsRecreated++;
				CallGenerateColumnRight(item);
			}

			item.anchoredPosition = newPos;
		}
	}
}
