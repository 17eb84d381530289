// Stand-in for Unity's Rigidbody2D: velocity, forces, gravity and drag integrated each fixed step, MovePosition/MoveRotation, constraints.
using System;

namespace UnityEngine
{
    public enum ForceMode2D { Force = 0, Impulse = 1 }
    public enum RigidbodyType2D { Dynamic = 0, Kinematic = 1, Static = 2 }

    [Flags]
    public enum RigidbodyConstraints2D
    {
        None = 0,
        FreezePositionX = 1,
        FreezePositionY = 2,
        FreezePosition = 3,
        FreezeRotation = 4,
        FreezeAll = 7
    }

    public sealed class Rigidbody2D : Component
    {
        private float _mass = 1f;
        public float drag;
        public float angularDrag = 0.05f;
        public float gravityScale = 1f;
        public RigidbodyType2D bodyType = RigidbodyType2D.Dynamic;
        public RigidbodyConstraints2D constraints;
        public bool simulated = true;
        public bool useAutoMass;
        public Vector2 centerOfMass;

        [NonSerialized] private Vector2 _velocity;
        [NonSerialized] private float _angularVelocity;
        [NonSerialized] private Vector2 _force;
        [NonSerialized] private Vector2? _movePosition;
        [NonSerialized] private float? _moveRotation;
        [NonSerialized] internal int _worldIndex = -1;

        /// <summary>The set mass, or with useAutoMass the attached colliders' density times area.</summary>
        public float mass
        {
            get { return useAutoMass ? PhysicsWorld.AutoMass(this) : _mass; }
            set { if (!useAutoMass) _mass = Math.Max(value, 0.0001f); }
        }

        public Vector2 velocity
        {
            get { return bodyType == RigidbodyType2D.Static ? Vector2.zero : _velocity; }
            set { if (bodyType != RigidbodyType2D.Static) _velocity = value; }
        }

        /// <summary>Degrees per second.</summary>
        public float angularVelocity
        {
            get { return bodyType == RigidbodyType2D.Static ? 0f : _angularVelocity; }
            set { if (bodyType != RigidbodyType2D.Static) _angularVelocity = value; }
        }

        /// <summary>The transform's world position; setting it moves the body at once and drops a pending MovePosition.</summary>
        public Vector2 position
        {
            get { return transform.position; }
            set { SetPosition(value); _movePosition = null; }
        }

        /// <summary>The transform's z angle in degrees; setting it turns the body at once and drops a pending MoveRotation.</summary>
        public float rotation
        {
            get { return transform.eulerAngles.z; }
            set { SetRotation(value); _moveRotation = null; }
        }

        public void MovePosition(Vector2 position) { _movePosition = position; }
        public void MoveRotation(float angle) { _moveRotation = angle; }

        public void AddForce(Vector2 force, ForceMode2D mode = ForceMode2D.Force)
        {
            if (bodyType != RigidbodyType2D.Dynamic) return;
            if (mode == ForceMode2D.Impulse) _velocity += force / mass;
            else _force += force;
        }

        private void SetPosition(Vector2 p)
        {
            Transform t = transform;
            t.position = new Vector3(p.x, p.y, t.position.z);
        }

        private void SetRotation(float angle)
        {
            Transform t = transform;
            float delta = Mathf.DeltaAngle(t.eulerAngles.z, angle);
            if (delta != 0f) t.rotation = Quaternion.AngleAxis(delta, Vector3.forward) * t.rotation;
        }

        /// <summary>One fixed step: forces, gravity and drag into the velocity (dynamic bodies), then the move.</summary>
        internal void Integrate(float dt)
        {
            if (!simulated || bodyType == RigidbodyType2D.Static)
            {
                _force = Vector2.zero; _movePosition = null; _moveRotation = null;
                return;
            }
            if (bodyType == RigidbodyType2D.Dynamic)
            {
                _velocity += (Physics2D.gravity * gravityScale + _force / mass) * dt;
                _velocity *= 1f / (1f + drag * dt);
                _angularVelocity *= 1f / (1f + angularDrag * dt);
            }
            _force = Vector2.zero;
            if ((constraints & RigidbodyConstraints2D.FreezePositionX) != 0) _velocity.x = 0f;
            if ((constraints & RigidbodyConstraints2D.FreezePositionY) != 0) _velocity.y = 0f;
            if ((constraints & RigidbodyConstraints2D.FreezeRotation) != 0) _angularVelocity = 0f;

            Vector2 from = transform.position;
            Vector2 to = _movePosition ?? from + _velocity * dt;
            if ((constraints & RigidbodyConstraints2D.FreezePositionX) != 0) to.x = from.x;
            if ((constraints & RigidbodyConstraints2D.FreezePositionY) != 0) to.y = from.y;
            _movePosition = null;
            if (to.x != from.x || to.y != from.y) SetPosition(to);

            if ((constraints & RigidbodyConstraints2D.FreezeRotation) == 0)
            {
                if (_moveRotation.HasValue) SetRotation(_moveRotation.Value);
                else if (_angularVelocity != 0f) SetRotation(transform.eulerAngles.z + _angularVelocity * dt);
            }
            _moveRotation = null;
        }

        internal override void EngineEnable() { PhysicsWorld.AddBody(this); }
        internal override void EngineDisable() { PhysicsWorld.RemoveBody(this); }
        internal override void EngineDestroy() { PhysicsWorld.RemoveBody(this); }
    }
}
