/*
 * Action that sets a shared GameObject's active state and succeeds in the same update, or logs an
 * error and fails when no object is assigned.
 */
using UnityEngine;
using BehaviorDesigner.Runtime.Tasks;
using BehaviorDesigner.Runtime;

namespace BehaviorDesigner.Runtime.Tasks.Belvaren
{
    [TaskDescription("Change the active game object.")]
    [TaskCategory("Belvaren/Generic")]
    [TaskIcon("Assets/Behavior Designer Tactical/Editor/Icons/{SkinColor}FlankIcon.png")]
    public class SetGameObjectActive : Action
    {
        [Tooltip("The Object to use")]
        public SharedGameObject objectToSetActive;
        [Tooltip("The active state to set")]
        public SharedBool setActive = false;

        // Called when the task is started
        public override void OnStart()
        {
            base.OnStart();
        }

        // Called every frame until the task returns success or failure
        public override TaskStatus OnUpdate()
        {
            if (objectToSetActive.Value == null)
            {
                Debug.LogError("ObjectToSetActive is null!");
                return TaskStatus.Failure;
            }

            // SetActive is called only when the state differs, so an object already in the wanted
            // state is not touched.
            if (objectToSetActive.Value.activeSelf != setActive.Value) {
                objectToSetActive.Value.SetActive(setActive.Value);
            }

            return TaskStatus.Success;
        }
    }
}
