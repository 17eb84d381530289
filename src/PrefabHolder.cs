/*
 * Turns a prefab reference and this object's position, rotation and local scale into spawn data,
 * optionally passing its parent along.
 */
using UnityEngine;

public class PrefabHolder : MonoBehaviour
{
    protected Transform _myTransform;
    public Transform MyTransform
    {
        get
        {
            if( _myTransform == null)
                _myTransform = transform;
            return _myTransform;
        }
    }

    public GameObject Prefab;
    
    public PoolSpawnObjectData CreateSpawnObjectData( bool setCustomParentToMyParent)
    {
        // The parent is passed only when the flag is set, and null otherwise.
        PoolSpawnObjectData result = new PoolSpawnObjectData(
            Prefab, MyTransform.position, MyTransform.rotation, MyTransform.localScale, setCustomParentToMyParent, setCustomParentToMyParent ? MyTransform.parent : null);
        return result;
    }
}
