/*
 * Sets a pooled particle system's emission rate from its size: ParticlesPerCubeUnit times the box
 * shape's volume and the transform's lossy scale, written to rateOverTime's constant or curve
 * multiplier. The PoolSpawnedMonoBehaviour hooks decide when this runs. It runs on first enable,
 * on each enable if enabled (optionally only when the lossy scale changed), one frame after a
 * spawn enable through a coroutine that disabling cancels, and in the editor on validation. Each
 * enable also drives prewarm, unless the asset already had prewarm on.
 */
using System.Collections;
using UnityEngine;

[RequireComponent(typeof(ParticleSystem))]
public class ParticleSystemEmissionByShape : PoolSpawnedMonoBehaviour {
    private ParticleSystem _ps;
    private Transform _myTransform;
    
    public bool RecalculateOnValidate;

    public bool RecalculateOnEnable;

    [Header("Recalculate Time")]
    public bool RecalculateOnFirstEnable = true;
    public bool RecalculateAfterFirstEnable = true;
    public bool RecalculateOnlyIfLossyScaleDifferent = true;

    [Header("Recalculate Properties")]
    public float ParticlesPerCubeUnit = 1f;
    public bool UseBoxSize = true;
    public bool UseTransformScale = true;
    public bool UseTransformScaleZ = true;

    private Vector3 _lastLossyScale;

    [Header("Particle System Rate")]
    public bool UseCurveMultiplier;

    public ParticleSystem PS {
        get {
            if (_ps == null) {
                _ps = GetComponent<ParticleSystem>();
            }
            
            return _ps;
        }
    }

  
    public Transform MyTransform {
        get {
            if (_myTransform == null) {
                _myTransform = transform;
            }

            return _myTransform;
        }
    }

    public void RecalculateEmission() {
        var particleShape = PS.shape;

        float factor = 1f;
        
        // Only positive dimensions multiply in, so a zero axis is skipped instead of zeroing the
        // rate. For example, box (2, 1, 0) with lossy scale (2, 2, 1) gives a factor of 8, and 1.5
        // per unit gives 12.
        if (UseBoxSize && particleShape.shapeType == ParticleSystemShapeType.Box) {
            var boxSize = particleShape.box;
            if (boxSize.x > 0f) factor = boxSize.x;
            if (boxSize.y > 0f) factor *= boxSize.y;
            if (boxSize.z > 0f) factor *= boxSize.z;
        }
        
        if (UseTransformScale) {
            var scale = MyTransform.lossyScale;
            if (scale.x > 0f) factor *= scale.x;
            if (scale.y > 0f) factor *= scale.y;
            if (UseTransformScaleZ && scale.z > 0f) factor *= scale.z;
        }

        float emission = ParticlesPerCubeUnit * factor;
        
        var particleEmission = PS.emission;
        if (UseCurveMultiplier) {
            // rateOverTime is a struct, so it is copied, changed and assigned back. The comparison
            // skips the write when the value is already the same.
            if (particleEmission.rateOverTime.curveMultiplier != emission) {
                var emissionRate = particleEmission.rateOverTime;
                emissionRate.curveMultiplier = emission;
                particleEmission.rateOverTime = emissionRate;
            }
        } else {
            if (particleEmission.rateOverTime.constant != emission) {
                particleEmission.rateOverTime = emission;
            }
        }
    }

    protected override void OnFirstEnable() {
        base.OnFirstEnable();

        if (RecalculateOnFirstEnable) {
            RecalculateEmission();
        }

        // Records whether the asset had prewarm on, so that OnEachEnable only drives prewarm for
        // systems that did not.
        _isPrewarmedByDefault = PS.main.prewarm;
    }

    protected override void OnEachEnable() {
        if (RecalculateOnEnable) {
            var currentScale = MyTransform.lossyScale;
            if (RecalculateOnlyIfLossyScaleDifferent) {
                if (currentScale != _lastLossyScale) {
                    _lastLossyScale = currentScale;
                    RecalculateEmission();
                }
            }else {
                RecalculateEmission();
            }
        }

        // Prewarm is turned on only when _isSpawnEnable is false.
        if (!_isPrewarmedByDefault) {
            var sourceMain = PS.main;
            sourceMain.prewarm = !_isSpawnEnable;
        }
    }

    protected override void OnSpawnEnable() {
        base.OnSpawnEnable();
        
        // Taking the spawn-time scale as the baseline means the scale check in OnEachEnable
        // recalculates only when the scale later differs from it.
        _lastLossyScale = MyTransform.lossyScale;

        if (RecalculateAfterFirstEnable) {
            DelayedRecalculateEmission = StartCoroutine(DelayedRecalculateEmissionCoroutine());
        }
    }

    private Coroutine DelayedRecalculateEmission;
    private bool _isPrewarmedByDefault;

    private IEnumerator DelayedRecalculateEmissionCoroutine() {
        // yield return null resumes on the next frame, so RecalculateEmission reads the scale and
        // shape as they are at that point.
        yield return null;
        RecalculateEmission();
    }

    protected override void OnEachDisable() {
        base.OnEachDisable();
        
        // Stopping the pending coroutine keeps a disabled object from recalculating one frame
        // later.
        if (DelayedRecalculateEmission != null) {
            StopCoroutine(DelayedRecalculateEmission);
            DelayedRecalculateEmission = null;
        }
    }
    
    void OnValidate() {
        if (RecalculateOnValidate) {
            RecalculateEmission();
        }
    }
}
