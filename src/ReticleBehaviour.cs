/*
 * Gives each reticle its own copy of its material on first enable, so fill changes touch only this
 * reticle. The fill is clamped and stored as 1 − fill; 0.25 becomes 0.75.
 */
using UnityEngine;

public class ReticleBehaviour : PoolSpawnedMonoBehaviour
{
    public SpriteRenderer Renderer;
    private Material _material;

    protected override void OnFirstEnable()
    {
        _material = Instantiate(Renderer.sharedMaterial);
        Renderer.sharedMaterial = _material;
    }

    public void SetColor(Color c)
    {
        Renderer.ChangeColor(c);
    }

    public void SetFillAmount(float a)
    {
        a = Mathf.Clamp01(a);

        _material.SetFloat("_MaskValueStart", 1 - a);
    }
}
