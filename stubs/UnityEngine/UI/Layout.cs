// Stand-in for uGUI's HorizontalLayoutGroup and VerticalLayoutGroup: each frame, at LateUpdate, the
// active children are placed in a row (rightwards) or a column (downwards), spacing apart, each
// taking its preferred size: a nested layout group's laid-out extent, else its rect size.
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    public abstract class HorizontalOrVerticalLayoutGroup : UIBehaviour
    {
        [SerializeField] protected float m_Spacing;
        public float spacing { get { return m_Spacing; } set { m_Spacing = value; } }

        internal abstract bool IsVertical { get; }

        private static Vector2 PreferredSize(Transform t)
        {
            HorizontalOrVerticalLayoutGroup group = t.GetComponent<HorizontalOrVerticalLayoutGroup>();
            if (group == null || !group.enabled)
            {
                RectTransform rt = t as RectTransform;
                return rt != null ? rt.rect.size : Vector2.zero;
            }
            float along = 0f, across = 0f;
            int count = 0;
            for (int i = 0; i < t.childCount; i++)
            {
                Transform child = t.GetChild(i);
                if (!child.gameObject.activeSelf) continue;
                Vector2 size = PreferredSize(child);
                along += group.IsVertical ? size.y : size.x;
                across = Mathf.Max(across, group.IsVertical ? size.x : size.y);
                count++;
            }
            along += Mathf.Max(0, count - 1) * group.m_Spacing;
            return group.IsVertical ? new Vector2(across, along) : new Vector2(along, across);
        }

        protected virtual void LateUpdate()
        {
            float offset = 0f;
            for (int i = 0; i < transform.childCount; i++)
            {
                Transform child = transform.GetChild(i);
                if (!child.gameObject.activeSelf) continue;
                Vector2 size = PreferredSize(child);
                // Children are moved by localPosition from this object's origin, with no padding,
                // child alignment, child-size control or LayoutElement sizes, unlike uGUI, which
                // applies all of these in its layout rebuild.
                child.localPosition = IsVertical ? new Vector3(0f, -offset, 0f) : new Vector3(offset, 0f, 0f);
                offset += (IsVertical ? size.y : size.x) + m_Spacing;
            }
        }
    }

    public class HorizontalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
        internal override bool IsVertical { get { return false; } }
    }

    public class VerticalLayoutGroup : HorizontalOrVerticalLayoutGroup
    {
        internal override bool IsVertical { get { return true; } }
    }
}
