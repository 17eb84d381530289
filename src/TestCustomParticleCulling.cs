/*
 * Plays or pauses TargetParticleSystem as a bounding sphere at this object enters or leaves the
 * view of CameraManager.Instance.MyCamera, tracked by a Unity CullingGroup. AddGroup runs from
 * Start when AddGroupInStart is set, and the group is disposed in OnDestroy. Position and radius
 * are copied into the sphere only when UpdatePosition or UpdateRadius is called.
 */
using UnityEngine;


public class TestCustomParticleCulling : MonoBehaviour
{
    public ParticleSystem TargetParticleSystem;
    public bool PlayWithChildren;

    private CullingGroup _cullingGroup;
    private Transform _myTransform;

    public bool AddGroupInStart = true;

    public float CullingRadius = 10;
    /// <summary>
    /// Read directly by the CullingGroup, so writes to element 0 take effect without
    /// re-registering.
    /// </summary>
    private BoundingSphere[] _refBoundingSphereArray;

    public bool DebugPlaying = true;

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

    void Start()
    {
        if(AddGroupInStart)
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
            // Play resumes from where Pause stopped; PlayWithChildren decides whether child
            // systems play too.
            TargetParticleSystem.Play(PlayWithChildren);
            DebugPlaying = true;
        }
        else
        {
            TargetParticleSystem.Pause();
            DebugPlaying = false;
        }
    }

    [ContextMenu("Update Position")]
    public void UpdatePosition()
    {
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
    }

    private void OnDrawGizmosSelected()
    {
        Gizmos.color = Color.yellow;
        Gizmos.DrawWireSphere(transform.position, CullingRadius);
    }
}
