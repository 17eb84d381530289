/*
 * Keeps the selected item in view when keyboard or controller selection moves inside a ScrollRect.
 * Start gathers the interactable, navigable Selectables under this object. Update watches the
 * EventSystem's current selection, and when it changes to one of those items, shifts the content
 * so the item sits at the top or bottom edge of the viewport.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

[RequireComponent(typeof(ScrollRect))]
public class UIDynamicScrollRect : MonoBehaviour

{
    private Selectable _lastSelected = null;

    [HideInInspector]
    public ScrollRect TargetScrollRect;
    public List<Selectable> _selectablesToFocus = new List<Selectable>();

    void Start()
    {
        TargetScrollRect = GetComponent<ScrollRect>();
        GetComponentsInChildren(_selectablesToFocus);
        for (int i = _selectablesToFocus.Count - 1; i >= 0; --i)
        {
            if (_selectablesToFocus[i].interactable == false || _selectablesToFocus[i].navigation.mode == Navigation.Mode.None)
                _selectablesToFocus.RemoveAt(i);
        }
    }

    // Update is called once per frame
    void Update()
    {
        Selectable selected = null;
        GameObject curSelected = UnityEngine.EventSystems.EventSystem.current.currentSelectedGameObject;
        if (curSelected != null)
        {
            selected = curSelected.GetComponent<Selectable>();
        }

        // Scrolls only when the selection changes, so content the user has scrolled away is not
        // pulled back every frame while the same item stays selected.
        if (selected != null && _lastSelected != selected && _selectablesToFocus.Contains(selected))
        {
            ScrollToFocus(selected);
        }

        _lastSelected = selected;
    }

    void ScrollToFocus(Selectable selectable)
    {
        // The checks treat this transform's origin as the viewport's top edge: y above 0 lies
        // above it, and y below minus the viewport height lies past its bottom.
        Vector2 diff = TargetScrollRect.transform.InverseTransformPoint(selectable.transform.position);
        if (diff.y > 0)
        {
            Vector2 currentPosition = TargetScrollRect.transform.InverseTransformPoint(TargetScrollRect.content.transform.position);

            // Content offset minus item offset brings the item onto the origin, and the half
            // height then moves a centre-pivoted item's top edge there. For example, content at y
            // 0, an item at y 30 and height 20 give 0 - 30 - 10 = -40.
            Vector2 newPosition = currentPosition - (Vector2)TargetScrollRect.transform.InverseTransformPoint(selectable.transform.position);
            newPosition.y -= (selectable.transform as RectTransform).rect.height / 2f;
            // Keeps x unchanged so that only vertical scrolling happens.
            newPosition.x = TargetScrollRect.content.anchoredPosition.x;
            TargetScrollRect.content.anchoredPosition = newPosition;
        }
        else if (diff.y < -TargetScrollRect.viewport.rect.height)
        {
            Vector2 currentPosition = TargetScrollRect.transform.InverseTransformPoint(TargetScrollRect.content.transform.position);

            Vector2 newPosition = currentPosition - (Vector2)TargetScrollRect.transform.InverseTransformPoint(selectable.transform.position);
            // For the bottom case, half the height aligns the item's bottom edge, and subtracting
            // the viewport height puts that edge at the viewport's bottom instead of its top.
            newPosition.y += (selectable.transform as RectTransform).rect.height / 2f;
            newPosition.y -= TargetScrollRect.viewport.rect.height;
            newPosition.x = TargetScrollRect.content.anchoredPosition.x;
            TargetScrollRect.content.anchoredPosition = newPosition;
        }

        // Rebuilds the canvases at once so the moved content is laid out at its new place.
        Canvas.ForceUpdateCanvases();
    }
}
