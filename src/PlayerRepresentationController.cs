/*
 * Adds player-specific visuals to the entity representation: colour tinting, a replaceable engine
 * idle effect, a hidden-state sprite swap and pooled travel effects tinted by player number.
 * SpawnPrefabUnderMeWithColor casts its owner to PlayerInterface, so it needs a player owner.
 */
using System.Collections.Generic;
using UnityEngine;

public class PlayerRepresentationController : EntityRepresentationController {
    public List<ColorShiftControl> ColorShiftControlList = new List<ColorShiftControl>();
    public bool DeactivateTrailsWhileBoosting;

    public Transform EngineIdleEffectParent;

    GameObject _engineIdleEffectInstance;

    public SpriteRenderer HiddenRenderer;

    public bool ShouldSetEngineIdleEffect;

    public SpriteRenderer ShieldRenderer;

    public void SetColorShiftControls( Color color ) {
        for ( int i = 0; i < ColorShiftControlList.Count; i++ ) {
            ColorShiftControlList[i].SetColor( color );
        }
    }

    /// <summary>
    /// Keeps the shield renderer's current alpha and takes only the RGB of the given colour.
    /// </summary>
    public void SetShieldColor( Color color ) {
        if ( ShieldRenderer != null ) {
            float a = ShieldRenderer.color.a;
            color.a = a;
            ShieldRenderer.color = color;
        }
    }

    public void SetHiddenColor( Color color ) {
        HiddenRenderer.color = color;
    }
    /// <summary>
    /// Destroys any previous instance first, so at most one idle effect sits under the parent. The
    /// prefab needs a PlayerEngineController in its children, and nothing happens without a parent.
    /// </summary>
    public void SetEngineIdleEffect( GameObject prefab ) {
        if ( EngineIdleEffectParent != null ) {
            if ( _engineIdleEffectInstance ) {
                Destroy( _engineIdleEffectInstance );
            }
            _engineIdleEffectInstance = Instantiate( prefab );
            _engineIdleEffectInstance.transform.SetParent( EngineIdleEffectParent );
            _engineIdleEffectInstance.transform.localPosition = Vector3.zero;
            _engineIdleEffectInstance.GetComponentInChildren<PlayerEngineController>().Setup();
        }
    }

    public void SetEngineIdleEffectColor( Color color ) {
        if ( _engineIdleEffectInstance ) {
            _engineIdleEffectInstance.GetComponentInChildren<PlayerEngineController>().SetColor( color );
        }
    }

    /// <summary>
    /// Shows exactly one of the two renderers: the hidden sprite while hidden, the normal one
    /// otherwise.
    /// </summary>
    public void SetHiddenState( bool value ) {
        HiddenRenderer.enabled = value;
        Renderer.enabled = !value;
    }

    /// <summary>
    /// With DeactivateTrailsWhileBoosting set, trails are off for the length of a boost and back on
    /// when it ends.
    /// </summary>
    public override void SetBoostState( bool value ) {
        base.SetBoostState( value );
        if ( DeactivateTrailsWhileBoosting ) {
            _trailsInstance.SetActive( !value );
        }
    }

    public void SpawnPreTravelPrefab() {
        SpawnPrefabUnderMeWithColor( ShipDataManager.Instance.PlayerPreTravelVFXPrefab );
    }


    public void SpawnPostTravelPrefab() {
        SpawnPrefabUnderMeWithColor( ShipDataManager.Instance.PlayerPostTravelVFXPrefab );
    }

    /// <summary>
    /// Spawns from the pool, parented to the owner's transform. If the spawned object has a
    /// ColorShiftControl, it is tinted with the trail colour at the player's PlayerID index.
    /// </summary>
    public void SpawnPrefabUnderMeWithColor( GameObject prefab ) {
        var ot = OwnerInterface.ObjectTransform;
        var player = ( PlayerInterface )OwnerInterface;
        Transform particles = Utilities.Pool.Instance.Spawn( prefab.transform, ot.position, Quaternion.identity, ot );
        var control = particles.GetComponent<ColorShiftControl>();
        if ( control != null ) {
            control.SetColor( ShipDataManager.Instance.ShipTrailColors[player.PlayerID] );
        }
    }
}
