/*
 * Base for UI managers set up from AbstractData; the default exit animation only waits one frame.
 */
using UnityEngine;
using System.Collections;

public abstract class AbstractDataManager : MonoBehaviour
{
    public abstract void Setup(AbstractData data);
    public virtual IEnumerator UnsetupAnimation()
    {
        yield return null; 
    }
}
