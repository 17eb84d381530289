/*
 * Draws a muzzle line from this transform along its right axis, ending at the first 2D raycast hit
 * within CustomDistance on CustomLayerMask. Setup must run first: it caches this transform,
 * collapses both line points to zero and finds the owning entity's weapon system manager, whose
 * WeaponInstanceParent supplies the rotation. When AlwaysShowLine is false, it follows active
 * weapon changes and component weapon state changes, hiding the line while reloading and showing
 * it otherwise. Unsetup removes those listeners. While the line is shown, FixedUpdate and
 * LateUpdate copy the weapon rotation.
 */
using UnityEngine;

public class WeaponSystemManagerMuzzleLine : MonoBehaviour
{
    public LineRenderer Line;
    public bool AlwaysShowLine = true;
    public float CustomDistance = 20.0f;
    private bool _isLineShown = false;

    // Raycast origin
    private Transform _transform;
    public LayerMask CustomLayerMask;

    private Transform _relativeTransform;
    private EntityWeaponSystemManager _weaponSystemManager;
    public void Setup()
    {
        _transform = transform;
        // Point 0 stays at zero; FixedUpdate only moves point 1 along the x axis.
        Line.SetPosition(0, Vector3.zero);
        Line.SetPosition(1, Vector3.zero);

        EntityInterface entityInterface = GetComponentInParent<EntityInterface>();
        if(entityInterface == null)
        {
            Debug.LogError("No entity interface", gameObject);
            // Returning here leaves _isLineShown false, so the line is never drawn.
            return;
        }

        _weaponSystemManager = entityInterface.WeaponSystemManager;
        if(_weaponSystemManager == null)
        {
            Debug.LogError("No weapon system manager", gameObject);
            return;
        }
        
        _relativeTransform = _weaponSystemManager.WeaponInstanceParent;

        if(!AlwaysShowLine)
        {
            _weaponSystemManager.OnActiveWeaponChangedEvent.AddListener(OnActiveWeaponChangedListener);
            BaseWeaponSystem currentWeaponSystem = _weaponSystemManager.ActiveWeaponSystem;
            if(currentWeaponSystem != null && currentWeaponSystem is ComponentWeaponSystem)
            {
                ComponentWeaponSystem componentWeaponSystem = currentWeaponSystem as ComponentWeaponSystem;
                componentWeaponSystem.OnStateChanged.AddListener(WeaponSystemStateChangeListener);
                // Replays the current state, so a weapon that is already reloading hides the
                // line at once and any other state shows it.
                WeaponSystemStateChangeListener(componentWeaponSystem.CurrentSystemState == ComponentWeaponSystem.WeaponSystemState.Reloading ? ComponentWeaponSystem.WeaponSystemState.Clipping : ComponentWeaponSystem.WeaponSystemState.Reloading, componentWeaponSystem.CurrentSystemState);
            }
        }
        else
        {
            // No listeners are added in this mode, and the line stays shown from here on.
            _isLineShown = true;
        }
    }

    private void FixedUpdate()
    {
        if(_isLineShown)
        {
            // Rotation is copied before the raycast so _transform.right points along the weapon.
            SetRotation();

            // Calculate raycast to get distance.
            RaycastHit2D hit = Physics2D.Raycast(_transform.position, _transform.right, CustomDistance, CustomLayerMask);
            // With CustomDistance 20, a hit at 7.5 puts point 1 at (7.5, 0), and no hit puts it at
            // (20, 0).
            if(hit.collider != null)
            {
                Line.SetPosition(1, Vector2.right * hit.distance);
            }
            else
            {
                Line.SetPosition(1, Vector2.right * CustomDistance);
            }
        }
    }

    private void SetRotation()
    {
        _transform.rotation = _relativeTransform.rotation;
    }

    /// <summary>
    /// Reapplies the rotation each frame, so the line follows the weapon between physics steps.
    /// </summary>
    private void LateUpdate()
    {
        if(_isLineShown)
        {
            SetRotation();
        }
    }

    /// <summary>
    /// Moves the state listener from the old weapon to the new one; a weapon that is not a
    /// ComponentWeaponSystem gets no listener, and the line keeps its current visibility.
    /// </summary>
    private void OnActiveWeaponChangedListener(BaseWeaponSystem oldWS, BaseWeaponSystem newWS)
    {
        if(oldWS != null && oldWS is ComponentWeaponSystem)
        {
            ComponentWeaponSystem oldComponentWeaponSystem = oldWS as ComponentWeaponSystem;
            oldComponentWeaponSystem.OnStateChanged.RemoveListener(WeaponSystemStateChangeListener);
        }

        if(newWS != null && newWS is ComponentWeaponSystem)
        {
            ComponentWeaponSystem newComponentWeaponSystem = newWS as ComponentWeaponSystem;
            newComponentWeaponSystem.OnStateChanged.AddListener(WeaponSystemStateChangeListener);
            // Same current-state replay as in Setup, for the newly active weapon.
            WeaponSystemStateChangeListener(newComponentWeaponSystem.CurrentSystemState == ComponentWeaponSystem.WeaponSystemState.Reloading ? ComponentWeaponSystem.WeaponSystemState.Clipping : ComponentWeaponSystem.WeaponSystemState.Reloading, newComponentWeaponSystem.CurrentSystemState);

            
        }
    }

    /// <summary>
    /// arg1 is the previous state and arg2 the new one; both checks run, so a change from Reloading
    /// to Reloading hides the line and then shows it again.
    /// </summary>
    private void WeaponSystemStateChangeListener(ComponentWeaponSystem.WeaponSystemState arg1, ComponentWeaponSystem.WeaponSystemState arg2)
    {
        if(!AlwaysShowLine)
        {
            // If the state changed to reloading.
            if(arg2 == ComponentWeaponSystem.WeaponSystemState.Reloading)
            {
                _isLineShown = false;
                Line.gameObject.SetActive(false);
            }

            // If the state changed from reloading.
            if(arg1 == ComponentWeaponSystem.WeaponSystemState.Reloading)
            {
                // Rotation is set before showing, so the first visible frame already points the
                // right way.
                SetRotation();
                _isLineShown = true;
                Line.gameObject.SetActive(true);
            }
        }
    }

    public void Unsetup()
    {
        if (!AlwaysShowLine)
        {
            _isLineShown = false;
            Line.gameObject.SetActive(false);
            // Only the listener on the currently active weapon is removed here.
            ComponentWeaponSystem activeComponentWeaponSystem = _weaponSystemManager.ActiveWeaponSystem as ComponentWeaponSystem;
            if(activeComponentWeaponSystem != null)
            {
                activeComponentWeaponSystem.OnStateChanged.RemoveListener(WeaponSystemStateChangeListener);
            }
        }

        // Runs in both modes; with AlwaysShowLine this listener was never added.
        _weaponSystemManager.OnActiveWeaponChangedEvent.RemoveListener(OnActiveWeaponChangedListener);
    }
}
