/*
 * Fades the alpha of a set of sprite renderers and particle systems as a TraveledDistanceTrigger's
 * DistanceFactor grows. Each entry's original colour is captured once, on first enable. Every
 * physics step then writes that colour back with its alpha scaled by 1 − DistanceFactor. For
 * example, a start alpha of 0.8 at factor 0.25 becomes 0.6. On later enables of a pooled instance,
 * full start colours are restored before fading resumes.
 */
using UnityEngine;
using System.Collections.Generic;
using Belvaren.Systems.TriggerEffect;
public class DistanceFadeColorRenderer : PoolSpawnedMonoBehaviour {
    public TraveledDistanceTrigger DistanceTrigger;

    public List<SpriteRendererDistanceFadeColorData> SpriteRendererFadeList = new List<SpriteRendererDistanceFadeColorData>();
    public List<ParticleSystemDistanceFadeColorData> ParticleSystemFadeList = new List<ParticleSystemDistanceFadeColorData>();


    [ContextMenu("Cache Components")]
    public void CacheComponents()
    {
        var allSprites = GetComponentsInChildren<SpriteRenderer>();
        for(int i = 0; i < allSprites.Length; i++)
        {
            SpriteRendererFadeList.Add(new SpriteRendererDistanceFadeColorData()
            {
                Renderer = allSprites[i]
            });
        }

        var allParticlesSystems = GetComponentsInChildren<ParticleSystem>();
        for (int i = 0; i < allParticlesSystems.Length; i++)
        {
            ParticleSystemFadeList.Add(new ParticleSystemDistanceFadeColorData()
            {
                System = allParticlesSystems[i]
            });
        }
    }

    protected override void OnFirstEnable()
    {
        // StartColor is read from the live components only here, so the captured colours are the
        // ones present at first enable.
        base.OnFirstEnable();

        for (int i = 0; i < SpriteRendererFadeList.Count; i++)
        {
            SpriteRendererFadeList[i].StartColor = SpriteRendererFadeList[i].Renderer.color;
        }

        for (int i = 0; i < ParticleSystemFadeList.Count; i++)
        {
            ParticleSystemFadeList[i].StartColor = ParticleSystemFadeList[i].System.GetMainColor();
        }
    }

    protected override void OnEachEnable()
    {
        base.OnEachEnable();
        // Only re-enables reset the colours to fully opaque start values. On the first enable the
        // colours were just captured and are left unchanged.
        if (!_isFirstEnable)
        {
            SetColors(1);
        }
    }

    /// <summary>
    /// t scales only alpha: 1 keeps the start alpha and 0 makes the colour fully transparent. The
    /// RGB values always stay at the start colour.
    /// </summary>
    private void SetColors(float t)
    {
        for (int i = 0; i < SpriteRendererFadeList.Count; i++)
        {
            var col = SpriteRendererFadeList[i].StartColor;
            col.a *= t;
            SpriteRendererFadeList[i].Renderer.color = col;
        }

        for (int i = 0; i < ParticleSystemFadeList.Count; i++)
        {
            var col = ParticleSystemFadeList[i].StartColor;
            col.a *= t;
            ParticleSystemFadeList[i].System.SetMainColor(col);
        }
    }

    private void FixedUpdate()
    {
        SetColors(1 - DistanceTrigger.DistanceFactor);
    }

    [System.Serializable]
    public class SpriteRendererDistanceFadeColorData
    {
        public SpriteRenderer Renderer;
        /// <summary>
        /// White is the default only until OnFirstEnable overwrites it with the component's real
        /// colour.
        /// </summary>
        public Color StartColor = Color.white;

    }

    [System.Serializable]
    public class ParticleSystemDistanceFadeColorData
    {
        public ParticleSystem System;
        public Color StartColor = Color.white;
    }
}
