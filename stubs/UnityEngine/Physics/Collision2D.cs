// Stand-in for Unity's Collision2D and ContactPoint2D (what OnCollision*2D receives) and the Joint2D/HingeJoint2D components, kept as data.
using System;

namespace UnityEngine
{
    public struct ContactPoint2D
    {
        private Vector2 m_Point, m_Normal;

        internal ContactPoint2D(Vector2 point, Vector2 normal) { m_Point = point; m_Normal = normal; }

        public Vector2 point { get { return m_Point; } }
        /// <summary>The surface normal at the contact, pointing from the incoming collider toward the receiver's.</summary>
        public Vector2 normal { get { return m_Normal; } }
    }

    /// <summary>A collision as seen from one side: collider is the incoming one, otherCollider the receiver's own.</summary>
    public class Collision2D
    {
        internal Collider2D m_Collider, m_OtherCollider;
        internal Rigidbody2D m_Rigidbody;
        internal ContactPoint2D[] m_Contacts;
        internal Vector2 m_RelativeVelocity;

        public Collider2D collider { get { return m_Collider; } }
        public Collider2D otherCollider { get { return m_OtherCollider; } }
        public Rigidbody2D rigidbody { get { return m_Rigidbody; } }
        /// <summary>The incoming object: its rigidbody's object when it has one, else its collider's.</summary>
        public GameObject gameObject { get { return m_Rigidbody != null ? m_Rigidbody.gameObject : m_Collider != null ? m_Collider.gameObject : null; } }
        public Transform transform { get { GameObject g = gameObject; return g != null ? g.transform : null; } }
        public ContactPoint2D[] contacts { get { return m_Contacts; } }
        /// <summary>The receiver's velocity relative to the incoming body.</summary>
        public Vector2 relativeVelocity { get { return m_RelativeVelocity; } }
    }

    [RequireComponent(typeof(Rigidbody2D))]
    public class Joint2D : Behaviour
    {
        private Rigidbody2D _connectedBody;

        public Rigidbody2D connectedBody { get { return _connectedBody; } set { _connectedBody = value; } }
    }

    public sealed class HingeJoint2D : Joint2D { }
}
