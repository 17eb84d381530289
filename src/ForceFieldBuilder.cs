/*
 * Places generator objects at the points of a waypoint set and links neighbouring generators with
 * stretched force field objects, both taken from a theme looked up by ThemeID. On spawn,
 * generators are built before force fields, because each force field reads the positions of the
 * two generators at its segment's ends from _generators. Generator deaths are heard through their
 * stat entity's OnDied event, which updates _generators and fires the inherited trigger.
 * _generators keeps one entry per waypoint, with empty placeholders where a point has no
 * generator, so waypoint indices also index generators.
 */
using System;
using System.Collections.Generic;
using Belvaren.Systems.TriggerEffect;
using StatSystem;
using UnityEngine;
using Utilities;

public class ForceFieldBuilder : AbstractTrigger
{
    /// <summary>
    /// RemoveFromList drops a dead generator and shifts later entries down; ReplaceWithNull leaves
    /// a null in its slot, so entries keep their waypoint index and SpawnForceField skips segments
    /// touching that slot.
    /// </summary>
    public enum GeneratorDestroyedMode { RemoveFromList, ReplaceWithNull };
    public enum CustomGeneratorRotationType { Zero, Random, ToNext, BetweenNextAndPrev }

    /// <summary>
    /// Waypoint set whose points carry the generator and force field IDs, positioned by their
    /// Location.
    /// </summary>
    [Serializable]
    public class ForceFieldPointSet : WaypointSet<ForceFieldPoint>
    {
        protected override Vector2 GetPosition(ForceFieldPoint value)
        {
            return value.Location;
        }
    }

    /// <summary>
    /// An empty GeneratorID yields an empty placeholder object at the point; an empty ForceFieldID
    /// yields an empty placeholder force field for the segment starting here.
    /// </summary>
    [Serializable]
    public struct ForceFieldPoint
    {
        public string GeneratorID;
        public string ForceFieldID;
        public Vector2 Location;
    }

    private Transform transform;
    public bool GenerateGeneratorsOnEnable = true;

    
    public GeneratorDestroyedMode OnGeneratorDestroyedMode;
    public bool GenerateForceFieldsOnEnable = true;
    public string ThemeID = "ForceFields";
    private Belvaren.Data.GameObjectTheme.GameObjectThemeData _themeData;

    [Header("Generator Rotation Options")]
    public CustomGeneratorRotationType GeneratorRotationType;
    public float CustomRotationOffset;

    public ForceFieldPointSet Waypoints = new ForceFieldPointSet();
    [Header("Waypoints setup")]
    public ForceFieldSetup.DeathRequirementType Type;

    private List<GameObject> _generators;
    private List<GameObject> _forceFields;

    /// <summary>
    /// Lazily caches gameObject.transform in the field so the many waypoint lookups share one
    /// reference; OnDrawGizmos also reads it in edit mode.
    /// </summary>
    private Transform _transform
    {
        get
        {
            if (transform == null)
            {
                transform = gameObject.transform;
            }
            return transform;
        }
    }

    private void OnDrawGizmos()
    {
        Waypoints.DrawGizmos(_transform);
    }

    protected override void OnFirstEnable()
    {
        base.OnFirstEnable();
        // _themeData must be set before either Generate method runs, since both fetch prefabs from
        // it.
        _themeData = Belvaren.Data.GameObjectTheme.GameObjectThemeDataManager.Instance.GetThemeByID(ThemeID);
    }

    protected override void OnSpawnEnable()
    {
        if (GenerateGeneratorsOnEnable)
        {
            GenerateGenerators();
        }
        if (GenerateForceFieldsOnEnable)
        {
            GenerateForceFields();
        }
    }

    public void GenerateGenerators()
    {
        // Starts a fresh list on each call; objects spawned by an earlier call stay in the
        // hierarchy but are no longer tracked.
        _generators = new List<GameObject>();

        int count = Waypoints.Points.Count;

        for (int i = 0; i < count; i++)
        {
            ForceFieldPoint point = Waypoints.Get(i);
            if (!string.IsNullOrEmpty(point.GeneratorID))
            {
                // Rotation about Z depends on GeneratorRotationType; any case whose neighbour test
                // fails keeps identity, without CustomRotationOffset.
                Quaternion rotation = Quaternion.identity;

                if (GeneratorRotationType == CustomGeneratorRotationType.Zero)
                {
                    // Zero mode applies CustomRotationOffset only when it is non-zero; otherwise
                    // identity is kept.
                    if (Mathf.Abs(CustomRotationOffset) > float.Epsilon)
                    {
                        rotation = Quaternion.Euler(0, 0, CustomRotationOffset);
                    }
                }
                else if (GeneratorRotationType == CustomGeneratorRotationType.Random)
                {
                    rotation = Quaternion.Euler(0, 0, UnityEngine.Random.Range(0, 360f));

                }
                else if (GeneratorRotationType == CustomGeneratorRotationType.ToNext)
                {
                    // In a Chain set the ends have only one neighbour, so the first faces the next
                    // point and the last keeps the heading from its previous point.
                    if (Waypoints.Type == WaypointSetType.Chain)
                    {
                        if (i == 0)
                        {
                            // A one-point chain has no neighbour, so its only generator keeps
                            // identity.
                            if (count > 1)
                            {
                                Vector2 next = Waypoints.GetPosition(i + 1, _transform);
                                Vector2 self = Waypoints.GetPosition(i, _transform);
                                rotation = Quaternion.Euler(0, 0, (next - self).ToAngleDegrees() + CustomRotationOffset);
                            }
                        }
                        else if (i == count - 1)
                        {
                            if (count > 1)
                            {
                                
                                Vector2 self = Waypoints.GetPosition(i, _transform);
                                Vector2 prev = Waypoints.GetPosition(i - 1, _transform);
                                rotation = Quaternion.Euler(0, 0, (self - prev).ToAngleDegrees() + CustomRotationOffset);
                            }
                        }
                        else
                        {
                            // Middle indices only exist with three or more points, so this test
                            // always passes here.
                            if (count > 2)
                            {
                                Vector2 next = Waypoints.GetPosition(i + 1, _transform);
                                Vector2 self = Waypoints.GetPosition(i, _transform);
                                rotation = Quaternion.Euler(0, 0, (next - self).ToAngleDegrees() + CustomRotationOffset);
                            }
                        }
                    }
                    else
                    {
                        // In a Loop, Get wraps i + 1, so the last generator faces the first; with
                        // fewer than three points generators keep identity.
                        if (count > 2)
                        {
                            Vector2 self = Waypoints.GetPosition(i, _transform);
                            Vector2 next = Waypoints.GetPosition(i + 1, _transform);
                            rotation = Quaternion.Euler(0, 0, (next - self).ToAngleDegrees() + CustomRotationOffset);
                        }
                    }
                }
                else if (GeneratorRotationType == CustomGeneratorRotationType.BetweenNextAndPrev)
                {
                    if (Waypoints.Type == WaypointSetType.Chain)
                    {
                        if (i == 0)
                        {
                            if (count > 1)
                            {
                                Vector2 next = Waypoints.GetPosition(i + 1, _transform);
                                Vector2 self = Waypoints.GetPosition(i, _transform);
                                rotation = Quaternion.Euler(0, 0, (next - self).ToAngleDegrees() + CustomRotationOffset);
                            }
                        }
                        else if (i == count - 1)
                        {
                            if (count > 1)
                            {
                                Vector2 self = Waypoints.GetPosition(i, _transform);
                                Vector2 prev = Waypoints.GetPosition(i - 1, _transform);
                                rotation = Quaternion.Euler(0, 0,(self - prev).ToAngleDegrees() + CustomRotationOffset);
                            }
                        }
                        else
                        {
                            // Unlike ToNext, middle points face along the line from previous to
                            // next, so their own position does not matter: prev (0,0) and next
                            // (2,2) give the direction (2,2).
                            if (count > 2)
                            {
                                Vector2 next = Waypoints.GetPosition(i + 1, _transform);
                                Vector2 prev = Waypoints.GetPosition(i - 1, _transform);
                                rotation = Quaternion.Euler(0, 0, (next - prev).ToAngleDegrees() + CustomRotationOffset);
                            }
                        }
                    }
                    else
                    {
                        // Loop wrapping goes through Get, so index -1 reads the last point and
                        // index count reads the first, letting both ends use their real
                        // neighbours.
                        if (count > 2)
                        {
                            Vector2 next = Waypoints.GetPosition(i + 1, _transform);
                            Vector2 prev = Waypoints.GetPosition(i - 1, _transform);
                            rotation = Quaternion.Euler(0, 0, (next - prev).ToAngleDegrees() + CustomRotationOffset);
                        }
                    }
                }

                GameObject prefab = _themeData.GetGameObjectByID(point.GeneratorID, true);
                // Generators are pool-spawned at the waypoint's world position, parented under
                // this object.
                GameObject generatorObject = Pool.SpawnGGenRuntime (prefab.transform, Waypoints.GetPosition(i,_transform), rotation, Vector3.one, _transform, false).gameObject;
                // Inactive children are searched too; when a stat entity is found, its own object
                // is stored, which may be a child of the spawned root, and its position becomes
                // the force field end.
                DestroyableStatEntity generator = generatorObject.GetComponentInChildren<DestroyableStatEntity>(true);
                if (generator != null)
                {
                    generator.OnDied.AddListener(OnGeneratorDiedListener);
                    _generators.Add(generator.gameObject);
                }
                else
                {
                    _generators.Add(generatorObject);
                }
            }
            else
            {
                // Placeholder keeps _generators index-aligned with waypoints and supplies a
                // position, so a force field can still end at a point without a generator.
                GameObject obj = new GameObject("Empty waypoint");
                obj.transform.position = Waypoints.GetPosition(i, _transform);
                obj.transform.parent = _transform;
                _generators.Add(obj);
            }
        }
    }

    /// <summary>
    /// Updates _generators per OnGeneratorDestroyedMode, then passes the dead generator's object to
    /// the inherited Trigger.
    /// </summary>
    private void OnGeneratorDiedListener(DestroyableStatEntity who)
    {
        if (OnGeneratorDestroyedMode == GeneratorDestroyedMode.RemoveFromList)
        {
            _generators.Remove(who.gameObject);
        }
        else
        {
            _generators[_generators.IndexOf(who.gameObject)] = null;
        }
        Trigger (who.gameObject);
    }

    public void GenerateForceFields()
    {
        // Like GenerateGenerators it replaces the list; GenerateGenerators must have run first, as
        // SpawnForceField indexes _generators.
        _forceFields = new List<GameObject>();

        for (int i = 0; i < Waypoints.Points.Count; i++)
        {
            // Each point i owns segment i to i+1; a Chain skips its last point, which has no
            // successor, while a Loop keeps it to close back to point 0.
            if (Waypoints.Type != WaypointSetType.Chain || i != Waypoints.Points.Count - 1)
            {
                SpawnForceField(i);
            }
        }
    }

    public void TurnOnForceFields()
    {
        // Builds the force fields on first use; entries left null are skipped.
        if (_forceFields == null)
        {
            GenerateForceFields();
        }
        for (int i = 0; i < _forceFields.Count; i++)
        {
            if (_forceFields[i] != null)
            {
                _forceFields[i].gameObject.SetActive(true);
            }
        }
    }

    public void TurnOffForceFields()
    {
        // Same lazy build as TurnOnForceFields, so turning off first still spawns the fields
        // before hiding them.
        if (_forceFields == null)
        {
            GenerateForceFields();
        }
        for (int i = 0; i < _forceFields.Count; i++)
        {
            if (_forceFields[i] != null)
            {
                _forceFields[i].gameObject.SetActive(false);
            }
        }
    }

    private void SpawnForceField(int index)
    {
        ForceFieldPoint point = Waypoints.Get(index);
        if (!string.IsNullOrEmpty(point.ForceFieldID))
        {
            GameObject prefab = _themeData.GetGameObjectByID(point.ForceFieldID, true);

            int Index1 = index;
            // Next index wraps: with 4 points, index 3 pairs with 0; with 1 point both indices are
            // 0 and nothing is spawned.
            int Index2 = (index + 1) % Waypoints.Points.Count;
            if (Index1 == Index2)
            {
                return;
            }
            // These early returns add nothing to _forceFields, so its entries need not match
            // waypoint indices.
            if (_generators.Count <= Index1 || _generators.Count <= Index2)
            {
                return;
            }
            if (_generators[Index1] == null || _generators[Index2] == null)
            {
                return;
            }

            Vector2 firstPosition = _generators[Index1].transform.position;
            Vector2 lastPosition = _generators[Index2].transform.position;

            // The field sits at the segment's midpoint, stretched along local X to the segment
            // length and turned to its angle; ends (0,0) and (4,0) give position (2,0) and scale
            // (4,1,1).
            Vector2 distance = lastPosition - firstPosition;
            Vector3 myPosition = firstPosition + distance / 2;
            Vector3 scale = new Vector3(distance.magnitude, 1, 1);

            Quaternion rotation = Quaternion.Euler(0, 0, distance.ToAngleDegrees());


            Transform generatedForceField = Pool.SpawnGGenRuntime(prefab.transform, myPosition, rotation, scale, _transform, false);

            ForceFieldSetup setup = generatedForceField.GetComponent<ForceFieldSetup>();

            _forceFields.Add(generatedForceField.gameObject);

            // When the prefab has a ForceFieldSetup, it receives Type and the stat entities of
            // both end generators before Initialize.
            if (setup != null)
            {
                setup.Type = Type;
                setup.Generators = new List<DestroyableStatEntity>();
                setup.Generators.Add(_generators[Index1].GetComponentInChildren<DestroyableStatEntity>());
                setup.Generators.Add(_generators[Index2].GetComponentInChildren<DestroyableStatEntity>());
                setup.Initialize();
            }
        }
        else
        {
            // Placeholder so the list still gains an entry for a point without a force field.
            GameObject obj = new GameObject("Empty forcefield");
            obj.transform.parent = _transform;
            _forceFields.Add(obj);
        }
    }
}
