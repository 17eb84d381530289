/*
 * Links a list of Selectables into an explicit chain so navigation steps through them in list
 * order, either up and down or left and right. The list is set in the inspector or, when
 * AutoCollectChildrenOnStart is set, rebuilt from the children at Start. With Loop set, the two
 * ends wrap to each other.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

public class CustomNavigationSetup : MonoBehaviour
{
    public enum NavigationSetupType { Horizontal = 0, Vertical = 1, Grid = 2 };
    public NavigationSetupType NavigationType;
    public bool Loop;

    public bool AutoCollectChildrenOnStart;
    public List<Selectable> ToSetup = new List<Selectable>();

    /// <summary>
    /// Also runs from the component's context menu in the editor. Children that are not
    /// interactable, or whose navigation mode is None, are dropped.
    /// </summary>
    [ContextMenu("Collect children in ToSetup")]
    void CollectChildren()
    {
        ToSetup.Clear();
        GetComponentsInChildren(ToSetup);
        // Walks backwards so that RemoveAt does not shift entries still waiting to be checked.
        for (int i = ToSetup.Count - 1; i >= 0; --i)
        {
            if (ToSetup[i].interactable == false || ToSetup[i].navigation.mode == Navigation.Mode.None)
                ToSetup.RemoveAt(i);
        }
    }

    void Start()
    {

        SetupNavigation();
    }

    void SetupNavigation()
    {
        if (AutoCollectChildrenOnStart)
        {
            CollectChildren();
        }

        // An empty list skips the loop, so the modulo below never divides by zero.
        int length = ToSetup.Count;

        for (int i = 0; i < length; i++)
        {
            Selectable s = ToSetup[i];
            Navigation nav = s.navigation;
            // Copies the existing navigation, so directions not assigned here keep their old
            // targets after the switch to Explicit.
            nav.mode = Navigation.Mode.Explicit;
            if (NavigationType == NavigationSetupType.Vertical)
            {
                // Without Loop, the first item gets no Up target and the last gets no Down target.
                // With Loop and a length of 4, i = 0 gives (-1 + 4) % 4 = 3, and i = 3 gives a
                // Down index of 4 % 4 = 0.
                int index = i - 1;
                if (Loop || index >= 0)
                {
                    index = (index + length) % length;
                    nav.selectOnUp = ToSetup[index];
                }

                index = i + 1;
                if (Loop || index < length)
                {
                    index = index % length;
                    nav.selectOnDown = ToSetup[index];
                }
            }
            else if (NavigationType == NavigationSetupType.Horizontal)
            {
                int index = i - 1;
                if (Loop || index >= 0)
                {
                    index = (index + length) % length;
                    nav.selectOnLeft = ToSetup[index];
                }

                index = i + 1;
                if (Loop || index < length)
                {
                    index = index % length;
                    nav.selectOnRight = ToSetup[index];
                }
            }
            s.navigation = nav;
        }

        if (NavigationType == NavigationSetupType.Grid)
            throw new System.NotImplementedException("Grid navigation isn't implemented yet.");


    }



}
