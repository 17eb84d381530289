/*
 * Collects every IBulletAffector on this object and its children, inactive ones included, into
 * BulletAffectorList when Cache is called.
 */
using System.Collections.Generic;

using UnityEngine;

public class BulletAffectorContainer : MonoBehaviour
{
    public List<IBulletAffector> BulletAffectorList = new List<IBulletAffector>();

    public void Cache()
    {
        gameObject.GetComponentsInChildren(true, BulletAffectorList);
    }
}
