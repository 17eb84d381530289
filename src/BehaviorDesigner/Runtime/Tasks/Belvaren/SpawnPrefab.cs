/*
 * Action that spawns the prefab from a pool at the agent's position and rotation, stores where it
 * landed, and succeeds in one update. If the spawned object has a TargetInterface, it is added to
 * the shared list when one is given. When UseSetupData is on, each setup entry is also applied in
 * order to its stat entity.
 */
using UnityEngine;
using System.Collections.Generic;
using Utilities;
using BehaviorDesigner.Runtime;
using BehaviorDesigner.Runtime.Tasks;

namespace BehaviorDesigner.Runtime.Tasks.Belvaren
{
    [TaskDescription("Spawns the target prefab")]
    [TaskCategory("Belvaren")]
    public class SpawnPrefab : BaseActionTask
    {

        [Tooltip("The GameObject that will be spawned")]
        public SharedTransform Prefab;

        public SharedVector2 RelativeOffset;

        public SharedVector2 SpawnedPosition;

        public SharedTargetInterfaceList AddToList;

        public bool UseSetupData = false;
        public List<StatSetupData> SetupData;

        // Called every frame until the task returns success or failure
        public override TaskStatus OnUpdate()
        {
            var go = Pool.Instance.Spawn(Prefab.Value, MyInterface.Value.Position, MyInterface.Value.ObjectTransform.rotation, null);
            // Only x and y of the spawn position are stored.
            SpawnedPosition.SetValue((Vector2)go.position);

            // Do pre-processing
            var ti = go.GetComponent<TargetInterface>();
            if (ti != null) {
                if (AddToList != null && AddToList.Value != null) {
                    AddToList.Value.Add(ti);
                }
                // Setup entries are skipped for spawns without an entity interface.
                if (UseSetupData && SetupData != null && ti.AsEntityInterface != null) {
                    for (int i = 0; i < SetupData.Count; i++) {
                        SetupData[i].Apply(ti.AsEntityInterface.DestroyableStatEntity);
                    }
                }
            }

            return TaskStatus.Success;
        }
    }
}
