/*
 * Keeps the selected child of a vertical ScrollRect inside its viewport while navigation moves the
 * selection. On enable, it caches the direct children of ContentParent and subscribes to
 * CustomInputModule.OnMoveEventUsed. The listener then scrolls to the newly selected item, and
 * OnDisable unsubscribes.
 */
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;
using System.Collections.Generic;

[RequireComponent(typeof(ScrollRect))]
public class ScrollViewSelectionController : MonoBehaviour
{
	private ScrollRect _scrollRect;

	public RectTransform ViewPort;
	public RectTransform ContentParent;
	List<RectTransform> _myChildren = new List<RectTransform>();

	private void OnEnable()
	{
		CustomInputModule.OnMoveEventUsed.AddListener(MoveEventUsedListener);

		//Only look for direct children of content
		//nested items will be scrolled to whenever the parent is in view
		_myChildren.Clear();
		// GetComponentsInChildren also returns ContentParent itself and deeper descendants; the
		// loop below drops any whose parent is not ContentParent.
		_myChildren.AddRange(ContentParent.GetComponentsInChildren<RectTransform>());
		// Iterate backwards for proper index removal
		int lastIndex = _myChildren.Count - 1;
		for (int index = lastIndex; index >= 0; --index)
		{
			RectTransform child = _myChildren[index];
			if (child.parent != ContentParent)
			{
				_myChildren.RemoveAt(index);
			}
		}
		_scrollRect = GetComponent<ScrollRect>();
	}

	private void MoveEventUsedListener()
	{
		RectTransform selected = EventSystem.current.currentSelectedGameObject.transform as RectTransform;
		if (_myChildren.Contains(selected))
		{
			Focus(selected);
		}
	}
	private void Focus(RectTransform selectable)
	{
		float verticalScrollableDistance = ContentParent.rect.height - ViewPort.rect.height;

		float selectableUpperMostPosition = 0;
		int childIndex = 0;
		RectTransform child = _myChildren[0];
		// Adds up the heights of the earlier children, taking them as stacked top to bottom with
		// no gaps; the caller has checked that selectable is in the list.
		while (child != selectable)
		{
			selectableUpperMostPosition += child.rect.height;
			childIndex++;
			child = _myChildren[childIndex];
		}

		float selectableBottomMostPosition = selectableUpperMostPosition + selectable.rect.height;

		// A normalized position of 1 is the top. For example, content 500 and viewport 200 give
		// 300 scrollable, so 0.5 means 150 scrolled from the top.
		float currentAbsoluteVerticalPosition = (1 - _scrollRect.verticalNormalizedPosition) * verticalScrollableDistance;

		float currentLowerViewPosition = currentAbsoluteVerticalPosition;
		float currentUpperViewPosition = currentLowerViewPosition + ViewPort.rect.height;

		if (currentLowerViewPosition > selectableUpperMostPosition)
		{
			// An item above the view is aligned with its top edge; a top at 100 gives 1 - 100/300
			// ≈ 0.667.
			_scrollRect.verticalNormalizedPosition = 1 - (selectableUpperMostPosition) / (verticalScrollableDistance);
		}
		else if (currentUpperViewPosition < selectableBottomMostPosition)
		{
			// An item below the view is aligned with its bottom edge; a bottom at 450 gives 1 -
			// 250/300 ≈ 0.167.
			_scrollRect.verticalNormalizedPosition = 1 - (selectableBottomMostPosition - ViewPort.rect.height) / verticalScrollableDistance;
		}
	}
	private void OnDisable()
	{
		CustomInputModule.OnMoveEventUsed.RemoveListener(MoveEventUsedListener);
	}
}
