/*
 * Draws one short-lived jagged bolt on a LineRenderer between two points and animates it until it
 * is despawned. Generate prepares the material once per enable, resets alpha and texture pan,
 * builds randomly offset points and can emit one particle per point. Update then advances time
 * toward BoltDuration, driving the alpha fade and pan, and despawns the object when time runs out.
 * Tint and pan are written to the line's material, so whether they affect only this bolt depends
 * on CreateMaterialInstance.
 */
using System;

using UnityEngine;
using UnityEngine.Events;

using Utilities;

[RequireComponent(typeof(LineRenderer))]
public class LightningLineRenderer : MonoBehaviour
{
    [Header("Material")]
    public Material Material;
    /// <summary>
    /// This is the material that tint, alpha and pan write to. When CreateMaterialInstance is off
    /// it is the same object as Material, so changes show on everything sharing that asset.
    /// </summary>
    public Material MaterialInstance;

    [Header("Pan Update")]
    public bool UsePanUpdate;

    [Header("Amplitude")]
    public bool IsUsingAnimationCurves;
    public AnimationCurve MinOffset;
    public AnimationCurve MaxOffset;
    public bool AccumulateAmplitude;

    [Header("Particle System")]
    public bool UseParticleSystem;
    public ParticleSystem ParticleSystem;
    public bool UseLineRendererWidthCurve;

    private Transform _myTransform;
    private LineRenderer _myLineRenderer;
    private Vector3[] _positions;

    private int _colorPropertyID;
    private bool _isMaterialSetup;

    #region Editor Generation Info

    [Header("Generation - Point Count")]
    public int PointCount = 10;
    public bool ShouldGeneratePointCountByDistance = true;
    public float UnityDistancePerPoint = 0.5f;
    public int MinPointCount = 2;
    public int MaxPointCount = 100;

    public bool CreateMaterialInstance = true;

    #endregion

    [Header("READ-ONLY")]
    public bool IsUpdating;

    [Header("Duration")]
    public float BoltDuration = 0.5f;
    private float _currentTime;

    #region Alpha Update

    [Header("Alpha Update")]
    public bool UseAlphaUpdate = true;

    public float AlphaScale = 0.5f;
    public AnimationCurve AlphaFadeCurve = AnimationCurve.Linear(0, 1, 1, 0);

    #endregion

    #region Pan Update

    public Vector2 StartEndPan = new Vector2(1, -1);

    #endregion

    #region Amplitude

    public Vector2 MinMaxAmplitude = new Vector2(3f, 4f);
    public SignMode SignMode = SignMode.AllowRandom;

    #endregion

    public float ParticleSizeScale = 1f;

    public SafeEvent<LightningLineRenderer> OnFadeCompleted = new SafeEvent<LightningLineRenderer>();

    public Transform MyTransform
    {
        get
        {
            if (_myTransform == null)
            {
                _myTransform = transform;
            }

            return _myTransform;
        }
    }

    public LineRenderer MyLineRenderer
    {
        get
        {
            if (_myLineRenderer == null)
            {
                _myLineRenderer = GetComponent<LineRenderer>();
            }

            return _myLineRenderer;
        }
    }

    public void ForceSetupMaterial()
    {
        if (_isMaterialSetup)
        {
            return;
        }

        _isMaterialSetup = true;
        SetupMaterial();
    }

    private void SetupMaterial()
    {
        // The property id is read before any branch because SetColor, SetAlpha and UpdateAlpha all
        // use it; an existing instance is kept, so re-running setup after a re-enable creates no
        // new copy.
        _colorPropertyID = Shader.PropertyToID("_TintColor");

        if (CreateMaterialInstance)
        {
            if (MaterialInstance == null)
            {
                MaterialInstance = new Material(Material);
                MyLineRenderer.sharedMaterial = MaterialInstance;
            }
        }
        else
        {
            MaterialInstance = Material;
            MyLineRenderer.sharedMaterial = MaterialInstance;
        }
    }

    public void Generate(Vector3 start, Vector3 end, bool isWorldSpace = true)
    {
        ForceSetupMaterial();

        //Initialize
        if (UseAlphaUpdate)
        {
            // Starting alpha is AlphaFadeCurve(0) * AlphaScale, 0.5 with the defaults, and the
            // else branch gives AlphaScale itself. Either way only alpha is replaced, so an RGB
            // tint set just before this call is kept.
            UpdateAlpha(0f);
        }
        else
        {
            SetAlpha(1f);
        }

        if (UsePanUpdate)
        {
            // UpdatePan(0) starts at StartEndPan.x (1 by default), while SetPan(0) leaves the
            // texture unshifted.
            UpdatePan(0f);
        }
        else
        {
            SetPan(0f);
        }

        if (UseParticleSystem && ParticleSystem != null)
        {
            var main = ParticleSystem.main;

            if (isWorldSpace)
            {
                main.simulationSpace = ParticleSystemSimulationSpace.World;
            }
            else
            {
                main.simulationSpace = ParticleSystemSimulationSpace.Local;
            }

            // Clear removes particles left from the bolt's previous use before new ones are
            // emitted.
            ParticleSystem.Clear();
        }

        MyLineRenderer.useWorldSpace = isWorldSpace;
        // In local space, points become offsets from this transform's position only; its rotation
        // and scale are not taken out here.
        if (!isWorldSpace)
        {
            Vector3 pos = MyTransform.position;
            start -= pos;
            end -= pos;
        }

        Vector3 value = end - start;
        var distance = value.magnitude;
        value.Normalize();

        // This is the bolt direction rotated 90 degrees in the XY plane and pushes points
        // sideways; a zero-length bolt normalizes to a zero direction, so points get no offset.
        Vector3 normal = new Vector3(-value.y, value.x, 0f);
        var numberOfPoints = CalculatePointCount(distance);

        MyLineRenderer.numPositions = numberOfPoints;
        if (_positions == null)
        {
            _positions = new Vector3[numberOfPoints];
        }
        else if (_positions.Length != numberOfPoints)
        {
            Array.Resize(ref _positions, numberOfPoints);
        }

        // At least two points are needed, since the count minus one divides here and in t. E.g.
        // distance 3.2 at 0.5 per point gives 7 points and sections of about 0.533.
        float sectionDistance = distance / (numberOfPoints - 1);
        // The initial sign is random. It flips at each point under ForceAlternate, is
        // re-randomized per point under AllowRandom, and otherwise stays fixed for the whole bolt.
        float offsetSign = (UnityEngine.Random.value < 0.5f) ? -1 : 1;
        float offset = 0f;
        for (int i = 0; i < numberOfPoints; i++)
        {
            //First point is always the start

            if (i == 0)
            {
                _positions[0] = start;
            }
            //Laser lines can stop early
            else if (!AccumulateAmplitude && i == numberOfPoints - 1)
            {
                // With accumulation on, the final point is offset like the others, so the bolt
                // need not end exactly at end.
                _positions[i] = end;
            }
            else
            {
                var t = (float)i / (numberOfPoints - 1);
                var a = sectionDistance * i;
                var b = sectionDistance * (i - 1);
                // Each inner point lands at a random distance between the previous section mark
                // and its own; e.g. point 3 of the example above lies between about 1.07 and 1.6
                // along the line.
                var distanceTo = UnityEngine.Random.Range(a, b);
                var amplitude = UnityEngine.Random.Range(MinMaxAmplitude.x, MinMaxAmplitude.y) * offsetSign;
                if (SignMode == SignMode.ForceAlternate)
                {
                    offsetSign = -offsetSign;
                }
                else if (SignMode == SignMode.AllowRandom)
                {
                    amplitude *= (UnityEngine.Random.value < 0.5f) ? -1 : 1;
                }

                if (IsUsingAnimationCurves)
                {
                    amplitude *= UnityEngine.Random.Range(MinOffset.Evaluate(t), MaxOffset.Evaluate(t));
                }

                if (AccumulateAmplitude)
                {
                    // Accumulated offsets sum like a random walk, e.g. amplitudes 3, -4 and 3.5
                    // give offsets 3, -1 and 2.5; otherwise each point's offset is independent.
                    offset += amplitude;
                }
                else
                {
                    offset = amplitude;
                }
                
                _positions[i] = start + (value * distanceTo) + (normal * offset);
            }

        }

        MyLineRenderer.SetPositions(_positions);

        // Particles are emitted only when the texture is not panning. Each point gets one
        // stationary particle that lasts the bolt's duration, is colored with the current tint and
        // is sized by ParticleSizeScale times the line's width curve at that point.
        if (UseParticleSystem && ParticleSystem != null && !UsePanUpdate)
        {
            var ps = ParticleSystem;
            var emission = ps.emission;
            emission.enabled = true;

            var particleInitialInfo = new ParticleSystem.EmitParams();
            particleInitialInfo.velocity = Vector3.zero;
            particleInitialInfo.startLifetime = BoltDuration;
            particleInitialInfo.startColor = MaterialInstance.GetColor(_colorPropertyID);

            AnimationCurve widthCurve = null;
            if (UseLineRendererWidthCurve)
            {
                widthCurve = this.MyLineRenderer.widthCurve;
            }

            for (int i = 0; i < numberOfPoints; i++)
            {
                var t = (float)i / (numberOfPoints - 1);
                float particleSize = ParticleSizeScale;
                if (UseLineRendererWidthCurve)
                {
                    particleSize *= widthCurve.Evaluate(t);
                }
                particleInitialInfo.startSize = particleSize;

                particleInitialInfo.position = _positions[i];
                ParticleSystem.Emit(particleInitialInfo, 1);
            }
        }

        IsUpdating = true;
        _currentTime = 0f;
    }

    private int CalculatePointCount(float distance)
    {
        int pointCount = PointCount;
        //If we should specify point count by distance
        if (ShouldGeneratePointCountByDistance)
        {
            // A non-positive spacing is overwritten with 1 on the component itself, so the warning
            // appears once.
            if (UnityDistancePerPoint <= 0)
            {
                UnityDistancePerPoint = 1f;
                Debug.LogWarning("UnityDistancePerPoint was <= 0, setting to 1");
            }
            // The count is the ceiling of distance over spacing, then clamped: 3.2 units at 0.5
            // gives 7, and a 0.1-unit bolt still gets MinPointCount.
            pointCount = Mathf.Clamp(Mathf.CeilToInt(distance / UnityDistancePerPoint), MinPointCount, MaxPointCount);
        }

        return pointCount;
    }

    private void Update()
    {
        // The fade is frozen while timeScale is 0. E.g. BoltDuration 0.5 with 0.2 seconds elapsed
        // gives t of 0.4, and with the default curve and AlphaScale that gives alpha 0.6 * 0.5 =
        // 0.3.
        if (Time.timeScale > 0 && IsUpdating && _currentTime < BoltDuration)
        {
            _currentTime += Time.deltaTime;

            if (_currentTime > BoltDuration)
            {
                IsUpdating = false;
                _currentTime = BoltDuration;
            }

            float t = _currentTime / BoltDuration;

            if (UseAlphaUpdate)
            {
                UpdateAlpha(t);
            }

            if (UsePanUpdate)
            {
                UpdatePan(t);
            }
            
            if(!IsUpdating)
            {
                // The final frame applies t of exactly 1 before the bolt is despawned.
                Pool.Instance.Despawn(MyTransform, true);
            }
        }
    }

    public void SetColor(Color c)
    {
        //To avoid duplicate materials, make sure you call ForceSetupMaterial BEFORE calling this
        MyLineRenderer.sharedMaterial.SetColor(_colorPropertyID, c);
    }

    #region Alpha Change

    private void SetAlpha(float t)
    {
        // Unlike UpdateAlpha, alpha here is t scaled directly by AlphaScale, with no curve.
        var color = MyLineRenderer.sharedMaterial.GetColor(_colorPropertyID);
        color.a = (t * AlphaScale);
        MyLineRenderer.sharedMaterial.SetColor(_colorPropertyID, color);
    }

    private void UpdateAlpha(float t)
    {
        var color = MyLineRenderer.sharedMaterial.GetColor(_colorPropertyID);
        color.a = AlphaFadeCurve.Evaluate(t) * AlphaScale;
        MyLineRenderer.sharedMaterial.SetColor(_colorPropertyID, color);
    }
    #endregion

    #region Pan Change

    private void SetPan(float t)
    {
        MaterialInstance.mainTextureOffset = new Vector2(t, 0);
    }

    private void UpdatePan(float t)
    {
        // Slides the texture horizontally from StartEndPan.x to StartEndPan.y over the bolt's
        // life, e.g. from 1 to -1 with the defaults, passing 0 at t of 0.5.
        MaterialInstance.mainTextureOffset = new Vector2(Mathf.Lerp(StartEndPan.x, StartEndPan.y, t), 0);
    }

    #endregion

    #region Unity Callbacks

    private void OnEnable()
    {
        // Cleared on each enable, so the next Generate or ForceSetupMaterial after a re-enable
        // runs SetupMaterial again.
        _isMaterialSetup = false;
    }

    /// <summary>
    /// Only the material this object owns is destroyed; when CreateMaterialInstance is off the
    /// shared asset is left alone.
    /// </summary>
    private void OnDestroy()
    {
        if (MaterialInstance != null && MaterialInstance != Material)
        {
            Destroy(MaterialInstance);
            MaterialInstance = null;
        }
    }

    #endregion

}
