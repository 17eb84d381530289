/*
 * Places an off-screen marker on the camera's visible rect, pulled in by BorderOffset and pointed
 * along the line from the camera to Target. It hides while the target is inside the frustum, and
 * destroys its own GameObject once Target is gone.
 */
using UnityEngine;
using System.Collections.Generic;

public class ScreenEdgeIndicator : MonoBehaviour
{
    public Transform Target;

    private Transform _myTransform;
    public GameObject RendererParent;
    public List<Renderer> Renderers = new List<Renderer>();

    public bool RotateTowardsDirection = true;
    public float BorderOffset = 5f;

    void Awake()
    {
        _myTransform = transform;
    }

    public void SetColor(Color color)
    {
        // Sprite renderers take the colour directly; particle renderers get it as the start colour
        // of their ParticleSystem's main module, which affects newly emitted particles. Other
        // renderer types are left as they are.
        for (int i = 0; i < Renderers.Count; i++)
        {
            Renderer r = Renderers[i];

            if(r is SpriteRenderer)
            {
                (r as SpriteRenderer).color = color;
            }
            else if(r is ParticleSystemRenderer)
            {
                ParticleSystemRenderer psr = r as ParticleSystemRenderer;
                ParticleSystem ps = psr.GetComponent<ParticleSystem>();
                ParticleSystem.MainModule mainModule = ps.main;
                mainModule.startColor = color;
            }
        }       
    }

    void Update()
    {
        // Covers a target that is destroyed or never assigned; the indicator removes itself
        // instead of pointing at nothing.
        if (Target == null)
        {
            Debug.LogWarning("Indicator has no target, will destroy itself!", this);
            Destroy(gameObject);
        }
        else
        {
            Rect rect = CameraManager.Instance.Frustrum;

            //update edge position
            if (rect.Contains(Target.position))
            {
                RendererParent.SetActive(false);
            }
            else
            {
                Vector3 position = CameraManager.Instance.TranslationTransform.position;
                // The ray starts at the camera's translation transform and points at the target,
                // so the marker sits where that line leaves the inset rect.
                Ray2D ray = new Ray2D(position, Target.position - position);

                // The rect shrinks by BorderOffset on every side, e.g. a 40 by 20 frustum with
                // offset 5 gives a 30 by 10 rect starting 5 units in from each edge.
                Vector2 finalSize = rect.size - (Vector2.one * 2 * BorderOffset);

                Rect smallerRect = new Rect(
                    new Vector2(rect.xMin + BorderOffset, rect.yMin + BorderOffset),
                    finalSize);

                _myTransform.position = GeometryUtilities.Intersect(smallerRect, ray);

                if (RotateTowardsDirection)
                {
                    // The marker's z rotation follows the ray direction, so it points toward the
                    // off-screen target.
                    float angle = ray.direction.ToAngleDegrees();
                    _myTransform.rotation = Quaternion.Euler(0f, 0f, angle);
                }

                RendererParent.SetActive(true);
            }
        }
    }
}
