/*
 * Recolors a set of sprite renderers, particle systems, trail renderers and UI images toward one
 * target color through SetColor, replacing only the hue, saturation, value or alpha that the
 * UseSame flags leave unlocked. CacheRenderers fills the renderer lists from this object and its
 * children. CacheColors snapshots their current colors, and SetColor takes that snapshot on its
 * first call. ResetColors writes the snapshot back. The cached lists are read by index, so they
 * line up with the renderer lists only while those lists keep the counts they had at the last
 * CacheColors call.
 */
using UnityEngine;

/*
    Simple controller to shift colors of all found renderers with one call to SetColor()
*/
public class ColorShiftControl : MonoBehaviour
{
    /// <summary>
    /// Each true flag keeps that component from the renderer's own color. With the defaults only
    /// hue comes from the target, so brightness and transparency patterns survive a recolor.
    /// </summary>
    [Header ("Color Properties")]
    public bool UseSameHue;
    public bool UseSameSaturation = true;
    public bool UseSameValue = true;
    public bool UseSameAlpha = true;

    //Renderers that we want to shift color to
    public System.Collections.Generic.List<SpriteRenderer> SpriteRenderers = new System.Collections.Generic.List<SpriteRenderer>();
    /// <summary>
    /// Parallel to SpriteRenderers by index; each renderer list is paired the same way with the
    /// private list below it.
    /// </summary>
    private System.Collections.Generic.List<Color> _spriteRendererColors = new System.Collections.Generic.List<Color>();
    public System.Collections.Generic.List<ParticleSystem> ParticleSystems = new System.Collections.Generic.List<ParticleSystem>();
    private System.Collections.Generic.List<Color> _particleSystemColors = new System.Collections.Generic.List<Color>();
    public System.Collections.Generic.List<TrailRenderer> TrailRenderers = new System.Collections.Generic.List<TrailRenderer>();
    private System.Collections.Generic.List<Gradient> _trailRendererGradients = new System.Collections.Generic.List<Gradient>();
    public System.Collections.Generic.List<UnityEngine.UI.Image> Images = new System.Collections.Generic.List<UnityEngine.UI.Image>();
    private System.Collections.Generic.List<Color> _imageColors = new System.Collections.Generic.List<Color>();

    [Header ("Renderer-Specific")]
    public bool UsePerParticleColorChange = true;

    [Header ("Cache")]
    public bool CacheIncludeInactive;
    /// <summary>
    /// One buffer shared by every particle system in SetColor, resized to each system's
    /// maxParticles before reading.
    /// </summary>
    private ParticleSystem.Particle[] _particles;

    /// <summary>
    /// Set by the first SetColor call, and later calls never re-cache, so renderers added
    /// afterwards need a direct CacheColors call.
    /// </summary>
    private bool _didCacheColors;
    
    [Header("Debug")]
    public Color DebugColor = Color.white;

    public void CacheColors()
    {
        _spriteRendererColors.Clear();
        for (int i = 0; i < SpriteRenderers.Count; i++)
        {
            _spriteRendererColors.Add(SpriteRenderers[i].color);
        }

        _particleSystemColors.Clear();
        for (int i = 0; i < ParticleSystems.Count; i++)
        {
            _particleSystemColors.Add(ParticleSystems[i].GetMainColor());
        }

        _trailRendererGradients.Clear();
        for (int i = 0; i < TrailRenderers.Count; i++)
        {
            // Keys are copied into a separate Gradient so the cache holds its own object rather
            // than the trail's.
            Gradient cachedGradient = new Gradient();
            Gradient trailGradient = TrailRenderers[i].colorGradient;
            cachedGradient.SetKeys(trailGradient.colorKeys, trailGradient.alphaKeys);
            _trailRendererGradients.Add(cachedGradient);
        }

        _imageColors.Clear();
        for (int i = 0; i < Images.Count; i++)
        {
            _imageColors.Add(Images[i].color);
        }
    }

    public void ResetColors()
    {
        // Indexes the cached lists with the live counts, so calling this before any cache, or
        // after a list has grown, goes out of range.
        for (int i = 0; i < SpriteRenderers.Count; i++)
        {
            SpriteRenderers[i].color = _spriteRendererColors[i];
        }

        for (int i = 0; i < ParticleSystems.Count; i++) 
        {
            ParticleSystems[i].SetMainColor(_particleSystemColors[i]);
        }

        for (int i = 0; i < TrailRenderers.Count; i++)
        {
            Gradient g = new Gradient();
            g.SetKeys(_trailRendererGradients[i].colorKeys, _trailRendererGradients[i].alphaKeys);
            TrailRenderers[i].colorGradient = g;
        }

        for (int i = 0; i < Images.Count; i++)
        {
            Images[i].color = _imageColors[i];
        }
    }

    private Color ProcessColor(Color sourceColor, float h, float s, float v, float a)
    {
        float processedH, processedS, processedV;
        // Example with the defaults: a source of green with alpha 0.5 is H 1/3, S 1, V 1. A red
        // target gives h 0, so the result is (1,0,0) with alpha 0.5 kept.
        Color.RGBToHSV(sourceColor, out processedH, out processedS, out processedV);
        if (!UseSameHue)
        {
            processedH = h;
        }
        if (!UseSameSaturation)
        {
            processedS = s;
        }
        if (!UseSameValue)
        {
            processedV = v;
        }

        Color processedColor = Color.HSVToRGB(processedH, processedS, processedV);

        if (UseSameAlpha)
        {
            processedColor.a = sourceColor.a;
        }
        else
        {
            processedColor.a = a;
        }
        return processedColor;
    }

    public void SetColor(Color color)
    {
        if (!_didCacheColors)
        {
            CacheColors();
            _didCacheColors = true;
        }

        float h, s, v;
        // Alpha is read before the HSV split because RGBToHSV outputs no alpha.
        float a = color.a;
        Color.RGBToHSV(color, out h, out s, out v);

        for (int i = 0; i < SpriteRenderers.Count; i++)
        {
            SpriteRenderer spriteRenderer = SpriteRenderers[i];
            // Sprites, trails and images start from their current color, while particle systems
            // start from the cached main color.
            Color processedColor = ProcessColor(spriteRenderer.color, h, s, v, a);
            spriteRenderer.color = processedColor;
        }

        for (int i = 0; i < ParticleSystems.Count; i++)
        {
            ParticleSystem ps = ParticleSystems[i];
            Color processedColor = ProcessColor(_particleSystemColors[i], h, s, v, a);
            ps.SetMainColor(processedColor);
            // Live particles keep the start color they were emitted with, so each one is
            // rewritten. Only the first count entries are valid after GetParticles, and
            // SetParticles writes back exactly those.
            if (UsePerParticleColorChange)
            {
                int maxParticles = ps.main.maxParticles;
                if (_particles == null)
                {
                    _particles = new ParticleSystem.Particle[maxParticles];
                }
                else if (_particles.Length != maxParticles)
                {
                    System.Array.Resize(ref _particles, maxParticles);
                }

                int count = ps.GetParticles(_particles);
                for (int j = 0; j < count; j++)
                {
                    _particles[j].startColor = processedColor;
                }
                ps.SetParticles(_particles, count);
            }
        }

        for (int i = 0; i < TrailRenderers.Count; i++)
        {
            TrailRenderer trailRenderer = TrailRenderers[i];
            // Color keys keep their times. Alpha keys are reused unchanged from the current
            // gradient, so trail transparency is untouched even when UseSameAlpha is false.
            GradientColorKey[] cachedColorKeys = trailRenderer.colorGradient.colorKeys;
            GradientColorKey[] processedColorKeys = new GradientColorKey[cachedColorKeys.Length];
            for (int j = 0; j < processedColorKeys.Length; j++)
            {
                processedColorKeys[j].color = ProcessColor(cachedColorKeys[j].color, h, s, v, a);
                processedColorKeys[j].time = cachedColorKeys[j].time;
            }

            //make needlessly new gradient so that previous copy of the material isn't reffed (wtf)
            Gradient g = new Gradient();
            g.SetKeys(processedColorKeys, trailRenderer.colorGradient.alphaKeys);
            // A fresh Gradient is built and assigned as a whole, so the trail never shares a
            // Gradient object with this method.
            trailRenderer.colorGradient = g;
        }

        for (int i = 0; i < Images.Count; i++)
        {
            Images[i].color = ProcessColor(Images[i].color, h, s, v, a);
        }
    }

    [ContextMenu("Cache Renderers")]
    public void CacheRenderers()
    {
        // Each call replaces a list's contents with matches from this object and its children.
        // CacheColors has to run again afterwards so the cached lists match the new counts.
        GetComponentsInChildren(CacheIncludeInactive, SpriteRenderers);
        GetComponentsInChildren(CacheIncludeInactive, ParticleSystems);
        GetComponentsInChildren(CacheIncludeInactive, TrailRenderers);
        GetComponentsInChildren(CacheIncludeInactive, Images);
    }
}
