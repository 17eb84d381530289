/*
 * Watches one bounding sphere at this object through a Unity CullingGroup on
 * CameraManager.Instance.MyCamera. It fires OnCullVisible or OnCullInvisible when the group
 * reports a visibility change. AddGroup builds the group, called from Start when AddGroupInStart
 * is set, and RemoveGroup disposes it, as OnDestroy does. The sphere does not follow the
 * transform; UpdatePosition and UpdateRadius copy the current values into it on request.
 */
using UnityEngine;
using UnityEngine.Events;

public class TestCustomCullingTrigger : MonoBehaviour
{
    private CullingGroup _cullingGroup;
    private Transform _myTransform;

    public bool AddGroupInStart = true;

    public float CullingRadius = 10;
    /// <summary>
    /// The CullingGroup reads this array directly, so editing element 0 changes the tracked sphere
    /// without calling SetBoundingSpheres again.
    /// </summary>
    private BoundingSphere[] _refBoundingSphereArray;

    /// <summary>
    /// Mirrors the last reported visibility.
    /// </summary>
    public bool DebugPlaying = true;

    public UnityEvent OnCullVisible = new UnityEvent();
    public UnityEvent OnCullInvisible = new UnityEvent();

    private Transform MyTransform
    {
        get
        {
            if (_myTransform == null)
            {
                _myTransform = this.transform;
            }
            return _myTransform;
        }
    }

    private void Start()
    {
        if (AddGroupInStart)
        {
            AddGroup();
        }
    }

    public void AddGroup()
    {
        _cullingGroup = new CullingGroup();
        
        _cullingGroup.targetCamera = CameraManager.Instance.MyCamera;

        _refBoundingSphereArray = new[] { new BoundingSphere(MyTransform.position, CullingRadius) };
        _cullingGroup.SetBoundingSpheres(_refBoundingSphereArray);
        // Only the first sphere in the array is tracked.
        _cullingGroup.SetBoundingSphereCount(1);
        _cullingGroup.onStateChanged += OnStateChanged;
    }

    public void RemoveGroup()
    {
        if(_cullingGroup != null)
        {
            _cullingGroup.Dispose();
            _cullingGroup = null;
        }
    }

    void OnStateChanged(CullingGroupEvent sphere)
    {
        if (sphere.isVisible)
        {
            DebugPlaying = true;
            OnCullVisible.Invoke();
        }
        else
        {
            DebugPlaying = false;
            OnCullInvisible.Invoke();
        }
    }

    [ContextMenu("Update Position")]
    public void UpdatePosition()
    {
        // Does nothing before AddGroup has created the array.
        if (_refBoundingSphereArray != null)
        {
            _refBoundingSphereArray[0].position = MyTransform.position;
        }
    }

    [ContextMenu("Update Radius")]
    public void UpdateRadius()
    {
        if (_refBoundingSphereArray != null)
        {
            _refBoundingSphereArray[0].radius = CullingRadius;
        }
    }

    void OnDestroy()
    {
        RemoveGroup();
        OnCullVisible.RemoveAllListeners();
        OnCullInvisible.RemoveAllListeners();
    }

    private void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.yellow;
        Gizmos.DrawWireSphere(transform.position, CullingRadius);
    }
}
