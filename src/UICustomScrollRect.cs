/*
 * A ScrollRect whose drag handlers do nothing, so pointer dragging never moves the content while
 * wheel and code-driven scrolling still work.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.EventSystems;

public class UICustomScrollRect : ScrollRect {
    public override void OnBeginDrag (PointerEventData eventData) {}
	public override void OnDrag (PointerEventData eventData) {}
	public override void OnEndDrag (PointerEventData eventData) {}
}
