/*
 * Gives each interactable Selectable in this hierarchy explicit navigation toward its nearest
 * neighbour in each direction, judged by world positions. CollectSelectables gathers the
 * Selectables and records the top, bottom, left and right extremes. BakeNavigation depends on that
 * list and those extremes, which is why CollectAndBake runs the two in this order; it is triggered
 * on enable and when children change, and each trigger can be switched off. When a direction has
 * no neighbour, BleedTargets decides whether navigation jumps to fixed outside targets, wraps to
 * the opposite extreme, or stops.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class UINavigationGroup : MonoBehaviour
{
    /// <summary>
    /// Fallback used when a direction has no neighbour: Bleed uses the SelectOn fields, Loop wraps
    /// to the opposite extreme, and DontBleed leaves the direction empty.
    /// </summary>
    public BleedNavigationDefinition BleedTargets;
    public Selectable RightMost;
    public Selectable LeftMost;
    public Selectable UpMost;
    public Selectable DownMost;
    public bool DoRefreshOnEnable = true;
    public bool DoRefreshOnChildrenChange = true;
    public bool DoBakeHorizontal = true;
    public bool DoBakeVertical = true;
    /// <summary>
    /// Rebuilt by CollectSelectables; BakeNavigation and FindSelectable consider only the entries
    /// listed here.
    /// </summary>
    public List<Selectable> Selectables = new List<Selectable>();

    [System.Serializable]
    public struct BleedNavigationDefinition
    {
        public enum BleedNavigationMode
        {
            DontBleed,
            Loop,
            Bleed
        }

        public BleedNavigationMode Mode;
        public Selectable SelectOnLeft;
        public Selectable SelectOnRight;
        public Selectable SelectOnUp;
        public Selectable SelectOnDown;
    }

    private void OnEnable()
    {
        if (DoRefreshOnEnable)
            CollectAndBake();
    }

    private void OnTransformChildrenChanged()
    {
        if (DoRefreshOnChildrenChange)
            CollectAndBake();
    }

    public void CollectAndBake()
    {
        CollectSelectables();
        BakeNavigation();
    }

    public void CollectSelectables()
    {
        // Replaces the list's contents with the Selectables on this object and its active
        // children.
        GetComponentsInChildren<Selectable>(Selectables);

        // Iterating backwards keeps indices valid while entries that are not interactable, or
        // whose navigation mode is None, are removed.
        for (int i = Selectables.Count - 1; i >= 0; i--)
        {
            if (!Selectables[i].interactable || Selectables[i].navigation.mode == Navigation.Mode.None)
                Selectables.RemoveAt(i);
        }

        RightMost = null;
        UpMost = DownMost = LeftMost = null;
        // Strict comparisons mean ties keep the first element found; an empty list leaves all four
        // extremes null.
        for (int i = 0; i < Selectables.Count; ++i)
        {
            if (UpMost == null || UpMost.transform.position.y < Selectables[i].transform.position.y)
                UpMost = Selectables[i];
            if (DownMost == null || DownMost.transform.position.y > Selectables[i].transform.position.y)
                DownMost = Selectables[i];
            if (LeftMost == null || LeftMost.transform.position.x > Selectables[i].transform.position.x)
                LeftMost = Selectables[i];
            if (RightMost == null || RightMost.transform.position.x < Selectables[i].transform.position.x)
                RightMost = Selectables[i];
        }
    }

    /// <summary>
    /// Must run after CollectSelectables so that the list and the extremes are current.
    /// </summary>
    public void BakeNavigation()
    {
        // Navigation is a struct and is copied into each Selectable on assignment. Every direction
        // field is rewritten on each iteration, so nothing carries over from the previous element.
        Navigation n = new Navigation();
        n.mode = Navigation.Mode.Explicit;

        for (int i = 0; i < Selectables.Count; ++i)
        {
            var active = Selectables[i];

            Transform t = active.transform;
            Selectable loop;

            if (DoBakeHorizontal)
            {
                // find left
                loop = FindSelectable(t, -Vector3.right);
                if (loop == null)
                {
                    switch (BleedTargets.Mode)
                    {
                        case BleedNavigationDefinition.BleedNavigationMode.Bleed:
                            loop = BleedTargets.SelectOnLeft;
                            break;
                        case BleedNavigationDefinition.BleedNavigationMode.Loop:
                            // Wrapping left goes to the rightmost element; an element with no
                            // other element to its left, such as a lone element, can end up linked
                            // to itself.
                            loop = RightMost;
                            break;
                        default:
                            loop = null;
                            break;
                    }
                }

                n.selectOnLeft = loop;

                // find right
                loop = FindSelectable(t, Vector3.right);
                if (loop == null)
                {
                    switch (BleedTargets.Mode)
                    {
                        case BleedNavigationDefinition.BleedNavigationMode.Bleed:
                            loop = BleedTargets.SelectOnRight;
                            break;
                        case BleedNavigationDefinition.BleedNavigationMode.Loop:
                            loop = LeftMost;
                            break;
                        default:
                            loop = null;
                            break;
                    }
                }

                n.selectOnRight = loop;
            }
            else
            {
                n.selectOnRight = null;
                n.selectOnLeft = null;
            }

            if (DoBakeVertical)
            {
                // find up
                loop = FindSelectable(t, Vector3.up);
                if (loop == null)
                {
                    switch (BleedTargets.Mode)
                    {
                        case BleedNavigationDefinition.BleedNavigationMode.Bleed:
                            loop = BleedTargets.SelectOnUp;
                            break;
                        case BleedNavigationDefinition.BleedNavigationMode.Loop:
                            loop = DownMost;
                            break;
                        default:
                            loop = null;
                            break;
                    }
                }

                n.selectOnUp = loop;

                // find down
                loop = FindSelectable(t, Vector3.down);
                if (loop == null)
                {
                    switch (BleedTargets.Mode)
                    {
                        case BleedNavigationDefinition.BleedNavigationMode.Bleed:
                            loop = BleedTargets.SelectOnDown;
                            break;
                        case BleedNavigationDefinition.BleedNavigationMode.Loop:
                            loop = UpMost;
                            break;
                        default:
                            loop = null;
                            break;
                    }
                }

                n.selectOnDown = loop;
            }
            else
            {
                n.selectOnDown = null;
                n.selectOnUp = null;
            }


            active.navigation = n;
        }
    }

    /// <summary>
    /// Returns, in the rect's local space, the point where a ray from the rect's centre in
    /// direction dir meets its border. Dividing by the larger absolute component puts dir on the
    /// unit square. For a 100x50 rect centred at the origin, dir (1,0) gives (50,0) and dir (1,1)
    /// gives the corner (50,25). A null rect yields the origin.
    /// </summary>
    private static Vector3 GetPointOnRectEdge(RectTransform rect, Vector2 dir)
    {
        if (rect == null)
            return Vector3.zero;

        if (dir != Vector2.zero)
            dir /= Mathf.Max(Mathf.Abs(dir.x), Mathf.Abs(dir.y));
        dir = rect.rect.center + Vector2.Scale(rect.rect.size, dir * 0.5f);

        return dir;
    }

    /// <summary>
    /// Starts from the point on the origin's border that faces dir, then picks the candidate whose
    /// centre scores highest. The origin's own centre lies behind that point, so the dot test drops
    /// it. Returns null when no candidate lies ahead.
    /// </summary>
    private Selectable FindSelectable(Transform origin, Vector3 dir)
    {
        dir = dir.normalized;
        // The direction is rotated into the origin's local space so the edge point is found on the
        // unrotated rect, then the point is transformed back to world space.
        Vector3 localDir = Quaternion.Inverse(origin.rotation) * dir;
        Vector3 pos = origin.TransformPoint(GetPointOnRectEdge(origin as RectTransform, localDir));
        float maxScore = Mathf.NegativeInfinity;

        Selectable closest = null;

        for (int i = 0; i < Selectables.Count; ++i)
        {
            Selectable sel = Selectables[i];

            if (sel == this || sel == null)
                continue;

            if (!sel.IsInteractable() || sel.navigation.mode == Navigation.Mode.None)
                continue;

            var selRect = sel.transform as RectTransform;
            // Candidates without a RectTransform are measured from their pivot.
            Vector3 selCenter = selRect != null ? (Vector3)selRect.rect.center : Vector3.zero;
            Vector3 myVector = sel.transform.TransformPoint(selCenter) - pos;

            // Value that is the distance out along the direction.
            float dot = Vector3.Dot(dir, myVector);

            // Skip elements that are in the wrong direction or which have zero distance.
            // This also ensures that the scoring formula below will not have a division by zero error.
            if (dot <= 0)
                continue;

            // This scoring function has two priorities:
            // - Score higher for positions that are closer.
            // - Score higher for positions that are located in the right direction.
            float score = dot / myVector.sqrMagnitude;

            // Example: a candidate 10 units straight ahead scores 10/100 = 0.1, one at (10,10)
            // scores 10/200 = 0.05, and one 20 units ahead scores 20/400 = 0.05, so the near,
            // aligned one wins; on equal scores the earlier candidate is kept.
            if (score > maxScore)
            {
                maxScore = score;
                closest = sel;
            }
        }

        return closest;
    }
}
