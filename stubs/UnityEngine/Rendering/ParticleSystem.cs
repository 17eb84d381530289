// Stand-in for Unity's ParticleSystem, its modules (main, emission, shape, colorOverLifetime), MinMaxCurve,
// MinMaxGradient, Particle, EmitParams, Burst and ParticleSystemRenderer. A plain simulation: while playing,
// particles are emitted at the emission rate and in bursts from the shape, up to maxParticles; they move by
// their velocity, age and die at the end of their lifetime; duration and loop end the emission. It advances
// once a frame after LateUpdate by Time.deltaTime * simulationSpeed. Nothing is drawn.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum ParticleSystemSimulationSpace { Local = 0, World = 1, Custom = 2 }
    public enum ParticleSystemStopBehavior { StopEmittingAndClear = 0, StopEmitting = 1 }
    public enum ParticleSystemShapeType { Sphere = 0, Hemisphere = 2, Cone = 4, Box = 5, ConeVolume = 8, Circle = 10, SingleSidedEdge = 12, Rectangle = 18 }
    public enum ParticleSystemCurveMode { Constant = 0, Curve = 1, TwoCurves = 2, TwoConstants = 3 }
    public enum ParticleSystemGradientMode { Color = 0, Gradient = 1, TwoColors = 2, TwoGradients = 3, RandomColor = 4 }
    public enum ParticleSystemRenderMode { Billboard = 0, Stretch = 1, HorizontalBillboard = 2, VerticalBillboard = 3, Mesh = 4, None = 5 }

    [RequireComponent(typeof(ParticleSystemRenderer))]
    public sealed class ParticleSystem : Component
    {
        // ---- Settings, kept here so that Instantiate copies them; the module structs read and write them.

        [Serializable]
        internal class MainState
        {
            public float duration = 5f;
            public bool loop = true;
            public bool prewarm;
            public MinMaxCurve startLifetime = 5f;
            public MinMaxCurve startSpeed = 5f;
            public MinMaxCurve startSize = 1f;
            public MinMaxCurve startRotation = 0f;
            public MinMaxGradient startColor = Color.white;
            public MinMaxCurve gravityModifier = 0f;
            public ParticleSystemSimulationSpace simulationSpace = ParticleSystemSimulationSpace.Local;
            public Transform customSimulationSpace;
            public float simulationSpeed = 1f;
            public bool playOnAwake = true;
            public int maxParticles = 1000;
        }
        [Serializable]
        internal class EmissionState
        {
            public bool enabled = true;
            public MinMaxCurve rateOverTime = 10f;
            public MinMaxCurve rateOverDistance = 0f;
            public Burst[] bursts = new Burst[0];
        }
        [Serializable]
        internal class ShapeState
        {
            public bool enabled = true;
            public ParticleSystemShapeType shapeType = ParticleSystemShapeType.Cone;
            public float radius = 1f;
            public float angle = 25f;
            public float arc = 360f;
            public Vector3 position;
            public Vector3 rotation;
            public Vector3 scale = Vector3.one;
            public Mesh mesh;
        }
        [Serializable]
        internal class ColorOverLifetimeState
        {
            public bool enabled;
            public MinMaxGradient color = new Gradient();
        }

        // Asset keys: "m_Main", "m_Emission", "m_Shape", "m_ColorOverLifetime" with the modules' property names inside.
        [SerializeField] internal MainState m_Main = new MainState();
        [SerializeField] internal EmissionState m_Emission = new EmissionState();
        [SerializeField] internal ShapeState m_Shape = new ShapeState();
        [SerializeField] internal ColorOverLifetimeState m_ColorOverLifetime = new ColorOverLifetimeState();
        [SerializeField] private uint m_RandomSeed;
        [SerializeField] private bool m_UseAutoRandomSeed = true;

        // ---- Runtime state ----------------------------------------------------------------------

        private enum RunState { Stopped, Playing, Paused }
        [NonSerialized] private readonly List<Particle> _particles = new List<Particle>();
        [NonSerialized] private RunState _state = RunState.Stopped;
        [NonSerialized] private bool _emitting;
        [NonSerialized] private float _time, _rateRemainder, _distanceRemainder;
        [NonSerialized] private Vector3 _lastPosition;
        [NonSerialized] private bool _hasLastPosition;
        [NonSerialized] private System.Random _random;

        public MainModule main { get { return new MainModule(this); } }
        public EmissionModule emission { get { return new EmissionModule(this); } }
        public ShapeModule shape { get { return new ShapeModule(this); } }
        public ColorOverLifetimeModule colorOverLifetime { get { return new ColorOverLifetimeModule(this); } }

        public bool isPlaying { get { return _state == RunState.Playing; } }
        public bool isEmitting { get { return _state == RunState.Playing && _emitting; } }
        public int particleCount { get { return _particles.Count; } }
        /// <summary>Playback position in seconds within the duration.</summary>
        public float time { get { return _time; } set { _time = Mathf.Clamp(value, 0f, Duration); } }
        public uint randomSeed { get { return m_RandomSeed; } set { m_RandomSeed = value; _random = new System.Random((int)value); } }

        private float Duration { get { return Math.Max(0.05f, m_Main.duration); } }
        private System.Random Rand
        {
            get { return _random ?? (_random = new System.Random(m_UseAutoRandomSeed ? RenderWorld.NextSeed++ : (int)m_RandomSeed)); }
        }
        private float Random01 { get { return (float)Rand.NextDouble(); } }

        // ---- Playback -----------------------------------------------------------------------------

        private List<ParticleSystem> Family(bool withChildren)
        {
            List<ParticleSystem> l = new List<ParticleSystem> { this };
            if (withChildren && gameObject != null)
                foreach (ParticleSystem p in gameObject.GetComponentsInChildren<ParticleSystem>(false))
                    if (!ReferenceEquals(p, this)) l.Add(p);
            return l;
        }

        public void Play() { Play(true); }
        public void Play(bool withChildren) { foreach (ParticleSystem p in Family(withChildren)) p.DoPlay(); }
        public void Stop() { Stop(true, ParticleSystemStopBehavior.StopEmitting); }
        public void Stop(bool withChildren) { Stop(withChildren, ParticleSystemStopBehavior.StopEmitting); }
        public void Stop(bool withChildren, ParticleSystemStopBehavior stopBehavior) { foreach (ParticleSystem p in Family(withChildren)) p.DoStop(stopBehavior); }
        public void Pause() { Pause(true); }
        public void Pause(bool withChildren) { foreach (ParticleSystem p in Family(withChildren)) p._state = RunState.Paused; }
        public void Clear() { Clear(true); }
        public void Clear(bool withChildren) { foreach (ParticleSystem p in Family(withChildren)) p._particles.Clear(); }
        public bool IsAlive(bool withChildren)
        {
            foreach (ParticleSystem p in Family(withChildren))
                if (p._particles.Count > 0 || p.isEmitting) return true;
            return false;
        }

        /// <summary>Fast-forwards by t seconds (from the start when restart is set), then leaves the system paused.</summary>
        public void Simulate(float t, bool withChildren, bool restart) { Simulate(t, withChildren, restart, true); }
        /// <summary>
        /// fixedTimeStep is ignored, and the run always advances in steps of at most 1/30 s. In
        /// Unity, a set fixedTimeStep makes the simulation step by Time.fixedDeltaTime.
        /// </summary>
        public void Simulate(float t, bool withChildren, bool restart, bool fixedTimeStep)
        {
            foreach (ParticleSystem p in Family(withChildren)) p.DoSimulate(t, restart);
        }

        private void Restart()
        {
            _time = 0f;
            _rateRemainder = _distanceRemainder = 0f;
            _hasLastPosition = false;
            _emitting = true;
        }

        private void DoPlay()
        {
            if (_state == RunState.Playing) return;
            if (_state == RunState.Paused) { _state = RunState.Playing; return; }
            Restart();
            _state = RunState.Playing;
            if (m_Main.prewarm && m_Main.loop) Run(Duration);
        }

        private void DoStop(ParticleSystemStopBehavior behavior)
        {
            _state = RunState.Stopped;
            _emitting = false;
            if (behavior == ParticleSystemStopBehavior.StopEmittingAndClear) { _particles.Clear(); _time = 0f; }
        }

        private void DoSimulate(float t, bool restart)
        {
            if (restart)
            {
                _particles.Clear();
                if (!m_UseAutoRandomSeed) _random = new System.Random((int)m_RandomSeed);
            }
            if (restart || _state == RunState.Stopped) Restart();
            _state = RunState.Playing;
            Run(t);
            _state = RunState.Paused;
        }

        /// <summary>One frame of the player loop (dt already scaled by simulationSpeed).</summary>
        internal void Advance(float dt)
        {
            if (_state == RunState.Paused || dt <= 0f) return;
            if (_state == RunState.Stopped && _particles.Count == 0) return;
            Run(dt);
        }

        private void Run(float t)
        {
            const float chunk = 1f / 30f;
            int guard = 200000;
            while (t > 1e-6f && guard-- > 0)
            {
                float dt = Math.Min(t, chunk);
                Step(dt);
                t -= dt;
            }
        }

        private void Step(float dt)
        {
            // Gravity here is always (0, -9.81, 0) times the modifier, whatever Physics.gravity
            // holds. Unity scales Physics.gravity instead.
            Vector3 gravity = new Vector3(0f, -9.81f, 0f) * m_Main.gravityModifier.Evaluate(_time / Duration, 0.5f);
            for (int i = _particles.Count - 1; i >= 0; i--)
            {
                Particle p = _particles[i];
                p.remainingLifetime -= dt;
                if (p.remainingLifetime <= 0f) { _particles.RemoveAt(i); continue; }
                p.velocity += gravity * dt;
                p.position += p.velocity * dt;
                p.rotation += p.angularVelocity * dt;
                _particles[i] = p;
            }

            if (_state == RunState.Playing && _emitting)
            {
                float left = dt;
                while (left > 0f && _emitting)
                {
                    float span = Math.Min(left, Duration - _time);
                    if (span <= 0f) span = 0f;
                    EmitDuring(_time, _time + span, span);
                    _time += span;
                    left -= span;
                    if (_time >= Duration - 1e-6f)
                    {
                        if (m_Main.loop) _time = 0f;
                        else { _time = Duration; _emitting = false; }
                    }
                }
            }
            if (_state == RunState.Playing && !_emitting && _particles.Count == 0) _state = RunState.Stopped;
        }

        private void EmitDuring(float t0, float t1, float dt)
        {
            if (!m_Emission.enabled || gameObject == null) return;
            float nt = t0 / Duration;
            _rateRemainder += Math.Max(0f, m_Emission.rateOverTime.Evaluate(nt, Random01)) * dt;
            float rateOverDistance = m_Emission.rateOverDistance.Evaluate(nt, Random01);
            Vector3 here = transform.position;
            if (rateOverDistance > 0f && _hasLastPosition) _distanceRemainder += (here - _lastPosition).magnitude * rateOverDistance;
            _lastPosition = here;
            _hasLastPosition = true;
            int count = (int)_rateRemainder + (int)_distanceRemainder;
            _rateRemainder -= (int)_rateRemainder;
            _distanceRemainder -= (int)_distanceRemainder;
            foreach (Burst b in m_Emission.bursts)
            {
                int cycles = b.cycleCount > 0 ? b.cycleCount : (b.repeatInterval > 0f ? int.MaxValue : 1);
                for (int k = 0; k < cycles; k++)
                {
                    float bt = b.time + k * b.repeatInterval;
                    if (bt >= t1 || bt >= Duration) break;
                    if (bt >= t0) count += Math.Max(0, (int)Math.Round(b.count.Evaluate(nt, Random01)));
                    if (b.repeatInterval <= 0f) break;
                }
            }
            for (int i = 0; i < count; i++) EmitOne(null);
        }

        public void Emit(int count) { for (int i = 0; i < count; i++) EmitOne(null); }
        public void Emit(EmitParams emitParams, int count) { for (int i = 0; i < count; i++) EmitOne(emitParams); }

        private void EmitOne(EmitParams? e)
        {
            if (_particles.Count >= m_Main.maxParticles) return;
            float nt = _time / Duration;
            EmitParams ep = e.GetValueOrDefault();
            Vector3 local, dir;
            ShapePoint(out local, out dir);
            float speed = m_Main.startSpeed.Evaluate(nt, Random01);
            Vector3 pos, vel;
            Transform t = transform;
            switch (m_Main.simulationSpace)
            {
                case ParticleSystemSimulationSpace.World:
                    pos = t.TransformPoint(local);
                    vel = t.rotation * dir * speed;
                    break;
                case ParticleSystemSimulationSpace.Custom when m_Main.customSimulationSpace != null:
                    pos = m_Main.customSimulationSpace.InverseTransformPoint(t.TransformPoint(local));
                    vel = m_Main.customSimulationSpace.InverseTransformDirection(t.rotation * dir) * speed;
                    break;
                default:
                    pos = local;
                    vel = dir * speed;
                    break;
            }
            Particle p = new Particle();
            if (e.HasValue && ep.m_PositionSet) pos = ep.applyShapeToPosition ? ep.position + local : ep.position;
            if (e.HasValue && ep.m_VelocitySet) vel = ep.velocity;
            p.position = pos;
            p.velocity = vel;
            p.startLifetime = e.HasValue && ep.m_StartLifetimeSet ? ep.startLifetime : m_Main.startLifetime.Evaluate(nt, Random01);
            p.remainingLifetime = p.startLifetime;
            p.startSize = e.HasValue && ep.m_StartSizeSet ? ep.startSize : m_Main.startSize.Evaluate(nt, Random01);
            p.startColor = e.HasValue && ep.m_StartColorSet ? ep.startColor : (Color32)m_Main.startColor.Evaluate(nt, Random01);
            p.rotation = e.HasValue && ep.m_RotationSet ? ep.rotation : m_Main.startRotation.Evaluate(nt, Random01) * Mathf.Rad2Deg;
            p.angularVelocity = e.HasValue && ep.m_AngularVelocitySet ? ep.angularVelocity : 0f;
            p.randomSeed = e.HasValue && ep.m_RandomSeedSet ? ep.randomSeed : (uint)Rand.Next();
            if (p.remainingLifetime > 0f) _particles.Add(p);
        }

        /// <summary>A start point and direction from the shape module, in the system's local space.</summary>
        private void ShapePoint(out Vector3 point, out Vector3 dir)
        {
            ShapeState s = m_Shape;
            point = Vector3.zero;
            dir = Vector3.forward;
            if (!s.enabled) return;
            float r = s.radius;
            float arc = s.arc * Mathf.Deg2Rad;
            switch (s.shapeType)
            {
                case ParticleSystemShapeType.Sphere:
                case ParticleSystemShapeType.Hemisphere:
                    dir = RandomDirection();
                    if (s.shapeType == ParticleSystemShapeType.Hemisphere) dir.z = Math.Abs(dir.z);
                    point = dir * r * (float)Math.Pow(Random01, 1.0 / 3.0);
                    break;
                case ParticleSystemShapeType.Circle:
                {
                    float a = Random01 * arc;
                    dir = new Vector3(Mathf.Cos(a), Mathf.Sin(a), 0f);
                    point = dir * r * Mathf.Sqrt(Random01);
                    break;
                }
                case ParticleSystemShapeType.SingleSidedEdge:
                    point = new Vector3((Random01 * 2f - 1f) * r, 0f, 0f);
                    dir = Vector3.up;
                    break;
                case ParticleSystemShapeType.Box:
                    point = new Vector3(Random01 - 0.5f, Random01 - 0.5f, Random01 - 0.5f);
                    break;
                case ParticleSystemShapeType.Rectangle:
                    point = new Vector3(Random01 - 0.5f, Random01 - 0.5f, 0f);
                    break;
                // ConeVolume takes the same base-disc path as Cone here. Unity emits ConeVolume
                // particles from anywhere along the cone's length.
                default: // Cone and ConeVolume: from a disc of the radius, spreading by the angle
                {
                    float a = Random01 * arc, d = Mathf.Sqrt(Random01);
                    Vector2 onDisc = new Vector2(Mathf.Cos(a), Mathf.Sin(a)) * d;
                    point = new Vector3(onDisc.x * r, onDisc.y * r, 0f);
                    float spread = Mathf.Tan(Mathf.Clamp(s.angle, 0f, 89.9f) * Mathf.Deg2Rad);
                    dir = new Vector3(onDisc.x * spread, onDisc.y * spread, 1f).normalized;
                    break;
                }
            }
            Quaternion rot = Quaternion.Euler(s.rotation);
            point = rot * Vector3.Scale(point, s.scale) + s.position;
            dir = rot * dir;
        }

        private Vector3 RandomDirection()
        {
            float z = Random01 * 2f - 1f, a = Random01 * Mathf.PI * 2f, q = Mathf.Sqrt(1f - z * z);
            return new Vector3(q * Mathf.Cos(a), q * Mathf.Sin(a), z);
        }

        // ---- Particles ----------------------------------------------------------------------------

        public int GetParticles(Particle[] particles)
        {
            int n = Math.Min(particles.Length, _particles.Count);
            _particles.CopyTo(0, particles, 0, n);
            return n;
        }
        public void SetParticles(Particle[] particles, int size)
        {
            _particles.Clear();
            int n = Math.Min(Math.Min(size, particles.Length), m_Main.maxParticles);
            for (int i = 0; i < n; i++) if (particles[i].remainingLifetime > 0f) _particles.Add(particles[i]);
        }

        internal Color32 CurrentColor(Particle p)
        {
            Color c = p.startColor;
            if (m_ColorOverLifetime.enabled)
            {
                float age = p.startLifetime > 0f ? 1f - p.remainingLifetime / p.startLifetime : 0f;
                c *= m_ColorOverLifetime.color.Evaluate(age, (p.randomSeed % 1000u) / 999f);
            }
            return c;
        }

        /// <summary>World-space box around the live particles; a point at the system when there are none.</summary>
        internal Bounds ParticleBounds()
        {
            Transform t = transform;
            if (_particles.Count == 0) return new Bounds(t.position, Vector3.zero);
            Matrix4x4 m = m_Main.simulationSpace == ParticleSystemSimulationSpace.World ? Matrix4x4.identity
                : m_Main.simulationSpace == ParticleSystemSimulationSpace.Custom && m_Main.customSimulationSpace != null ? m_Main.customSimulationSpace.localToWorldMatrix
                : t.localToWorldMatrix;
            Bounds b = new Bounds(m.MultiplyPoint3x4(_particles[0].position), Vector3.zero);
            float size = 0f;
            foreach (Particle p in _particles) { b.Encapsulate(m.MultiplyPoint3x4(p.position)); size = Math.Max(size, p.startSize); }
            b.Expand(size);
            return b;
        }

        // ---- Lifecycle ----------------------------------------------------------------------------

        internal override void EngineEnable()
        {
            RenderWorld.Ensure();
            RenderWorld.Systems.Add(this);
            if (m_Main.playOnAwake) DoPlay();
        }
        internal override void EngineDisable()
        {
            RenderWorld.Systems.Remove(this);
            _state = RunState.Stopped;
            _emitting = false;
            _particles.Clear();
            _time = 0f;
        }
        internal override void EngineDestroy() { RenderWorld.Systems.Remove(this); }

        // ---- Modules --------------------------------------------------------------------------------

        public struct MainModule
        {
            private readonly ParticleSystem m_ParticleSystem;
            internal MainModule(ParticleSystem ps) { m_ParticleSystem = ps; }
            private MainState S { get { return m_ParticleSystem.m_Main; } }

            public float duration { get { return S.duration; } set { S.duration = value; } }
            public bool loop { get { return S.loop; } set { S.loop = value; } }
            public bool prewarm { get { return S.prewarm; } set { S.prewarm = value; } }
            public MinMaxCurve startLifetime { get { return S.startLifetime.Copy(); } set { S.startLifetime = value.Copy(); } }
            public float startLifetimeMultiplier { get { return S.startLifetime.Multiplier; } set { S.startLifetime.Multiplier = value; } }
            public MinMaxCurve startSpeed { get { return S.startSpeed.Copy(); } set { S.startSpeed = value.Copy(); } }
            public MinMaxCurve startSize { get { return S.startSize.Copy(); } set { S.startSize = value.Copy(); } }
            public float startSizeMultiplier { get { return S.startSize.Multiplier; } set { S.startSize.Multiplier = value; } }
            /// <summary>In radians.</summary>
            public MinMaxCurve startRotation { get { return S.startRotation.Copy(); } set { S.startRotation = value.Copy(); } }
            public MinMaxGradient startColor { get { return S.startColor.Copy(); } set { S.startColor = value.Copy(); } }
            public MinMaxCurve gravityModifier { get { return S.gravityModifier.Copy(); } set { S.gravityModifier = value.Copy(); } }
            public ParticleSystemSimulationSpace simulationSpace { get { return S.simulationSpace; } set { S.simulationSpace = value; } }
            public Transform customSimulationSpace { get { return S.customSimulationSpace; } set { S.customSimulationSpace = value; } }
            public float simulationSpeed { get { return S.simulationSpeed; } set { S.simulationSpeed = value; } }
            public bool playOnAwake { get { return S.playOnAwake; } set { S.playOnAwake = value; } }
            public int maxParticles { get { return S.maxParticles; } set { S.maxParticles = Math.Max(0, value); } }
        }

        public struct EmissionModule
        {
            private readonly ParticleSystem m_ParticleSystem;
            internal EmissionModule(ParticleSystem ps) { m_ParticleSystem = ps; }
            private EmissionState S { get { return m_ParticleSystem.m_Emission; } }

            public bool enabled { get { return S.enabled; } set { S.enabled = value; } }
            public MinMaxCurve rateOverTime { get { return S.rateOverTime.Copy(); } set { S.rateOverTime = value.Copy(); } }
            public float rateOverTimeMultiplier { get { return S.rateOverTime.Multiplier; } set { S.rateOverTime.Multiplier = value; } }
            public MinMaxCurve rateOverDistance { get { return S.rateOverDistance.Copy(); } set { S.rateOverDistance = value.Copy(); } }
            public float rateOverDistanceMultiplier { get { return S.rateOverDistance.Multiplier; } set { S.rateOverDistance.Multiplier = value; } }
            public int burstCount
            {
                get { return S.bursts.Length; }
                set { Burst[] b = S.bursts; Array.Resize(ref b, Math.Max(0, value)); S.bursts = b; }
            }
            public int GetBursts(Burst[] bursts)
            {
                int n = Math.Min(bursts.Length, S.bursts.Length);
                Array.Copy(S.bursts, bursts, n);
                return n;
            }
        }

        public struct ShapeModule
        {
            private readonly ParticleSystem m_ParticleSystem;
            internal ShapeModule(ParticleSystem ps) { m_ParticleSystem = ps; }
            private ShapeState S { get { return m_ParticleSystem.m_Shape; } }

            public bool enabled { get { return S.enabled; } set { S.enabled = value; } }
            public ParticleSystemShapeType shapeType { get { return S.shapeType; } set { S.shapeType = value; } }
            public float radius { get { return S.radius; } set { S.radius = value; } }
            public float angle { get { return S.angle; } set { S.angle = value; } }
            public float arc { get { return S.arc; } set { S.arc = value; } }
            public Vector3 position { get { return S.position; } set { S.position = value; } }
            public Vector3 rotation { get { return S.rotation; } set { S.rotation = value; } }
            public Vector3 scale { get { return S.scale; } set { S.scale = value; } }
            /// <summary>The box's size (the same as scale).</summary>
            public Vector3 box { get { return S.scale; } set { S.scale = value; } }
            /// <summary>
            /// No shape type in this stub reads the mesh, so it is only stored. Unity emits from it
            /// when the shape is a mesh.
            /// </summary>
            public Mesh mesh { get { return S.mesh; } set { S.mesh = value; } }
        }

        public struct ColorOverLifetimeModule
        {
            private readonly ParticleSystem m_ParticleSystem;
            internal ColorOverLifetimeModule(ParticleSystem ps) { m_ParticleSystem = ps; }
            private ColorOverLifetimeState S { get { return m_ParticleSystem.m_ColorOverLifetime; } }

            public bool enabled { get { return S.enabled; } set { S.enabled = value; } }
            public MinMaxGradient color { get { return S.color.Copy(); } set { S.color = value.Copy(); } }
        }

        // ---- Values ---------------------------------------------------------------------------------

        [Serializable]
        public struct MinMaxCurve
        {
            [SerializeField] private ParticleSystemCurveMode m_Mode;
            [SerializeField] private float m_CurveMultiplier;
            [SerializeField] private AnimationCurve m_CurveMin;
            [SerializeField] private AnimationCurve m_CurveMax;
            [SerializeField] private float m_ConstantMin;
            [SerializeField] private float m_ConstantMax;

            public MinMaxCurve(float constant) : this() { m_Mode = ParticleSystemCurveMode.Constant; m_ConstantMax = constant; }

            public ParticleSystemCurveMode mode { get { return m_Mode; } set { m_Mode = value; } }
            public float curveMultiplier { get { return m_CurveMultiplier; } set { m_CurveMultiplier = value; } }
            public float constantMax { get { return m_ConstantMax; } set { m_ConstantMax = value; } }
            public float constantMin { get { return m_ConstantMin; } set { m_ConstantMin = value; } }
            public float constant { get { return m_ConstantMax; } set { m_ConstantMax = value; } }
            public AnimationCurve curve { get { return m_CurveMax; } set { m_CurveMax = value; } }

            public float Evaluate(float time) { return Evaluate(time, 1f); }
            /// <summary>time is normalized (0..1) for curves; lerpFactor picks between min and max.</summary>
            public float Evaluate(float time, float lerpFactor)
            {
                switch (m_Mode)
                {
                    case ParticleSystemCurveMode.Constant: return m_ConstantMax;
                    case ParticleSystemCurveMode.TwoConstants: return Mathf.Lerp(m_ConstantMin, m_ConstantMax, lerpFactor);
                    case ParticleSystemCurveMode.Curve: return (m_CurveMax == null ? 0f : m_CurveMax.Evaluate(time)) * m_CurveMultiplier;
                    default:
                        float a = m_CurveMin == null ? 0f : m_CurveMin.Evaluate(time), b = m_CurveMax == null ? 0f : m_CurveMax.Evaluate(time);
                        return Mathf.Lerp(a, b, lerpFactor) * m_CurveMultiplier;
                }
            }

            /// <summary>What the modules' *Multiplier properties read and write: the constant(s), or the curve multiplier.</summary>
            internal float Multiplier
            {
                get { return m_Mode == ParticleSystemCurveMode.Constant || m_Mode == ParticleSystemCurveMode.TwoConstants ? m_ConstantMax : m_CurveMultiplier; }
                set
                {
                    if (m_Mode == ParticleSystemCurveMode.Constant) m_ConstantMax = value;
                    else if (m_Mode == ParticleSystemCurveMode.TwoConstants)
                    {
                        m_ConstantMin = m_ConstantMax != 0f ? m_ConstantMin * value / m_ConstantMax : value;
                        m_ConstantMax = value;
                    }
                    else m_CurveMultiplier = value;
                }
            }

            internal MinMaxCurve Copy()
            {
                MinMaxCurve c = this;
                c.m_CurveMin = CopyCurve(m_CurveMin);
                c.m_CurveMax = CopyCurve(m_CurveMax);
                return c;
            }
            private static AnimationCurve CopyCurve(AnimationCurve a)
            {
                if (a == null) return null;
                AnimationCurve c = new AnimationCurve();
                c.CopyFrom(a);
                return c;
            }

            public static implicit operator MinMaxCurve(float constant) { return new MinMaxCurve(constant); }
        }

        [Serializable]
        public struct MinMaxGradient
        {
            [SerializeField] private ParticleSystemGradientMode m_Mode;
            [SerializeField] private Gradient m_GradientMin;
            [SerializeField] private Gradient m_GradientMax;
            [SerializeField] private Color m_ColorMin;
            [SerializeField] private Color m_ColorMax;

            public MinMaxGradient(Color color) : this() { m_Mode = ParticleSystemGradientMode.Color; m_ColorMax = color; }
            public MinMaxGradient(Gradient gradient) : this() { m_Mode = ParticleSystemGradientMode.Gradient; m_GradientMax = gradient; }

            public ParticleSystemGradientMode mode { get { return m_Mode; } set { m_Mode = value; } }
            public Color color { get { return m_ColorMax; } set { m_ColorMax = value; } }
            public Gradient gradient { get { return m_GradientMax; } set { m_GradientMax = value; } }

            public Color Evaluate(float time, float lerpFactor)
            {
                switch (m_Mode)
                {
                    case ParticleSystemGradientMode.Color: return m_ColorMax;
                    case ParticleSystemGradientMode.TwoColors: return Color.Lerp(m_ColorMin, m_ColorMax, lerpFactor);
                    case ParticleSystemGradientMode.Gradient: return m_GradientMax == null ? Color.white : m_GradientMax.Evaluate(time);
                    case ParticleSystemGradientMode.RandomColor: return m_GradientMax == null ? Color.white : m_GradientMax.Evaluate(lerpFactor);
                    default:
                        Color a = m_GradientMin == null ? Color.white : m_GradientMin.Evaluate(time), b = m_GradientMax == null ? Color.white : m_GradientMax.Evaluate(time);
                        return Color.Lerp(a, b, lerpFactor);
                }
            }

            internal MinMaxGradient Copy()
            {
                MinMaxGradient g = this;
                if (m_GradientMin != null) g.m_GradientMin = LineStyle.CopyGradient(m_GradientMin);
                if (m_GradientMax != null) g.m_GradientMax = LineStyle.CopyGradient(m_GradientMax);
                return g;
            }

            public static implicit operator MinMaxGradient(Color color) { return new MinMaxGradient(color); }
            public static implicit operator MinMaxGradient(Gradient gradient) { return new MinMaxGradient(gradient); }
        }

        [Serializable]
        public struct Burst
        {
            [SerializeField] private float m_Time;
            [SerializeField] private MinMaxCurve m_Count;
            [SerializeField] private int m_CycleCount;
            [SerializeField] private float m_RepeatInterval;

            public float time { get { return m_Time; } set { m_Time = value; } }
            public MinMaxCurve count { get { return m_Count; } set { m_Count = value; } }
            public short minCount { get { return (short)m_Count.constantMin; } set { m_Count.constantMin = value; } }
            public short maxCount { get { return (short)m_Count.constantMax; } set { m_Count.constantMax = value; } }
            /// <summary>How many times the burst fires; 0 repeats it every repeatInterval for the whole duration.</summary>
            public int cycleCount { get { return m_CycleCount; } set { m_CycleCount = value; } }
            public float repeatInterval { get { return m_RepeatInterval; } set { m_RepeatInterval = value; } }
        }

        public struct Particle
        {
            private Vector3 m_Position, m_Velocity;
            private float m_RemainingLifetime, m_StartLifetime, m_StartSize, m_Rotation, m_AngularVelocity;
            private Color32 m_StartColor;
            private uint m_RandomSeed;

            /// <summary>In the system's simulation space.</summary>
            public Vector3 position { get { return m_Position; } set { m_Position = value; } }
            public Vector3 velocity { get { return m_Velocity; } set { m_Velocity = value; } }
            public float remainingLifetime { get { return m_RemainingLifetime; } set { m_RemainingLifetime = value; } }
            public float startLifetime { get { return m_StartLifetime; } set { m_StartLifetime = value; } }
            public float startSize { get { return m_StartSize; } set { m_StartSize = value; } }
            public Color32 startColor { get { return m_StartColor; } set { m_StartColor = value; } }
            /// <summary>In degrees.</summary>
            public float rotation { get { return m_Rotation; } set { m_Rotation = value; } }
            public float angularVelocity { get { return m_AngularVelocity; } set { m_AngularVelocity = value; } }
            public uint randomSeed { get { return m_RandomSeed; } set { m_RandomSeed = value; } }

            public Color32 GetCurrentColor(ParticleSystem system) { return system.CurrentColor(this); }
            /// <summary>
            /// Unity's GetCurrentSize applies the size-over-lifetime and size-by-speed modules.
            /// This stub has neither and returns the start size unchanged.
            /// </summary>
            public float GetCurrentSize(ParticleSystem system) { return m_StartSize; }
        }

        public struct EmitParams
        {
            private Vector3 m_Position, m_Velocity;
            private float m_StartLifetime, m_StartSize, m_Rotation, m_AngularVelocity;
            private Color32 m_StartColor;
            private uint m_RandomSeed;
            internal bool m_PositionSet, m_VelocitySet, m_StartLifetimeSet, m_StartSizeSet, m_StartColorSet, m_RotationSet, m_AngularVelocitySet, m_RandomSeedSet;

            /// <summary>Each value set here replaces the system's own for the emitted particles.</summary>
            public Vector3 position { get { return m_Position; } set { m_Position = value; m_PositionSet = true; } }
            public bool applyShapeToPosition { get; set; }
            public Vector3 velocity { get { return m_Velocity; } set { m_Velocity = value; m_VelocitySet = true; } }
            public float startLifetime { get { return m_StartLifetime; } set { m_StartLifetime = value; m_StartLifetimeSet = true; } }
            public float startSize { get { return m_StartSize; } set { m_StartSize = value; m_StartSizeSet = true; } }
            public Color32 startColor { get { return m_StartColor; } set { m_StartColor = value; m_StartColorSet = true; } }
            public float rotation { get { return m_Rotation; } set { m_Rotation = value; m_RotationSet = true; } }
            public float angularVelocity { get { return m_AngularVelocity; } set { m_AngularVelocity = value; m_AngularVelocitySet = true; } }
            public uint randomSeed { get { return m_RandomSeed; } set { m_RandomSeed = value; m_RandomSeedSet = true; } }
        }
    }

    public sealed class ParticleSystemRenderer : Renderer
    {
        [SerializeField] private ParticleSystemRenderMode m_RenderMode = ParticleSystemRenderMode.Billboard;

        internal override string DefaultMaterialName { get { return "Default-Particle"; } }

        public ParticleSystemRenderMode renderMode { get { return m_RenderMode; } set { m_RenderMode = value; } }

        internal override Bounds ComputeBounds()
        {
            ParticleSystem ps = GetComponent<ParticleSystem>();
            return ps == null ? base.ComputeBounds() : ps.ParticleBounds();
        }
    }
}
