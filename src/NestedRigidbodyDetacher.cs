/*
 * On enable, moves this object out of its parent hierarchy while keeping it tied to a rigidbody.
 * It either points a child HingeJoint2D at that body or moves a child rigidbody each physics step
 * to a fixed offset that turns with the body.
 */
using UnityEngine;

public class NestedRigidbodyDetacher : MonoBehaviour
{
    public enum RigidbodyConnectionMode
    {
        PositionUpdater,
        HingeJoint
    }

    public Transform ReparentTo;
    public Rigidbody2D ConnectToBody;
    public RigidbodyConnectionMode Mode;

    HingeJoint2D _hingeJoint;
    Rigidbody2D _myRigidbody;
    Transform _parentTransform;
    Vector3 _offset;
    float _offsetRotation;

    void OnDrawGizmosSelected()
    {
        if (ConnectToBody != null)
        {
            Gizmos.DrawLine(ConnectToBody.position, ConnectToBody.position + (Vector2)(Quaternion.Euler(0, 0, ConnectToBody.rotation + _offsetRotation) * _offset));
        }
    }
    void OnEnable()
    {

        // The search starts at the parent, so this object's own rigidbody is never picked.
        if (ConnectToBody == null && transform.parent != null)
            ConnectToBody = transform.parent.GetComponentInParent<Rigidbody2D>();

        if (Mode == RigidbodyConnectionMode.HingeJoint)
        {
            _hingeJoint = GetComponentInChildren<HingeJoint2D>();
            _hingeJoint.connectedBody = ConnectToBody;
        }
        else if (Mode == RigidbodyConnectionMode.PositionUpdater)
        {
            _parentTransform = transform.parent;
            _myRigidbody = GetComponentInChildren<Rigidbody2D>();
            // The offset and the parent angle are captured before the SetParent call below, while
            // the object is still nested.
            _offset = transform.position - (Vector3)ConnectToBody.position;
            _offsetRotation = -_parentTransform.rotation.eulerAngles.z;
        }
        transform.SetParent(ReparentTo);
    }

    void FixedUpdate()
    {
        if (Mode == RigidbodyConnectionMode.PositionUpdater)
        {
            // The offset is rotated by the body's angle plus the negated starting parent angle; a
            // body at 30° with a starting parent at 30° gives no extra rotation.
            _myRigidbody.MovePosition(ConnectToBody.position + (Vector2)(Quaternion.Euler(0, 0, ConnectToBody.rotation + _offsetRotation) * _offset));
        }
    }
}
