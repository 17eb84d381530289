/*
 * On setup, makes the child collider a trigger if it overlaps any solid collider on the asteroid
 * layers. As soon as an asteroid-layer collider leaves that trigger, the collider turns solid
 * again. The other initializable callbacks do nothing.
 */
using UnityEngine;

public class CamouflageColliderActivator : MonoBehaviour, IInterfaceInitializable
{
    public LayerMask AsteroidLayerMask;
    private Collider2D _collider2D;


    public void Cache(TargetInterface ownerInterface)
    {
        
    }

    public void OnSetup()
    {
        _collider2D = GetComponentInChildren<Collider2D>(true);

        if (_collider2D != null)
        {
            Bounds bounds = _collider2D.bounds;
            Vector3 position = _collider2D.transform.position;
            float rotation = _collider2D.transform.rotation.eulerAngles.z;
            // Trigger colliders are left out of the overlap query, so only solid asteroid
            // colliders count. The global setting is restored right after the query.
            bool temp = Physics2D.queriesHitTriggers;
            Physics2D.queriesHitTriggers = false;
            if (Physics2D.OverlapBox(position, bounds.size, rotation , AsteroidLayerMask))
            { 
                _collider2D.isTrigger = true;
            }
            Physics2D.queriesHitTriggers = temp;
        }
        else
        {
            Debug.LogError("Collider is null!");
        }
    }

    public void OnStart()
    {
        
    }

    public void OnStop()
    {
        
    }

    public void OnReset()
    {
        
    }

    private void OnTriggerExit2D(Collider2D other)
    {
        if (AsteroidLayerMask.Contains(other.gameObject.layer))
        {
            // Any asteroid leaving turns the collider solid, even if others still overlap it.
            _collider2D.isTrigger = false;
        }
    }
}
