/*
 * Swaps an enemy between its ambushed and normal look: the ambushed state hides the stat display
 * and the main renderer and shows the Ambushed sprite, and the default state reverses all three.
 * Each part is skipped when missing, so either state works on enemies without an Ambushed sprite
 * or stat display.
 */
using UnityEngine;

public class EnemyRepresentationController : EntityRepresentationController
{
    public SpriteRenderer Ambushed;

    public void SetAmbushedState()
    {
        UILinkerEntityStatDisplay display = OwnerInterface.AsEntityInterface.EntityStatDisplay;
        if (display != null)
        {
            display.SetVisible(false);
        }
        if (Renderer)
        {
            Renderer.gameObject.SetActive(false);
        }
        if (Ambushed)
        {
            Ambushed.gameObject.SetActive(true);
        }
    }

    public void SetDefaultState()
    {
        UILinkerEntityStatDisplay display = OwnerInterface.AsEntityInterface.EntityStatDisplay;
        if (display != null)
        {
            display.SetVisible(true);
        }
        if (Renderer)
        {
            Renderer.gameObject.SetActive(true);
        }
        if (Ambushed)
        {
            Ambushed.gameObject.SetActive(false);
        }
    }
}
