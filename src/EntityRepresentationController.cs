/*
 * Owns an entity's visual parts: sprite, trail prefab instance, swappable collider prefab and a
 * set of boost particle systems. Variant setup calls SetSprite, SetTrails and SetCollider, each of
 * which replaces any earlier instance. SetTrailColorToFade and SetBoostState then recolor and
 * toggle the boost particles on later calls. The interface lifecycle hooks other than Cache do
 * nothing.
 */
using UnityEngine;
using System.Collections.Generic;

public class EntityRepresentationController : MonoBehaviour, IInterfaceInitializable {

    [System.Serializable]
    public class ParticleSystemActivationData {
        public ParticleSystem System;
        public Transform SystemTransform;
        
        [HideInInspector]
        public bool IsSystemMainModuleSetup;

        [HideInInspector]
        public ParticleSystem.MainModule SystemMainModule;

        public bool ShouldReplaceMainTexture;
        public bool ShouldRotateBeforeActivation;
        public bool ShouldReplay = true;
        public bool ShouldRecolor = true;
        /// <summary>
        /// Multiplies the alpha of the recolor color; 1 keeps the alpha as given.
        /// </summary>
        public float RecolorAlpha = 1f;
    }

    public Transform RepresentationParent;
    public Transform TrailRendererParent;

    [SerializeField]
    [HideInInspector]
    protected GameObject _trailsInstance;
    public SpriteRenderer Renderer;

    /// <summary>
    /// Holds the last boost state so SetBoostState reacts only to real changes.
    /// </summary>
    private bool _isInBoostState;

    [Header("Boost")]
    [SerializeField]
    protected List<ParticleSystemActivationData> _boostActivePS = new List<ParticleSystemActivationData>();
	
    public Transform OnBoostStartEffect;
    public Transform OnBoostEndEffect;

    [SerializeField]
    [HideInInspector]
    protected GameObject _colliderInstance;

    public GameObject ColliderInstance {
        get { return _colliderInstance; }
    }

    private Transform _myTransform;

    public Collider2D[] MainColliders;

    public TargetInterface OwnerInterface;
    
    public void Cache(TargetInterface ownerInterface) {
        OwnerInterface = ownerInterface;

        _myTransform = transform;

        if (TrailRendererParent == null) {
            // Trails fall back to the representation parent when no separate parent is assigned.
            TrailRendererParent = RepresentationParent;
        }
    }

    public void OnSetup() {

    }

    public void OnStart() {

    }

    public void OnStop() {
        
    }

    public void OnReset() {
        
    }

    //Trigger Variant
    public void SetTrails(GameObject prefab) {
        if (TrailRendererParent == null) {
            TrailRendererParent = RepresentationParent;
        }

        if (prefab != null && TrailRendererParent != null) {
            // Any earlier trail instance is destroyed before the new one is made, so only one
            // trail object exists at a time.
            if (_trailsInstance) {
                Destroy(_trailsInstance);
            }

            _trailsInstance = Instantiate(prefab);

            Transform trailsInstanceTransform = _trailsInstance.transform;

            trailsInstanceTransform.SetParent(TrailRendererParent);
            trailsInstanceTransform.localPosition = Vector3.zero;
            // Zeroing the local position and rotation makes the trail sit exactly on its parent.
            trailsInstanceTransform.localRotation = Quaternion.identity;

            ICustomInitializable[] _trailsInstanceInit = _trailsInstance.GetComponentsInChildren<ICustomInitializable>();

            for (int i = 0; i < _trailsInstanceInit.Length; i++) {
                // Components that need setup are initialized here by hand after they are placed
                // under the parent.
                _trailsInstanceInit[i].Initialize();
            }
        }
    }

    public void SetTrailsObjectActive(bool value) {
        _trailsInstance.SetActive(value);
    }

    public void SetTrailColorToFade(Color color) {
        if (_trailsInstance) {
            Gradient gradient = new Gradient();
            // Both color keys hold the same color while alpha goes from 1 to 0, so each trail
            // keeps one hue and fades out toward its end.
            gradient.SetKeys(new GradientColorKey[] { new GradientColorKey(color, 0f), new GradientColorKey(color, 1f) }, new GradientAlphaKey[] { new GradientAlphaKey(1.0f, 0.0f), new GradientAlphaKey(0.0f, 1.0f) });

            TrailRenderer[] trailRenderers = _trailsInstance.GetComponentsInChildren<TrailRenderer>(true);

            for (int i = 0; i < trailRenderers.Length; i++) {
                trailRenderers[i].colorGradient = gradient;
            }
        }

        for (int i = 0; i < _boostActivePS.Count; i++) {
            if (_boostActivePS[i].ShouldRecolor) {
                Color boostRecolor = color;
                // For example, a color with alpha 0.8 and RecolorAlpha 0.5 gives the particles an
                // alpha of 0.4.
                boostRecolor.a *= _boostActivePS[i].RecolorAlpha;
                _boostActivePS[i].System.SetMainColor(boostRecolor);
            }
        }
    }

    // Set the sprite
    public void SetSprite(Sprite sprite) {
        if (Renderer != null) {
            Renderer.sprite = sprite;
        }

        if(_boostActivePS.Count > 0) {
            for (int i = 0; i < _boostActivePS.Count; i++) {
                if(_boostActivePS[i].ShouldReplaceMainTexture) {
                    ParticleSystem ps = _boostActivePS[i].System;
                    ParticleSystemRenderer psRenderer = ps.GetComponent<ParticleSystemRenderer>();

                    if (psRenderer) {
                        // A property block swaps the texture for this renderer alone, without
                        // changing its shared material.
                        MaterialPropertyBlock tempBlock = new MaterialPropertyBlock();
                        // Boost systems marked for it show the entity's current sprite texture.
                        tempBlock.SetTexture(Shader.PropertyToID("_MainTex"), sprite.texture);
                        psRenderer.SetPropertyBlock(tempBlock);
                    }
                }
            }
        }
    }

    //Trigger Variant
    public void SetCollider(GameObject prefab) {
        //Add a collider
        if (RepresentationParent != null) {
            //Destroy old
            if (_colliderInstance == null && MainColliders.Length > 0) {

                // When there is no instance yet, the first non-trigger main collider's GameObject
                // is taken as the one to replace, so the collider already placed in the scene is
                // removed too. Trigger colliders are kept.
                for (int i = 0; i < MainColliders.Length; i++) {
                    if (MainColliders[i] != null && MainColliders[i].isTrigger == false) {
                        _colliderInstance = MainColliders[i].gameObject;

                        break;
                    }
                }
            }

            if (_colliderInstance) {
                // The old collider is destroyed even when prefab is null, so the entity can be
                // left with no swapped-in collider.
                Destroy(_colliderInstance);
            }

            //Instantiate new
            if (prefab != null) {
                _colliderInstance = Instantiate(prefab);
                _colliderInstance.transform.SetParent(RepresentationParent);
                _colliderInstance.transform.localPosition = Vector3.zero;
                _colliderInstance.transform.localScale = Vector3.one;
                _colliderInstance.transform.localRotation = Quaternion.identity;

                // MainColliders is rebuilt from the new instance, so later lookups see the new
                // colliders and not the destroyed ones.
                MainColliders = _colliderInstance.GetComponentsInChildren<Collider2D>();
            }
        }
        else {
            Debug.LogWarning("Instance has no representation parent!", gameObject);
        }
    }

    public virtual void SetBoostState(bool value) {
        // Repeated calls with the same value do nothing, so effects are not spawned again.
        if (_isInBoostState != value) {
            _isInBoostState = value;

            //Boost Loop PS
            for (int i = 0; i < _boostActivePS.Count; i++) {
                ParticleSystemActivationData psActData = _boostActivePS[i];

                if (value) {
                    if (psActData.ShouldRotateBeforeActivation) {
                        if (psActData.IsSystemMainModuleSetup == false) {
                            psActData.SystemMainModule = psActData.System.main;
                        }

                        // The system's world z rotation is negated and turned into radians for
                        // startRotation. A transform at 90 degrees gives about -1.571.
                        psActData.SystemMainModule.startRotation = -((psActData.SystemTransform.rotation.eulerAngles.z)*Mathf.Deg2Rad);
                    }

                    if (psActData.ShouldReplay) {
                        // Stopping first restarts a system that was still playing, so the burst at
                        // the start of boost plays again.
                        psActData.System.Stop(false);
                        psActData.System.SetEmissionActive(value);
                        psActData.System.Play(false);
                    }
                    else {
                        psActData.System.SetEmissionActive(value);
                    }
                }
                else {
                    // Only emission is turned off, so particles already alive finish their
                    // lifetime.
                    psActData.System.SetEmissionActive(false);
                }
            }

            //Boost Start VFX
            if (_isInBoostState) {
                if(OnBoostStartEffect) {
                    // The one-shot start or end effect is spawned from the pool at the
                    // controller's current position and rotation.
                    Utilities.Pool.Instance.Spawn(OnBoostStartEffect, _myTransform.position, _myTransform.rotation);
                }
            }
            //Boost End VFX
            else {
                if (OnBoostEndEffect) {
                    Utilities.Pool.Instance.Spawn(OnBoostEndEffect, _myTransform.position, _myTransform.rotation);
                }
            }
        }
    }
}
